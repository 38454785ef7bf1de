/* 替身：Windows 的 user32.dll 在本机没有。008 的等待窗口线程调用 ShowWindowAsync 与
   SetForegroundWindow（Mono 下找不到入口会结束进程）。X11 下窗口由 Mono 的 WinForms 管理，
   这里只按 Windows 的约定作答：窗口句柄有效时返回非零。构建为 008 输出目录中的 libuser32.so。 */
int ShowWindowAsync(void *hWnd, int nCmdShow)
{
    return hWnd != 0;
}

int SetForegroundWindow(void *hWnd)
{
    return hWnd != 0;
}
