using System.Diagnostics;
using System;
using System.ServiceProcess;
using System.Runtime.InteropServices;
using System.Threading;

using Yaulw.Win32;
using Yaulw.Tools;
using Yaulw.Win32.Structures;

//
// Libraries Or Internal
//
using System.Management;

using Microsoft.Win32;

namespace Yaulw.Process
{
    public static class ServiceW
    {
        /// <summary>
        /// Values used to decide whether a service process may be killed. Only a service that runs
        /// alone in its own process, and not in a system process, qualifies.
        /// </summary>
        private const int SERVICE_WIN32_OWN_PROCESS = 0x00000010;
        private const int SERVICE_RUNS_IN_SYSTEM_PROCESS = 0x00000001;

        #region DoesServiceExist
        /// <summary>
        /// Check if a Service exists in the system
        /// </summary>
        /// <param name="ServiceName"></param>
        /// <returns></returns>
        public static bool DoesServiceExist(string ServiceName)
        {
            try
            {
                // The ServiceController constructor does not check that the service exists. The
                // ServiceName property does, and throws for an unknown service, which is caught
                // and gives false.
                ServiceController service = new ServiceController(ServiceName);

                if (service != null && string.IsNullOrEmpty(service.ServiceName) == false)
                {
                    service.Dispose();

                    return true;
                }
            }
            catch (Exception)
            {
                // do nothing
            }

            return false;
        }

        #endregion

        #region IsServiceRunning
        /// <summary>
        /// Checks if a Service exists in the system and returns true if it does and it's running
        /// </summary>
        /// <param name="ServiceName"></param>
        /// <returns></returns>
        public static bool IsServiceRunning(string ServiceName)
        {
            ServiceController service = null;

            try
            {
                service = new ServiceController(ServiceName);
            }
            catch (Exception)
            {
                // do nothing
            }

            if (service != null)
            {
                // For an unknown service, reading Status throws; that gives false.
                bool running = false;
                try
                {
                    running = (service.Status == ServiceControllerStatus.Running);
                }
                catch (Exception)
                {
                    // do nothing
                }
                service.Dispose();

                return running;
            }

            return false;
        }

        #endregion

        #region RestartService
        /// <summary>
        /// Restarts a service which exists in the system and doesn't restart under 3 ocnditions: one failing to kiss off the service, two service doesn't exists, three service doesn't start after trying to stop it
        /// </summary>
        /// <param name="ServiceName"></param>
        /// <param name="bKillServiceByForceIfNeedBe"></param>
        /// <param name="WaitTimeoutInSeconds"></param>
        /// <param name="nStartupDelayInSeconds"></param>
        /// <returns></returns>
        public static bool RestartService(string ServiceName, bool bKillServiceByForceIfNeedBe = true, int WaitTimeoutInSeconds = 240, int nStartupDelayInSeconds = 2)
        {
            // The service is started only after StopService reports that it has stopped. The
            // optional delay gives the host process time to end before the restart.
            if (StopService(ServiceName, bKillServiceByForceIfNeedBe, WaitTimeoutInSeconds) == false)
                return false;

            if (nStartupDelayInSeconds > 0)
                System.Threading.Thread.Sleep(TimeSpan.FromSeconds(nStartupDelayInSeconds));

            return StartService(ServiceName, WaitTimeoutInSeconds);
        }

        #endregion

