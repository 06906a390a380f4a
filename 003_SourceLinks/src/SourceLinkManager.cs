/*
 * Turns per-link option entries into case-insensitive regular expressions and matching plugins,
 * and keeps them in static arrays where slot i of LinkRegexes and LinkPlugins both describe link
 * i. ApplyOptions rebuilds both arrays from an options object and then raises the options-applied
 * event to subscribers. A link's pattern is either a raw regex given after the "RE=" prefix, or
 * one built from its keywords, a separator character class and a Number or String value group.
 * SubscribeToServices hooks the VA service so that toggling AST mode or starting a test reloads
 * either HwOptions.ASTOptions or HwOptions.SavedInRegistry.
 */
using EnvDTE;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Text;
using Microsoft.VisualStudio.Text.Editor;
using Microsoft.VisualStudio.TextManager.Interop;
using Microsoft.VisualStudio.Utilities;
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Windows;
using DradaVia.SourceLinks;
using DradaVia.VisualAssist.Interop;

static class SourceLinkManager
{
    public const string ValueGroup = "Value";

    public const string KeywordGroup = "Keyword";

    public const string RegexPrefix = "RE=";

    public const string KeywordsMarker = "&Keywords";

    public const string RegexMarker = "Re&gex";

    public const int DefaultRegexTimeout = 50;    // milliseconds

    public const bool DefaultEnabled = false;

    private static EventHandler _optionsApplied;

    public static List<IPlugin> Plugins;

    public static IPlugin[] LinkPlugins;

    public static Regex[] LinkRegexes;

    public static HwOptions Options;

    private static int _vsVersion;

    private static bool _testLogEnabled;

    /// <summary>
    /// Strips the prefix matched in any case, so "re=\d+" gives "\d+"; null, empty or unprefixed
    /// text gives null.
    /// </summary>
    public static string ExtractRegexPattern(string text)
    {
        if (string.IsNullOrEmpty(text))
            return null;
        if (text.StartsWith(RegexPrefix, StringComparison.InvariantCultureIgnoreCase))
            return text.Substring(RegexPrefix.Length);
        return null;
    }

    /// <summary>
    /// Checks syntax only, by building the uncompiled form; any exception from construction yields
    /// false.
    /// </summary>
    public static bool IsValidRegex( string pattern )
    {
        if( string.IsNullOrEmpty( pattern ) )
            return false;

        bool ok = true;
        try
        {
            MakeRegex( pattern, true );
        }
        catch
        {
            ok = false;
        }

        if( !ok)
            return false;

        return true;
    }

    public static void SetPlugins( List<IPlugin> plugins )
    {
        Plugins = plugins;
    }

    public static void ApplyOptions( HwOptions options )
    {
        Options = options;
        LinkRegexes = new Regex[ Options.LinksCount ];
        LinkPlugins = new IPlugin[ Options.LinksCount ];
        for (int i = 0; i < LinkRegexes.Length; i++ )
        {
            HwLinkOptions hlo = Options.GetLinkOptions(i);
            // A null entry ends the loop and returns at once, leaving later slots null and
            // skipping the options-applied event.
            if( hlo == null)
                return;

            if( hlo.Enabled )
                SetLinkData( i, hlo );
            else
                LinkRegexes[ i ] = null; 

            LinkPlugins[i] = null;
            // The plugin is found by exact, case-sensitive name equality; the first match wins and
            // no match leaves the slot null.
            if (Plugins != null)
            {
                foreach( IPlugin p in Plugins )
                {
                    if( hlo.PluginName == p.Name )
                    {
                        LinkPlugins[ i ] = p;
                        break;
                    }
                }
            }
        }

        if( _optionsApplied != null )
            _optionsApplied( null, null );
    }

    public static void AddOptionsApplied( EventHandler value )
    {
        _optionsApplied += value;
    }

    public static void RemoveOptionsApplied( EventHandler value )
    {
        _optionsApplied -= value;
    }

