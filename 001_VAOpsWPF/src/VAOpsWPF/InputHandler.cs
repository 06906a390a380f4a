/*
 * Routes access keys (mnemonics) for a WPF element hosted in a native page, and provides
 * tree-walking and Win32 key-state helpers. The constructor counts the AccessText access keys in
 * the scope per upper-case character. OnAccessKey later uses that count to tell AccessKeyManager
 * whether more than one element shares the key. HandleAccessKeyPressed pins every access-key
 * lookup to the scope. The counts are taken once, at construction.
 */
using System;
using System.Reflection;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Media3D;
using VAOpsWinNet;

namespace VAOpsWPF
{
    class InputHandler
    {
        public InputHandler(UIElement scope)
        {
            m_scope = scope;

            // Registered so HandleAccessKeyPressed runs for access-key presses inside the scope.
            AccessKeyManager.AddAccessKeyPressedHandler(m_scope, HandleAccessKeyPressed);

            ForeachChildOfType(scope, delegate(AccessText aTxt)
            {
                // Upper-cased so 'a' and 'A' share one count. Example: AccessTexts for _Apply and
                // _About give m_key_counts['A'] = 2.
                char access_key = Char.ToUpperInvariant(aTxt.AccessKey);
                int count = 0;
                if (m_key_counts.TryGetValue(access_key, out count))
                {
                    m_key_counts[access_key] = count + 1;
                }
                else
                {
                    m_key_counts[access_key] = 1;
                }
                return false;
            });
        }

        void HandleAccessKeyPressed(object sender, AccessKeyPressedEventArgs e)
        {
            // ensures that the access key appeared in this control will be handled here
            e.Scope = m_scope;
        }

        /// <summary>
        /// Sets InputManager.MostRecentInputDevice through reflection by property name; if the
        /// lookup returns null, nothing changes. HelpItem.IsFocusVisible reads this value.
        /// </summary>
        internal static void SetMostRecentInputDevice(InputDevice device)
        {
            // set the device for IsKeyFocusVisible property
            PropertyInfo pi = typeof(InputManager).GetProperty("MostRecentInputDevice");
            if (pi != null)
            {
                pi.SetValue(InputManager.Current, device, null);
            }
        }

        /// <summary>
        /// Depth-first walk with an explicit stack over both logical and visual children, starting
        /// with depObj itself. The walk stops as soon as action returns true. A null depObj or
        /// action does nothing. A child already waiting on the stack is not pushed again. Logical
        /// children that are not DependencyObjects are visited but never expanded.
        /// </summary>
        internal static void ForeachChildOfType<T>(DependencyObject depObj, Func<T, bool> action) where T : DependencyObject
        {
            if (depObj == null || action == null)
                return;

            Stack<object> stack = new Stack<object>();
            stack.Push(depObj);
            while(stack.Count > 0)
            {
                object obj = stack.Pop();
                T item = obj as T;
                if (item != null)
                {
                    if (action(item))
                        break;
                }

                depObj = obj as DependencyObject;
                if (depObj != null)
                {
                    foreach(object child in LogicalTreeHelper.GetChildren(depObj))
                    {
                        if (child != null && !stack.Contains(child))
                            stack.Push(child);
                    }
                }

                // Only Visual and Visual3D objects have visual children, so other objects skip
                // this step.
                if (depObj is Visual || depObj is Visual3D)
                {
                    int count = VisualTreeHelper.GetChildrenCount(depObj);
                    for (int i = 0; i < count; ++i)
                    {
                        DependencyObject child = VisualTreeHelper.GetChild(depObj, i);
                        if (child != null && !stack.Contains(child))
                            stack.Push(child);
                    }
                }
            }
        }

        /// <summary>
        /// Mirrors the two bits GetStateOfKey reads from GetKeyState.
        /// </summary>
        [Flags]
        public enum KeyStates
        {
            None = 0,
            Down = 1,
            Toggled = 2
        }

        static KeyStates GetStateOfKey(System.Windows.Forms.Keys key)
        {
            KeyStates state = KeyStates.None;

            // GetKeyState reports the key state as recorded in this thread's message queue, not
            // the live hardware state.
            short retVal = NativeMethods.GetKeyState((int)key);

            //If the high-order bit is 1, the key is down
            if ((retVal & 0x8000) == 0x8000)
                state |= KeyStates.Down;

            //If the bit-0 is 1, the key is toggled
            if ((retVal & 1) == 1)
                state |= KeyStates.Toggled;

            return state;
        }

        /// <summary>
        /// Returns false for an empty list and stops at the first key found down.
        /// </summary>
        public static bool IsAnyOfKeysDown(params System.Windows.Forms.Keys[] keys)
        {
            foreach (System.Windows.Forms.Keys key in keys)
            {
                if (IsKeyDown(key))
                    return true;
            }
            return false;
        }

        public static bool IsKeyDown(System.Windows.Forms.Keys key)
        {
            return KeyStates.Down == (GetStateOfKey(key) & KeyStates.Down);
        }

        public static bool IsKeyToggled(System.Windows.Forms.Keys key)
        {
            return KeyStates.Toggled == (GetStateOfKey(key) & KeyStates.Toggled);
        }

        /// <summary>
        /// Returns true only when the key is registered in this scope, leaving unregistered keys to
        /// the caller's fallback. A key not seen by the constructor gets count 0, which passes
        /// false. Example: 'A' with count 2 passes true.
        /// </summary>
        public bool OnAccessKey(char key)
        {
            key = Char.ToUpperInvariant(key);
            if ( AccessKeyManager.IsKeyRegistered(m_scope, key.ToString()) )
            {
                int count = 0;
                if (!m_key_counts.TryGetValue(key, out count))
                    count = 0;
                AccessKeyManager.ProcessKey(m_scope, key.ToString(), count > 1); // MUST exclude focus
                return true;
            }
            return false;
        }

        internal void Cleanup()
        {
            // Runs while m_scope is still set, because the handler must be removed from the same
            // element it was added to.
            AccessKeyManager.RemoveAccessKeyPressedHandler(m_scope, HandleAccessKeyPressed);            
            if (m_scope != null)
            {
                m_scope = null;
            }
            if (m_key_counts != null)
            {
                m_key_counts.Clear();
                m_key_counts = null;
            }
        }

        UIElement m_scope;
        /// <summary>
        /// Access-key character, upper case, mapped to the number of AccessText elements in the
        /// scope using it.
        /// </summary>
        Dictionary<char, int> m_key_counts = new Dictionary<char, int>();
    }
}
