using System;
namespace VAOpsWinNet
{
    /// <summary>
    /// Receives the messages of a hooked page window; the signature matches an HwndSourceHook.
    /// </summary>
    public interface IMessageHandler
    {
        IntPtr OnMessage(IntPtr hWnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled);
    }
}
