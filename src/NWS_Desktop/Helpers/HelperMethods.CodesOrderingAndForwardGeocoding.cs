/*
 * Collects small shared helpers for links, sorting, progress text, random codes, data-type
 * grouping and address geocoding. Address and apartment sorting build lazy ordered sequences with
 * layered culture-aware, case-insensitive keys. Code generation draws random eight-digit
 * candidates and screens them through IsSafeCandidateCode. Geocoding runs one web query per
 * address through the view model, which supplies the key, the server choice and the country code.
 * It always returns a message, detail and location tuple instead of throwing.
 */
using GongSolutions.Wpf.DragDrop.Utilities;
using Microsoft.Identity.Client;
using Newtonsoft.Json;
using NWS_Desktop.Models;
using NWS_Desktop.UI_Objects;
using NWS_Desktop.UI_Objects.Enums;
using NWS_Desktop.ViewModels;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using ThinkGeo.Core;
using MessageBox = System.Windows.MessageBox;
using Point = System.Windows.Point;
using Size = System.Windows.Size;
using WindowState = System.Windows.WindowState;

namespace NWS_Desktop.Helpers
{
    public static partial class HelperMethods
    {
        /// <summary>
        /// Adds an https prefix when the text is not already a well-formed absolute URI, such as a
        /// bare host name. Null, empty or whitespace input is returned unchanged.
        /// </summary>
        internal static string CreateLink(string url)
        {
            if(!string.IsNullOrWhiteSpace(url) && !Uri.IsWellFormedUriString(url, UriKind.Absolute))
            {
                url = "https://" + url;
            }

            return url;
        }

        /// <summary>
        /// Sorts by suburb, then street, then by the pieces the splitter pulls from each address
        /// number, and finally by the raw number text so that ties still have a fixed order. The
        /// splitter is given the territory before sorting because its getters run on it. Sorting is
        /// deferred until the result is enumerated.
        /// </summary>
        internal static IOrderedEnumerable<TerritoryAddress> OrderAddressesForTerritory(this IEnumerable<TerritoryAddress> addresses, CongregationTerritory territory)
        {
            var splitter = new TerritoryAddressSplitter { Territory = territory };

            return addresses.OrderBy(AssignmentDateSelector.Instance.GetSuburb, StringComparer.CurrentCultureIgnoreCase).ThenBy(AssignmentDateSelector.Instance.GetStreet, StringComparer.CurrentCultureIgnoreCase)
            .ThenBy(splitter.GetFirstNumber).ThenBy(splitter.GetFirstLetters, StringComparer.CurrentCultureIgnoreCase)
            .ThenBy(splitter.GetFirstPart, StringComparer.CurrentCultureIgnoreCase).ThenBy(splitter.GetSecondNumber)
            .ThenBy(splitter.GetSecondLetters, StringComparer.CurrentCultureIgnoreCase).ThenBy(splitter.GetSecondPart, StringComparer.CurrentCultureIgnoreCase)
            .ThenBy(i => i.Number ?? string.Empty, StringComparer.CurrentCultureIgnoreCase);
        }

        /// <summary>
        /// Apartments are grouped first by whether they have an apartment number, then sorted by
        /// its text and value. The raw number, with null treated as empty, breaks any remaining
        /// ties.
        /// </summary>
        internal static IOrderedEnumerable<TerritoryAddressApartment> OrderApartments(this IEnumerable<TerritoryAddressApartment> apartments)
        {

            return apartments.OrderBy(AssignmentDateSelector.Instance.HasApartmentNumber).ThenBy(AssignmentDateSelector.Instance.GetApartmentNumberText, StringComparer.CurrentCultureIgnoreCase)
            .ThenBy(AssignmentDateSelector.Instance.GetApartmentNumberValue).ThenBy(i => i.Number ?? string.Empty, StringComparer.CurrentCultureIgnoreCase);
        }

        /// <summary>
        /// Returns an empty string when total is zero or negative, so no division takes place. The
        /// result is rounded to a whole percent: 1 of 3 gives 33.33, shown as "Progress: 33%", and
        /// 2 of 3 shows as 67%. If completed exceeds total, the figure goes above 100.
        /// </summary>
        internal static string FormatPercentage(int completed, int total)
        {
            if (total > 0)
            {
                var percentage = (Convert.ToDouble(completed) / Convert.ToDouble(total)) * 100;

                return "Progress: " + percentage.ToString("0") + "%";
            }
            else
            {
                return string.Empty;
            }
        }

        internal static string GenerateUniqueCode()
        {
            // Tries up to ten random candidates and returns the first that passes the screen.
            for (int attempt = 0; attempt < 10; attempt++)
            {
                var code = Random.Next(10000000, 99999999).ToString();

                if (IsSafeCandidateCode(code))
                {
                    return code;
                }
            }

            // After ten rejections, a fresh candidate is returned without being screened.
            return Random.Next(10000000, 99999999).ToString();
        }

        internal static int GenerateRandomNumber() => Random.Next(10000000, 99999999);

