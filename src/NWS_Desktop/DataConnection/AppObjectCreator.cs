/*
 * Builds AppDataToReceive records, registers each on the given NWSDataObject and returns it.
 * Congregation data arrives as one string that may end in a pipe-separated number, which is stored
 * as PersonID; person data comes with its ID already.
 */
using NWS_Desktop.Models;
using NWS_Desktop.UI_Objects.Enums;
using System.Linq;

namespace NWS_Desktop.DataConnection
{
    public static partial class AppObjectCreator
    {
        public static AppDataToReceive CreateCongregationAppDataToReceiveObject(NWSDataObject _nwsDataObject, AppDataToReceiveTypes appDataToReceiveType, string dataID, string data)
        {
            var splitData = data.Split('|');
            var resultData = splitData.FirstOrDefault();
            var type = 0;
            // For "abc|7" Data is "abc" and PersonID is 7; for "abc" PersonID stays 0, and an
            // unparsable last part also yields 0.
            if (splitData.Count() > 1)
            {
                int.TryParse(splitData.LastOrDefault(), out type);
            }

            if (resultData == null)
            {
                resultData = "";
            }

            // The description is looked up by the enum's numeric value; an out-of-range index
            // gives the default element instead of throwing.
            var appDataToReceive = new AppDataToReceive { Type = appDataToReceiveType, PersonID = type, DataID = dataID, Data = resultData, Description = _nwsDataObject.ProgramUI.AppDataToReceiveTypes.ElementAtOrDefault((int)appDataToReceiveType) };

            _nwsDataObject.AddAppDataToReceive(appDataToReceive);

            return appDataToReceive;
        }

        public static AppDataToReceive CreatePersonAppDataToReceiveObject(NWSDataObject _nwsDataObject, AppDataToReceiveTypes appDataToReceiveType, int personID, string dataID, string data)
        {
            var appDataToReceive = new AppDataToReceive { Type = appDataToReceiveType, PersonID = personID, DataID = dataID, Data = data, Description = _nwsDataObject.ProgramUI.AppDataToReceiveTypes.ElementAtOrDefault((int)appDataToReceiveType) };

            _nwsDataObject.AddAppDataToReceive(appDataToReceive);

            return appDataToReceive;
        }
    }
}
