/*
 * Checks OSInfo flags and the supported range set by MinVersionSupported and MaxVersionSupported.
 * Those bounds are static, so finally sets them back to WIN_UNKNOWN and later tests don't inherit
 * a narrowed range.
 */
using Xunit;
using Yaulw.Other;

public class OSInfoTests
{
    [Fact]
    public void AnswersCompositionAndSupportedRange()
    {
        Assert.False(OSInfo.IsAero);
        // With the bounds as they stand before the test, the running OS counts as supported.
        Assert.True(OSInfo.IsSupportedOS);
        try
        {
            OSInfo.MinVersionSupported = OStype.WIN_2000;
            OSInfo.MaxVersionSupported = OSInfo.OS;
            Assert.True(OSInfo.IsSupportedOS);
            // Adds one to the current OStype value, so the lower bound lies above the running OS
            // and support is refused.
            OSInfo.MinVersionSupported = OSInfo.OS + 1;
            Assert.False(OSInfo.IsSupportedOS);
        }
        finally
        {
            OSInfo.MinVersionSupported = OStype.WIN_UNKNOWN;
            OSInfo.MaxVersionSupported = OStype.WIN_UNKNOWN;
        }
    }
}
