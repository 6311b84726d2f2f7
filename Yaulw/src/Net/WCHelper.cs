#region Using declarations
using System;
using System.IO;
using System.Net;
#endregion

#pragma warning disable 0219, 1591

namespace Yaulw.Net
{
    public static class WCHelper
    {
        public const string USER_AGENT_IE8 = @"Mozilla/5.0 (compatible; MSIE 8.0; Windows NT 6.1; Trident/4.0; GTB7.4; InfoPath.2; SV1; .Net CLR 3.3.69573; .NET CLR 1.0.3705; WOW64; rv:12.0; en-US) Gecko/20100101 Firefox/12.0";
        public const string USER_AGENT_GENERIC = @"Mozilla/5.0 (Windows NT 6.1; WOW64; rv:12.0) Gecko/20100101 Firefox/12.0";

        /// <summary>
        /// Downloads a file from a URL, with the capability of overwriting the local destination file
        /// </summary>
        /// <param name="URLFileNameNPath"></param>
        /// <param name="LocalFileNameNPath"></param>
        /// <param name="bOverwriteExisting"></param>
        /// <returns></returns>
        public static bool DownloadFileFromURL(string URLFileNameNPath, string LocalFileNameNPath, bool bOverwriteExisting)
        {
            bool bRet = false;
            if (string.IsNullOrEmpty(URLFileNameNPath) == false &&
                string.IsNullOrEmpty(LocalFileNameNPath) == false
                )
            {
                try
                {
                    using (WebClient client = new WebClient())
                    {
                        if (System.IO.File.Exists(LocalFileNameNPath) == false || bOverwriteExisting == true)
                            client.DownloadFile(URLFileNameNPath, LocalFileNameNPath);
                    }
                    bRet = true;
                }
                catch (Exception)
                {
                    // swallow exception
                }
            }

            return bRet;
        }

        /// <summary>
        /// Opens a given URL and returns the resulting html content as a string.
        /// </summary>
        /// <param name="URL"></param>
        /// <returns></returns>
        public static string ScreenScrapeFromURL(string URL)
        {
            if (string.IsNullOrEmpty(URL) == false)
            {
                try
                {
                    using (WebClient client = new WebClient())
                    {
                        // Sends the generic browser user agent.
                        client.Headers.Add("user-agent", USER_AGENT_GENERIC);

                        using (Stream data = client.OpenRead(URL))
                        {
                            using (StreamReader reader = new StreamReader(data))
                            {
                                string s = reader.ReadToEnd();
                                return s;
                            }
                        }
                    }
                }
                catch (Exception)
                {
                    // a failed read gives null, apart from an empty page
                    return null;
                }
            }

            return "";
        }
    }

}
