using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using Microsoft.VisualStudio.Shell;

namespace DradaVia.SourceLinks {
    /// <summary>
    /// The IDE package. Whichever comes first, the IDE's Initialize or a new editor view, starts the
    /// extension: plug-ins loaded, options applied, VA services subscribed.
    /// </summary>
    [PackageRegistration(UseManagedResourcesOnly = true)]
    [InstalledProductRegistration("#110", "#112", "1.0", IconResourceID = 400)]
    [Guid(Guids.ProviderGuidText)]
    public sealed class HwPackage : Package {

        private static bool _initialized;

        protected override void Initialize() {
            base.Initialize();
            EnsurePackageInitialized();
        }

        public static void EnsurePackageInitialized() {
            if (_initialized) {
                return;
            }
            _initialized = true;

            SourceLinkManager.SetPlugins(LoadPlugins());
            // In AST mode SubscribeToServices applies the AST options itself.
            if (!SourceLinkManager.IsAstEnabled()) {
                SourceLinkManager.ApplyOptions(HwOptions.SavedInRegistry);
            }
            SourceLinkManager.SubscribeToServices();
        }

        /// <summary>
        /// Creates one instance of each plug-in class in the *.dll files of the Plugins folder beside
        /// this assembly. A file that fails to load is skipped.
        /// </summary>
        private static List<IPlugin> LoadPlugins() {
            var plugins = new List<IPlugin>();
            string folder = Path.Combine(Path.GetDirectoryName(typeof(HwPackage).Assembly.Location), "Plugins");
            if (!Directory.Exists(folder)) {
                return plugins;
            }

            foreach (string file in Directory.GetFiles(folder, "*.dll")) {
                try {
                    foreach (Type type in Assembly.LoadFrom(file).GetTypes()) {
                        // Plug-in classes may be internal; reflection creates them all the same.
                        if (!type.IsAbstract && typeof(IPlugin).IsAssignableFrom(type) &&
                            type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null) {
                            plugins.Add((IPlugin)Activator.CreateInstance(type, true));
                        }
                    }
                }
                catch (Exception) {
                }
            }
            return plugins;
        }
    }
}
