/*
 * Checks the exact command strings built for net use mappings and psexec runs.
 */
using Xunit;
using Yaulw.Other;

public class CMDcommandsTests
{
    [Fact]
    public void BuildsNetUseCommands()
    {
        Assert.Equal(@"net use \\localhost\test /User:editor pwd", CMDcommands.net_use(@"\\localhost\test", "editor", "pwd"));
        // The persistent form puts the drive letter and colon first and appends /PERSISTENT:YES.
        Assert.Equal(@"net use V: \\localhost\test /User:editor pwd /PERSISTENT:YES", CMDcommands.net_use_persist(@"\\localhost\test", "V", "editor", "pwd"));
        Assert.Equal(@"net use /delete \\localhost\test", CMDcommands.net_delete(@"\\localhost\test"));
        Assert.Equal("net use /delete V:", CMDcommands.net_delete_persist("V"));
    }

    [Fact]
    public void PsExecCopiesOnlyScripts()
    {
        // With true and a .BAT file the command gains -c -f and -i; with false and a .txt file
        // those are absent and -d comes before -e.
        Assert.Equal(@"psexec.exe \\pc -u me -p pw -c -f -e -d -i /accepteula ""c:\run.BAT""", CMDcommands.PSTools.ps_exec("pc", @"c:\run.BAT", "me", "pw", true));
        Assert.Equal(@"psexec.exe \\pc -u me -p pw -d -e /accepteula ""c:\a.txt""", CMDcommands.PSTools.ps_exec("pc", @"c:\a.txt", "me", "pw", false));
    }
}
