#region Using Declarations

using System;
using System.Collections.Generic;
using System.IO;
using System.Management;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Text;
using Yaulw.Win32;

#endregion

#pragma warning disable 1591, 0067

namespace Yaulw.Net
{
    public static class IPHostHelper
    {
        #region Constants

        public static string WHAT_IS_MY_IP_AUTOMATION_URL = @"http://automation.whatismyip.com/n09230945.asp";

        #endregion
        
        #region Network Validation Methods

        /// <summary>
        /// Only IPv4 passes; any, broadcast and none always fail, and loopback passes only when
        /// bAllowLoopback is true.
        /// </summary>
        public static bool IsValidIPv4Address(IPAddress ip, bool bAllowLoopback)
        {
            if (null != ip)
            {
                if (ip.AddressFamily != System.Net.Sockets.AddressFamily.InterNetwork)
                {
                    return false;
                }
                if (ip.AddressFamily.ToString().Contains(IPAddress.IPv6Any.ToString()))
                {
                    return false;
                }
                if (ip.Equals(IPAddress.Any))
                {
                    return false;
                }
                if (ip.Equals(IPAddress.Broadcast))
                {
                    return false;
                }
                if (ip.Equals(IPAddress.None))
                {
                    return false;
                }
                if (ip.Equals(IPAddress.Loopback))
                {
                    return bAllowLoopback;
                }
                return true;
            }

            return false;
        }

        public static bool IsIPv4AddressInPrivateSubnet(IPAddress ip)
        {
            if (false == IPHostHelper.IsValidIPv4Address(ip, true))
            {
                return false;
            }
            // Private network ranges (including loopback and link-local)
            string[] networks = { "192.168.0.0", "10.0.0.0", "172.16.0.0", "127.0.0.1", "169.254.0.0" };
            string[] masks = { "255.255.0.0", "255.0.0.0", "255.240.0.0", "255.0.0.0", "255.255.0.0" };
            // Both the address and the mask are built from the same byte order, so the AND compare
            // is valid whatever the machine's endianness.
            uint ipInt = BitConverter.ToUInt32(ip.GetAddressBytes(), 0);
            for (int i = 0; i < masks.Length; i++)
            {
                IPAddress network = IPAddress.Parse(networks[i]);
                uint networkInt = BitConverter.ToUInt32(network.GetAddressBytes(), 0);
                IPAddress mask = IPAddress.Parse(masks[i]);
                uint maskInt = BitConverter.ToUInt32(mask.GetAddressBytes(), 0);
                if ((ipInt & maskInt) == (networkInt & maskInt))
                {
                    return true; // IPv4 address is in range of private IP address
                }
            }
            return false; // IPv4 address is not in range of private IP address
        }

        /// <summary>
        /// LeftOrRight returns right whenever it differs from left or left is null, and left
        /// otherwise; a null right never counts as a difference.
        /// </summary>
        public static bool AreIPAddressesDifferent( IPAddress left,  IPAddress right, out IPAddress LeftOrRight )
        {
            LeftOrRight = left;

            if (left != null && right != null )
            {
                if (string.Compare(left.ToString(), right.ToString(), true) != 0)
                {
                    LeftOrRight = right;
                    return true;
                }
            }
            else if (left == null && right != null)
            {
                LeftOrRight = right;
                return true;
            }

            return false;
        }

        /// <summary>
        /// Both a failed call and the OFFLINE flag count as no connection.
        /// </summary>
        public static bool HasConnection()
        {
            Definitions.ConnectionStatusEnum flags = 0;
            bool xReturn = Wininet.InternetGetConnectedState(ref flags, 0);

            //If no connection, return false:
            if( xReturn == false )
                return false;

            //If Offline, return false:
            if ((Definitions.ConnectionStatusEnum.INTERNET_CONNECTION_OFFLINE & flags) != 0)
                return false;

            return true;// If Online, return true:
        }

