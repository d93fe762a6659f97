/*
 * Holds a placemark's name and its polygon outer rings as strings.
 */
using System.Collections.Generic;

namespace LanbeRex.Helpers
{
    internal sealed class KmlPlacemark
    {
        public string Name { get; set; }
        public List<string> PolygonOuterRings { get; set; }
    }
}
