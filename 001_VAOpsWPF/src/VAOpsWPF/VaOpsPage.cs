/*
 * Base class for pages whose content is a WPF element hosted in an HwndSource child window of the
 * page's native window. CreateContent builds the element, applies the system default font, sizes
 * the HwndSource to end where the "HtmlParent" window begins, and creates FocusHandler and
 * InputHandler. OnMessage claims keys through WM_GETDLGCODE, uses DialogKeyHandler for Enter and
 * Escape, and routes incoming focus to the first or last element by its source. A click marks the
 * mouse as the last input device and takes native focus. OnPageCleanup detaches handlers, disposes
 * the source and releases the helpers.
 */
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;
using System.Windows.Interop;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Controls.Primitives;
using VAOpsWinNet;

namespace VAOpsWPF
{
    public abstract class VaOpsPage : VaOpsPageBase
    {
        #region native helper

        /// <summary>
        /// Connects an IMessageHandler to an HwndSource through WPF message hooks, so the handler
        /// sees the window's messages.
        /// </summary>
        private class SourceHook : INativeWindowHook
        {
            private HwndSource m_source;
            private IMessageHandler m_handler;

            internal SourceHook(HwndSource source, IMessageHandler handler)
            {
                m_source = source;
                m_handler = handler;
            }

            public void BeginHook()
            {
                m_source.AddHook(new HwndSourceHook(m_handler.OnMessage));
            }

            public void EndHook()
            {
                // A new delegate for the same handler and method compares equal, so this removes
                // the hook added in BeginHook.
                m_source.RemoveHook(m_handler.OnMessage);
            }

            public IntPtr GetHandle()
            {
                return m_source.Handle;
            }
        }
        #endregion

        #region abstract
        protected abstract UIElement CreateUIElement();

        protected override INativeWindowHook HookContent(IntPtr content)
        {
            // Ignores content and hooks m_source, so it relies on CreateContent having set
            // m_source.
            return new SourceHook(m_source, this);
        }
        
        public override void OnPageActivated(object sender, EventArgs args)
        {
            base.OnPageActivated(sender, args);
        }

        public override void OnBeforeKeyboardFocus(object sender, EventArgs args)
        {
            // Marks the keyboard as the last input device before focus arrives, so
            // HelpItem.IsFocusVisible reports visible focus.
            InputHandler.SetMostRecentInputDevice(Keyboard.PrimaryDevice);            
            base.OnBeforeKeyboardFocus(sender, args);
        }

        public override IntPtr OnPendingAccessKey(object sender, char accessKey)
        {
            if (m_input_handler != null && m_input_handler.OnAccessKey(accessKey))
            {
                // A non-zero result reports that the access key was consumed; otherwise the base
                // class handles it.
                return new IntPtr(1);
            }
            return base.OnPendingAccessKey(sender, accessKey);
        }

        public override IntPtr OnMessage(IntPtr hWnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            const int WM_GETDLGCODE = 0x0087;
            const int WM_SETFOCUS   = 0x0007;
            const int WM_LBUTTONDOWN = 0x0201;

            const int DLGC_WANTARROWS = 0x0001;
            const int DLGC_WANTTAB = 0x0002;
            const int DLGC_WANTCHARS = 0x0080;
            const int DLGC_WANTMESSAGE = 0x0004;
                        
            if (msg == WM_GETDLGCODE)
            {
                handled = true;
                // wParam is taken as the virtual-key code of the pending key.
                Key key = KeyInterop.KeyFromVirtualKey(wParam.ToInt32());
                    int def_flags = DLGC_WANTCHARS | DLGC_WANTARROWS | DLGC_WANTTAB;
                    // Example: Return with an open ComboBox drop-down gives 0x80|0x01|0x02|0x04 =
                    // 0x87. Without DLGC_WANTMESSAGE, the Win32 dialog manager would act on the
                    // key itself.
                    if (DialogKeyHandler.WantProcessKey(key))
                    {
                        def_flags |= DLGC_WANTMESSAGE;
                    }

                    return new IntPtr(def_flags);
            }
            else if ( msg == WM_SETFOCUS)
            {
                // For WM_SETFOCUS, wParam is the window that just lost focus. If it is neither
                // neighbour, no TabInto happens and WPF focus is left to other handlers.
                IKeyboardInputSink sink = m_source;
                // next is the tab item after this window and prev the one before.
                IntPtr next = FocusHandler.GetNextFocusElement(m_source.Handle, true);
                IntPtr prev = FocusHandler.GetNextFocusElement(m_source.Handle, false);
                // Focus arrived from the preceding item, meaning Tab, so focus enters at the first
                // element. Focus from the item that follows, meaning Shift+Tab, enters at the last.
                if ( prev == wParam )
                {
                    sink.TabInto(new TraversalRequest(FocusNavigationDirection.First));
                }
                else if ( next == wParam )  
                {
                    sink.TabInto(new TraversalRequest(FocusNavigationDirection.Last));
                }
            }
            else if (msg == WM_LBUTTONDOWN )
            {
                // Marks the mouse as the last input device so click-given focus does not show as
                // keyboard focus. SetFocus then gives the hosted window native focus; the message
                // is not marked handled.
                InputHandler.SetMostRecentInputDevice(Mouse.PrimaryDevice);
                // move focus
                NativeMethods.SetFocus(m_source.Handle);
            }
            return base.OnMessage(hWnd, msg, wParam, lParam, ref handled);
        }

