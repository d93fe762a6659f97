using NWS_Desktop.Models;
using System;
using System.Collections.Generic;

namespace NWS_Desktop.DataConnection
{
    public static partial class AppObjectCreator
    {
        /// <summary>
        /// The territories object the other version's send screen uploads: each territory's app
        /// object under its ID. The second value is blank, or the error that stopped the build; the
        /// screen sends nothing then.
        /// </summary>
        public static (IDictionary<string, object> value, string tempDataSource) CreateTerritoriesObject(NWSDataObject _nwsDataObject, List<Territory> territories)
        {
            IDictionary<string, object> territoriesObject = new Dictionary<string, object>();
            try
            {
                foreach (Territory territory in territories)
                {
                    territoriesObject[territory.ID.ToString()] = CreateTerritoryObject(_nwsDataObject, territory);
                }

                return (territoriesObject, "");
            }
            catch (Exception ex)
            {
                LogWriter.WriteErrorLog("Error AppConnector() - CreateTerritoriesObject: " + ex.ToString());
                return (territoriesObject, ex.ToString());
            }
        }
    }
}
