using System;
namespace VAOpsWinNet
{
    /// <summary>
    /// A control with a context help file, shown by the dialog while the control has visible focus
    /// or the mouse.
    /// </summary>
    public abstract class HtmlHelpItem
    {
        internal VaOpsPageBase m_page;

        public abstract string FileName { get; }

        public abstract bool IsFocusVisible { get; }

        public abstract bool IsMouseOver { get; }

        public abstract object Target { get; }

        protected internal virtual void Cleanup()
        {
            m_page = null;
        }

        protected void OnGotKeyboardFocus(object sender, EventArgs e)
        {
            NotifyPage();
        }

        protected void OnLostKeyboardFocus(object sender, EventArgs e)
        {
            NotifyPage();
        }

        void NotifyPage()
        {
            if (m_page != null)
            {
                m_page.OnHelpItemChanged();
            }
        }
    }
}
