/*
 * Windows Forms variant of the page base. CreateContent builds the control through the abstract
 * CreateControl, creates its window handle and reparents it into the page window. ControlHook
 * subclasses a native window through NativeWindow and gives each message to the handler first. A
 * handled result is returned at once, except WM_DESTROY, which always releases the handle and
 * drops the handler before default processing. OnPageCleanup only drops the control reference
 * before the base cleanup.
 */
using System;
using VAOpsWinNet;
using System.Windows.Forms;

namespace VAOpsWinForms
{
    public abstract class VaOpsPage : VaOpsPageBase
    {
        #region Native Helper
        protected class ControlHook : NativeWindow, INativeWindowHook
        {
            private IntPtr m_hwnd;
            private IMessageHandler m_handler;

            internal ControlHook(IntPtr hWnd, IMessageHandler handler)
            {
                m_hwnd = hWnd;
                m_handler = handler;
            }

            public void BeginHook()
            {                
                // Subclasses the window, so its messages now pass through WndProc below.
                AssignHandle(m_hwnd);                
            }

            public void EndHook()
            {
                ReleaseHandle();
            }

            public IntPtr GetHandle()
            {
                return m_hwnd;
            }
            
            protected override void WndProc(ref System.Windows.Forms.Message m)
            {
                const int WM_DESTROY = 0x0002;
                if (m_handler != null)
                {
                    bool handled = false;
                    IntPtr res = m_handler.OnMessage( m.HWnd, m.Msg, m.WParam, m.LParam, ref handled);
                    // WM_DESTROY is never short-circuited, so the handle is always released and
                    // default destroy processing still runs.
                    if ( handled && m.Msg != WM_DESTROY )
                    {
                        m.Result = res;                    
                        return;
                    }
                }
                if ( m.Msg == WM_DESTROY )
                {
                    ReleaseHandle();
                    m_handler = null;
                }
                base.WndProc(ref m);
            }
        }

        #endregion

        #region abstract

        protected abstract Control CreateControl();

        protected override INativeWindowHook HookContent(IntPtr content)
        {
            return new ControlHook(content, this);
        }

        protected override IntPtr CreateContent(IntPtr parent)
        {
            m_ctl = CreateControl();
            // Creates the native handle so it exists before SetParent moves the window under
            // parent.
            m_ctl.CreateControl();
            NativeMethods.SetParent(m_ctl.Handle, parent);
            return m_ctl.Handle;
        }

        #endregion

        #region properties

        public void SetHelpForControl(Control ctl, string helpFile)
        {
            HtmlHelpItem item = new HelpItem(ctl, helpFile);
            AddHelpItem(item);
        }

        public override void OnPageCleanup(object sender, EventArgs args)
        {            
            // Only the reference is dropped; the control itself is not disposed here.
            m_ctl = null;             
            base.OnPageCleanup(sender, args);
        }

        private Control m_ctl;
        public Control Content { get { return m_ctl; } }

        #endregion
    }
}
