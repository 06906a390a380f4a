using System;
using System.Reflection;

namespace DradaVia.SourceLinks {
    /// <summary>
    /// One link: how its markers are found (keywords, suffixes and a value, or a RE= pattern), what
    /// activating one does, and the plug-in bound to it by name.
    /// </summary>
    public class HwLinkOptions {

        // Both enums follow the order of the items in HwOptionsCtrl's combo boxes, which cast
        // SelectedIndex to them.
        public enum DataValueType { Number, String }

        public enum LinkBehavior { OpenInExtBrowser, OpenInIntBrowser, ShellExecute }

        public string Name { get; set; } = string.Empty;
        public string Keywords { get; set; } = string.Empty;
        public string KeywordSfx { get; set; } = string.Empty;
        public string UrlExe { get; set; } = string.Empty;
        public string Args { get; set; } = string.Empty;
        public string PluginName { get; set; } = string.Empty;
        public bool Enabled { get; set; } = true;
        public DataValueType ValueType { get; set; }
        public LinkBehavior Behavior { get; set; }

        /// <summary>
        /// The pattern of a "RE=" link, or null for a keyword link.
        /// </summary>
        public string GetRegexPattern() {
            return SourceLinkManager.ExtractRegexPattern(Keywords);
        }

        public string[] GetKeywords() {
            return Keywords.Length == 0 ? new string[0] : Keywords.Split(',');
        }

        /// <summary>
        /// Sets the property of that name from an action script's text value: a bool from its text,
        /// an enum by its name. False when there is no such property.
        /// </summary>
        public bool SetProperty(string name, object value) {
            PropertyInfo property = GetType().GetProperty(name);
            if (property == null || !property.CanWrite) {
                return false;
            }

            string text = Convert.ToString(value);
            if (property.PropertyType == typeof(bool)) {
                property.SetValue(this, Convert.ToBoolean(text), null);
            }
            else if (property.PropertyType.IsEnum) {
                property.SetValue(this, Enum.Parse(property.PropertyType, text), null);
            }
            else {
                property.SetValue(this, text, null);
            }
            return true;
        }
    }
}
