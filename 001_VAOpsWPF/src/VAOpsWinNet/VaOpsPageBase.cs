using System;
using System.Collections.Generic;

namespace VAOpsWinNet
{
    /// <summary>
    /// A managed options page inside the native options dialog. The dialog hands the page its named
    /// windows, creates it, forwards its events (activation, focus, access keys, apply, cleanup) and
    /// asks which help file to show, which it asks again when HelpChanged is raised.
    /// </summary>
    public abstract class VaOpsPageBase : IMessageHandler
    {
        IntPtr m_handle;
        INativeWindowHook m_hook;
        List<IMessageHandler> m_handlers = new List<IMessageHandler>();
        List<HtmlHelpItem> m_help_items = new List<HtmlHelpItem>();
        Dictionary<string, IntPtr> m_page_values = new Dictionary<string, IntPtr>();

        /// <summary>
        /// Raised when a help item's focus changed, so the help to show may have changed.
        /// </summary>
        public event EventHandler HelpChanged;

        #region abstract

        protected abstract IntPtr CreateContent(IntPtr parent);

        protected abstract INativeWindowHook HookContent(IntPtr content);

        #endregion

        #region dialog calls

        /// <summary>
        /// Creates the page content inside the dialog's page window and hooks its messages.
        /// Returns the content window.
        /// </summary>
        public IntPtr CreatePage(IntPtr parent)
        {
            m_handle = parent;
            IntPtr content = CreateContent(parent);
            if (content != IntPtr.Zero)
            {
                m_hook = HookContent(content);
                m_hook.BeginHook();
            }
            return content;
        }

        /// <summary>
        /// Names one of the dialog's windows for the page, such as "HtmlParent", its help pane.
        /// </summary>
        public void SetPageValue(string name, IntPtr value)
        {
            m_page_values[name] = value;
        }

        /// <summary>
        /// The help file of the item under the mouse, else of the one whose focus is visible; null
        /// when there is none.
        /// </summary>
        public string GetHelpFile()
        {
            foreach (HtmlHelpItem item in m_help_items)
            {
                if (item.IsMouseOver)
                    return item.FileName;
            }
            foreach (HtmlHelpItem item in m_help_items)
            {
                if (item.IsFocusVisible)
                    return item.FileName;
            }
            return null;
        }

        public virtual void OnPageActivated(object sender, EventArgs args)
        {
        }

        public virtual void OnBeforeKeyboardFocus(object sender, EventArgs args)
        {
        }

        /// <summary>
        /// IntPtr.Zero: the access key was not consumed.
        /// </summary>
        public virtual IntPtr OnPendingAccessKey(object sender, char accessKey)
        {
            return IntPtr.Zero;
        }

        public virtual void OnPageApply(object sender, EventArgs args)
        {
        }

        public virtual void OnPageCleanup(object sender, EventArgs args)
        {
            if (m_hook != null)
            {
                m_hook.EndHook();
                m_hook = null;
            }
            foreach (HtmlHelpItem item in m_help_items)
            {
                item.Cleanup();
            }
            m_help_items.Clear();
            m_handlers.Clear();
        }

        public virtual bool IsMouseCaptured()
        {
            return false;
        }

        #endregion

        #region messages

        /// <summary>
        /// Hands the message to each handler until one sets handled.
        /// </summary>
        public virtual IntPtr OnMessage(IntPtr hWnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            foreach (IMessageHandler handler in m_handlers)
            {
                IntPtr result = handler.OnMessage(hWnd, msg, wParam, lParam, ref handled);
                if (handled)
                    return result;
            }
            return IntPtr.Zero;
        }

        #endregion

        #region properties

        public IntPtr Handle { get { return m_handle; } }

        protected List<IMessageHandler> Handlers { get { return m_handlers; } }

        protected IntPtr GetPageValue(string name)
        {
            IntPtr value;
            return m_page_values.TryGetValue(name, out value) ? value : IntPtr.Zero;
        }

        protected void AddHelpItem(HtmlHelpItem item)
        {
            item.m_page = this;
            m_help_items.Add(item);
        }

        internal void OnHelpItemChanged()
        {
            EventHandler handler = HelpChanged;
            if (handler != null)
                handler(this, EventArgs.Empty);
        }

        #endregion
    }
}
