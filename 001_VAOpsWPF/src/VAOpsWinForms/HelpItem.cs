/*
 * Adapts a Windows Forms Control to HtmlHelpItem so help can follow it. GotFocus and LostFocus
 * feed the base focus handlers. IsFocusVisible asks the native window, via WM_QUERYUISTATE,
 * whether focus cues are hidden. IsMouseOver combines a client-rectangle test with the window
 * found under the cursor. Cleanup unsubscribes and drops the target, after which every property
 * reports false or null.
 */
using System.Windows.Forms;
using VAOpsWinNet;

namespace VAOpsWinForms
{    
    public class HelpItem : HtmlHelpItem
    {
        string m_file_name;
        Control m_target;

        public HelpItem(Control ctl, string helpFile)
        {
            m_target = ctl;
            m_file_name = helpFile;
            m_target.GotFocus += new System.EventHandler(OnGotKeyboardFocus);
            m_target.LostFocus += new System.EventHandler(OnLostKeyboardFocus);
        }

        protected internal override void Cleanup()
        {
            if (m_target != null)
            {
                // New delegates remove the earlier ones because delegate equality compares target
                // and method.
                m_target.GotFocus -= new System.EventHandler(OnGotKeyboardFocus);
                m_target.LostFocus -= new System.EventHandler(OnLostKeyboardFocus);
                m_target = null;
            }  
            base.Cleanup();
        }

        public override string FileName
        {
            get { return m_file_name; }
        }

        public override bool IsFocusVisible
        {
            get
            {
                // True only when the control has focus and the UISF_HIDEFOCUS bit is clear in the
                // WM_QUERYUISTATE reply.
                return m_target != null &&
                    m_target.Focused &&
                    (NativeMethods.SendMessage(m_target.Handle, 
                        NativeMethods.WM_QUERYUISTATE, 
                        System.IntPtr.Zero, 
                        System.IntPtr.Zero).ToInt32() & 
                        NativeMethods.UISF_HIDEFOCUS ) != NativeMethods.UISF_HIDEFOCUS ;
            }
        }

        public override bool IsMouseOver
        {
            get 
            {
                // A hidden control never counts as hovered.
                if (m_target != null && m_target.Visible)
                {
                    System.Drawing.Point p = m_target.PointToClient(Control.MousePosition);
                    if (m_target.ClientRectangle.Contains(p))
                    {
                        // The cursor may sit over another window overlapping the client area, so
                        // the window actually under the cursor is checked.
                        System.IntPtr target = NativeMethods.WindowFromPoint(Control.MousePosition);
                        if (m_target.Handle == target)
                            return true;
                        else
                        {
                            // Enabled target: true when the window under the cursor is one of its
                            // child windows. Disabled target: true when the target is a child of
                            // the window under the cursor.
                            if (m_target.Enabled)
                                return NativeMethods.IsChild(m_target.Handle, target);
                            return NativeMethods.IsChild(target, m_target.Handle);                            
                        }
                    }
                }
                return false;
            }
        }

        public override object Target
        {
            get { return m_target; }
        }
    }
}
