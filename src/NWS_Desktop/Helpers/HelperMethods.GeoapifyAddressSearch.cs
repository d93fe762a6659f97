/*
 * Geocodes a free-text address with the Geoapify search API, limited to the congregation's country
 * code, and returns the first match in web mercator. On success both strings are empty; on failure
 * they hold an error label and the exception text, and coordinates stay null.
 */
using NWS_Desktop.Views;
using Newtonsoft.Json;
using System;
using System.Text;
using System.Threading.Tasks;
using System.Net;
using ThinkGeo.Core;

namespace NWS_Desktop.Helpers
{
    public static partial class HelperMethods
    {
        public static async Task<(string name, string phoneNumber, PointShape? coordinates)> getLocationAndPhoneNumberFromAddress(CongregationDataViewModel program, string address)
        {
            PointShape? coordinates = null;
            // A null address becomes empty text, and escaping keeps spaces or ampersands from
            // breaking the query string.
            string url = $"https://api.geoapify.com/v1/geocode/search?apiKey={program.Config.geoapifyKey}&text={Uri.EscapeDataString(address ?? string.Empty)}&country_code={program.Congregation.CountryCode}";
            try
            {
                // Get the response from the url
                string response = await new WebClient() { Encoding = Encoding.UTF8 }.DownloadStringTaskAsync(url);
                dynamic data = JsonConvert.DeserializeObject(response);
                // Only the first feature is read; an empty result throws here and falls into the
                // generic error branch.
                if (data["features"][0]["properties"]["lat"] != null && data["features"][0]["properties"]["lon"] != null)
                {
                    // Longitude is passed first because PointShape takes x, then y.
                    double longitude = (double)data["features"][0]["properties"]["lon"];
                    double latitude = (double)data["features"][0]["properties"]["lat"];
                    coordinates = ConvertPointToWebMercator(new PointShape(longitude, latitude));
                }
                return (string.Empty, string.Empty, coordinates);
            }
            catch (WebException e)
            {
                // Network and HTTP failures get the connection-error label instead of the generic
                // one.
                return (program.ProgramUI.ConnectionError + ":", e.ToString(), coordinates);
            }
            catch (Exception e)
            {
                return (program.ProgramUI.Error + ":", e.ToString(), coordinates);
            }
        }
    }
}
