/*
 * Keeps the SourceLinks switches and an ordered list of link options, and moves them to and from
 * the registry. SavedInRegistry starts from a fresh default instance and overwrites it with what
 * is stored, while Save writes every switch and then rewrites all link subkeys. Link order
 * survives the round trip because Save names each subkey by its list index and SavedInRegistry
 * sorts the names before reading them. ASTOptions builds a separate instance from the defaults,
 * taking only one switch from the saved options.
 */
using System;
using System.Collections.Generic;

namespace DradaVia.SourceLinks {
    /// <summary>
    /// The SourceLinks options: the switches and the list of links. They are kept under
    /// SourceLinkUtilities.GetSourceLinksKey(), with one subkey per link in list order.
    /// </summary>
    public class HwOptions {

        /// <summary>
        /// List order is the saved order: Save numbers the subkeys by index and GetLinkOptions
        /// reads by index.
        /// </summary>
        private List<HwLinkOptions> _links = new List<HwLinkOptions>();

        /// <summary>
        /// The defaults: one link for the FogBugz plug-in that ships with the product.
        /// </summary>
        public HwOptions() {
            // SavedInRegistry starts from this instance, so this link is what it returns when
            // nothing is stored, and it is dropped when the key exists.
            _links.Add(new HwLinkOptions {
                Name = "FogBugz",
                Keywords = "case,bug",
                KeywordSfx = ":#",
                ValueType = HwLinkOptions.DataValueType.Number,
                Behavior = HwLinkOptions.LinkBehavior.OpenInExtBrowser,
                PluginName = "FogBugzPlugin"
            });
        }

        public bool Enabled { get; set; } = SourceLinkManager.DefaultEnabled;
        public bool EnabledInPlainText { get; set; }
        public bool EnabledInVATests { get; set; }
        public int RegexTimeout { get; set; } = SourceLinkManager.DefaultRegexTimeout;

        public int LinksCount {
            get { return _links.Count; }
        }

        public HwLinkOptions GetLinkOptions(int index) {
            // An out-of-range index gives null rather than throwing; with 3 links, index 3 or -1
            // both return null.
            return index >= 0 && index < _links.Count ? _links[index] : null;
        }

        public void AddLinks(HwLinkOptions[] links) {
            // Appends in array order with no check for duplicates, so the same link can end up in
            // the list twice.
            _links.AddRange(links);
        }

        public void RemoveLink(HwLinkOptions link) {
            // HwLinkOptions does not override Equals, so this removes the first entry that is the
            // same instance; an equal-looking copy stays in the list.
            _links.Remove(link);
        }

