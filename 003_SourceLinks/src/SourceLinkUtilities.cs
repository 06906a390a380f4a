/*
 * Static helpers for the source-link markers: $(NAME) macro expansion, path lookups through the
 * DTE automation object, opening links, and typed registry reads and writes. CreateMacroResolver
 * builds a resolver for FILE, SOLUTION and PROJECT keys, and ExpandMacros runs any list of
 * resolvers over MacroPattern matches. OpenLink opens a link in an external browser or the IDE's
 * own browser, or starts a process. Registry calls go through GetRegistryBase, which is
 * HKEY_CURRENT_USER by default. Settings keys hang under GetRegistryRoot, and both can be replaced
 * through their setters.
 */
using Microsoft.Win32;
using System;
using System.ComponentModel;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using DradaVia.SourceLinks;
using System.Diagnostics;
using System.Windows.Input;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Shell.Interop;
using Mouse = System.Windows.Input.Mouse;


internal static class SourceLinkUtilities
{
    /// <summary>
    /// A non-empty value overrides the version-based default root. Null or empty restores the
    /// default.
    /// </summary>
    private static string registryRoot;

    /// <summary>
    /// -1 means the version has not been read yet. It stays -1 while no DTE is available, so the
    /// lookup is retried.
    /// </summary>
    private static int versionCache = -1;

    /// <summary>
    /// Every registry helper opens keys relative to this base.
    /// </summary>
    private static RegistryKey registryBase = Registry.CurrentUser;

    /// <summary>
    /// Matches $(name) where the name is made of letters, digits or underscores, and captures the
    /// name as group 1. For example, "$(FILEDIR)\x" matches "$(FILEDIR)". A name with spaces or
    /// dots does not match and stays as literal text.
    /// </summary>
    internal static readonly Regex MacroPattern = new Regex(@"[$][(](\w+)[)]", RegexOptions.Compiled);


    /// <summary>
    /// Returns the index of the separator that is depth+1 from the end, counting both \ and /. On
    /// "a/b/c", depth 0 gives 3, depth 1 gives 1, and depth 2 gives -1 because there are only two
    /// separators.
    /// </summary>
    static int IndexOfSeparatorFromEnd(string path, int depth)
    {
        int depthCount = 0;

        for (int i = path.Length - 1; i >= 0; i--)
        {
            if (path[i] == Path.DirectorySeparatorChar || path[i] == Path.AltDirectorySeparatorChar)
            {
                if (depthCount++ == depth)
                {
                    return i;
                }
            }
        }

        return -1;
    }


    /// <summary>
    /// VS2012 random temp file names
    /// 
    /// InternalWindows8Timeline_win8.sln
    /// InternalWindows8Timeline.sln
    /// 
    /// InternalWindows8Timeline_winall_5.sln
    /// InternalWindows8Timeline.sln
    /// </summary>
    /// <param name="path"></param>
    /// <returns></returns>
    internal static string ShortenPath(string path, int depth)
    {
        // Removes temporary name parts so generated solution names match their base name, e.g.
        // "Timeline_winall_5.sln" becomes "Timeline.sln".
        // A numeric suffix before an extension is dropped first, e.g. "a_5.sln" becomes "a.sln",
        // so the "all" rule below sees the name's end.
        path = Regex.Replace(path, @"_[0-9]+([.]\w+)", "$1");
        // Drops "win" followed by digits, with an optional leading underscore, anywhere in the
        // path, so "Timeline_win8.sln" becomes "Timeline.sln". Directory names that contain the
        // same pattern change too.
        path = Regex.Replace(path, @"_?win[0-9]+", "", RegexOptions.IgnoreCase);
        // Removes a "store" or "_winstore" suffix just before .sln.
        path = Regex.Replace(path, @"(_win)?store[.]sln", ".sln", RegexOptions.IgnoreCase);
        path = Regex.Replace(path, @"(_win)?all[.]sln", ".sln", RegexOptions.IgnoreCase);
        // Keeps only the last depth+1 path parts, e.g. depth 2 on "C:\x\y\z\a.sln" gives
        // "..\y\z\a.sln", the text from the third separator from the end.
        int i = IndexOfSeparatorFromEnd(path, depth);
        // With fewer separators than needed, the whole cleaned path is returned without the ".."
        // prefix.
        if (i != -1)
        {
            return ".." + path.Substring(i);
        }
        return path;
    }


