/*
 * Writes two lines to a temp .bat file named after the process and checks the bytes written.
 */
using System.IO;
using Xunit;
using Yaulw.File;

public class FileWriterTests
{
    [Fact]
    public void AppendsUtf8LinesToATempFile()
    {
        FileWriter file = new FileWriter("", "bat", "", true);
        Assert.Equal(Path.GetTempPath(), Path.GetDirectoryName(file.FileNameNPath) + Path.DirectorySeparatorChar);
        Assert.EndsWith(".bat", file.FileNameNPath);

        // Deleting first makes appending start from an empty file.
        file.DeleteFile();
        file.WriteLineUTF8("echo é");
        file.WriteLineUTF8("exit");
        // GetString keeps a byte order mark as a character, so this match also shows that none was
        // written.
        Assert.Equal("echo é\nexit\n".Replace("\n", System.Environment.NewLine), System.Text.Encoding.UTF8.GetString(File.ReadAllBytes(file.FileNameNPath)));

        file.DeleteFile();
        Assert.False(File.Exists(file.FileNameNPath));
    }
}