        /// <summary>
        /// The options the user saved; the defaults where nothing was saved yet.
        /// </summary>
        public static HwOptions SavedInRegistry {
            get {
                var options = new HwOptions();
                string key = SourceLinkUtilities.GetSourceLinksKey();
                // No key at all means nothing was ever saved, so the defaults, including the
                // FogBugz link, are returned unchanged.
                if (!SourceLinkUtilities.SubKeyExists(key)) {
                    return options;
                }

                // Enabled and RegexTimeout fall back to the instance's defaults; the other two
                // switches fall back to false.
                options.Enabled = SourceLinkUtilities.GetRegistryValue(key, "Enabled", options.Enabled);
                options.EnabledInPlainText = SourceLinkUtilities.GetRegistryValue(key, "EnabledInPlainText", false);
                options.EnabledInVATests = SourceLinkUtilities.GetRegistryValue(key, "EnabledInVATests", false);
                options.RegexTimeout = SourceLinkUtilities.GetRegistryValue(key, "RegexTimeout", options.RegexTimeout);

                // Link subkeys are named by their zero-padded list index, so sorting restores the order.
                options._links.Clear();
                // When the key exists but has no subkeys, the list stays empty; the default link
                // is not restored.
                string[] names = SourceLinkUtilities.GetSubKeyNames(key);
                Array.Sort(names, StringComparer.Ordinal);
                foreach (string name in names) {
                    // A value missing under a link subkey falls back to the same default the
                    // property has in HwLinkOptions.
                    string linkKey = key + "\\" + name;
                    options._links.Add(new HwLinkOptions {
                        Name = SourceLinkUtilities.GetRegistryValue(linkKey, "Name", string.Empty),
                        Keywords = SourceLinkUtilities.GetRegistryValue(linkKey, "Keywords", string.Empty),
                        KeywordSfx = SourceLinkUtilities.GetRegistryValue(linkKey, "KeywordSfx", string.Empty),
                        UrlExe = SourceLinkUtilities.GetRegistryValue(linkKey, "UrlExe", string.Empty),
                        Args = SourceLinkUtilities.GetRegistryValue(linkKey, "Args", string.Empty),
                        PluginName = SourceLinkUtilities.GetRegistryValue(linkKey, "PluginName", string.Empty),
                        Enabled = SourceLinkUtilities.GetRegistryValue(linkKey, "Enabled", true),
                        ValueType = SourceLinkUtilities.GetRegistryValue(linkKey, "ValueType", HwLinkOptions.DataValueType.Number),
                        Behavior = SourceLinkUtilities.GetRegistryValue(linkKey, "Behavior", HwLinkOptions.LinkBehavior.OpenInExtBrowser)
                    });
                }
                return options;
            }
        }

        /// <summary>
        /// The known options that action scripts run against, whatever the user saved: the
        /// defaults, enabled, with the user's choice of running in other VA tests.
        /// </summary>
        public static HwOptions ASTOptions {
            // Every access builds a new instance and reads the registry again, so changes made to
            // one result are not seen by the next.
            get { return new HwOptions { Enabled = true, EnabledInVATests = SavedInRegistry.EnabledInVATests }; }
        }

        public void Save() {
            string key = SourceLinkUtilities.GetSourceLinksKey();
            SourceLinkUtilities.SetRegistryValue(key, "Enabled", Enabled);
            SourceLinkUtilities.SetRegistryValue(key, "EnabledInPlainText", EnabledInPlainText);
            SourceLinkUtilities.SetRegistryValue(key, "EnabledInVATests", EnabledInVATests);
            SourceLinkUtilities.SetRegistryValue(key, "RegexTimeout", RegexTimeout);

            // The old link subkeys go first, so a removed link doesn't come back.
            foreach (string name in SourceLinkUtilities.GetSubKeyNames(key)) {
                SourceLinkUtilities.DeleteSubKeyTree(key + "\\" + name);
            }
            // Links are written again from index 0, so the subkeys stay numbered without gaps even
            // after RemoveLink.
            for (int i = 0; i < _links.Count; i++) {
                HwLinkOptions link = _links[i];
                // D4 zero-pads the index, so index 2 gives "Link0002", which sorts ordinally
                // before "Link0010" when the options are read back.
                string linkKey = key + "\\Link" + i.ToString("D4");
                SourceLinkUtilities.SetRegistryValue(linkKey, "Name", link.Name);
                SourceLinkUtilities.SetRegistryValue(linkKey, "Keywords", link.Keywords);
                SourceLinkUtilities.SetRegistryValue(linkKey, "KeywordSfx", link.KeywordSfx);
                SourceLinkUtilities.SetRegistryValue(linkKey, "UrlExe", link.UrlExe);
                SourceLinkUtilities.SetRegistryValue(linkKey, "Args", link.Args);
                SourceLinkUtilities.SetRegistryValue(linkKey, "PluginName", link.PluginName);
                SourceLinkUtilities.SetRegistryValue(linkKey, "Enabled", link.Enabled);
                SourceLinkUtilities.SetRegistryValue(linkKey, "ValueType", link.ValueType);
                SourceLinkUtilities.SetRegistryValue(linkKey, "Behavior", link.Behavior);
            }
        }
    }
}
