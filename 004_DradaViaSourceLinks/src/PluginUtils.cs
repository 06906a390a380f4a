/*
 * Helpers for plugins: one turns plain or paragraph text into a XAML FlowDocument string for
 * tooltips, and the other two store a Hashtable of settings in the per-user, per-assembly isolated
 * store. The settings file is named after the GUID of the given type, so SaveSettings and
 * LoadSettings reach the same file only when both are passed the same Type.
 */
using System;
using System.Text.RegularExpressions;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.IO.IsolatedStorage;
using System.IO;
using System.Collections;

namespace DradaVia.SourceLinks
{
    public class PluginUtils
    {
        public static string WrapTextInFlowDocument(string txt)
        {
            // Do we have a paragraph tag, if not add one.
            Match m = Regex.Match(txt, @"^\s*[<]\s*paragraph",
                                RegexOptions.IgnoreCase);

            // A match means the text already begins with a paragraph element, ignoring case and
            // leading whitespace; otherwise "hi" becomes "<Paragraph>hi</Paragraph>".
            if (m == null || m.Success == false)
            {
                txt = "<Paragraph>" + txt + "</Paragraph>";
            }

            // Make sure there are newlines.
            txt = txt.Replace(Environment.NewLine, @"<LineBreak />");
            // CRLF is replaced before lone LF and CR, so "a\r\nb" gets one LineBreak instead of
            // two.
            txt = txt.Replace("\r\n", @"<LineBreak />");
            txt = txt.Replace("\n", @"<LineBreak />");
            txt = txt.Replace("\r", @"<LineBreak />");

            // The default WPF XAML namespaces let the Paragraph and LineBreak elements resolve
            // when the string is parsed.
            string s = @"<FlowDocument xmlns=""http://schemas.microsoft.com/winfx/2006/xaml/presentation"" xmlns:x=""http://schemas.microsoft.com/winfx/2006/xaml"" >" + txt + @"</FlowDocument>";

            return s;
        }

        /// <summary>
        /// Returns null if nothing was saved, reading fails, or the stored object is not a
        /// Hashtable, because every exception is caught and the `as` cast yields null.
        /// </summary>
        public static Hashtable LoadSettings(Type t)
        {
            Hashtable settings = null;

            try
            {
                IsolatedStorageFile isoStore;
                isoStore = IsolatedStorageFile.GetUserStoreForAssembly();
                // FileMode.Open throws when no settings file exists yet; the outer catch then
                // leaves the result null.
                Stream stream = new IsolatedStorageFileStream(t.GUID.ToString(), FileMode.Open, isoStore);

                try
                {
                    IFormatter formatter = new BinaryFormatter();
                    settings = formatter.Deserialize(stream) as Hashtable;
                }
                finally
                {
                    // Closing in finally releases the file even when deserialization throws.
                    stream.Close();
                }
            }
            catch (Exception)
            {
            }

            return settings;
        }

        public static void SaveSettings(Type t, Hashtable settings)
        {
            try
            {
                IsolatedStorageFile isoStore;
                isoStore = IsolatedStorageFile.GetUserStoreForAssembly();
                // FileMode.Create overwrites earlier settings; errors are silently dropped, and the
                // stream is closed whether serialization succeeds or throws.
                Stream stream = new IsolatedStorageFileStream(t.GUID.ToString(), FileMode.Create, isoStore);

                try
                {
                    IFormatter formatter = new BinaryFormatter();
                    formatter.Serialize(stream, settings);
                }
                finally
                {
                    stream.Close();
                }
            }
            catch (Exception)
            {
            }
        }
    }
}
