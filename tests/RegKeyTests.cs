using System;
using Xunit;
using Yaulw.Registry;

public class RegKeyTests
{
    [Fact]
    public void WritesAndReadsValues()
    {
        string subKey = "YaulwTests" + Guid.NewGuid().ToString("N");
        try
        {
            Assert.True(RegKey.SetKey(subKey, "Count", 42));
            Assert.True(RegKey.SetKey(subKey, "Big", 5000000000L));
            Assert.True(RegKey.SetKey(subKey, "Name", "abc"));
            Assert.True(RegKey.SetKey(subKey, "Digits", "120"));
            Assert.True(RegKey.SetKey(subKey, "Bytes", new byte[] { 7, 0, 255 }));

            Assert.Equal(42, RegKey.GetKey(subKey, "Count", 0));
            Assert.Equal(5000000000L, RegKey.GetKey(subKey, "Big", 0L));
            Assert.Equal("abc", RegKey.GetKey(subKey, "Name", ""));
            // Without a default, a digit string comes back as one byte per digit: "120" gives 1,
            // 2, 0.
            Assert.Equal(new byte[] { 1, 2, 0 }, RegKey.GetKey(subKey, "Digits"));
            Assert.Equal(new byte[] { 7, 0, 255 }, RegKey.GetKey(subKey, "Bytes"));
            Assert.Equal(42, RegKey.GetKey(HKEYRoot.CurrentUser, @"Software\" + subKey, "Count", 0));

            // text that does not convert, a missing value and a missing key give the default
            Assert.Equal(-1, RegKey.GetKey(subKey, "Name", -1));
            // "abc" has no digits to convert, so the untyped read gives null.
            Assert.Null(RegKey.GetKey(subKey, "Name"));
            Assert.Equal(-1, RegKey.GetKey(subKey, "Missing", -1));
            Assert.Equal("none", RegKey.GetKey(subKey + "Missing", "Name", "none"));

            Assert.True(RegKey.DeleteKey(subKey, "Count"));
            // After the value is deleted, the typed read returns the default.
            Assert.Equal(0, RegKey.GetKey(subKey, "Count", 0));
        }
        finally
        {
            // Passing false means no exception is thrown if the subkey is already gone.
            Microsoft.Win32.Registry.CurrentUser.DeleteSubKeyTree(@"Software\" + subKey, false);
        }
    }
}
