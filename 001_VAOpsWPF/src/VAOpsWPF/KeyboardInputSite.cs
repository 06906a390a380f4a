/*
 * Lets Tab navigation leave the hosted WPF content for the surrounding native dialog. When WPF
 * runs out of tab stops, OnNoMoreTabStops turns the traversal direction into forward or backward
 * and asks FocusHandler.GetNextFocusElement for the neighbouring dialog item. It sets native focus
 * to that item and returns true, or returns false when there is no item. Sink exposes the
 * HwndSource itself.
 */
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Interop;

namespace VAOpsWPF
{
    internal class KeyboardInputSite : IKeyboardInputSite
    {
        HwndSource _source;
        public KeyboardInputSite(HwndSource source)
        {
            _source = source;
        }

        // Will never be unregistered.
        public void Unregister()
        {
        }

        public bool OnNoMoreTabStops(TraversalRequest request)
        {
            // Directions not listed stay forward.
            bool forward = true;
            // A null request keeps the forward default.
            if (request != null)
            {
                switch (request.FocusNavigationDirection)
                {
                    case FocusNavigationDirection.Next:
                    case FocusNavigationDirection.Right:
                    case FocusNavigationDirection.Down:
                        forward = true;
                        break;
                    case FocusNavigationDirection.Previous:
                    case FocusNavigationDirection.Left:
                    case FocusNavigationDirection.Up:
                        forward = false;
                        break;
                }
            }

            // IntPtr.Zero means the window has no parent or no tab item was found.
            IntPtr next = FocusHandler.GetNextFocusElement(_source.Handle, forward);
            if (next == IntPtr.Zero)
                return false;

            VAOpsWinNet.NativeMethods.SetFocus(next);
            return true;
        }

        public IKeyboardInputSink Sink
        {
            get { return _source; }
        }
    }
}
