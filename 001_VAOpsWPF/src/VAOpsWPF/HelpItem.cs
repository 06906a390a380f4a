/*
 * Adapts a WPF input element to HtmlHelpItem so help can follow it. Its focus events are forwarded
 * to the base OnGotKeyboardFocus and OnLostKeyboardFocus. The help file name, focus visibility and
 * mouse hover state are reported from the element. Cleanup unsubscribes and drops the target;
 * afterwards every property reports false or null.
 */
using System.Windows;
using System.Windows.Input;
using VAOpsWinNet;

namespace VAOpsWPF
{
    public class HelpItem : HtmlHelpItem
    {
        string m_file_name;
        IInputElement m_target;

        public HelpItem(IInputElement ctl, string helpFile)
        {
            m_target = ctl;
            m_file_name = helpFile;
            m_target.GotKeyboardFocus += new KeyboardFocusChangedEventHandler(TargetGotKeyboardFocus);
            m_target.LostKeyboardFocus += new KeyboardFocusChangedEventHandler(TargetLostKeyboardFocus);
        }

        protected internal override void Cleanup()
        {
            if (m_target != null)
            {
                // A new delegate removes the earlier one because delegate equality compares the
                // target object and the method.
                m_target.GotKeyboardFocus -= new KeyboardFocusChangedEventHandler(TargetGotKeyboardFocus);
                m_target.LostKeyboardFocus -= new KeyboardFocusChangedEventHandler(TargetLostKeyboardFocus);
                m_target = null;
            }
            // Own subscriptions are released before the base cleanup runs.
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
                // Keyboard focus alone is not enough; the last input must also have come from the
                // keyboard. VaOpsPage sets that device to the mouse on clicks, so focus given by a
                // click reports false.
                return m_target != null &&
                        Keyboard.FocusedElement == m_target &&  
                        InputManager.Current.MostRecentInputDevice is KeyboardDevice;
            }
        }

        public override bool IsMouseOver
        {
            get { return m_target != null && m_target.IsMouseOver; }
        }

        public override object Target
        {
            get { return m_target; }
        }

        void TargetGotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            OnGotKeyboardFocus(sender, e);
        }

        void TargetLostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            OnLostKeyboardFocus(sender, e);
        }
    }
}
