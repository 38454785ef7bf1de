/* 替身：Windows 的 user32.dll。Mono 在 Linux 上没有它，P/Invoke 在“请稍候”窗口的线程上
 * 抛出的异常会结束进程。这里只给出 003 调用的两个函数：X11 下窗口由 Mono 的 WinForms 自己
 * 管理，这两个函数不做事，按成功返回。构建时编译为 libuser32.so，放在程序旁。 */

/* 显示窗口（异步） */
int ShowWindowAsync(void *hWnd, int nCmdShow)
{
    return hWnd != 0;
}

/* 把窗口放到前端 */
int SetForegroundWindow(void *hWnd)
{
    return hWnd != 0;
}
