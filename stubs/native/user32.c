/*
 * Stand-in for the Windows host's user32.dll, so that Yaulw runs under Mono on Linux.
 * It exports only the calls that the library makes on this machine: the desktop window is one
 * fixed handle, a hook gets an id and is never called, and there are no top-level windows.
 */
typedef int (*HookProc)(int code, void *wParam, void *lParam);
typedef int (*EnumWindowsProc)(void *hWnd, void *lParam);

static int last_hook_id = 0;

void *GetDesktopWindow(void)
{
    return (void *)0x10010;
}

int SetWindowsHookEx(int idHook, HookProc lpfn, void *hMod, int dwThreadId)
{
    return ++last_hook_id;
}

int UnhookWindowsHookEx(int idHook)
{
    return 1;
}

int EnumWindows(EnumWindowsProc lpEnumFunc, void *lParam)
{
    return 1;
}
