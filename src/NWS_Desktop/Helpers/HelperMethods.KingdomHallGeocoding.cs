/*
 * Geocodes a congregation's kingdom hall address through a web geocoding service and returns the
 * first match converted to Web Mercator. The result is a tuple of message title, message detail
 * and point, with empty messages on success.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Interop;

namespace NWS_Desktop.Helpers
{
    public static partial class HelperMethods
    {
        public async static Task<(string senderName, string sendMsg, ThinkGeo.Core.PointShape userLocation)> Askdassisant(CongregationDataViewModel Query, string Name)
        {
            // Stays null unless both coordinates are present or a request fails, so callers must
            // check it even when the messages are empty.
            ThinkGeo.Core.PointShape pointShape = null;
            string address = Query.Congregation.KingdomHallAddress;
            // Address parts are concatenated and then URL encoded as a single query value.
            string requestUrl = "https://geocoding.example/lookup?address=" + Uri.EscapeDataString(address + ", " + Name + ", " + Query.Congregation.CountryCode) + "&key=YOUR_API_KEY";
            try
            {
                string response = await new System.Net.WebClient { Encoding = System.Text.Encoding.UTF8 }.DownloadStringTaskAsync(requestUrl);
                dynamic obj = Newtonsoft.Json.JsonConvert.DeserializeObject(response);
                Console.WriteLine("HI " + obj);

                // Only the first result is read; a missing or empty result list throws and lands
                // in the general catch below.
                if (obj["result_list"][0]["result_geometry"]["result_location"]["Lat"] != null && obj["result_list"][0]["result_geometry"]["result_location"]["Lon"] != null)
                {
                    double lon = (double)obj["result_list"][0]["result_geometry"]["result_location"]["Lon"];
                    double lat = (double)obj["result_list"][0]["result_geometry"]["result_location"]["Lat"];
                    // PointShape takes x then y, hence longitude before latitude.
                    pointShape = ConvertPointToWebMercator(new ThinkGeo.Core.PointShape(lon, lat));
                }

                return (string.Empty, string.Empty, pointShape);
            }
            catch (System.Net.WebException ex)
            {
                // Network failures get the connection-error title, while everything else gets the
                // generic error title.
                return (Query.ProgramUI.ConnectionError + Environment.NewLine, ex.ToString(), pointShape);
            }
            catch (Exception ex)
            {
                return (Query.ProgramUI.Error + Environment.NewLine, ex.ToString(), pointShape);
            }
        }
    }
}
