using System;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using NWS_Desktop.Models;

namespace NWS_Desktop.Helpers
{
    /// <summary>
    /// The sharing server regions that ReverseGeocodeAddress (HelperMethods.OpenCageReverseGeocoding.cs) gives their own
    /// geocoding key: the regions 3 and 5 that PerformForwardGeocodingQueryAsync
    /// (HelperMethods.CodesOrderingAndForwardGeocoding.cs) sends to their own geocoding server. Settings.SharingServerRegion holds
    /// the region's number.
    /// </summary>
    public enum ServerRegion
    {
        Australia = 3,
        NewZealand = 5
    }

    public static partial class HelperMethods
    {
        // The reverse geocoders GeocodeLocation (HelperMethods.GeocodeLocationAndJsonSettings.cs) picks by
        // Settings.SelectedGeocodingProviderIndex, in the order of ProgramUI.GeocodingProviders
        // ("Bing", "Nominatim", "Google"). Nominatim is GetLocation (HelperMethods.NominatimLocation.cs); the
        // program holds no Bing or Google geocoder, so those two are written here as plain HTTP
        // clients. Like the program's other geocoders they return (error label, error detail,
        // address): both strings are empty on success.

        /// <summary>The Bing Maps reverse geocoder (provider index 0).</summary>
        private static Task<(string, string, TerritoryAddress)> GetTerritoryAddressFromCacheAsync(CongregationDataViewModel context, double lat, double lon) =>
            ReverseGeocodeAsync(context, lat, lon, "https://dev.virtualearth.net/REST/v1/Locations/" + Coordinates(lat, lon) + "?key=" + Uri.EscapeDataString(context.Config.BING_MAPS_API_KEY ?? string.Empty), (json, address) =>
            {
                JToken found = json["resourceSets"][0]["resources"][0]["address"];
                // Bing gives the number and street as one address line.
                address.Street = (string)found["addressLine"];
                address.Suburb = (string)found["locality"];
                address.State = (string)found["adminDistrict"];
                address.PostalCode = (string)found["postalCode"];
            });

        /// <summary>The Google reverse geocoder (provider index 2).</summary>
        private static Task<(string, string, TerritoryAddress)> GetTerritoryAddressByCoordinatesAsync(CongregationDataViewModel context, double lat, double lon) =>
            ReverseGeocodeAsync(context, lat, lon, "https://maps.googleapis.com/maps/api/geocode/json?latlng=" + Coordinates(lat, lon) + "&key=" + Uri.EscapeDataString(context.Config.GOOGLE_GEOCODING_API_KEY ?? string.Empty), (json, address) =>
            {
                JArray parts = (JArray)json["results"][0]["address_components"];
                string Part(string type) => (string)parts.FirstOrDefault(p => p["types"].Any(t => (string)t == type))?["long_name"];
                address.Number = Part("street_number");
                address.Street = Part("route");
                address.Suburb = Part("sublocality") ?? Part("locality");
                address.State = Part("administrative_area_level_1");
                address.PostalCode = Part("postal_code");
            });

        private static string Coordinates(double lat, double lon) => Convert.ToString(lat, CultureInfo.InvariantCulture) + "," + Convert.ToString(lon, CultureInfo.InvariantCulture);

        /// <summary>
        /// Asks the service at url and fills a new address at the point from its JSON reply.
        /// </summary>
        private static async Task<(string, string, TerritoryAddress)> ReverseGeocodeAsync(CongregationDataViewModel context, double lat, double lon, string url, Action<JObject, TerritoryAddress> fill)
        {
            TerritoryAddress address = null;
            try
            {
                JObject json = JObject.Parse(await new WebClient { Encoding = Encoding.UTF8 }.DownloadStringTaskAsync(url));
                address = new TerritoryAddress { ID = context.GenerateUniqueAddressId(), Latitude = lat, Longitude = lon };
                fill(json, address);
                return (string.Empty, string.Empty, address);
            }
            catch (WebException ex)
            {
                return (context.ProgramUI.ConnectionError + ":", ex.ToString(), address);
            }
            catch (Exception ex)
            {
                return (context.ProgramUI.Error + ":", ex.ToString(), address);
            }
        }
    }
}
