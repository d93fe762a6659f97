/*
 * Provides shared helpers for geocoding a map point, splitting a list into chunks, and building
 * Json.NET settings. GeocodeLocation reads the provider index from the congregation settings and
 * picks one lookup; GetLocation is the fallback when that lookup leaves the latitude blank.
 * JSipSettings returns settings whose error handler lets deserialization continue past bad enum
 * values, whether in generic lists or in object properties.
 */
using NWS_Desktop.Models;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace NWS_Desktop.Helpers
{
    public static partial class HelperMethods
    {

        /// <summary>
        /// Looks up the territory address at a map location and returns the latitude, longitude and parsed address object.
        /// </summary>
        /// <param name="context">The congregation data the lookup settings are taken from.</param>
        /// <param name="lat">The latitude of the location.</param>
        /// <param name="lon">The longitude of the location.</param>
        /// <returns>A tuple containing Latitude, Longitude and the parsed address object.</returns>
        public static async Task<(string lat, string lon, TerritoryAddress address)> GeocodeLocation(CongregationDataViewModel context, double lat, double lon)
        {
            // Latitude starts empty so that the check below handles an index other than 0 or 2 the
            // same way as a lookup that found nothing.
            string latitude = string.Empty;
            string longitude = string.Empty;
            TerritoryAddress addrObj = null;

            if (context.Settings.SelectedGeocodingProviderIndex == 0)
            {
                var GIResults = await GetTerritoryAddressFromCacheAsync(context, lat, lon);
                latitude = GIResults.Item1;
                longitude = GIResults.Item2;
                addrObj = GIResults.Item3;
            }

            if (context.Settings.SelectedGeocodingProviderIndex == 2)
            {
                var GIResults = await GetTerritoryAddressByCoordinatesAsync(context, lat, lon);
                latitude = GIResults.Item1;
                longitude = GIResults.Item2;
                addrObj = GIResults.Item3;
            }

            // Runs for index 1, and also when the cache or coordinate lookup left the latitude
            // null or whitespace; its result replaces all three values.
            if (context.Settings.SelectedGeocodingProviderIndex == 1 || String.IsNullOrWhiteSpace(latitude))
            {
                var GIResults = await GetLocation(lat, lon, context);
                latitude = GIResults.Item1;
                longitude = GIResults.Item2;
                addrObj = GIResults.Item3;
            }

            return (latitude, longitude, address: addrObj);
        }

        /// <summary>
        /// Yields copies lazily; for example, 10 items with chunkSize 4 give chunks of 4, 4 and 2.
        /// chunkSize must be positive for the loop to advance.
        /// </summary>
        public static IEnumerable<List<T>> ParseIntoCollections<T>(List<T> source, int chunkSize)
        {
            for (int i = 0; i < source.Count; i += chunkSize)
                yield return source.GetRange(i, Math.Min(chunkSize, source.Count - i));
        }

        public static JsonSerializerSettings JSipSettings()
        {
            // One resolver is captured by the Error lambda and reused for every error raised under
            // these settings.
            DefaultContractResolver contractResolver = new DefaultContractResolver();

            // Populate fills missing members with their default values, Replace builds new
            // collections instead of adding to existing ones, and nulls are written out.
            return new JsonSerializerSettings()
            {
                DefaultValueHandling = DefaultValueHandling.Populate,
                ObjectCreationHandling = ObjectCreationHandling.Replace,
                NullValueHandling = NullValueHandling.Include,
                Error = (_, e) =>
                {
                    // Ignore serialization errors on enum types so that a single
                    // unknown enum value does not fail the whole deserialization.
                    if (!(e.ErrorContext.Error is JsonSerializationException))
                        return;

                    // Array/list enum
                    if (e.CurrentObject is IList list
                        && list.GetType().IsGenericType)
                    {
                        // For List<Status?> the item type is Status?, and
                        // Nullable.GetUnderlyingType unwraps it to Status.
                        Type itemType = list.GetType().GetGenericArguments()[0];
                        if ((Nullable.GetUnderlyingType(itemType) ?? itemType).IsEnum)
                        {
                            e.ErrorContext.Handled = true;
                        }
                        // Returns for every generic list, enum or not, so a list error never
                        // reaches the member lookup below.
                        return;
                    }

                    // Non-array enum
                    if (e.CurrentObject is null)
                        return;

                    // Non-object contracts, such as dictionary or array contracts, cast to null
                    // here and are left unhandled.
                    var objectContract = contractResolver.ResolveContract(e.CurrentObject.GetType()) as JsonObjectContract;
                    if (objectContract is null)
                        return;

                    var memberProperty = objectContract.Properties.GetClosestMatchProperty(e.ErrorContext.Member?.ToString() ?? string.Empty);
                    if (memberProperty is null || !(Nullable.GetUnderlyingType(memberProperty.PropertyType) ?? memberProperty.PropertyType).IsEnum)
                        return;

                    // Marking the error handled makes the serializer skip this value and keep
                    // reading the rest of the input.
                    e.ErrorContext.Handled = true;
                }
            };
        }
    }
}