        /// <summary>
        /// Port 0 is rejected before probing; the probe has no timeout of its own.
        /// </summary>
        public static bool HasConnectivity(
            IPAddress ip
            , uint port
        )
        {
            bool bResults = false;

            if (HasConnection() == false)
                return false;

            if (IsValidIPv4Address(ip, true) == false)
                return false;

            if (port == 0)
                return false;

            bResults = IsPortOpen(ip, (int)port);

            return bResults;
        }

        public static bool HasConnectivity(
            string host
            , uint port
            , int nTimeout
        )
        {
            // Has Connection?
            if (HasConnection() == false)
                return false;

            // valid port?
            if (port == 0)
                return false;

            IPAddress ip = GetIpForHost(host);
            // ip is valid?
            if (ip != IPAddress.None && IPHostHelper.IsValidIPv4Address(ip, false))
            {
                return IsPortOpen(ip, (int)port, nTimeout);
            }

            return false;
        }

        public static bool HasConnectivity(string DataBaseConnectionString, uint port)
        {
            // Has Connection?
            if (HasConnection() == false)
                return false;

            if (string.IsNullOrEmpty(DataBaseConnectionString))
                return false;

            // Accepts either a full connection string or a bare data source, because GetDataSource
            // returns input that is not a connection string trimmed.
            DataBaseConnectionString = GetDataSource(DataBaseConnectionString);
            string tmpHost = GetServerNameFromADataSource(DataBaseConnectionString);

            IPAddress ip = GetIpForHost(tmpHost);
            // ip is valid?
            if (ip != IPAddress.None)
            {
                // port open?
                if( IsPortOpen(ip, (int)port))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Non-IPv4 and reserved addresses are dropped, so the result may be shorter than the input
        /// or empty.
        /// </summary>
        public static string[] ConvertIPArrayToStringArray(IPAddress[] IPs)
        {
            List<string> tmpResults = new List<string>();

            if (IPs != null && IPs.Length > 0)
            {
                foreach (IPAddress ip in IPs)
                {
                    if (IsValidIPv4Address(ip, true))
                        tmpResults.Add(ip.ToString());
                }
            }

            return tmpResults.ToArray();
        }

        #endregion

        #region IP and Pinging Methods

        /// <summary>
        /// Gets the IP address(es) of the local machine
        /// </summary>
        /// <returns></returns>
        public static IPAddress[] GetAllLocalIPAddresses()
        {
            string strHostName = string.Empty;

            strHostName = System.Net.Dns.GetHostName();

            // Then using host name, get the IP address list..
            IPHostEntry ipEntry = System.Net.Dns.GetHostEntry(strHostName);

            List<IPAddress> results = new List<IPAddress>();

            foreach (IPAddress ip in ipEntry.AddressList)
            {
                if (IsValidIPv4Address(ip, false))
                    results.Add(ip);
            }

            return results.ToArray();
        }


        public static IPAddress GetFirstLocalIPAddress()
        {
            IPAddress[] localIPS = GetAllLocalIPAddresses();

            if( localIPS.Length > 0 )
                return localIPS[0];
            else
                return IPAddress.None;
        }

        /// <summary>
        /// An index out of range falls back to the first address instead of failing; IPAddress.None
        /// means there are no local addresses at all.
        /// </summary>
        public static IPAddress GetNthLocalIPAddress(int n)
        {
            IPAddress[] localIPS = GetAllLocalIPAddresses();

            if (n >= 0 && n < localIPS.Length)
                return localIPS[n];
            else if (localIPS.Length > 0)
                return localIPS[0];
            else
                return IPAddress.None;
        }

        public static bool IsHostOrIPLocal(string host)
        {
            if (string.IsNullOrEmpty(host))
                throw new ArgumentException("Invalid host");

            IPAddress ip = null;

            //// if host can be parsed as an IPAddress object
            
            if (IPAddress.TryParse(host, out ip))
            {
                // the local list leaves loopback out, and loopback is always this machine
                if (IPAddress.IsLoopback(ip))
                    return true;

                IPAddress[] localIPS = GetAllLocalIPAddresses();

                foreach (IPAddress localip in localIPS)
                {
                    if (localip.Equals(ip))
                        return true; // IP found!
                }

                return false; // failed to find the IP among the local IPs
            }
            else // it's a host (could be local or remote)
            {
                // Host names are compared case-insensitively with the machine name only, so a
                // fully qualified local name returns false.
                return string.Compare(host.Trim(), System.Net.Dns.GetHostName(), true) == 0;
            }
        }

        /// <summary>
        /// Determines if the given host can be resolved to local IP address
        /// </summary>
        /// <param name="host">hostname or IP address</param>
        /// <param name="bMustBeInPrivateIPRange">determines if the resolved IP must be in the private local IP address range</param>
        /// <returns></returns>
        public static bool CanResolveHost(string host, bool bMustBeInPrivateIPRange)
        {
            if (string.IsNullOrEmpty(host))
                return false;


            // With bMustBeInPrivateIPRange, loopback and link-local addresses also count as
            // resolvable.
            IPAddress ip = GetIpForHost(host);

            if( bMustBeInPrivateIPRange )
                return IPHostHelper.IsIPv4AddressInPrivateSubnet(ip);

            return (ip != IPAddress.None);
        }

        /// <summary>
        /// Resolves a host into an IPAddress
        /// </summary>
        public static IPAddress GetIpForHost(string host)
        {
            // The first usable IPv4 address among the DNS entries is taken; if there is none, the
            // first local IP is returned instead.
            string newHost = string.Empty;
            IPAddress ip = IPAddress.None;

            try
            {
                // First let's assume that host is an IP address:
                if (IPAddress.TryParse(host, out ip) == false)
                {
                    // then let's see if the host is a valid host name
                    ip = Array.Find(Dns.GetHostEntry(host).AddressList, a => IPHostHelper.IsValidIPv4Address(a, false));

                    // is it a valid IP?
                    if (false == IPHostHelper.IsValidIPv4Address(ip, false))
                    {
                        //////somehow failed to locate a valid IP for the host, let's try the first local IP:
                        ip = GetFirstLocalIPAddress();
                    }
                }
                else
                {
                    /// so we know this "host" is an IP, then let's try to verify that it is a valid IP
                    ip = IPAddress.Parse(host);
                }
            }
            catch (Exception)
            {
                //unknown error, should never reach here, but might?
            }

            // A failed TryParse sets ip to null, so a lookup that throws after that ends here as
            // IPAddress.None.
            if (ip == null)
                return IPAddress.None;

            return ip;
        }

        /// <summary>
        /// Pings a host
        /// </summary>
        /// <param name="host">IP address to ping</param>
        /// <param name="nTimeout">milliseconds before a ping times out</param>
        /// <param name="nTrys">number of time to ping the host</param>
        /// <returns></returns>
        /// <remarks>
        /// This method tries to ping the host X times. In any case, it will NOT throw an exception. 
        /// Any exceptions will be swallowed and replaced with 0 being returned as an exit code.
        /// </remarks>
        public static int PingHost(string host, int nTimeout, int nTrys)
        {
            // See if it's a valid host name or IP:
            IPAddress ip = null;
            if (IPAddress.TryParse(host, out ip) == false)
                ip = GetIpForHost(host);


            if (IsValidIPv4Address(ip, false) == false)
                return 0;

            // TTL 128 with the don't-fragment flag set and a 32-byte payload.
            PingOptions options = new PingOptions(128, true);
            Ping pingSender = new Ping();
            byte[] buffer = new byte[32];
            int nReturn = 0;

            // Check to see if a connection can be established:
            if (HasConnection() == true)
            {
                // Ping it X times:
                for (int i = 0; i < nTrys; ++i)
                {
                    // using a lot of try/catch in case something flawed or empty
                    try
                    {
                        PingReply reply = pingSender.Send(ip, nTimeout, buffer, options);

                        if (reply != null)
                        {
                            switch (reply.Status)
                            {
                                case IPStatus.Success:
                                    nReturn++;
                                    break;
                                default:
                                    break;
                                case IPStatus.DestinationHostUnreachable:
                                    break;
                                case IPStatus.DestinationNetworkUnreachable:
                                    break;
                                case IPStatus.TimedOut:
                                    break;
                            }
                        }

                    }
                    catch (Exception)
                    {
                    }

                }
            }

            pingSender.Dispose();

            // Return the ping count:
            return nReturn;
        }

        public static bool IsPortOpen(IPAddress ip, int port)
        {
            bool bResults = false;

            if( IsValidIPv4Address(ip, true) == false )
                return bResults;

            if( port <= 0 )
                return bResults;

            try
            {
                using (TcpClient tClient = new TcpClient())
                {
                    tClient.Connect(ip, port);
                    bResults = true;
                }
            }
            catch (Exception)
            {
            }

            return bResults;
        }

        /// <summary>
        /// A timeout above 0 bounds the connect as well as the receive.
        /// </summary>
        public static bool IsPortOpen(IPAddress ip, int port, int nTimeout)
        {
            bool bResults = false;

            if (IsValidIPv4Address(ip, true) == false)
                return bResults;

            if (port <= 0)
                return bResults;

            try
            {
                using (TcpClient tClient = new TcpClient())
                {
                    if (nTimeout > 0) tClient.ReceiveTimeout = nTimeout;
                    bResults = tClient.ConnectAsync(ip, port).Wait(nTimeout > 0 ? nTimeout : System.Threading.Timeout.Infinite);
                }
            }
            catch (Exception)
            {
            }

            return bResults;
        }

        /// <summary>
        /// Busy-waits on the completion flag; cancelling on timeout leaves ipaddr null, so the
        /// parse fails and None is returned.
        /// </summary>
        public static IPAddress GetExternalIP(int pTimeOutMiliSeconds)
        {
            IPAddress oIPAddress = IPAddress.None;

            try
            {
                using (var oWebclient = new WebClient())
                {
                    oWebclient.Headers.Add("user-agent", WCHelper.USER_AGENT_GENERIC);
                    UTF8Encoding utf8 = new UTF8Encoding();
                    string ipaddr = null;
                    bool done = false;
                    // The handler runs on another thread and sets done even on error or cancel, so
                    // the loop always ends.
                    oWebclient.DownloadDataCompleted += (sender, e) =>
                      {
                          if (e.Error == null && !e.Cancelled)
                              ipaddr = utf8.GetString(e.Result);
                          done = true;
                      };

                    oWebclient.DownloadDataAsync(
                       new Uri(IPHostHelper.WHAT_IS_MY_IP_AUTOMATION_URL)
                   );
                    // save time:
                    DateTime dtNow = DateTime.Now;
                    while (!done)
                    {
                        //timeout?
                        TimeSpan ts = DateTime.Now - dtNow;
                        if (ts.TotalMilliseconds > pTimeOutMiliSeconds)
                        {
                            done = true;// exit loop
                            oWebclient.CancelAsync();//kill
                        }
                    }


                    if (IPAddress.TryParse(ipaddr, out oIPAddress))
                        return oIPAddress;
                }
            }
            catch
            {
            }


            return IPAddress.None;
        }

        public static IPAddress GetExternalIP()
        {
            string content = WCHelper.ScreenScrapeFromURL(IPHostHelper.WHAT_IS_MY_IP_AUTOMATION_URL);

            IPAddress ip = IPAddress.None;

            if (IPAddress.TryParse(content, out ip))
                return ip;
            return IPAddress.None;
        }

        /// <summary>
        /// Gets the external IP address synchronously within a reasonable amount of time.
        /// </summary>
        /// <returns></returns>
        public static IPAddress GetExternalIP(bool bForceMultipleChecks)
        {
            if (HasConnection())
            {
                IPAddress ip = null;


                if (bForceMultipleChecks)
                {
                    // try with increasing timeouts of 2500 milliseconds each step:
                    for (int nTimeOut = 2500; nTimeOut <= 10000; nTimeOut += 2500)
                    {
                        ip = IPHostHelper.GetExternalIP(nTimeOut);
                        if (ip != IPAddress.None)
                            return ip;

                        // else
                        // try again
                    }
                }
                else // if not force check, return the first result
                {
                    // set default to 5000 milliseconds:
                    ip = IPHostHelper.GetExternalIP(5 * 1000);

                    return ip;
                }
            }

            return IPAddress.None;
        }

        #endregion
       
        #region DB and Connection String Methods

        /// <summary>
        /// Returns the trimmed value of the first non-empty Data Source pair; otherwise returns the
        /// whole input trimmed.
        /// </summary>
        public static string GetDataSource(string DataBaseConnectionString)
        {
            if (IPHostHelper.IsDataBaseConnectionString(DataBaseConnectionString))
            {
                //////// if it is a db connection string get rid of all user-id, password and other stuff
                //////// .. and only keep the datasource part of it an return it

                // string is like:
                // Data Source=myServerAddress;Initial Catalog=myDataBase;Integrated Security=True;Pooling=False

                string[] strArray = DataBaseConnectionString.Split(';');

                foreach (string s in strArray)
                {
                    // A value that contains '=' is cut at the first one, and a pair with no '='
                    // throws on ss[1] and is skipped.
                    string[] ss = s.Split('=');
                    try
                    {
                        string left = ss[0];
                        string right = ss[1];

                        //catch the datasource pair:
                        if (string.Compare(left.ToUpper().Trim(), "DATA SOURCE", true) == 0)
                        {
                            if (string.IsNullOrEmpty(right) == false)
                                return right.Trim();
                        }


                    }
                    catch (Exception)
                    {
                        //swallow exception
                    }
                }
            }

            // if not a connection string, then return original string passed in:
            if (string.IsNullOrEmpty(DataBaseConnectionString) == false)
                return DataBaseConnectionString.Trim();
            else
                return string.Empty;
        }

        /// <summary>
        /// A Data Source key with an empty value returns false; if no pair matches exactly but the
        /// text contains "DATA SOURCE", it still returns true.
        /// </summary>
        public static bool IsDataBaseConnectionString(string ConnectionString)
        {
            // string is like:
            // Data Source=myServerAddress;Initial Catalog=myDataBase;Integrated Security=True;Pooling=False
            //  Driver={Microsoft ODBC for Oracle};Server=ServerName;uid=xxx;pwd=xxx

            if (string.IsNullOrEmpty(ConnectionString) == false &&
                ConnectionString.ToUpper().Contains("DATA SOURCE") &&
                ConnectionString.Contains("="))
            {
                string[] strArray = ConnectionString.Split(';');
                
                foreach( string s in strArray )
                {
                    string[] ss = s.Split('=');
                    try
                    {
                        string left = ss[0];
                        string right = ss[1];

                        //catch the datasource pair:
                        if (string.Compare(left.ToUpper().Trim(), "DATA SOURCE", true) == 0)
                            return string.IsNullOrEmpty(right) == false;
                    }
                    catch (Exception)
                    {
                        //swallow exception
                    }
                }

                return true;
            }

            return false;
        }

        public static string GetServerNameFromADataSource(string DataSource)
        {
            if (string.IsNullOrEmpty(DataSource) == false)
            {
                //// inner int used to check locations
                int n;
                
                //// cleanup any port info, which would starts with a ":"
                //// excluding the beginning of a absolute path which is in form "c:\"
                if (DataSource.Contains(":") && DataSource[1] != ':')
                {
                    n = DataSource.IndexOf(":");
                    if (!(n == -1))
                        DataSource = DataSource.Substring(0, n);
                }
                string tmp = string.Empty;

                //// local path? => convert to UNC and eventually fetch the server name from that
                bool bLocalDriveDataSource = DataSource.Contains(@":\");
                // For "C:\db" on a mapped network drive, the UNC path \\srv\share\db gives "srv";
                // a local drive gives the machine name.
                if( bLocalDriveDataSource )
                {
                    string uncDataSource = IPHostHelper.ResolveToUNCIfNeeded( DataSource );
                    
                    if (!uncDataSource.StartsWith(@"\\"))
                    {
                        // so we still use a local DB, let's get the machine name:
                        return Dns.GetHostName();
                    }

                    tmp = uncDataSource.Substring(2);
                    n = tmp.IndexOf(@"\");
                    if (!(n == -1))
                        tmp = tmp.Substring(0, n);

                }

                //// typically given a string like: '\\SERVERNAME\\INSTANCENAME'
                bool bUNCDataSource = DataSource.StartsWith(@"\\");
                if (bUNCDataSource)
                {
                    tmp = DataSource.Substring(2);
                    n = tmp.IndexOf(@"\");
                    if (!(n == -1))
                        tmp = tmp.Substring(0, n);
                }

                //// otherwise: we still have a generic "looking" server name and we need to process it
                //// typically: 'SERVERNAME\INSTANCENAME'
                bool bOtherDataSource = !bLocalDriveDataSource && !bUNCDataSource;
                if (bOtherDataSource)
                {
                    n = DataSource.IndexOf(@"\");
                    if (!(n == -1))
                        tmp = DataSource.Substring(0, n);
                    else
                        tmp = DataSource;
                }

                return tmp;
            }

            return string.Empty;
        }

        public static string GetServerNameFromAConnectionString(string ConnectionString)
        {
            if (IsDataBaseConnectionString(ConnectionString))
            {
                string tmp = GetDataSource(ConnectionString);
                return GetServerNameFromADataSource(tmp);
            }
            else
            {
                return GetServerNameFromADataSource(ConnectionString);
            }
        }
        /// <summary>
        /// Uses WMI Win32_LogicalDisk; DriveType 4 is a network drive, whose ProviderName replaces
        /// the drive prefix.
        /// </summary>
        public static string ResolveToUNCIfNeeded(string pPath)
        {
            if( string.IsNullOrEmpty( pPath ) )
                return string.Empty;

            ManagementObject mObj = new ManagementObject();

            if (pPath.StartsWith(@"\\"))
            {
                return pPath;
            }
            else
            {
                string strDriveLetter = GetDriveLetter(pPath);

                mObj.Path =
                    new ManagementPath(String.Format("Win32_LogicalDisk='{0}'", strDriveLetter));

                UInt32 uintDriveType =
                    System.Convert.ToUInt32(mObj["DriveType"]);

                string strReturnPath = System.Convert.ToString(mObj["ProviderName"]);

                mObj.Dispose();

                if (uintDriveType == 4) //Driver Is Network
                {
                    return strReturnPath + pPath.Substring(2);
                }
                else
                {
                    return strDriveLetter + pPath.Substring(2);
                }
            }
        }

        public static bool isNetworkDrive(string pPath)
        {
            if (pPath.StartsWith(@"\\"))
            {
                return true;
            }
            else
            {
                ManagementObject mObj = new ManagementObject();
                string strDriveLetter = GetDriveLetter(pPath);

                mObj.Path =
                    new ManagementPath(String.Format("Win32_LogicalDisk='{0}'", strDriveLetter));

                UInt32 uintDriveType =
                    System.Convert.ToUInt32(mObj["DriveType"]);

                mObj.Dispose();

                return uintDriveType == 4;
            }
        }

        /// <summary>
        /// Extracts the drive letter from a physical path
        /// </summary>
        /// <param name="pPath"></param>
        /// <returns></returns>
        private static string GetDriveLetter(string pPath)
        {
            // Throws on UNC paths, so callers must test for a leading \\ first.
            if (pPath.StartsWith(@"\\"))
            {
                throw new ArgumentException("A UNC path was passed to GetDriveLetter");
            }

            return Directory.GetDirectoryRoot(pPath).Replace(Path.DirectorySeparatorChar.ToString(), "");
        }


        #endregion
    }


}
