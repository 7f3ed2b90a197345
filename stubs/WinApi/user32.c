/* Stand-in for Windows' user32 where the build is not on Windows: SetForegroundWindow for
   zClassAPI.zSetFocus, with no window manager behind it: true for a non-zero handle, false for none. */
int SetForegroundWindow(void *hWnd)
{
    return hWnd != 0;
}