    public static string GetActiveDocumentPath(EnvDTE.DTE vsio)
    {
        if ((vsio != null) && (vsio.ActiveDocument != null))
        {
            string fn = vsio.ActiveDocument.FullName;
            // The path is cleaned and shortened only when IsAstEnabled reports true. Depth 3 keeps
            // the file and its three parent folders.
            if (SourceLinkManager.IsAstEnabled()) 
            {
                fn = ShortenPath(fn, 3);
            }
            return fn;
        }
        return null;
    }


    public static string GetSolutionPath(EnvDTE.DTE vsio)
    {
        if ((vsio != null) && (vsio.Solution != null))
        {
            string fn = vsio.Solution.FullName;
            // Solution and project paths keep the file and two parent folders.
            if (SourceLinkManager.IsAstEnabled())
            {
                fn = ShortenPath(fn, 2);
            }
            return fn;
        }
        return null;
    }


    public static string GetProjectPath(EnvDTE.DTE vsio)
    {
        if ((vsio != null)
        && (vsio.ActiveDocument != null)
        && (vsio.ActiveDocument.ProjectItem != null)
        && (vsio.ActiveDocument.ProjectItem.ContainingProject != null))
        {
            string fn = vsio.ActiveDocument.ProjectItem.ContainingProject.FullName;
            if (SourceLinkManager.IsAstEnabled())
            {
                fn = ShortenPath(fn, 2);
            }
            return fn;
        }
        return null;
    }


    internal static Func<string, string> CreateMacroResolver()
    {
        var vsio = Microsoft.VisualStudio.Shell.Package.GetGlobalService(typeof(EnvDTE.DTE)) as EnvDTE.DTE;

        // Without a DTE no resolver is made, and callers' macros stay unresolved.
        if (vsio == null) 
        {
            return null;
        }


        // Each LazyPathInfo is captured by the lambda and created on the first key of its group.
        // Each path is therefore fetched from the DTE at most once for the lifetime of the
        // returned resolver, even across several expansions.
        LazyPathInfo fileInfo = null;
        LazyPathInfo solutionInfo = null;
        LazyPathInfo projectInfo = null;


        Func<string, string> expand = (key) =>
        {
            // Keys are compared case-sensitively, so callers pass them upper-cased. A key with a
            // known prefix but an unknown suffix, such as FILEXYZ, falls out of the switch and
            // yields null.
            if (key.StartsWith("FILE"))
            {
                if (fileInfo == null) 
                { 
                    fileInfo = new LazyPathInfo(() => GetActiveDocumentPath(vsio));
                }
                
                // For an active document C:\src\a.cpp, FILEPATH gives the full path, FILEDIR gives
                // C:\src, FILENAME gives a and FILEEXT gives .cpp. All of them are null when no
                // document is open.
                switch (key)
                {
                    case "FILEPATH":
                        return fileInfo.GetPath();
                    case "FILEDIR":
                        return fileInfo.GetDirectory();
                    case "FILENAME":
                        return fileInfo.GetFileNameOnly();
                    case "FILEEXT":
                        return fileInfo.GetExtension();
                }
            }
            else if (key.StartsWith("SOLUTION"))
            {
                if (solutionInfo == null)
                {
                    solutionInfo = new LazyPathInfo(() => GetSolutionPath(vsio));
                }

                switch (key)
                {
                    case "SOLUTIONPATH":
                        return solutionInfo.GetPath();
                    case "SOLUTIONDIR":
                        return solutionInfo.GetDirectory();
                    case "SOLUTIONNAME":
                        return solutionInfo.GetFileNameOnly();
                    case "SOLUTIONEXT":
                        return solutionInfo.GetExtension();
                }
            }
            else if (key.StartsWith("PROJECT"))
            {
                if (projectInfo == null)
                {
                    projectInfo = new LazyPathInfo(() => GetProjectPath(vsio));
                }

                switch (key)
                {
                    case "PROJECTPATH":
                        return projectInfo.GetPath();
                    case "PROJECTDIR":
                        return projectInfo.GetDirectory();
                    case "PROJECTNAME":
                        return projectInfo.GetFileNameOnly();
                    case "PROJECTEXT":
                        return projectInfo.GetExtension();
                }
            }

            return null;
        };


        return expand;
    }


