/*
 * Turns a latitude/longitude pair into a TerritoryAddress by calling the OpenCage
 * reverse-geocoding service and copying fields from its first result. The method picks a key from
 * the sharing server region setting, builds the request URL, downloads the JSON and reads it
 * dynamically. It reports success or failure through a returned tuple instead of throwing.
 */
using System;
using System.IO;
using System.Text;
using System.Net;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using System.Runtime.CompilerServices;
using System.Timers;
using Microsoft.Win32;
using System.Globalization;
using System.Windows.Media.Animation;
using System.Xml.Serialization;
using Path = System.IO.Path;
using NWS_Desktop.Models;
using NWS_Desktop.Properties;
using System.Security.Cryptography.X509Certificates;
using System.Net.NetworkInformation;
using System.Windows.Shapes;

namespace NWS_Desktop.Helpers
{
    public static partial class HelperMethods
    {
        /// <summary>
        /// On success both strings are empty; on failure result holds a label ending in ": " and
        /// error holds the exception text, while outputAddress is null if the failure came before
        /// parsing, else partly filled.
        /// </summary>
        public static async Task<(string result, string error, TerritoryAddress outputAddress)> ReverseGeocodeAddress(CongregationDataViewModel context, double latitude, double longitude)
        {
            TerritoryAddress outputAddress = null;
            string vKey = GenerateUniqueCode();
            // Invariant culture keeps a dot decimal separator, so 51.5 is never written as "51,5",
            // which would clash with the comma separating the pair in the query.
            string? strLat = Convert.ToString(latitude, CultureInfo.InvariantCulture);
            string? strLon = Convert.ToString(longitude, CultureInfo.InvariantCulture);
            string Key = "YOUR_GEOCODING_API_KEY";
            if ((ServerRegion)context.Settings.SharingServerRegion == ServerRegion.Australia || (ServerRegion)context.Settings.SharingServerRegion == ServerRegion.NewZealand)
            {
                Key = "YOUR_GEOCODING_API_KEY_OCEANIA";
            }
            // %2C+ encodes a comma and a space, so latitude -33.86 and longitude 151.2 become
            // q=-33.86%2C+151.2.
            string url = $"https://api.opencagedata.com/geocode/v1/json?key={Key}&v={vKey}&q={strLat}%2C+{strLon}&pretty=1&no_annotations=1";

            try
            {
                string response = await new WebClient
                {
                    Encoding = Encoding.UTF8,
                }.DownloadStringTaskAsync(url);

                dynamic? json = Newtonsoft.Json.JsonConvert.DeserializeObject(response);
                outputAddress = new TerritoryAddress();
                // A new ID is drawn from the context even if every later field stays empty; the
                // coordinates are kept as passed in, not taken from the response.
                outputAddress.ID = context.GenerateUniqueAddressId();
                outputAddress.Latitude = latitude;
                outputAddress.Longitude = longitude;

                if (json["results"] != null)
                {
                    // Only the first result is read, and each field is copied only when non-blank.
                    // An empty results array throws at [0] and lands in the general catch below.
                    if (!string.IsNullOrWhiteSpace((string)json["results"][0].components.house_number))
                    {
                        outputAddress.Number = (string)json["results"][0].components.house_number;
                    }
                    if (!string.IsNullOrWhiteSpace((string)json["results"][0].components.road))
                    {
                        outputAddress.Street = (string)json["results"][0].components.road;
                    }
                    // Suburb falls back to town when suburb is blank.
                    if (!string.IsNullOrWhiteSpace((string)json["results"][0].components.suburb))
                    {
                        outputAddress.Suburb = (string)json["results"][0].components.suburb;
                    }
                    else if (!string.IsNullOrWhiteSpace((string)json["results"][0].components.town))
                    {
                        outputAddress.Suburb = (string)json["results"][0].components.town;
                    }
                    if (!string.IsNullOrWhiteSpace((string)json["results"][0].components.state))
                    {
                        outputAddress.State = (string)json["results"][0].components.state;
                    }
                    if (!string.IsNullOrWhiteSpace((string)json["results"][0].components.postcode))
                    {
                        outputAddress.PostalCode = (string)json["results"][0].components.postcode;
                    }
                }

                return (string.Empty, string.Empty, outputAddress);
            }
            catch (WebException e)
            {
                // WebException is caught before Exception so network and HTTP failures get the
                // connection-error label rather than the generic one.
                return (context.ProgramUI.ConnectionError + ": ", e.ToString(), outputAddress);
            }
            catch (Exception e)
            {
                return (context.ProgramUI.Error + ": ", e.ToString(), outputAddress);
            }
        }
    }
}
