#nullable enable

using FirestoreSyncLib;
using FirestoreSyncLib.Models;
using NWS_Desktop.UI_Objects;
using System;
using System.Threading.Tasks;

namespace NWS_Desktop.Helpers
{
    // The congregation ID check against the sign-up servers, kept apart from HelperMethods.DatesAndSerialization.cs
    // because it needs FirestoreSyncLib, DatabaseTool and App.DatabaseSyncClientFactory.
    public static partial class HelperMethods
    {
        /// <summary>
        /// Generates a congregation ID that does not exist yet.
        /// </summary>
        /// <returns>A unique congregation ID as a string.</returns>
        public static async Task<string> GenerateUniqueCongregationID(CongregationDataViewModel _nwsDataObject, bool isSampleCongregation = false)
        {
            if (isSampleCongregation)
            {
                return ProgramConstants.SAMPLE_ID;
            }

            string uniqueCongregationId;

            // Wait until the generated id doesn't exist in the database (retry).
            while (true)
            {
                uniqueCongregationId = CongregationIDHelper.CreateCongregationIDForSignUp();

                SrvResGetCongrIDExistence? reqresVerifyID;
                if (App.DatabaseSyncClientFactory.IsJoinedVersion)
                {
                    var firestore = new FirestoreAccess();

                    // check dummy congregation
                    var response = await firestore.CheckCongregationIDExistence(uniqueCongregationId);

                    // A null, empty or unparsable Firestore response is mapped to the error value,
                    // so it never counts as NotFound.
                    if (response != null)
                    {
                        if (response.Length > 0)
                        {
                            if (Enum.TryParse(response, true, out SrvResGetCongrIDExistence idr))
                            {
                                reqresVerifyID = idr;
                            }
                            else
                            {
                                reqresVerifyID = SrvResGetCongrIDExistence.GetCongrIDExistenceError;
                            }
                        }
                        else
                        {
                            reqresVerifyID = SrvResGetCongrIDExistence.GetCongrIDExistenceError;
                        }
                    }
                    else
                    {
                        reqresVerifyID = SrvResGetCongrIDExistence.GetCongrIDExistenceError;
                    }

                    if (reqresVerifyID == SrvResGetCongrIDExistence.GetCongrIDExistenceNotFound)
                    {
                        break;
                    }
                    else
                    {
                        continue;
                    }
                }
                else
                {
                    var dbtool = new DatabaseTool();
                    // The database access must be initialized before the existence query runs, and
                    // this happens again on every attempt.
                    await dbtool.InitializePostgreSQLAccess();
                    reqresVerifyID = await dbtool.GetCongregationIDExistence(uniqueCongregationId);

                    if (reqresVerifyID == SrvResGetCongrIDExistence.GetCongrIDExistenceNotFound)
                    {
                        break;
                    }
                    else
                    {
                        // there's an issue with generated CongregationID; lets retry
                        continue;
                    }
                }
            }

            return uniqueCongregationId;
        }
    }
}