    public static int GetVisualStudioVersion()
    {
        // The result is cached: the major version is the text before the first dot, so "16.0"
        // gives 16. Without a DTE it stores -1, which is also cached because only zero triggers a
        // lookup.
        if( _vsVersion != 0 )
            return _vsVersion;
        DTE dte = Microsoft.VisualStudio.Shell.Package.GetGlobalService( typeof( DTE ) ) as DTE;
        if( dte != null )
            _vsVersion = Int32.Parse( dte.Version.Split( '.' )[0] );
        else
            _vsVersion = -1;
        return _vsVersion;
    }         


    public static bool IsVaSettingsEnabled()
    {
        // Short-circuit order ensures the service exists before its Settings are read.
        return Options != null && Options.Enabled && GetVaService() != null && GetVaSettings() != null && GetVaSettings().VaEnabled;
    }


    public static bool IsPlainTextEnabled()
    {
        return Options != null && Options.EnabledInPlainText;
    }

   internal static bool IsPlainTextContentType( IContentType ct )
    {
        string s = ct.TypeName;
        s = s.ToLower();
        // The name is lowercased first, so "Text" or "PlainText" also match.
        if (string.CompareOrdinal(s, "text") == 0 || s == "plaintext")
        {
            return true;
        }
        else return false;
    }

    internal static void SubscribeToServices()
    {
        // Both the settings and the service are dereferenced without checks, so they must exist
        // here. If AST mode is already on, the handler is run once by hand so the AST options and
        // the test hook take effect without waiting for a change event.
        GetVaSettings().OnSettingsChanged += OnSettingsChangedHandler;
        GetVaService().IsAstEnabledChanged += VaManagedService_IsAstEnabledChanged;
        if( IsAstEnabled() )
            VaManagedService_IsAstEnabledChanged( GetVaService(), EventArgs.Empty );
    }

    private static void VaManagedService_IsAstEnabledChanged( object sender, EventArgs e )
    {
        LoggingPlugin.RemoveOwnPlugins(Plugins);
        ApplyOptions( IsAstEnabled() ? HwOptions.ASTOptions : HwOptions.SavedInRegistry );
        GetVaService().RegisterInvoker( "SourceLinksAST", SourceLinksInvoker.GetInstance( IsAstEnabled() ) );
        // Removal works with a new delegate because delegates compare equal by target and method,
        // so each toggle undoes the previous subscription.
        if( IsAstEnabled() )
            GetVaService().TestStartingEnding += new EventHandler<TestEventArgs>( VA_TestStartingEnding );
        else
            GetVaService().TestStartingEnding -= new EventHandler<TestEventArgs>(VA_TestStartingEnding);
    }

    private static void VA_TestStartingEnding( object sender, TestEventArgs e )
    {
        // Tests whose names lack "SourceLinks" reload the registry options at their start only
        // when EnabledInVATests is set; other tests load the AST options at their start. A test
        // ending changes nothing in either case.
        if( !e.Name.Contains( "SourceLinks" ) )
        {
            if( e.IsStarting && Options != null && Options.EnabledInVATests )
            {
                LoggingPlugin.RemoveOwnPlugins(Plugins);
                ApplyOptions( HwOptions.SavedInRegistry );
            }
            return;
        }

        if( e.IsStarting )
        {
            LoggingPlugin.RemoveOwnPlugins(Plugins);
            ApplyOptions( HwOptions.ASTOptions );
        }
    }

    private static void OnSettingsChangedHandler( object sender, EventArgs e )
    {
        // Only notifies subscribers; the cached regexes are not rebuilt here.
        if( _optionsApplied != null )
            _optionsApplied( null, null );
    }


    internal static bool IsAstEnabled()
    {
        VaManagedService va = GetVaService();
        return va != null && va.IsAstEnabled();
    }

    internal static bool IsTestLogEnabled()
    {
        return _testLogEnabled;
    }

    internal static void SetTestLogEnabled( bool value )
    {
        _testLogEnabled = value;
    }

