/*
 * Declares a contract with methods to begin and end a hook and return an IntPtr handle.
 */
using System;
namespace VAOpsWinNet
{
    public interface INativeWindowHook
    {
        void BeginHook();

        IntPtr GetHandle();

        void EndHook();
    }
}
