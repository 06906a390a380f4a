// Stand-in for the VA add-in's managed interop (DradaVia.VisualAssist.Interop), which only the
// add-in ships. It holds the members SourceLinks calls, and the few calls with which the example
// and the tests play the add-in: AST mode, test start and end, VA enabled, the test log and
// running an action script.
using System;
using System.Collections.Generic;
using System.IO;

namespace DradaVia.VisualAssist.Interop
{
    /// <summary>
    /// An automation API that action scripts call as "Invoker:Function;arg1;arg2".
    /// </summary>
    public interface IMethodInvoker
    {
        object Invoke(string func, object[] args);
    }

    public class TestEventArgs : EventArgs
    {
        public TestEventArgs(string name, bool isStarting)
        {
            Name = name;
            IsStarting = isStarting;
        }

        public string Name { get; private set; }

        public bool IsStarting { get; private set; }
    }

    public class VaSettings
    {
        bool m_vaEnabled = true;

        public event EventHandler<EventArgs> OnSettingsChanged;

        public bool VaEnabled
        {
            get { return m_vaEnabled; }
            set
            {
                m_vaEnabled = value;
                OnSettingsChanged?.Invoke(this, EventArgs.Empty);
            }
        }
    }

    public class VaManagedService
    {
        static readonly VaManagedService s_service = new VaManagedService();

        readonly Dictionary<string, IMethodInvoker> m_invokers = new Dictionary<string, IMethodInvoker>();
        bool m_astEnabled;
        TextWriter m_testLog = Console.Out;

        public event EventHandler IsAstEnabledChanged;

        public event EventHandler<TestEventArgs> TestStartingEnding;

        public static VaManagedService Get()
        {
            return s_service;
        }

        public VaSettings Settings { get; } = new VaSettings();

        public bool IsAstEnabled()
        {
            return m_astEnabled;
        }

        /// <summary>
        /// Registers the invoker under its name; null unregisters the name.
        /// </summary>
        public void RegisterInvoker(string name, IMethodInvoker invoker)
        {
            if (invoker == null)
                m_invokers.Remove(name);
            else
                m_invokers[name] = invoker;
        }

        public void WriteToTestLog(string text)
        {
            m_testLog.WriteLine(text);
        }

        #region playing the add-in

        public void SetAstEnabled(bool enabled)
        {
            m_astEnabled = enabled;
            IsAstEnabledChanged?.Invoke(this, EventArgs.Empty);
        }

        public void StartOrEndTest(string name, bool isStarting)
        {
            TestStartingEnding?.Invoke(this, new TestEventArgs(name, isStarting));
        }

        /// <summary>
        /// Where the test log goes; null sends it to standard output again.
        /// </summary>
        public void SetTestLog(TextWriter log)
        {
            m_testLog = log ?? Console.Out;
        }

        /// <summary>
        /// Runs each line "Invoker:Function;arg1;arg2..." through the invoker registered under
        /// that name, with the text arguments. Blank lines and lines starting with '#' are skipped.
        /// </summary>
        public void RunScript(string script)
        {
            foreach (string text in script.Split('\n'))
            {
                string line = text.Trim();
                if (line.Length == 0 || line.StartsWith("#"))
                    continue;

                int colon = line.IndexOf(':');
                IMethodInvoker invoker;
                if (colon < 0 || !m_invokers.TryGetValue(line.Substring(0, colon), out invoker))
                {
                    WriteToTestLog("No invoker registered for: " + line);
                    continue;
                }

                string[] parts = line.Substring(colon + 1).Split(';');
                object[] args = new object[parts.Length - 1];
                Array.Copy(parts, 1, args, 0, args.Length);
                invoker.Invoke(parts[0], args);
            }
        }

        #endregion
    }
}
