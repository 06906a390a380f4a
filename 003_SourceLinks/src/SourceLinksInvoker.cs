/*
 * Receives named script calls through Invoke and dispatches them by string to private handlers.
 * The handlers log arguments, switch test logging, set an option, attach a LoggingPlugin to a
 * named link, set a link property, or log marker contexts for a range of lines. Each handler
 * checks its argument count and writes a message to the test log instead of throwing;
 * SetLinkProperty and LoadPlugin also catch exceptions and log them. The state they change is
 * static on SourceLinkManager and LoggingPlugin, and GetInstance creates or drops the one shared
 * invoker.
 */
using System;
using Microsoft.VisualStudio.Text.Tagging;
using DradaVia.VisualAssist;
using DradaVia.VisualAssist.Interop;
using DradaVia.SourceLinks;

/// <summary>
/// The SourceLinksAST API for dynamically controlling required SourceLinksAST options or values
/// from a supplied AST - action script.
/// </summary>
/// <see cref="DradaVia.VisualAssist.Interop.IMethodInvoker"/>
class SourceLinksInvoker : IMethodInvoker
{
    /// <summary>
    /// The one shared invoker; it is null until GetInstance(true) and becomes null again after
    /// GetInstance(false).
    /// </summary>
    private static SourceLinksInvoker instance;

    /// <summary>
    /// With create true, it returns the existing instance or makes one, so two calls give the same
    /// object; with create false, it clears the instance and returns null.
    /// </summary>
    internal static SourceLinksInvoker GetInstance(bool create)
    {
        if (create)
        {
            if (instance == null)
            {
                instance = new SourceLinksInvoker();
            }
        }
        else
        {
            if (instance != null)
            {
                instance = null;
            }
        }

        return instance;
    }

    public object Invoke(string func, object[] args)
    {
        switch (func)
        {
            case "LogLinks":
                LogLinks(args);
                break;

            case "LogArgs":
                LogArgs(args);
                break;

            case "Notify":
                Notify(args);
                break;

            case "Set":
                Set(args);
                break;

            case "LoadPlugin":
                LoadPlugin(args);
                break;

            case "SetLinkProperty":
                SetLinkProperty(args);
                break;

            // Plug-in logging is off while options are reapplied, so LoggingPlugin messages raised
            // then are not written; afterwards it is left on, whatever it was before.
            case "UpdatePrefs":
                LoggingPlugin.SetLoggingEnabled(false);
                SourceLinkManager.ApplyOptions(SourceLinkManager.Options);
                LoggingPlugin.SetLoggingEnabled(true);
                break;

            // An unknown name is only logged, and the caller still gets null.
            default:
                SourceLinkManager.WriteTestLog(string.Format("Unknown SourceLinksAST invoker method: '{0}'", func), true);
                break;
        }

        return null;
    }

    private void SetLinkProperty(object[] args)
    {
        try
        {
            // Exactly three arguments are expected: link name, property name and value.
            if ((args == null) || (args.Length != 3))
            {
                SourceLinkManager.WriteTestLog("Invalid args count for SourceLinksAST:SetLinkProperty;[LinkName];[PropertyName];[Value]", true);
                return;
            }

            string linkName = Convert.ToString(args[0]);

            HwLinkOptions matchingLink = null;

            // Links are searched in order by exact, case-sensitive name, and the first match wins;
            // if no link matches, nothing is changed and nothing is logged.
            for (int n = 0; n < SourceLinkManager.Options.LinksCount; n++)
            {
                HwLinkOptions link = SourceLinkManager.Options.GetLinkOptions(n);

                if ((link != null) && link.Name.Equals(linkName))
                {
                    matchingLink = link;
                    break;
                }
            }

            if (matchingLink != null)
            {
                string propName = Convert.ToString(args[1]);

                // The value is passed on as the raw object, and a false result from SetProperty is
                // reported as an unknown property name.
                if (!matchingLink.SetProperty(propName, args[2]))
                {
                    SourceLinkManager.WriteTestLog(string.Format("Unknown Link property name: '{0}'", propName), true);
                }
            }
        }
        catch (Exception ex)
        {
            // Failed conversions of the arguments and errors thrown by the link end here and are
            // written to the test log.
            SourceLinkManager.WriteTestLog("SourceLinksAST:SetLinkProperty failed with exception:", true);
            SourceLinkManager.WriteTestLog(ex.ToString(), true);
        }
    }