    public static string ExpandMacros(string text, params Func<string, string>[] funcs)
    {
        // Null, empty or whitespace text comes back unchanged.
        if (string.IsNullOrWhiteSpace(text))
        {
            return text;
        }

        MatchEvaluator eval = (Match m) =>
        {
            var key = m.Groups[1].Value.ToUpper();

            // Resolvers are tried in order and the first non-null value wins. A macro that none of
            // them knows keeps its literal $(...) text. With a resolver mapping FILEDIR to C:\src,
            // "$(filedir)\bin" becomes "C:\src\bin".
            if (funcs != null && funcs.Length != 0) 
            {
                string expanded = null;
                for (int i = 0; i < funcs.Length; i++)
                {
                    var func = funcs[i];
                    if (func != null)
                    {
                        expanded = func(key);
                        if (expanded != null)
                        {
                            return expanded;
                        }
                    }
                }
            }


            return m.Value;
        };


        text = MacroPattern.Replace(text, eval);
        return text;
    }


    public static void OpenLink(string url, string args, HwLinkOptions.LinkBehavior behavior)
    {
        // Any behaviour other than the three handled here does nothing.
        switch (behavior)
        {
            case HwLinkOptions.LinkBehavior.OpenInExtBrowser:
                var ub = new UriBuilder(url);
                Process.Start(ub.Uri.AbsoluteUri, string.Empty);
                return;
            case HwLinkOptions.LinkBehavior.OpenInIntBrowser:
                // Opens the page inside the IDE through DTE.ItemOperations.Navigate. Nothing
                // happens without a DTE.
                var vsio = Microsoft.VisualStudio.Shell.Package.GetGlobalService(typeof(EnvDTE.DTE)) as EnvDTE.DTE;
                if (vsio != null) 
                {
                    var uri = new UriBuilder(url);
                    var webpage = uri.Uri.AbsoluteUri;
                    vsio.ItemOperations.Navigate(webpage, EnvDTE.vsNavigateOptions.vsNavigateOptionsDefault);
                }
                return;
            case HwLinkOptions.LinkBehavior.ShellExecute:
                var vsio2 = Microsoft.VisualStudio.Shell.Package.GetGlobalService(typeof(EnvDTE.DTE)) as EnvDTE.DTE;
                if (vsio2 != null) 
                {
                    // The process starts in the active document's folder.
                    string cdPath = Path.GetDirectoryName(GetActiveDocumentPath(vsio2));
                    // When both switches are on, the command is written to the test log instead of
                    // being run.
                    if (SourceLinkManager.IsAstEnabled() && SourceLinkManager.IsTestLogEnabled())
                    {
                        var sb = new StringBuilder();
                        sb.AppendLine("ShellExecute");
                        sb.AppendLine("CD: " + cdPath);
                        sb.AppendLine("URL: " + url);
                        sb.AppendLine("ARGS: " + args);
                        SourceLinkManager.WriteTestLog(sb.ToString().Trim(), false);
                    }
                    else
                    {
                        var psi = new ProcessStartInfo(url, args) { WorkingDirectory = cdPath };
                        Process.Start(psi);
                    }
                }
                return;
        }
    }


    public static int GetVisualStudioVersion()
    {
        if (versionCache == -1)
        {
            var vsio = Microsoft.VisualStudio.Shell.Package.GetGlobalService(typeof(EnvDTE.DTE)) as EnvDTE.DTE;
            if (vsio != null)
            {
                // The text of the DTE version before the first dot is parsed as the major version
                // number.
                versionCache = int.Parse(vsio.Version.Split(new char[] { '.' })[0]);
            }
        }
        return versionCache;
    }


    public static string GetRegistryRoot()
    {
        if (string.IsNullOrEmpty(registryRoot))
        {
            // The default is rebuilt on each call, so it follows GetVisualStudioVersion. While the
            // version is unknown, the root ends in -1.
            return "Software\\TelvoVan\\Visual Assist X\\VaNet" + GetVisualStudioVersion().ToString();
        }
        return registryRoot;
    }


    public static void SetRegistryRoot(string value)
    {
        registryRoot = value;
    }


    public static string GetSourceLinksKey()
    {
        return GetRegistryRoot() + "\\SourceLinks";
    }


    public static RegistryKey GetRegistryBase()
    {
        return registryBase;
    }