        /// <summary>
        /// Makes each CheckBox box square by scaling its first Border horizontally by height/width.
        /// Example: 13 high and 15 wide gives scale 13/15 ≈ 0.87, so it draws 13 wide. The inner
        /// delegate returns true to stop after that Border, and the outer one returns false to
        /// visit every CheckBox.
        /// </summary>
        protected static void NormalizeCheckboxSize(HwndSource source)
        {
            InputHandler.ForeachChildOfType<CheckBox>(source.RootVisual, delegate(CheckBox cb)
            {
                InputHandler.ForeachChildOfType<Border>(cb, delegate(Border b)
                {
                    ScaleTransform transform = new ScaleTransform(b.ActualHeight / b.ActualWidth, 1.0);
                    b.RenderTransform = transform;
                    return true;
                });
                return false;
            });
        }

        protected static void FixToggleButtonVerticalAlighnment(HwndSource source)
        {
            InputHandler.ForeachChildOfType<ToggleButton>(source.RootVisual, delegate(ToggleButton cb)
            {
                // Content that is not already a Label is moved into a new Label so its alignment,
                // margin and padding can be controlled.
                if (cb is CheckBox || cb is RadioButton)
			    {
                    Label lbl = null;
                    if (cb.Content is Label)
                        lbl = cb.Content as Label;
                    else
                    {
                        lbl = new Label();
                        object content = cb.Content;
                        cb.Content = lbl;
                        lbl.Content = content;
                    }
                        
                    if ( lbl != null )
                    {
                        lbl.VerticalContentAlignment = VerticalAlignment.Center;
                        lbl.HorizontalAlignment = HorizontalAlignment.Left;
                        // The height fills the button minus its vertical padding, with content
                        // centred. Example: ActualHeight 20 with padding 2 and 2 gives 16.
                        lbl.Height = (cb.ActualHeight - cb.Padding.Top - cb.Padding.Bottom);
                        lbl.Margin = new Thickness(0);
                        lbl.Padding = new Thickness(0);
                    }
                }
                return false;
            });
        }

        /// <summary>
        /// Virtual so subclasses can change the parameters or the source type; sourceParams is
        /// passed by ref.
        /// </summary>
        protected virtual HwndSource CreateHwndSource(ref HwndSourceParameters sourceParams)
        {
            return new HwndSource(sourceParams);
        }

        /// <summary>
        /// Runs after RootVisual is set, so the tree walks find the page's controls.
        /// </summary>
        protected virtual void OnHwndSourceInitialized(HwndSource source)
        {            
            NormalizeCheckboxSize(source);
            FixToggleButtonVerticalAlighnment(source);
        }

        protected virtual void ApplyDefaultFont(UIElement ctl)
        {
            System.Drawing.Font font = System.Drawing.SystemFonts.DefaultFont;
            FontFamily family = new FontFamily(font.FontFamily.Name);
            // Points converted to WPF device-independent pixels at 96 per inch. Example: 8.25 pt ×
            // 96 / 72 = 11.
            double size = (font.SizeInPoints * 96) / 72;
            FontWeight weight = font.Bold ? FontWeights.Bold : FontWeights.Normal;
            FontStyle style = font.Italic ? FontStyles.Italic : FontStyles.Normal;
            
            TextBlock.SetFontFamily(ctl, family);
            TextBlock.SetFontSize(ctl, size);
            TextBlock.SetFontWeight(ctl, weight);
            TextBlock.SetFontStyle(ctl, style);            

            TextElement.SetFontFamily(ctl, family);
            TextElement.SetFontSize(ctl, size);
            TextElement.SetFontWeight(ctl, weight);
            TextElement.SetFontStyle(ctl, style);

            // use GDI-compatible text metrics
            TextOptions.SetTextFormattingMode(ctl, TextFormattingMode.Display);
        }

