// Stand-in for the FontAwesome6.Svg library: loads icon SVG documents into an in-memory store.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;

namespace FontAwesome6.Svg
{
    /// <summary>
    /// Keeps SVG icon documents by name: each *.svg file of a folder under its file name, or one
    /// embedded SVG resource under its resource name. A path or resource that is not there adds
    /// nothing, so icons without art stay blank.
    /// </summary>
    public static class FontAwesomeSvg
    {
        private static readonly Dictionary<string, string> svgDocuments = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

        public static void LoadFromDirectory(string path)
        {
            if (!Directory.Exists(path)) return;
            foreach (string file in Directory.EnumerateFiles(path, "*.svg", SearchOption.AllDirectories))
            {
                svgDocuments[Path.GetFileNameWithoutExtension(file)] = File.ReadAllText(file);
            }
        }

        public static void LoadFromResource(string resourceName, Assembly assembly)
        {
            using Stream stream = assembly.GetManifestResourceStream(resourceName);
            if (stream == null) return;
            using StreamReader reader = new StreamReader(stream);
            svgDocuments[resourceName] = reader.ReadToEnd();
        }
    }
}
