/*
 * Pairs a region code with its country code and a name.
 */
namespace NWS_Desktop.Models
{
    public class Region
    {
        public string RegionCode { get; set; }
        public string CountryCode { get; set; }
        public string Name { get; set; }
    }
}
