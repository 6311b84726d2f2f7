using System.Runtime.InteropServices;

namespace Yaulw.Win32
{
    public static class uxDwm
    {
        // C#用AeroGlassの利用
        [DllImport("dwmapi.dll")]
        public static extern int DwmIsCompositionEnabled(ref bool pfEnabled);

        // Check "Use visual stlyes on controls and windows" is enabled
        [DllImport("uxTheme.dll")]
        public static extern bool IsAppThemed();
    }
}
