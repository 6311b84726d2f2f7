using System;

namespace Yaulw.Other
{
    /// <summary>
    /// validate, test all the command lines written here?
    /// </summary>
    public static class CMDcommands
    {
        /// <summary>
        /// Mount network folder.
        /// DOS Command Wrapper.
        /// Example: string path = "\\localhost\test";
        /// net_use(path,"editor","editor");
        /// </summary>
        /// <param name="path">folder path as string - exactly like a path to a folder, i.e. "\\localhost\test"</param>
        /// <param name="user">username</param>
        /// <param name="pwd">password</param>
        /// <returns>string representing DOS command line</returns>
        public static string net_use(string path, string user, string pwd)
        {
            // Arguments are joined unquoted, so no part may contain spaces or quotes. Example:
            // (@"\\localhost\test","editor","editor") gives "net use \\localhost\test /User:editor
            // editor". The password appears in plain text in the command line.
            string cmdline = "net use " + path + " /User:" + user + " " + pwd;

            return cmdline;
        }

        /// <summary>
        /// Mount network folder and persist it.
        /// DOS Command Wrapper.
        /// Example: string path = "\\localhost\test";
        /// net_use_persist(path, "V", "editor","editor");
        /// </summary>
        /// <param name="path">network path as string - exactly like a path to a folder, i.e. "\\localhost\test"</param>
        /// <param name="driveletter">local drive to assign to ..like 's' or 'v' or 'd' etc</param>
        /// <param name="user">username</param>
        /// <param name="pwd">password</param>
        /// <returns>string representing DOS command line</returns>
        public static string net_use_persist(string path, string driveletter, string user, string pwd)
        {
            // driveletter is given without a colon. Example:
            // (@"\\localhost\test","V","editor","editor") gives "net use V: \\localhost\test
            // /User:editor editor /PERSISTENT:YES".
            string cmdline = "net use " + driveletter + ": " + path + " /User:" + user + " " + pwd + " /PERSISTENT:YES";

            return cmdline;
        }

        /// <summary>
        /// Unmount network folder.
        /// DOS Command Wrapper.
        /// Example: string path = "\\localhost\test";
        /// net_delete(path);
        /// </summary>
        /// <param name="path">folder path as string - exactly like a path to a folder, i.e. "\\localhost\test"</param>
        /// <returns>string representing DOS command line</returns>
        public static string net_delete(string path)
        {
            // path must be written the same way as when it was mounted; a share mounted to a drive
            // letter is removed with net_delete_persist.
            string cmdline = "net use /delete " + path;

            return cmdline;
        }

        /// <summary>
        /// Unmount persisted network folder.
        /// DOS Command Wrapper.
        /// Example: net_delete_persist("V");
        /// </summary>
        /// <param name="driveletter">drive where folder to be unmounted is to be found</param>
        /// <returns>string representing DOS command line</returns>
        public static string net_delete_persist(string driveletter)
        {
            // Example: "V" gives "net use /delete V:".
            string cmdline = "net use /delete " + driveletter + ":";

            return cmdline;
        }

        /// <summary>
        /// PStools spesific commands.
        /// </summary>
        public static class PSTools
        {
            /// <summary>
            /// Windows PSTools - psexec command wrapper.
            /// psexec \\computer -u ABC -p PWD -c -f -e -d -i /accepteula "c:\test.bat"
            /// psexec \\computer -u ABC -p PWD -d -e -i /accepteula  "c:\file.txt"
            /// </summary>
            /// <param name="computer">running on localhost if no computer is specified</param>
            /// <param name="file">can be a bat/cmd file or anything else..if bat/cmd is specified, -c -f is passed as well.</param>
            /// <param name="user">username</param>
            /// <param name="pwd">password</param>
            /// <param name="interactive">Let PSExec interact with the desktop. Default is to create a separate desktop session for the process being executed.</param>
            /// <returns>string representing DOS command line</returns>
            public static string ps_exec(string computer, string file, string user, string pwd, bool interactive)
            {
                // The trailing space keeps "/accepteula" apart from the flags before it.
                string interactive_cmd = "";
                if(interactive)
                    interactive_cmd = "-i ";

                // to normal
                if (file.ToLower().EndsWith(".bat") || file.ToLower().EndsWith(".cmd"))
                {
                    // The test is a case-insensitive match on the file's extension. -c and -f copy
                    // the file to the remote computer, replacing any copy already there.
                    return "psexec.exe" + " " + // build up the sucker
                           @"\\" + computer +  // build up the sucker a bit more
                           " -u " + user +     // build up the sucker just a bit more
                           " -p " + pwd +      // build up the sucker the rest of the way
                           " -c -f -e -d " +
                           interactive_cmd +
                           "/accepteula" + " " +
                           "\"" + file + "\""
                        ;
                }
                else
                {
                    // No -c here, so the file must already exist at this path on the remote
                    // computer. -d returns at once without waiting for the process.
                    return "psexec.exe" + " " + // build up the sucker
                           @"\\" + computer +  // build up the sucker a bit more
                           " -u " + user +     // build up the sucker just a bit more
                           " -p " + pwd +      // build up the sucker the rest of the way
                           " -d -e " +
                           interactive_cmd +
                           "/accepteula" + " " +
                           "\"" + file + "\""
                        ;
                }
            }
        }
    }
}