    public static void SetRegistryBase(RegistryKey value)
    {
        registryBase = value;
    }


    public static bool SubKeyExists(string Subkey)
    {
        // The key is opened read-only just to test that it exists, and is disposed at once.
        using (RegistryKey key = GetRegistryBase().OpenSubKey(Subkey, false))
        {
            return key != null;
        }
    }


    public static bool SetRegistryValue(string subkey, string name, object value, bool throwOnError = false)
    {
        try
        {
            // CreateSubKey opens the key with write access, or creates it together with any
            // missing parents.
            using (RegistryKey key = GetRegistryBase().CreateSubKey(subkey))
            {
                if (key == null)
                {
                    if (throwOnError)
                    {
                        throw new Exception("Can not create subkey: " + subkey);
                    }
                    return false;
                }

                // Strings are stored as REG_SZ. A bool or a byte, and an enum with a byte
                // underlying type, become a one-byte binary value, so true is stored as {1}. Other
                // enums are stored as their underlying number, so an int enum becomes a DWORD.
                // Anything else goes to SetValue as it is.
                if (value is string)
                {
                    key.SetValue(name, value, RegistryValueKind.String);
                }
                else if (value is bool)
                {
                    key.SetValue(name, new byte[] { (bool)value ? (byte)1 : (byte)0 });
                }
                else if (value is byte)
                {
                    key.SetValue(name, new byte[] { (byte)value });
                }
                else if (value != null && value.GetType().IsEnum)
                {
                    Type underlying = Enum.GetUnderlyingType(value.GetType());
                    if (underlying == typeof(byte))
                    {
                        key.SetValue(name, new byte[] { (byte)value });
                    }
                    else
                    {
                        key.SetValue(name, Convert.ChangeType(value, underlying));
                    }
                }
                else
                {
                    key.SetValue(name, value);
                }
                return true;
            }
        }
        catch
        {
            // Any failure, including one from SetValue, returns false unless throwOnError asks for
            // the exception.
            if (throwOnError)
            {
                throw;
            }
        }
        return false;
    }


    public static string[] GetSubKeyNames(string subkey, bool throwOnError = false)
    {
        using (RegistryKey key = GetRegistryBase().OpenSubKey(subkey))
        {
            if (key == null)
            {
                if (throwOnError)
                {
                    throw new Exception("Can not open subkey: " + subkey);
                }
                // A missing key gives an empty array here, while GetValueNames returns null for
                // the same case.
                return new string[0];
            }
            return key.GetSubKeyNames() ?? new string[0];
        }
    }


    public static string[] GetValueNames(string subkey, bool throwOnError = false)
    {
        using (RegistryKey key = GetRegistryBase().OpenSubKey(subkey))
        {
            if (key == null)
            {
                if (throwOnError)
                {
                    throw new Exception("Can not open subkey: " + subkey);
                }
                return null;
            }
            return key.GetValueNames();
        }
    }


    public static void DeleteSubKeyTree(string subkey, bool throwOnMissingSubKey = false)
    {
        // Deletes the key and all its subkeys. A missing key is ignored unless
        // throwOnMissingSubKey is true.
        GetRegistryBase().DeleteSubKeyTree(subkey, throwOnMissingSubKey);
    }


