/*
 * Keeps a monitor configuration from an XML file cached in memory and keeps the file in step with
 * it. The constructor reads the file once. ReadData returns the cached copy unless a refresh is
 * requested, either by its argument or by the one-shot flag. On a refresh it rereads the file,
 * rebuilds the processes and services into a new configuration, caches that and writes it back.
 * SaveData writes either a given configuration or the cached one. Exceptions inside these methods
 * go to the optional handler instead of the caller.
 */
#region Using declarations
using System;
using System.Collections.Generic;
using System.Threading;
using System.Xml.Serialization;
using Yaulw.Other;
using Yaulw.Xml;
#endregion

#pragma warning disable 1591, 0067

namespace Yaulw.Monitor
{
    public class MonitorDataStore
    {
        #region Private data members

        /// <summary>
        /// Cached configuration that ReadData returns; it can be null after a read that yields
        /// null, which ReadData then replaces.
        /// </summary>
        private MonitorConfiguration _RunTimeWatchdogXMLConfigurationData = null;
        private XSerializer _xmlserializer = null;
        private string _dsFileNameNPath = "";
        private DelegateCollection.Void_Param1_Exception_Func _exceptionHandler = null;
        /// <summary>
        /// One-shot request: the next ReadData treats it as a forced refresh and clears it.
        /// </summary>
        private bool _bForceRefreshOnNextRead = false;
        /// <summary>
        /// Guards only the assignments that replace the cached configuration reference.
        /// </summary>
        private object _lock = new Object();

        #endregion


        #region Contstructor(s)

        public MonitorDataStore(
            string dsFileNameNPath,
            List<string> ExclusionListProcessNames,
            DelegateCollection.Void_Param1_Exception_Func exceptionHandler
            )
        {
            if( string.IsNullOrEmpty( dsFileNameNPath ) )
                throw new ArgumentException("Invalid dsFileNameNPath");

            _dsFileNameNPath = dsFileNameNPath;
            // This list is static, so every constructor call replaces it for all instances; the
            // most recent construction wins.
            MonitoredProcessNamesExclusionList = ExclusionListProcessNames;
            _exceptionHandler = exceptionHandler;

            _xmlserializer = new XSerializer();
            // This read is not inside a try, so a failure here reaches the caller rather than the
            // exception handler.
            _RunTimeWatchdogXMLConfigurationData = _xmlserializer.ReadFromFile<MonitorConfiguration>(_dsFileNameNPath);

        }

        #endregion


        #region Public member methods

        public bool ForceRefreshOnNext_ReadData
        {
            get { return _bForceRefreshOnNextRead; }
            set { _bForceRefreshOnNextRead = value; }
        }

        public MonitorConfiguration ReadData(bool bForceRefresh)
        {
            try
            {
                // Clearing the flag here means only the one call after it was set is forced to
                // refresh.
                if (_bForceRefreshOnNextRead)
                {
                    bForceRefresh = true;
                    _bForceRefreshOnNextRead = false;
                }

                if (bForceRefresh || _RunTimeWatchdogXMLConfigurationData == null)
                {
                    MonitorConfiguration data = _xmlserializer.ReadFromFile<MonitorConfiguration>(_dsFileNameNPath);
                    if (data != null)
                    {
                        // Entries are copied one by one into a freshly constructed configuration
                        // rather than caching the deserialized object directly.
                        MonitorConfiguration newRunTimeWatchdogXMLConfigurationData = new MonitorConfiguration();
                        //// Do some extra work to guarantee that "processes" and "services" will always be
                        //// valid and not null, in case they were removed by hand somehow:

                        foreach (MonitorConfiguration.ProcessExe pe in data.MonitoredProcesses.ProcessExes)
                        {
                            newRunTimeWatchdogXMLConfigurationData.MonitoredProcesses.AddProcessExe(pe);
                        }
                        
                        foreach (MonitorConfiguration.ServiceExe se in data.MonitoredServices.ServiceExes)
                        {
                            newRunTimeWatchdogXMLConfigurationData.MonitoredServices.AddServiceExe(se);
                        }

                        lock(_lock)
                        {
                            _RunTimeWatchdogXMLConfigurationData = newRunTimeWatchdogXMLConfigurationData;
                        }
                        
                        // Writes the rebuilt configuration back so the file matches what is now
                        // cached.
                        SaveData();
                    }
                }
            }
            catch( Exception ex )
            {
                // After an exception the previously cached configuration is left as it was.
                if( _exceptionHandler != null )
                    _exceptionHandler(ex);

            }

            // When both reads fail, an empty configuration is written to the file and it is read
            // again.
            if (_RunTimeWatchdogXMLConfigurationData == null)
            {
                SaveData(new MonitorConfiguration());
                _RunTimeWatchdogXMLConfigurationData = _xmlserializer.ReadFromFile<MonitorConfiguration>(_dsFileNameNPath);
            }

            return _RunTimeWatchdogXMLConfigurationData;
        }

        public void SaveData(MonitorConfiguration data)
        {
            try
            {
                _xmlserializer.WriteToFile(data, _dsFileNameNPath);
                // The cache changes only after the write succeeds, so a failed write leaves the
                // old cached value in place.
                lock (_lock)
                {
                    _RunTimeWatchdogXMLConfigurationData = data;
                }
            }
            catch (Exception ex)
            {
                if (_exceptionHandler != null)
                    _exceptionHandler(ex);
            }
        }

        /// <summary>
        /// Assumed _RunTimeWatchdogXMLConfigurationData is already loaded
        /// </summary>
        public void SaveData()
        {
            try
            {
                // Writes the cache as it stands, without rereading the file first.
                _xmlserializer.WriteToFile(_RunTimeWatchdogXMLConfigurationData, _dsFileNameNPath);
            }
            catch (Exception ex)
            {
                if (_exceptionHandler != null)
                    _exceptionHandler(ex);
            }
        }

        #endregion

        
        #region Helper methods


        /// <summary>
        /// Static and shared by every instance; each constructor overwrites it.
        /// </summary>
        internal static List<string> MonitoredProcessNamesExclusionList = null;


        #endregion
    }

}
