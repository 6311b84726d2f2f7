/*
 * Builds ProcessStartInfo objects for starting an executable, opening a URL through the shell, or
 * running a script file or a command through CMD.exe with /C; nothing is started here. Each
 * builder returns null when its input is empty or, for files, does not exist, so callers such as
 * PStarter check for null before use.
 */
using System.Diagnostics;
using System;
using System.ServiceProcess;
using System.IO;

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
    public static class PStartInfo
    {
        #region CreateProcess
        /// <summary>
        /// Create ProcessStartInfo for any type of process to start
        /// </summary>
        /// <param name="ExeFileNPath"></param>
        /// <param name="CmdLine"></param>
        /// <param name="WorkingDir"></param>
        /// <param name="bUseRunAs"></param>
        /// <returns></returns>
        public static ProcessStartInfo CreateProcess(string ExeFileNPath, string CmdLine = "", string WorkingDir = "", bool bUseRunAs = false, ProcessWindowStyle WindowStyle = ProcessWindowStyle.Normal,
                                                     bool bUseShellExecute = true)
        {
            // File.Exists is false for a directory, so only an existing file gets a start info.
            if (string.IsNullOrEmpty(ExeFileNPath) == false && System.IO.File.Exists(ExeFileNPath))
            {
                ProcessStartInfo processStart = new ProcessStartInfo(ExeFileNPath, CmdLine);

                processStart.WindowStyle = WindowStyle;
                processStart.UseShellExecute = bUseShellExecute;

                // The "runas" verb asks the shell to start the program elevated.
                if (bUseRunAs)
                    processStart.Verb = "runas";

                // Without a working directory the program starts in its own folder; a given one is
                // first passed through PathNaming.PathEndsWithSlash.
                if (string.IsNullOrEmpty(WorkingDir) == false)
                    processStart.WorkingDirectory = Yaulw.Tools.PathNaming.PathEndsWithSlash(WorkingDir);
                else
                    processStart.WorkingDirectory = Path.GetDirectoryName(ExeFileNPath);

                return processStart;
            }

            return null;
        }
        #endregion

        #region Launch Url
        /// <summary>
        /// launches a website's url like launching a web-side, by way of launching the default Browser for the users platform
        /// </summary>
        /// <param name="url"></param>
        /// <returns></returns>
        public static ProcessStartInfo LaunchUrl(string url)
        {
            if (string.IsNullOrEmpty(url) == false)
            {
                // With UseShellExecute the shell opens the URL with the program registered for its
                // scheme. The text is not checked beyond being non-empty.
                ProcessStartInfo processStart = new ProcessStartInfo(url);

                processStart.UseShellExecute = true;

                return processStart;
            }

            return null;
        }
        #endregion

        #region CreateCMDScriptProcess
        /// <summary>
        /// Creates the ProcessStartInfo needed to launch a Command Line Script
        /// </summary>
        /// <param name="scriptFileNPath"></param>
        /// <param name="bUseRunAs"></param>
        /// <returns></returns>
        public static ProcessStartInfo CreateCMDScriptProcess(string scriptFileNPath, bool bUseRunAs = false)
        {
            if (string.IsNullOrEmpty(scriptFileNPath) == false && System.IO.File.Exists(scriptFileNPath))
            {

                // Quotes the path so that spaces survive: C:\My Scripts\a.cmd becomes /C "C:\My
                // Scripts\a.cmd". The /C switch makes CMD.exe exit when the script ends.
                string StartCommand = @"/C " + '"' + scriptFileNPath + '"';

                // CMD.exe is taken by full path from the system folder rather than looked up on
                // PATH.
                string systemPath = System.Environment.GetFolderPath(System.Environment.SpecialFolder.System);
                ProcessStartInfo processStart = new ProcessStartInfo(systemPath + @"\CMD.exe", StartCommand);

                // There is no console window and no shell, so the caller may redirect output, as
                // PStarter.RunDosCommand does.
                processStart.CreateNoWindow = true;
                processStart.UseShellExecute = false;
                if (bUseRunAs)
                    processStart.Verb = "runas";

                // The script runs in its own folder, so relative paths inside it resolve there.
                processStart.WorkingDirectory = Path.GetDirectoryName(scriptFileNPath);

                return processStart;
            }

            return null;
        }
        #endregion

        #region CreateCMDDosCommandProcess
        /// <summary>
        /// Creates the ProcessStartInfo needed to launch a DOS Command
        /// </summary>
        /// <param name="DosCommand"></param>
        /// <param name="bUseRunAs"></param>
        /// <returns></returns>
        public static ProcessStartInfo CreateCMDDosCommandProcess(string DosCommand, bool bUseRunAs = false)
        {
            if (string.IsNullOrEmpty(DosCommand) == false)
            {
                // The whole command is wrapped in one pair of quotes after /C, so dir C:\ becomes
                // /C "dir C:\".
                string StartCommand = @"/C " + '"' + DosCommand + '"';

                string systemPath = Environment.GetFolderPath(Environment.SpecialFolder.System);
                ProcessStartInfo processStart = new ProcessStartInfo(systemPath + @"\CMD.exe", StartCommand);
                processStart.CreateNoWindow = true;
                processStart.UseShellExecute = false;
                if (bUseRunAs)
                    processStart.Verb = "runas";

                return processStart;
            }

            return null;
        }
        #endregion
    }
}
