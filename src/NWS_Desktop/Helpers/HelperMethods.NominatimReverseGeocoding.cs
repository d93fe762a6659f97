/*
 * Turns a latitude and longitude into a TerritoryAddress by querying the OpenStreetMap Nominatim
 * reverse endpoint and copying the house number, road, suburb, state and postcode out of the JSON
 * reply. The result is a tuple: status and description are empty on success, and on failure they
 * carry a localized error label and the exception text. Callers are expected to check status
 * rather than catch exceptions. The view model supplies the reply language, the new address ID and
 * the error labels.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using MicroMvvm;
using System;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Net;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using NWS_Desktop.Models;
using Syncfusion.UI.Xaml.Grid;
using System.Text.Json;
using CsvHelper.Configuration.Attributes;
using CsvHelper.Configuration;
using Google.Cloud.Firestore;
using System.Threading.Tasks.Dataflow;
using System.Text.Json.Serialization;
using Google.Protobuf.Collections;
using Microsoft.VisualBasic;
using Newtonsoft.Json.Serialization;
using System.Net.Http;
using Spire.Doc;
using Spire.Doc.Documents;
using NWS_Desktop.Helpers;
using QRCoder;
using System.Net.Http.Headers;
using Microsoft.VisualBasic.Logging;
using Syncfusion.Data;
using Google.Cloud.Firestore.V1;
using Syncfusion.Pdf.Grid;
using Syncfusion.Pdf;
using Syncfusion.Pdf.Parsing;
using Syncfusion.Pdf.Graphics;
using static System.Net.WebRequestMethods;
using CsvHelper;
using System.Windows.Media.Animation;
using System.Timers;
using System.Threading.Channels;


using File = System.IO.File;
using System.Windows.Media.Media3D;

namespace NWS_Desktop.Helpers
{
    public static partial class HelperMethods
    {
        private static async Task<(string status, string description, TerritoryAddress address)> ReverseGeocoding(CongregationDataViewModel context, double latitude, double longitude)
        {
            // These defaults are returned unchanged only if nothing below assigns them, so a null
            // address paired with an empty status cannot come out of this method.
            string status = string.Empty;
            string description = string.Empty;
            TerritoryAddress territoryAddress = null;

            // The culture name, for example "de-DE", is passed as accept-language so that
            // Nominatim returns place names in the program's language.
            string language = context.ProgramLanguageCultureInfo.Name;
            // Invariant formatting keeps the decimal point, so 52.5 is sent as "52.5" and not
            // "52,5" under a German culture, which would corrupt the query string.
            string lat = Convert.ToString(latitude, CultureInfo.InvariantCulture);
            string lon = Convert.ToString(longitude, CultureInfo.InvariantCulture);
            string url = "https://nominatim.openstreetmap.org/reverse?format=json&accept-language=" + language + "&lat=" + lat + "&lon=" + lon;

            try
            {
                WebClient wc = new WebClient();

                // Set the desired encoding (utf-8 in this case)
                wc.Encoding = Encoding.UTF8;

                // Network or HTTP failures surface here as WebException and are handled by the
                // first catch.
                var geocodeFindResult = await wc.DownloadStringTaskAsync(url);

                dynamic addressJsonObj = JsonConvert.DeserializeObject(geocodeFindResult);
                Console.WriteLine("Reverse geocoding result: " + addressJsonObj);

                // The address is created before any field is read. If a later lookup throws, the
                // caller still receives this object with an ID and coordinates, next to a
                // non-empty error status.
                territoryAddress = new TerritoryAddress()
                {
                    ID = context.GenerateUniqueAddressId(),
                    Latitude = latitude,
                    Longitude = longitude
                };

                // The lookups below use dynamic JSON access. A missing features array, an empty
                // array, or a missing inner node such as address or suburb throws at runtime, and
                // the general catch reports it. Only a missing context node is skipped quietly.
                if (addressJsonObj["features"][0]["properties"]["context"] != null)
                {
                    if (!string.IsNullOrWhiteSpace((string)addressJsonObj["features"][0]["properties"]["context"]["address"].house_number))
                    {
                        territoryAddress.Number = (string)addressJsonObj["features"][0]["properties"]["context"]["address"].house_number;
                    }

                    if (!string.IsNullOrWhiteSpace((string)addressJsonObj["features"][0]["properties"]["context"]["address"].road))
                    {
                        territoryAddress.Street = (string)addressJsonObj["features"][0]["properties"]["context"]["address"].road;
                    }

                    // The suburb falls back to city_district only when the suburb node exists but
                    // its name is blank.
                    if (!string.IsNullOrWhiteSpace((string)addressJsonObj["features"][0]["properties"]["context"]["suburb"].name))
                    {
                        territoryAddress.Suburb = (string)addressJsonObj["features"][0]["properties"]["context"]["suburb"].name;
                    }
                    else if (!string.IsNullOrWhiteSpace((string)addressJsonObj["features"][0]["properties"]["context"]["city_district"].name))
                    {
                        territoryAddress.Suburb = (string)addressJsonObj["features"][0]["properties"]["context"]["city_district"].name;
                    }

                    if (!string.IsNullOrWhiteSpace((string)addressJsonObj["features"][0]["properties"]["context"]["region"].state))
                    {
                        territoryAddress.State = (string)addressJsonObj["features"][0]["properties"]["context"]["region"].state;
                    }

                    if (!string.IsNullOrWhiteSpace((string)addressJsonObj["features"][0]["properties"]["context"]["postcode"].name))
                    {
                        territoryAddress.PostalCode = (string)addressJsonObj["features"][0]["properties"]["context"]["postcode"].name;
                    }
                }

                // Empty strings signal success to the caller.
                status = string.Empty;
                description = string.Empty;
            }
            catch (WebException ex)
            {
                // The label gets a trailing space, and the full exception text, including the
                // stack trace, goes into description.
                status = context.ProgramUI.ConnectionError + " ";
                description = ex.ToString();
            }
            catch (Exception ex)
            {
                status = context.ProgramUI.Error + " ";
                description = ex.ToString();
            }
            // The address may be null when the download or parsing failed before it was created.
            return new(status, description, territoryAddress);
        }
    }
}