    public static T GetRegistryValue<T>(string subkey, string name, T defaultValue = default(T), bool throwOnError = false)
    {
        try
        {
            using (RegistryKey key = GetRegistryBase().OpenSubKey(subkey))
            {
                if (key == null)
                {
                    if (throwOnError)
                    {
                        throw new Exception("Can not open subkey: " + subkey);
                    }
                    return defaultValue;
                }

                // GetValue returns defaultValue itself when the name is absent.
                object value = key.GetValue(name, defaultValue);
                if (value == null)
                {
                    return defaultValue;
                }

                Type type = typeof(T);
                // For a nullable T such as bool?, conversion works on the underlying type, so
                // binary values still decode.
                if (default(T) == null)
                {
                    Type underlying = Nullable.GetUnderlyingType(type);
                    if (underlying != null)
                    {
                        type = underlying;
                    }
                }

                // Reverses SetRegistryValue's one-byte form: any non-zero first byte means true,
                // and an empty array means false.
                if (type == typeof(bool) && value is byte[])
                {
                    byte[] bytes = value as byte[];
                    return (T)(object)(bytes.Length != 0 && bytes[0] > 0);
                }

                // Bytes are stored as one-byte binary values too.
                if (type == typeof(byte) && value is byte[])
                {
                    byte[] bytes = value as byte[];
                    return bytes.Length != 0 ? (T)(object)bytes[0] : defaultValue;
                }

                // Enums are read by member name from a string, compared case-sensitively, by first
                // byte from binary data, or by number otherwise. A string that names no member
                // goes on to the converters below.
                if (type.IsEnum)
                {
                    if (value is string)
                    {
                        string text = value as string;
                        foreach (T item in Enum.GetValues(type))
                        {
                            if (string.Equals(Enum.GetName(type, item), text))
                            {
                                return item;
                            }
                        }
                    }
                    else if (value is byte[])
                    {
                        byte[] bytes = value as byte[];
                        if (bytes.Length != 0)
                        {
                            return (T)Enum.ToObject(type, bytes[0]);
                        }
                        return defaultValue;
                    }
                    else
                    {
                        return (T)Enum.ToObject(type, value);
                    }
                }

                // An empty string counts as unset.
                if (value is string && string.IsNullOrEmpty(value.ToString()))
                {
                    return defaultValue;
                }

                // The value is cast when its type is exactly T. Otherwise it is converted by T's
                // TypeConverter, such as the string "42" to int, or by the value's own converter.
                // A value none of them can handle yields defaultValue.
                if (value.GetType() == typeof(T))
                {
                    return (T)value;
                }

                if (value is IConvertible && typeof(T).IsSubclassOf(typeof(IConvertible)))
                {
                    return (T)Convert.ChangeType(value, typeof(T));
                }

                TypeConverter converter = TypeDescriptor.GetConverter(typeof(T));
                if (converter != null && converter.CanConvertFrom(value.GetType()))
                {
                    return (T)converter.ConvertFrom(value);
                }

                converter = TypeDescriptor.GetConverter(value);
                if (converter != null && converter.CanConvertTo(typeof(T)))
                {
                    return (T)converter.ConvertTo(value, typeof(T));
                }
            }
        }
        catch (Exception)
        {
            // Any exception, such as a failed cast, gives defaultValue unless throwOnError is set.
            if (throwOnError)
            {
                throw;
            }
        }
        return defaultValue;
    }


    /// <summary>
    /// Resolves a path on first use and derives its folder, name and extension on demand, caching
    /// each one. C:\src\a.cpp gives C:\src, a and .cpp, with the extension keeping its dot.
    /// </summary>
    internal class LazyPathInfo
    {
        Func<string> pathSource;
        string path;
        string dir;
        string name;
        string ext;


        public LazyPathInfo(Func<string> getPath)
        {
            pathSource = getPath;
        }


        void Load()
        {
            if (pathSource == null)
            {
                return;
            }

            // The source is called at most once, and clearing it marks the path as loaded even
            // when the result was null. A blank path is stored as null, so every getter then
            // returns its default.
            path = pathSource();
            pathSource = null;
            if (string.IsNullOrWhiteSpace(path))
            {
                path = null;
            }
        }


        public string GetPath(string defaultValue = null)
        {
            Load();
            return path ?? defaultValue;
        }


        public string GetDirectory(string defaultValue = null)
        {
            Load();

            if (string.IsNullOrEmpty(path)) 
            {
                return defaultValue;
            }

            // A null from GetDirectoryName, as for a root such as C:\, is not cached and falls
            // back to defaultValue.
            if (string.IsNullOrEmpty(dir)) 
            {
                dir = Path.GetDirectoryName(path);
            }

            return dir ?? defaultValue;
        }


        public string GetFileNameOnly(string defaultValue = null)
        {
            Load();

            if (string.IsNullOrEmpty(path)) 
            {
                return defaultValue;
            }

            if (string.IsNullOrEmpty(name)) 
            {
                name = Path.GetFileNameWithoutExtension(path);
            }

            return name ?? defaultValue;
        }


        public string GetExtension(string defaultValue = null)
        {
            Load();

            if (string.IsNullOrEmpty(path)) 
            {
                return defaultValue;
            }

            if (string.IsNullOrEmpty(ext)) 
            {
                ext = Path.GetExtension(path);
            }

            return ext ?? defaultValue;
        }
    }
}
