/*
 * Stand-in for the Windows host's dwmapi.dll, so that Yaulw runs under Mono on Linux:
 * desktop composition is always off.
 */
#include <stdint.h>

int32_t DwmIsCompositionEnabled(int *pfEnabled)
{
    *pfEnabled = 0;
    return 0;
}