    internal static void WriteTestLog( string s, bool example = false )
    {
        VaManagedService va = GetVaService();
        // Passing example writes even when test logging is off; nothing is written without the
        // service.
        if( va != null && ( example || IsTestLogEnabled() ) )
            va.WriteToTestLog( s );
    }

    internal static VaManagedService GetVaService()
    {
        return  VaManagedService.Get( );
    }

    internal static VaSettings GetVaSettings()
    {
        return GetVaService().Settings;
    }

    internal static int GetRegexTimeout()
    {
        // Before any options are applied, this gives 50 ms.
        return Options != null ? Options.RegexTimeout : DefaultRegexTimeout;
    }

    // raw regex doesn't compile, mostly to avoid a CPU hit of compilation every time
    private static Regex MakeRegex( string regex, bool raw )
    {
        // Singleline lets "." match across line breaks.
        RegexOptions ro = RegexOptions.IgnoreCase | RegexOptions.Singleline;

        if ( raw )
        {
            return new Regex( regex, ro );
        }
        else
        {
            ro |= RegexOptions.Compiled;
            Regex re = null;
            // using a type dynamic ctor fools the compiler to give us access to the timeout parameter
            try
            {
                // Any failure in this reflective call is swallowed, and the code below falls back
                // to a compiled regex with no timeout.
                re = Activator.CreateInstance( typeof( Regex ), new Object[] { regex, ro, TimeSpan.FromMilliseconds( GetRegexTimeout() ) } ) as Regex;
            }
            catch
            {
            }

            if( re == null )
                re = new Regex( regex, ro );

            return re;
        }
    }
    
    private static void SetLinkData( int index, HwLinkOptions link )
    {
        // A non-null raw pattern takes precedence over keywords, and if it is invalid the slot
        // becomes null instead of throwing.
        string s = link.GetRegexPattern();
        if( s != null )
        {
            try
            {
                LinkRegexes[ index ] = MakeRegex( s, false );
            }
            catch
            {
                LinkRegexes[ index ] = null;
            }
            return;
        }

        string[] keywords = link.GetKeywords();
        string sfx = link.KeywordSfx.Trim();

        // With no keywords the slot keeps its null value from the fresh array.
        if( keywords.Length == 0 )
            return;

        string p = "(?<" + KeywordGroup + ">";
        string separator = string.Empty;
        for( int i = 0; i < keywords.Length; i++ )
        {
            string kw = keywords[ i ].Trim();
            if( kw.Length == 0 )
                continue;

            // Separators are placed between kept keywords, so a blank keyword gives no empty
            // alternative. With keywords " ", "a" and "b" the group is (?<Keyword>a|b).
            p += separator;
            separator = "|";
            p += Regex.Escape( kw );
        }

        // Blank keywords alone count as none, like an empty list.
        if( separator.Length == 0 )
            return;

        p += ")";
        // The suffix characters and whitespace form a run of one or more separators. Regex.Escape
        // leaves "-" and "]" unescaped, so they are escaped here. For example, keyword "bug" with
        // suffix "#:" gives (?<Keyword>bug)[\#:\s]+.
        p += "[" + Regex.Escape( sfx ).Replace( "-", "\\-" ).Replace( "]", "\\]" ) + "\\s]+";

        switch( link.ValueType )
        {
            case HwLinkOptions.DataValueType.Number:
                // Continuing that example, "bug #42" matches with Value "42".
                p += "(?<" + ValueGroup + ">\\d+)";
                break;
            case HwLinkOptions.DataValueType.String:
                // The value is the body of a double-quoted or single-quoted string without its
                // quotes, or else the next run of non-space characters. All three alternatives
                // share the Value group name.
                p += "((\"(?<" + ValueGroup + ">[^\"]*)\")|('(?<" + ValueGroup + ">[^']*)')|(?<" + ValueGroup + ">\\S+))";
                break;
            default:
                p = string.Empty;
                break;
        }

        try
        {
            // If the pattern fails to build, the slot is set to null and the exception is not
            // propagated.
            LinkRegexes[ index ] = MakeRegex( p, false );
        }
        catch
        {
            LinkRegexes[ index ] = null;
        }

    }
}