        /// <summary>
        /// Returns false when the code contains any listed fragment. Because &amp;&amp; binds
        /// tighter than ||, each Contains/EndsWith pair is one condition: that fragment is rejected
        /// only when it appears somewhere other than at the end of the code. For example,
        /// "12345800" fails on "800".
        /// </summary>
        internal static bool IsSafeCandidateCode(string code)
        {
            if (code.StartsWith("0") ||
                code.Contains("800") ||
                code.Contains("888") ||
                code.Contains("877") ||
                code.Contains(StringResolver.GetString(-280821395)) && !code.EndsWith(StringResolver.GetString(-280821395)) ||
                code.Contains(StringResolver.GetString(-280821385)) && !code.EndsWith(StringResolver.GetString(-280821385)) ||
                code.Contains(StringResolver.GetString(-280821383)) && !code.EndsWith(StringResolver.GetString(-280821383)) ||
                code.Contains(StringResolver.GetString(-280821437)) && !code.EndsWith(StringResolver.GetString(-280821437)) ||
                code.Contains(StringResolver.GetString(-280821419)) && !code.EndsWith(StringResolver.GetString(-280821419)) ||
                code.Contains(StringResolver.GetString(-280821409)) && !code.EndsWith(StringResolver.GetString(-280821409)) ||
                code.Contains(StringResolver.GetString(-280821599)) ||
                code.Contains(StringResolver.GetString(-280821590)) ||
                code.Contains(StringResolver.GetString(-280821569)) ||
                code.Contains(StringResolver.GetString(-280821632)) ||
                code.Contains(StringResolver.GetString(-280821622)) ||
                code.Contains(StringResolver.GetString(-280821604)) ||
                code.Contains(StringResolver.GetString(-280821530)) ||
                code.Contains(StringResolver.GetString(-280821528)) ||
                code.Contains(StringResolver.GetString(-280821518)) ||
                code.Contains("888") ||
                code.Contains(StringResolver.GetString(-280821564)) ||
                code.Contains(StringResolver.GetString(-280821554)) ||
                code.Contains(StringResolver.GetString(-280821552)))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Only these four values count as territory data. Every other value returns false.
        /// </summary>
        internal static bool IsTerritoryDataType(AppDataToReceiveTypes type) => type == AppDataToReceiveTypes.NewAddress ||
        type == AppDataToReceiveTypes.TerritoryAddressNote ||
        type == AppDataToReceiveTypes.WeekendMeetingAttendance ||
        type == AppDataToReceiveTypes.CompletedTerritory;


        /// <summary>
        /// Only these seven values count as person data. A value can match neither group.
        /// </summary>
        internal static bool IsPersonDataType(AppDataToReceiveTypes type) => type == AppDataToReceiveTypes.EmergencyContacts ||
        type == AppDataToReceiveTypes.PersonInformation ||
        type == AppDataToReceiveTypes.PublisherReport ||
        type == AppDataToReceiveTypes.TerritoryRequest ||
        type == AppDataToReceiveTypes.LiteratureRequest ||
        type == AppDataToReceiveTypes.HospitalityRequest ||
        type == AppDataToReceiveTypes.AwayPeriods;

        /// <summary>
        /// Passes straight through to the geocoding extension method below.
        /// </summary>
        internal static Task<(string Message, string Detail, PointShape Location)> GetTerritoryPointAsync(CongregationDataViewModel viewModel, string address) => viewModel.PerformForwardGeocodingQueryAsync(address);

        internal static async Task<(string Message, string Detail, PointShape Location)> PerformForwardGeocodingQueryAsync(this CongregationDataViewModel viewModel, string address)
        {
            PointShape location = null;
            // The key comes from the view model on each call.
            string key = viewModel.GetLocationIQNextAPIKey();
            string server = StringResolver.GetString(-280816516);

            // Sharing regions 3 and 5 use the alternative server. Every other region keeps the
            // default server.
            if (viewModel.Settings.SharingServerRegion == 3 || viewModel.Settings.SharingServerRegion == 5)
            {
                server = StringResolver.GetString(-280816570);
            }

            // The address is encoded before it is put into the query text.
            var url = StringResolver.GetString(-280816568) + server + StringResolver.GetString(-280816551) + key + StringResolver.GetString(-280815740) + Uri.EscapeDataString(address ?? string.Empty) + StringResolver.GetString(-280815730) + viewModel.Congregation.CountryCode + StringResolver.GetString(-280815643);

            try
            {
                // The response is decoded as UTF-8 before the JSON is parsed.
                var response = await new WebClient() { Encoding = Encoding.UTF8 }.DownloadStringTaskAsync(url);
                dynamic result = JsonConvert.DeserializeObject(response);
                // Only the first result is used. A location is produced only when both coordinate
                // fields are present; otherwise it stays null, and the empty message still signals
                // success.
                if (result[0][StringResolver.GetString(-280815618)] != null && result[0][StringResolver.GetString(-280815680)] != null)
                {
                    // The field read for x is the one tested second above. The point is converted
                    // to Web Mercator before it is returned.
                    double x = (double)result[0][StringResolver.GetString(-280815680)];
                    double y = (double)result[0][StringResolver.GetString(-280815618)];

                    location = ConvertPointToWebMercator(new PointShape(x, y));
                }

                return (string.Empty, string.Empty, location);
            }
            catch (WebException ex)
            {
                // Network failures are labelled with the connection-error text and keep the full
                // exception as detail. The location is null here.
                return (viewModel.ProgramUI.ConnectionError + ":", ex.ToString(), location);
            }
            catch (Exception ex)
            {
                // Any other failure, such as bad JSON or an empty result array, gets the general
                // error label instead.
                return (viewModel.ProgramUI.Error + ":", ex.ToString(), location);
            }
        }
    }
}
