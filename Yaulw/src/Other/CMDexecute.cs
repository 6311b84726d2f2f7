using System;

using System.Diagnostics;

namespace Yaulw.Other
{
    public static class CMDexecute
    {
        /// <summary>
        /// Write DOS Command to File and execute command as DosCamper - i.e. as Bat File, wait if instructed.
        /// 
        /// NOTE: static net use commands calls will trigger some weird race conditions...we need to add a Delay between some commands
        ///         where static mounts are happening i.e. net use commands were called on different folders.
        /// </summary>
        /// <param name="command"></param>
        /// <param name="bWait">Wait for application to finish before proceeding?</param>
        /// <param name="bRunAs">Completly UAC? Use normally when you need priviledges..? Used to be called RunAs</param>
        public static void cmd(string command, bool bWait = true, bool bRunAs = false)
        {
            // Starts from no file, so the only commands that run are the ones written by this
            // call.
            File.FileWriter file = new File.FileWriter(String.Empty, "bat", "", true);
            file.DeleteFile();

            // write command line given above.
            file.WriteLineUTF8(command);

            // execute
            execBatFile(file.FileNameNPath, bWait, bRunAs);

            // remove bat file once it has run; CMD still reads it when we don't wait
            if (bWait)
                file.DeleteFile();

        }

        /// <summary>
        /// Multi command in, and executed in same instance => Write DOS Commands to File and execute command as DosCamper
        /// </summary>
        /// <param name="commands">string array of multiple commands</param>
        /// <param name="bWait">Wait for application to finish before proceeding?</param>
        /// <param name="bRunAs">Completly UAC? Use normally when you need priviledges..? Used to be called RunAs</param>
        public static void cmd(string[] commands, bool bWait = true, bool bRunAs = false)
        {
            File.FileWriter file = new File.FileWriter(String.Empty, "bat", "", true);
            file.DeleteFile();

            // write command line given above.
            foreach (string command in commands)
                file.WriteLineUTF8(command);

            // execute
            execBatFile(file.FileNameNPath, bWait, bRunAs);

            // remove bat file once it has run; CMD still reads it when we don't wait
            if (bWait)
                file.DeleteFile();
        }

        /// <summary>
        /// Returns without any error when the file is missing, so a failed write shows up only as
        /// nothing happening.
        /// </summary>
        private static void execBatFile(string FileNameNPath, bool bWait = true, bool bUseRunAs = false)
        {
            // fail fast
            if (String.IsNullOrEmpty(FileNameNPath) || (System.IO.File.Exists(FileNameNPath) == false))
                return;

            // get data for command line..
            string InternalArguments = "/C " + '"'+ FileNameNPath + '"'; // enclose file in double quotes to support spaces in path..

            // prepare to execute state.
            string cmdPath = Environment.GetFolderPath(System.Environment.SpecialFolder.System);
            // CMD is started by full path from the system folder, not looked up on PATH.
            ProcessStartInfo processExeInfo = new ProcessStartInfo(cmdPath + @"\CMD.exe", InternalArguments);

            processExeInfo.CreateNoWindow = true;
            // CreateNoWindow only takes effect when UseShellExecute is false.
            processExeInfo.UseShellExecute = false; // important otherwise create no window won't be sayin as desired..

            // get the folder of the bat file - what you TARGET
            processExeInfo.WorkingDirectory = System.IO.Path.GetDirectoryName(FileNameNPath);

            // should under windows vista, UAC impersonation be applied?
            // (the verb is only honoured through the shell, which then shows the window)
            if(bUseRunAs)
            {
                processExeInfo.Verb = "runas";
                processExeInfo.UseShellExecute = true;
            }

            // execute and wait? - which makes it a synchronized operation
            using (var tmpExe = System.Diagnostics.Process.Start(processExeInfo))
            {
                // Waits with no timeout, so a command that never ends blocks the caller.
                if (bWait)
                    tmpExe.WaitForExit();
            }
        }
    }
}