        protected virtual Visual CreateRootVisual(UIElement elm)
        {
            // AdornerDecorator provides the adorner layer that WPF adorners need above the
            // element.
            AdornerDecorator root = new AdornerDecorator() { Child = elm };
            return root;
        }

        protected override IntPtr CreateContent(IntPtr parent)
        {            
            IntPtr wnd = GetPageValue("HtmlParent");
            m_ctl = CreateUIElement();
            // A null element means no content; IntPtr.Zero is returned and nothing else is
            // created.
            if (m_ctl == null)
                return IntPtr.Zero;

            ApplyDefaultFont(m_ctl);

            NativeMethods.RECT rect;
            NativeMethods.GetClientRect(Handle, out rect);

            // calculate rectangle height
            NativeMethods.RECT wndRect;
            // The HtmlParent window's top-left corner is converted into page client coordinates
            // and becomes the bottom edge. The WPF area ends where that window begins, for example
            // at client y 300.
            NativeMethods.GetWindowRect(wnd, out wndRect);            

            NativeMethods.POINT location = new NativeMethods.POINT(wndRect.X, wndRect.Y);
            NativeMethods.ScreenToClient(Handle, ref location);            
            rect.Bottom = location.Y;

            HwndSourceParameters sourceParams = new HwndSourceParameters("HwndSource");
            sourceParams.PositionX = 0;
            sourceParams.PositionY = 0;
            sourceParams.Width = rect.Width;
            sourceParams.Height = rect.Height;
            sourceParams.ParentWindow = Handle;
            // WPF focus is not restored by the HwndSource itself; FocusHandler restores it on
            // WM_SETFOCUS.
            sourceParams.RestoreFocusMode = RestoreFocusMode.None;
            sourceParams.WindowStyle = unchecked((int)(NativeMethods.WS_VISIBLE | NativeMethods.WS_CHILD));
                
            m_source = CreateHwndSource(ref sourceParams);
            m_source.CompositionTarget.BackgroundColor = SystemColors.ControlColor;

            // set input interface
            ((IKeyboardInputSink)m_source).KeyboardInputSite = new KeyboardInputSite(m_source);

            // set the root visual
            m_source.RootVisual = CreateRootVisual(m_ctl);

            // Created after RootVisual is set, because InputHandler counts the access keys already
            // in the tree.
            m_focus_handler = new FocusHandler(m_ctl);
            m_input_handler = new InputHandler(m_ctl);
            // Only FocusHandler is added to Handlers; InputHandler is called directly from
            // OnPendingAccessKey.
            Handlers.Add(m_focus_handler);

            OnHwndSourceInitialized(m_source);

            return m_source.Handle;
        }

        #endregion

        #region properties

        public void SetHelpForControl(IInputElement elm, string helpFile)
        {
            HtmlHelpItem item = new HelpItem(elm, helpFile);
            AddHelpItem(item);
        }

        public override bool IsMouseCaptured()
        {
            return Mouse.Captured != null || base.IsMouseCaptured();
        }

        public override void OnPageCleanup(object sender, EventArgs args)
        {
            // Dialog-key handlers are detached while the tree is still reachable, before the
            // source is disposed.
            if (m_ctl != null)
            {
                DialogKeyHandler.DetachChildren(m_ctl);                            
                m_ctl = null;
            }
            if (m_source != null)
            {
                m_source.Dispose();
                m_source = null;
            }
            if (m_input_handler != null)
            {
                m_input_handler.Cleanup();
                m_input_handler = null;
            }
            if (m_focus_handler != null)
            {
                m_focus_handler.Cleanup();
                m_focus_handler = null;
            }
              
            base.OnPageCleanup(sender, args);
        }

        HwndSource m_source;
        UIElement m_ctl;
        InputHandler m_input_handler;
        FocusHandler m_focus_handler;

        public UIElement Content { get { return m_ctl; } }

        #endregion
    }
}