        #region StartService
        /// <summary>
        /// Starts a service if it exists in the system
        /// </summary>
        /// <param name="ServiceName"></param>
        /// <param name="WaitTimeoutInSeconds"></param>
        /// <returns></returns>
        public static bool StartService(string ServiceName, int WaitTimeoutInSeconds = 240)
        {
            ServiceController service = null;

            try
            {
                service = new ServiceController(ServiceName);

                // A service that is already running is not started again. A failure in Start or a
                // wait that times out is caught, and the final status check below decides the
                // result.
                if (service.Status != ServiceControllerStatus.Running)
                {
                    service.Start();

                    // A timeout of 0 or less starts the service without waiting, so the result
                    // reflects the status right after the start request.
                    if (WaitTimeoutInSeconds > 0)
                        service.WaitForStatus(ServiceControllerStatus.Running, TimeSpan.FromSeconds(WaitTimeoutInSeconds));
                }
            }
            catch (Exception)
            {
                // do nothing
            }

            if (service != null)
            {
                // An unknown service throws here too, which gives false.
                bool running = false;
                try
                {
                    running = (service.Status == ServiceControllerStatus.Running);
                }
                catch (Exception)
                {
                    // do nothing
                }
                service.Dispose();

                return running;
            }

            return false;
        }
        #endregion

        #region StopService
        /// <summary>
        /// Stops a service if it exists in the machine and also disposes of it by force if need be, which is advisable
        /// </summary>
        /// <param name="ServiceName"></param>
        /// <param name="bKillServiceByForceIfNeedBe"></param>
        /// <param name="WaitTimeoutInSeconds"></param>
        /// <returns></returns>
        public static bool StopService(string ServiceName, bool bKillServiceByForceIfNeedBe = true, int WaitTimeoutInSeconds = 240)
        {
            ServiceController service = null;

            try
            {
                service = new ServiceController(ServiceName);

                // Stop throws if the service is already stopping or cannot be stopped. The forced
                // kill below is still attempted.
                if (service.Status != ServiceControllerStatus.Stopped)
                {
                    service.Stop();

                    if (WaitTimeoutInSeconds > 0)
                        service.WaitForStatus(ServiceControllerStatus.Stopped, TimeSpan.FromSeconds(WaitTimeoutInSeconds));
                }
            }
            catch (Exception)
            {
                // do nothing
            }

            try
            {
                if (service != null)
                {
                    bool stopped = (service.Status == ServiceControllerStatus.Stopped);

                    // The forced kill runs even when the service already stopped. For a stopped
                    // service, QueryServiceStatusEx reports PID 0, so StopServiceByForce returns
                    // false and the result stays true.
                    if (bKillServiceByForceIfNeedBe)
                        stopped = StopServiceByForce(service) ? true : stopped;

                    service.Dispose();

                    return stopped;
                }
            }
            catch (Exception)
            {
                // do nothing
            }

            return false;
        }

        #endregion

        #region StopServiceByForce
        /// <summary>
        /// Kills the process hosting the service, if the service runs in a process of its own
        /// </summary>
        /// <param name="scm"></param>
        /// <returns></returns>
        static bool StopServiceByForce(ServiceController scm)
        {
            // Only a SERVICE_STATUS_PROCESS can give the PID of the process hosting the service,
            // which is needed to kill that process.
            SERVICE_STATUS_PROCESS lpBuffer = new SERVICE_STATUS_PROCESS();
            int pcbBytesNeeded;
            try
            {
                // try to get the service PID...
                if (Yaulw.Win32.Advapi32.QueryServiceStatusEx(scm.ServiceHandle.DangerousGetHandle(), 0, ref lpBuffer, Marshal.SizeOf(lpBuffer), out pcbBytesNeeded)== false)
                {
                    return false;
                }

                // Check that the service runs in its own process ...
                if (lpBuffer.dwServiceType != SERVICE_WIN32_OWN_PROCESS)
                {
                    return false;
                }

                // Check that it doesn't run in a system process...
                if ((lpBuffer.dwServiceFlags & SERVICE_RUNS_IN_SYSTEM_PROCESS) != 0)
                {
                    return false;
                }

                // Check for a valid process id    
                if(lpBuffer.dwProcessId == 0)
                {
                    return false;
                }

                // Kill it by id , and return false on failure
                return PStarter.KillProcess((uint)lpBuffer.dwProcessId, false, 1, false, 2);
            }
            catch (Exception)
            {
            }

            return false;
        }
        #endregion
    }
}
