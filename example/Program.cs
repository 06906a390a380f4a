// Plays the host's part, and no more: the VA add-in (its stand-in) in AST mode, the package
// started as the IDE starts it, then the action script named on the command line, with the test
// log on standard output.
using System;
using System.IO;
using DradaVia.SourceLinks;
using DradaVia.VisualAssist.Interop;

static class Program
{
    static int Main(string[] args)
    {
        if (args.Length != 1)
        {
            Console.Error.WriteLine("usage: mono SourceLinksExample.exe SCRIPT");
            return 1;
        }

        // The default registry root asks the IDE for its version, so the saved options that the
        // AST options read come from a root of the example's own.
        SourceLinkUtilities.SetRegistryRoot(@"Software\SourceLinksExample");
        VaManagedService va = VaManagedService.Get();
        va.SetAstEnabled(true);
        HwPackage.EnsurePackageInitialized();
        va.RunScript(File.ReadAllText(args[0]));
        return 0;
    }
}
