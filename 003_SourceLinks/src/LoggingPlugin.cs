using System;
using System.IO;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using DradaVia.VisualAssist;
using DradaVia.VisualAssist.Interop;
using DradaVia.SourceLinks;

// The plug-in only writes to the log if the log flag is on.

class LoggingPlugin : IPlugin
{       
    /// <summary>
    /// Shared by every LoggingPlugin instance, so one switch silences or enables all of them at
    /// once.
    /// </summary>
    static bool LogOn = false;

    string m_name;
    PluginFlags m_flags;

    public LoggingPlugin(string name, PluginFlags flags)
    {
        m_name = name;
        m_flags = flags;
        
        // Logged only when LogOn is already true; LoadPlugin turns it on around construction so
        // creation is always recorded.
        LogMessage(string.Format("Plug-in created: Name='{0}', Flags='{1}'", m_name, m_flags));
    }
    
    // IPlugin Interface
    
    public PluginFlags Flags
    {
        get
        {
            LogMessage(string.Format("Flags called, returning: '{0}'", m_flags));
            return m_flags;
        }
    }

    public string Name
    {
        get
        {
            LogMessage(string.Format("Name called, returning: '{0}'", m_name));
            return m_name;
        }
    }

    public void Configure()
    {
        LogMessage("Configure called.");
    }

    public void Execute(MarkerContext ctx)
    {    
        LogMessage("Execute called.");
        LogMessage(ctx.ToString());
    }

    public string GetTooltip(MarkerContext ctx)
    {
        LogMessage("GetTooltip called.");
        LogMessage(ctx.ToString());

        return "Test tooltip";
    }

    public string GetUrl(MarkerContext ctx)
    {
        LogMessage("GetUrl called.");
        LogMessage(ctx.ToString());

        return "Test url";
    }

    // Static

    internal static bool GetLoggingEnabled()
    {
        return LogOn;
    }

    internal static void SetLoggingEnabled(bool enabled)
    {
        LogOn = enabled;
    }

    /// <summary>
    /// Writes the string to the test log if logging is on.
    /// File name lines are shortened first.
    /// </summary>
    internal static void LogMessage(string str) 
    {
        if (LogOn)
        {
            // Only texts with a "FileName: " line are rewritten, so plain messages skip the regex.
            if (str.Contains("FileName: "))
            {
                str = TransformFileNameLine(str);
            }

            SourceLinkManager.WriteTestLog(str, false);
        }
    }
    
    /// <summary>
    /// Shortens the file paths found on the "FileName: " lines of ctxStr.
    /// </summary>    
    /// <param name="ctxStr">A MarkerContext ToString text string.</param>
    internal static string TransformFileNameLine(string ctxStr)
    {
        // Multiline makes ^ match at each line start, so every "FileName: " line in a multi-line
        // context dump is shortened, not just the first.
        string result = Regex.Replace(ctxStr, @"^(FileName: )(.+)", EvaluateFileName, RegexOptions.Multiline);

        return result;
    }

    private static string EvaluateFileName(Match match)
    {
        // Group 1 keeps the "FileName: " prefix; only the path in group 2 is shortened, with 3 as
        // the argument to ShortenPath.
        return match.Groups[1].Value + SourceLinkUtilities.ShortenPath(match.Groups[2].Value, 3);
    }
    
    /// <summary>
    /// Removes all LoggingPlugin instances from the given collection.
    /// </summary>
    internal static void RemoveOwnPlugins(List<IPlugin> plugins)
    {
        if (plugins == null)
        {
            return;
        }

        // Walks backwards so RemoveAt does not shift the indexes still to be visited.
        for (int index = plugins.Count - 1; index >= 0; index--)
        {
            // Exact type match: subclasses of LoggingPlugin are kept.
            if (plugins[index].GetType() == typeof(LoggingPlugin))
            {
                plugins.RemoveAt(index);    
            }
        }
    }
}
