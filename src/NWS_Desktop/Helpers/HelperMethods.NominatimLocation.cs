/*
 * Reverse-geocodes a coordinate pair through the public Nominatim service and turns the reply into
 * a TerritoryAddress. The request carries the configured email address, the geocodejson reply is
 * read as dynamic JSON, and only non-blank fields are copied onto the new address. Results come
 * back as a tuple of message, details and address, so callers learn of failures from the strings
 * rather than from exceptions.
 */
using System;
using System.Globalization;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using NWS_Desktop.Models;
using System.Runtime.CompilerServices;
using Microsoft.Win32;
using Newtonsoft.Json;
using Application = System.Windows.Application;
using System.IO.Compression;
using System.Net;
using MessageBox = System.Windows.MessageBox;
using System.Net.NetworkInformation;
using System.Net.Mail;
using Clipboard = System.Windows.Clipboard;
using Array = System.Array;

namespace NWS_Desktop.Helpers
{
    public static partial class HelperMethods
    {
        public static async Task<(string, string, TerritoryAddress)> GetLocation(double latitude, double longitude, CongregationDataViewModel appSecurity)
        {
            // Declared outside the try so both catch branches can return it: null when the failure
            // happens before the object is built, otherwise carrying whatever was filled in so
            // far.
            TerritoryAddress address = null;

            // Invariant culture keeps a decimal point in the coordinates, so 51.5 stays "51.5"
            // rather than "51,5" under cultures that use a comma.
            var url = "https://nominatim.openstreetmap.org/reverse?email=" + appSecurity.Config.EmailAddress + "&format=geocodejson&lat=" + Convert.ToString(latitude, CultureInfo.InvariantCulture) + "&lon=" +
                      Convert.ToString(longitude, CultureInfo.InvariantCulture);

            try
            {
                var downloadTask = await new WebClient {Encoding = Encoding.UTF8}.DownloadStringTaskAsync(url);

                // geocodejson puts the address fields under features[0].properties.geocoding; if the array
                // is empty, the indexing throws and is reported through the general error branch.
                dynamic feature = JsonConvert.DeserializeObject(downloadTask);
                
                // Built before the reply is inspected, so a reply without a geocoding block still
                // yields an address with an ID and the original coordinates.
                address = new TerritoryAddress
                {
                    ID = appSecurity.GenerateUniqueAddressId(),
                    Latitude = latitude,
                    Longitude = longitude,
                    
                };
                
                dynamic properties = feature["features"][0]["properties"];
                if (properties != null && properties["geocoding"] != null)
                {
                    dynamic geocoding = properties["geocoding"];

                    if (!string.IsNullOrWhiteSpace((string) geocoding.housenumber))
                    {
                        address.Number = (string) geocoding.housenumber;
                    }
                    
                    if (!string.IsNullOrWhiteSpace((string) geocoding.street))
                    {
                        address.Street = (string) geocoding.street;
                    }
                    
                    // The district is preferred for the suburb; the locality is used only when the
                    // district is blank.
                    if (!string.IsNullOrWhiteSpace((string) geocoding.district))
                    {
                        address.Suburb = (string) geocoding.district;
                    }
                    else
                    {
                        if (!string.IsNullOrWhiteSpace((string) geocoding.locality))
                        {
                            address.Suburb = (string) geocoding.locality;
                        }
                    }
                    
                    if (!string.IsNullOrWhiteSpace((string) geocoding.state))
                    {
                        address.State = (string) geocoding.state;
                    }
                    
                    if (!string.IsNullOrWhiteSpace((string) geocoding.postcode))
                    {
                        address.PostalCode = (string) geocoding.postcode;
                    }
                }

                // Two empty strings mark success; on failure the first holds a localized prefix
                // ending in a newline and the second the full exception text.
                return ("", "", address);
            }
            catch (WebException ex)
            {
                return (appSecurity.ProgramUI.ConnectionError + Environment.NewLine, ex.ToString(), address);
            }
            catch (Exception ex)
            {
                return (appSecurity.ProgramUI.Error + Environment.NewLine, ex.ToString(), address);
            }
        }
    }
}
