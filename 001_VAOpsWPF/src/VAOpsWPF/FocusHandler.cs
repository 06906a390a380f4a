/*
 * Keeps WPF keyboard focus inside a hosted element in step with the native focus of its host
 * window. Routed focus handlers remember the last element inside m_child that got focus. OnMessage
 * reacts to the host window's messages: WM_SETFOCUS restores that element, WM_KILLFOCUS clears WPF
 * focus, and WM_DESTROY runs Cleanup. m_has_native_focus is shared between OnMessage and
 * OnLostKeyboardFocus, so lost WPF focus is put back only while the host window holds native
 * focus. The static GetNextFocusElement finds the neighbouring native tab item and is also used by
 * KeyboardInputSite and VaOpsPage.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using VAOpsWinNet;

namespace VAOpsWPF
{
    class FocusHandler : IMessageHandler
    {
        UIElement m_child;
        /// <summary>
        /// Last element inside m_child that had keyboard focus; null until the first focus arrives
        /// inside it.
        /// </summary>
        IInputElement m_last_focus;
        /// <summary>
        /// Kept so Cleanup can remove exactly the delegate instances that were added.
        /// </summary>
        KeyboardFocusChangedEventHandler m_got_focus_eh;
        KeyboardFocusChangedEventHandler m_lost_focus_eh;
        /// <summary>
        /// True between WM_SETFOCUS and WM_KILLFOCUS on the host window.
        /// </summary>
        bool m_has_native_focus;

        public FocusHandler(UIElement ctl)
        {
            m_child = ctl;
            m_got_focus_eh = new KeyboardFocusChangedEventHandler(OnGotKeyboardFocus);
            m_lost_focus_eh = new KeyboardFocusChangedEventHandler(OnLostKeyboardFocus);
            
            // handledEventsToo is true, so focus changes are recorded even when a control marks
            // the event handled.
            m_child.AddHandler(UIElement.GotKeyboardFocusEvent, m_got_focus_eh,  /* handledEventToo = */ true);
            m_child.AddHandler(UIElement.LostKeyboardFocusEvent, m_lost_focus_eh, /* handledEventToo = */ true);
        }

        /// <summary>
        /// Nulls every field it releases, so a second call does nothing.
        /// </summary>
        internal void Cleanup()
        {
            if ( m_child != null )
            {
                if (m_got_focus_eh != null)
                {
                    m_child.RemoveHandler(UIElement.GotKeyboardFocusEvent, m_got_focus_eh);
                    m_got_focus_eh = null;
                }
                if (m_lost_focus_eh != null)
                {
                    m_child.RemoveHandler(UIElement.LostKeyboardFocusEvent, m_lost_focus_eh);
                    m_lost_focus_eh = null;
                }
                m_child = null;
            }
            if (m_last_focus != null)
            {
                m_last_focus = null;
            }
        }

        internal static IntPtr GetNextFocusElement(IntPtr handle, bool forward)
        {
            // Returns IntPtr.Zero when the window has no parent to search for tab items.
            IntPtr parent = NativeMethods.GetAncestor(handle, NativeMethods.GA_PARENT);
            if (parent != IntPtr.Zero)
            {
                // The flag passed to GetNextDlgTabItem means "previous", hence the negation.
                return NativeMethods.GetNextDlgTabItem(parent, handle, forward == false);
            }
            return IntPtr.Zero;
        }

        /// <summary>
        /// True when the focused element is m_child itself or one of its descendants. A focused
        /// element that is not a DependencyObject counts as outside.
        /// </summary>
        bool IsWPFFocusWithin
        {
            get
            {
                if (Keyboard.FocusedElement == null)
                    return false;

                if (!(Keyboard.FocusedElement is DependencyObject))
                    return false;

                return  m_child == Keyboard.FocusedElement || m_child.IsAncestorOf(Keyboard.FocusedElement as DependencyObject);
            }
        }

        void OnGotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            // Focus landing outside m_child leaves the remembered element unchanged.
            if (IsWPFFocusWithin)
            {
                m_last_focus = Keyboard.FocusedElement;
            }
        }

        void OnLostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            // NewFocus null means WPF focus went nowhere. It is restored only while the host
            // window has native focus, so WPF focus is not reasserted after native focus has moved
            // elsewhere.
            if (e.NewFocus == null && m_has_native_focus && m_last_focus != null)
            {
                Keyboard.Focus(m_last_focus);
            }
        }

        public IntPtr OnMessage(IntPtr hWnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            const int WM_DESTROY    = 0x0002;
            const int WM_SETFOCUS   = 0x0007;
            const int WM_KILLFOCUS  = 0x0008;
            if (msg == WM_DESTROY)
            {
                Cleanup();
            }
            else if (msg == WM_SETFOCUS)
            {
                m_has_native_focus = true;
                if (m_last_focus != null)
                {
                    Keyboard.Focus(m_last_focus);
                }
            }
            else if (msg == WM_KILLFOCUS)
            {
                // Cleared before ClearFocus below. ClearFocus raises LostKeyboardFocus with
                // NewFocus null, and OnLostKeyboardFocus must then see false and not refocus the
                // element.
                m_has_native_focus = false;
                if (IsWPFFocusWithin)
                {
                    Keyboard.ClearFocus();
                }
            }            
            // Never sets handled, so every message continues to other processing.
            return IntPtr.Zero;
        }
    }
}