    private void LoadPlugin(object[] args)
    {
        try
        {
            if ((args == null) || (args.Length != 3))
            {
                SourceLinkManager.WriteTestLog("Invalid args count for SourceLinksAST:LoadPlugin;[LinkName];[PluginName];[PluginFlags]", true);
                return;
            }

            string linkName = Convert.ToString(args[0]);

            HwLinkOptions matchingLink = null;

            for (int n = 0; n < SourceLinkManager.Options.LinksCount; n++)
            {
                HwLinkOptions link = SourceLinkManager.Options.GetLinkOptions(n);

                if ((link != null) && link.Name.Equals(linkName))
                {
                    matchingLink = link;
                    break;
                }
            }

            if (matchingLink != null)
            {
                var pluginName = Convert.ToString(args[1]);

                // A null or empty plugin name leaves the link unchanged and creates no plugin.
                if (!string.IsNullOrEmpty(pluginName))
                {
                    matchingLink.PluginName = pluginName;

                    // Enum.Parse accepts flag names, including comma-separated combinations, or
                    // numeric text; text it cannot parse throws into the catch below, after
                    // PluginName has been set.
                    var flags = (PluginFlags)Enum.Parse(typeof(PluginFlags), Convert.ToString(args[2]));

                    // Logging is forced on only around the constructor, so its creation line is
                    // always written, and then the previous setting is restored.
                    bool backupLogOn = LoggingPlugin.GetLoggingEnabled();

                    LoggingPlugin.SetLoggingEnabled(true);
                    var plugin = new LoggingPlugin(pluginName, flags);
                    LoggingPlugin.SetLoggingEnabled(backupLogOn);

                    // The plugin joins the shared list, from which LoggingPlugin.RemoveOwnPlugins
                    // removes every LoggingPlugin.
                    SourceLinkManager.Plugins.Add(plugin);

                    SourceLinkManager.WriteTestLog(string.Format("Loaded plugin '{0}' with flags '{1}' to link '{2}'", pluginName, flags, linkName), true);
                }
            }
        }
        catch (Exception ex)
        {
            SourceLinkManager.WriteTestLog("SourceLinksAST:LoadPlugin failed with exception:", true);
            SourceLinkManager.WriteTestLog(ex.ToString(), true);
        }        
    }

    private void Notify(object[] args)
    {
        if ((args != null) && (args.Length >= 1))
        {
            var argName = Convert.ToString(args[0]);

            // Logging is the only notification handled, and it needs exactly two arguments.
            if (argName == "Logging")
            {
                if (args.Length == 2)
                {
                    // Convert.ToBoolean accepts "True" or "False" in any letter case.
                    SourceLinkManager.SetTestLogEnabled(Convert.ToBoolean(args[1]));
                }
                else
                {
                    SourceLinkManager.WriteTestLog("Invalid args count for SourceLinksAST:Notify;Logging;[True/False]", true);
                }
            }
            else
            {
                SourceLinkManager.WriteTestLog(string.Format("Unknown SourceLinksAST invoker notification: '{0}'", argName), true);
            }
        }
        else
        {
            SourceLinkManager.WriteTestLog("Invalid args count for SourceLinksAST:Notify;[Name];[Opt. Value1];...;[Opt. ValueN]", true);
        }
    }

    private void Set(object[] args)
    {
        // At least two arguments are required before the name is checked; EnabledInPlainText then
        // needs exactly two.
        if ((args != null) && (args.Length >= 2))
        {
            var propName = Convert.ToString(args[0]);

            if (propName == "EnabledInPlainText")
            {
                if (args.Length == 2)
                {
                    SourceLinkManager.Options.EnabledInPlainText = Convert.ToBoolean(args[1]);
                }
                else
                {
                    SourceLinkManager.WriteTestLog("Invalid args count for SourceLinksAST:Set;EnabledInPlainText;[True/False]", true);
                }
            }
            else
            {
                SourceLinkManager.WriteTestLog(string.Format("Unknown SourceLinksAST invoker property: '{0}'", propName), true);
            }
        }
        else
        {
            SourceLinkManager.WriteTestLog("Invalid args count for SourceLinksAST:Set;[Name];[Value1];...;[ValueN]", true);
        }
    }

    private void LogArgs(object[] args)
    {
        // A null array logs nothing, as an empty one does.
        if (args == null)
        {
            return;
        }

        // Each argument is written as its own line; Convert.ToString turns a null element into an
        // empty string.
        foreach (var arg in args)
        {
            SourceLinkManager.WriteTestLog(Convert.ToString(arg), true);
        }
    }

    private void LogLinks(object[] args)
    {
        // With no active tagger the call does nothing, not even the argument-count message.
        var tagger = CommentTagger.GetActiveTagger();

        if (tagger != null)
        {
            if ((args == null) || (args.Length < 2))
            {
                SourceLinkManager.WriteTestLog("Invalid args count for SourceLinksAST:LogLinks;[Line1];[Line2]", true);
                return;
            }

            var line1 = Convert.ToInt32(args[0]);
            var line2 = Convert.ToInt32(args[1]);

            // The consumer runs later, when the tagger reports changed tags, not during Invoke,
            // and the finally removes it after its first batch, even if building a context throws.
            tagger.SetTagsConsumer(tagsChanged =>
                {
                    try
                    {
                        if (tagsChanged != null)
                        {
                            foreach (var tag in tagsChanged)
                            {
                                var ctx = tag.Tag.BuildContext();

                                if ((ctx != null) && (ctx.Line >= line1) && (ctx.Line < line2))
                                {
                                    // File paths are shortened the same way as in the plug-in's
                                    // own log lines.
                                    SourceLinkManager.WriteTestLog(LoggingPlugin.TransformFileNameLine(ctx.ToString()), true);
                                }
                            }
                        }
                    }
                    finally
                    {
                        tagger.SetTagsConsumer(null);
                    }
                });
        }
    }
}
