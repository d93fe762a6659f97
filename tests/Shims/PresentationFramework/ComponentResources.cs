// Test-only shim: where WPF's Application.LoadComponent finds a component's layout. A relative URI
// such as "/NWS_Desktop;component/views/mainwindow.xaml" names a part of that assembly's
// "<AssemblyName>.g.resources", where the XAML compiler keeps each view as BAML under its lowercased
// path (".xaml" becomes ".baml"); a URI without ";component" names a part of the application's
// assembly (here the component's own). A part that isn't there fails as in WPF.
using System.Collections;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Resources;

namespace System.Windows
{
    internal static class ComponentResources
    {
        private const string Component = ";component/";

        internal static void Locate(object component, Uri resourceLocator)
        {
            ArgumentNullException.ThrowIfNull(component);
            ArgumentNullException.ThrowIfNull(resourceLocator);
            if (resourceLocator.IsAbsoluteUri)
                throw new ArgumentException("Cannot use absolute URI.", nameof(resourceLocator));
            string part = resourceLocator.OriginalString.TrimStart('/');
            Assembly assembly = component.GetType().Assembly;
            int split = part.IndexOf(Component, StringComparison.OrdinalIgnoreCase);
            if (split >= 0)
            {
                string name = part.Substring(0, split).Split(';')[0];
                assembly = AppDomain.CurrentDomain.GetAssemblies().FirstOrDefault(a => string.Equals(a.GetName().Name, name, StringComparison.OrdinalIgnoreCase)) ?? Assembly.Load(name);
                part = part.Substring(split + Component.Length);
            }
            part = part.ToLowerInvariant();
            string key = part.EndsWith(".xaml", StringComparison.Ordinal) ? part.Substring(0, part.Length - 5) + ".baml" : part;
            if (!Contains(assembly, key))
                throw new IOException("Cannot locate resource '" + part + "'.");
        }

        private static bool Contains(Assembly assembly, string key)
        {
            using Stream stream = assembly.GetManifestResourceStream(assembly.GetName().Name + ".g.resources");
            if (stream == null)
                return false;
            using var reader = new ResourceReader(stream);
            IDictionaryEnumerator entries = reader.GetEnumerator();
            while (entries.MoveNext())
                if ((string)entries.Key == key)
                    return true;
            return false;
        }
    }
}
