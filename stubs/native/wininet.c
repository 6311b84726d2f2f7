/*
 * Stand-in for the Windows host's wininet.dll, so that Yaulw runs under Mono on Linux:
 * the machine always reports a LAN connection.
 */
#define INTERNET_CONNECTION_LAN 0x02

int InternetGetConnectedState(int *flags, int reserved)
{
    *flags = INTERNET_CONNECTION_LAN;
    return 1;
}
