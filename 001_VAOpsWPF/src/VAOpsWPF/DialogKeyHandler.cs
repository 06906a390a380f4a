/*
 * Decides whether the WPF element that has keyboard focus wants Enter or Escape for itself instead
 * of leaving the key to the host dialog. WantProcessKey raises a bubbling routed event on the
 * focused element. Class handlers registered in the static constructor mark it handled in three
 * cases: a ComboBox or DatePicker whose drop-down is open and the key is Return or Escape, or a
 * Hyperlink receiving Return. The Handled flag becomes the answer. DetachChildren walks an element
 * tree and calls RemoveHandlerFrom on each ComboBox, DatePicker and Hyperlink it finds.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;

namespace VAOpsWPF
{
    class DialogKeyHandler
    {
        #region DialogKeyPendingEvent

        /// <summary>
        /// Bubbling, so a handler on the focused element or on any of its ancestors sees the event
        /// raised by WantProcessKey.
        /// </summary>
        public static readonly RoutedEvent DialogKeyPendingEvent = EventManager.RegisterRoutedEvent(
            "DialogKeyPending",
            RoutingStrategy.Bubble,
            typeof(EventHandler<DialogKeyEventArgs>),
            typeof(DialogKeyHandler));

        /// <summary>
        /// Carries the pending key so handlers can choose which keys to claim.
        /// </summary>
        internal class DialogKeyEventArgs : RoutedEventArgs
        {
            public Key Key { get; private set; }
            internal DialogKeyEventArgs(RoutedEvent evt, Key key)
                : base(evt)
            {
                Key = key;
            }
        }

        #endregion

        /// <summary>
        /// Class handlers apply to every instance of the type and its subclasses. The static
        /// constructor runs before the first use of the class, so they are in place before
        /// WantProcessKey raises the event.
        /// </summary>
        static DialogKeyHandler()
        {
            // add [Enter] key handler for ComboBox
            RegisterHandler(typeof(ComboBox), new EventHandler<DialogKeyEventArgs>(HandleComboBoxDialogKey));
            // add [Enter] key handler for DatePicker
            RegisterHandler(typeof(DatePicker), new EventHandler<DialogKeyEventArgs>(HandleDatePickerDialogKey));
            // add [Enter] key handler for Hyperlink
            RegisterHandler(typeof(Hyperlink), new EventHandler<DialogKeyEventArgs>(HandleHyperlinkDialogKey));
        }

        /// <summary>
        /// Visits both the logical and the visual tree under elm. The delegate returns false so the
        /// walk never stops early.
        /// </summary>
        public static void DetachChildren(DependencyObject elm)
        {
            InputHandler.ForeachChildOfType<DependencyObject>(elm,
                delegate(DependencyObject child)
                {
                    ComboBox cb = child as ComboBox;
                    if (cb != null)
                        RemoveHandlerFrom(cb);
                    else if (child is DatePicker)
                        RemoveHandlerFrom((DatePicker)child);
                    else if (child is Hyperlink)
                        RemoveHandlerFrom((Hyperlink)child);
                    return false;
                });
        }
    

        /// <summary>
        /// Class-level registration for all instances of type, unlike AddHandler, which attaches to
        /// a single element.
        /// </summary>
        public static void RegisterHandler(Type type, EventHandler<DialogKeyEventArgs> eh)
        {
            EventManager.RegisterClassHandler(type, DialogKeyPendingEvent, eh);
        }

        public static void AddHandler(UIElement elm, EventHandler<DialogKeyEventArgs> eh)
        {
            elm.AddHandler(DialogKeyPendingEvent, eh);
        }

        public static void RemoveHandler(UIElement elm, EventHandler<DialogKeyEventArgs> eh)
        {
            elm.RemoveHandler(DialogKeyPendingEvent, eh);
        }

        public static void RemoveHandlerFrom(ComboBox elm)
        {
            elm.RemoveHandler(DialogKeyPendingEvent, new EventHandler<DialogKeyEventArgs>(HandleComboBoxDialogKey));
        }

        public static void RemoveHandlerFrom(DatePicker elm)
        {
            elm.RemoveHandler(DialogKeyPendingEvent, new EventHandler<DialogKeyEventArgs>(HandleDatePickerDialogKey));
        }

        public static void RemoveHandlerFrom(Hyperlink elm)
        {
            elm.RemoveHandler(DialogKeyPendingEvent, new EventHandler<DialogKeyEventArgs>(HandleHyperlinkDialogKey));
        }

        private static void HandleComboBoxDialogKey(object sender, DialogKeyEventArgs e)
        {
            ComboBox cb = (ComboBox)sender;
            // Any other key is left unhandled, so the dialog processes it as usual.
            if (!(e.Key == Key.Return || e.Key == Key.Escape))
                return;

            // With the drop-down closed, Enter and Escape stay with the dialog, for example to
            // trigger its default or cancel button.
            if (!cb.IsDropDownOpen)
                return;

            e.Handled = true;
        }

        private static void HandleDatePickerDialogKey(object sender, DialogKeyEventArgs e)
        {
            DatePicker dp = (DatePicker)sender;
            if (!(e.Key == Key.Return || e.Key == Key.Escape))
                return;

            if (!dp.IsDropDownOpen)
                return;

            e.Handled = true;
        }

        /// <summary>
        /// Only Return is claimed here; Escape on a focused Hyperlink still goes to the dialog.
        /// </summary>
        private static void HandleHyperlinkDialogKey(object sender, DialogKeyEventArgs e)
        {
            if (e.Key != Key.Return)
                return;

            e.Handled = true;
        }

        /// <summary>
        /// Returns false when no element has WPF keyboard focus. Example: Return while a ComboBox
        /// drop-down is open runs HandleComboBoxDialogKey, so Handled is true and this returns
        /// true.
        /// </summary>
        internal static bool WantProcessKey(Key key)
        {
            IInputElement focused_elm = Keyboard.FocusedElement;
            if (focused_elm != null)
            {
                DialogKeyEventArgs evt = new DialogKeyEventArgs(DialogKeyPendingEvent, key);
                focused_elm.RaiseEvent(evt);
                return evt.Handled;
            }
            return false;
        }
    }
}
