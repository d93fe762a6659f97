using System.Windows;
using System.Reflection;
using System.Resources;
using System.Runtime.InteropServices;

[assembly: ThemeInfo(ResourceDictionaryLocation.None, ResourceDictionaryLocation.SourceAssembly)]
[assembly: AssemblyTitle("BRILEVIO Desktop")]
[assembly: AssemblyDescription("Provides a new way to manage your weekly meetings and territories.")]
[assembly: AssemblyConfiguration("")]
[assembly: AssemblyCompany("BRILEVIO Software LLC")]
[assembly: AssemblyProduct("BRILEVIO Desktop")]
[assembly: AssemblyCopyright("Copyright © 2025")]
[assembly: AssemblyTrademark("")]
[assembly: AssemblyCulture("")]

[assembly: ComVisible(false)]
[assembly: NeutralResourcesLanguage("en-US", UltimateResourceFallbackLocation.MainAssembly)]
[assembly: AssemblyVersion("4.0.0.0")]
[assembly: AssemblyInformationalVersion("release/4.0.0")]
[assembly: AssemblyFileVersion("4.0.0.15")]
