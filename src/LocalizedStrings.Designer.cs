using System.CodeDom.Compiler;
using System.Diagnostics;
using System.Globalization;
using System.Resources;

[GeneratedCode("System.Resources.Tools.StronglyTypedResourceBuilder", "17.0.0.0")]
[DebuggerNonUserCode]
internal sealed class LocalizedStrings
{
    private static ResourceManager manager;

    private static CultureInfo culture;

    internal LocalizedStrings()
    {
    }

    internal static ResourceManager GetResourceManager()
    {
        if (manager == null)
        {
            manager = new ResourceManager("NWS_Desktop.Properties.Items", typeof(LocalizedStrings).Assembly);
        }
        return manager;
    }

    internal static CultureInfo GetResourceCulture()
    {
        return culture;
    }

    internal static void SetResourceCulture(CultureInfo value)
    {
        culture = value;
    }
}
