/*
 * Measures a territory's object size as the character count of its JSON serialization.
 */
using Newtonsoft.Json;
using NWS_Desktop.Models;

namespace NWS_Desktop.DataConnection
{
    public static partial class AppObjectCreator
    {
        public static int GetTerritoryObjectSize(NWSDataObject _brilevioDataObject, Territory territory)
        {
            dynamic value = AppObjectCreator.CreateTerritoryObject(_brilevioDataObject, territory, true);
            // Length counts the UTF-16 characters of the JSON string, not its encoded bytes.
            return JsonConvert.SerializeObject(value, jsonSettings).Length;
        }
    }
}
