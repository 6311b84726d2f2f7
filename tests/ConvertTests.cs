/*
 * Checks string-to-byte encoding: é becomes two bytes in UTF-8 and '?' (0x3F) in ASCII, and empty
 * or null input gives null.
 */
using Xunit;
using Yaulw.Tools;

public class ConvertTests
{
    [Fact]
    public void EncodesStringsToBytes()
    {
        Assert.Equal(new byte[] { 0x61, 0xC3, 0xA9 }, Convert.StrToByteArrayUTF("aé"));
        Assert.Equal(new byte[] { 0x61, 0x3F }, Convert.StrToByteArrayAscii("aé"));
        Assert.Null(Convert.StrToByteArrayUTF(""));
        Assert.Null(Convert.StrToByteArrayAscii(null));
    }
}
