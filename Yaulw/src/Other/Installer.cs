using System;

using Yaulw.Process;

// IO
using Yaulw.File;
using System.IO;

namespace Yaulw.Other
{
    /// <summary>
    /// Convenient static methods, typically used in building an installer application.
    /// </summary>
    public static class Installer
    {
        /// <summary>
        /// This function runs a command line - you supplied as 'cmdline' - and returns its output.
        /// </summary>
        /// <param name="cmdline">command line to run</param>
        /// <returns>output of the command</returns>
        public static string RunCmdLine(string cmdline)
        {
            string strOutput = PStarter.RunDosCommand(cmdline);

            return strOutput;
        }
        

        /// <summary>
        /// CACLS {pathname} /t /e /g {username}:f
        /// 
        /// Task
        /// References CACLS applications executables to display or modify access control lists (ACLs) of files and folders.
        /// 
        /// Syntax
        /// CACLS filename [/T] [/E] [/C] [/G user:perm] [/R user [...]] [/P user:perm;[...]] [/D user [...]]
        ///
        /// filename - Required. Specifies the file for which you want to display or modify ACLs.To specify multiple files, use multiple filenames separated by spaces.
        /// /T - Changes ACLs of specified files in the current directory and all subdirectories.
        /// /E - Edits ACL instead of replacing it
        /// /C - Specifies that cacls should continue if access denied errors occur.
        /// /G user:perm - Grants specified user access rights. 
        /// Perm can be: R (Read), W (Write), F (Full control), C (Change(Write))
        /// /R user - Revokes specified user's access rights (only with /E)
        /// /P user:perm - Replaces specified user's access rights
        /// Perm can be: N (None), R (Read), W (Write), C (Change(Write)), F (Full control)
        /// /D user - Denys specified user access
        /// Examples
        /// CACLS %windir%\po*.exe /E /G DOMAIN\USER
        /// Allows the domain's USER to access and modify all the files in the root of the Windows directory
        /// that start with po and the .exe filename extension.
        ///
        /// CACLS MYFILE /T /E /G DOMAIN\USER:F
        /// Allows the domain's USER full permission to access and modify MYFILE in the current directory and all subdirectories.
        /// 
        /// CACLS MYFILE /T /E /R Everyone
        /// Revokes the access rights of the group named Everyone to access MYFILE in the current directory and all subdirectories.
        /// 
        /// CACLS d:\MyFolder /E /G Everybody:C
        /// Grants Change (Write) access for the file d:\MyFolder to Everybody
        /// </summary>
        /// <param name="FolderNPath">folder to grant permission on</param>
        /// <param name="UserOrGroup">user or group to grant full permission to</param>
        /// <returns>false if the folder doesn't exist or cacls reported invalid arguments</returns>
        public static bool GrantFullPermissionToFolderForUserOrGroup(string FolderNPath, string UserOrGroup)
        {
            bool ret;

            // A missing folder returns false and no command is run.
            if (Directory.Exists(FolderNPath))
            {
                // The folder is quoted, so spaces are fine there; UserOrGroup is not quoted.
                // Example: ("C:\My App","Users") gives cacls "C:\My App" /t /e /g Users:f. /t
                // covers subfolders, /e edits the ACL instead of replacing it, and f means full
                // control.
                string cmd = @"cacls """ + FolderNPath + @""" /t /e /g " + UserOrGroup + ":f";

                // Only the exact text "Invalid arguments." counts as failure; any other output,
                // including other error text, returns true.
                string output = RunCmdLine(cmd);

                // Invalid arguments.
                if (output.Contains("Invalid arguments."))
                    ret = false;
                else
                    ret = true;

            }
            else
                ret = false;

            return ret;
        }
    }
}
