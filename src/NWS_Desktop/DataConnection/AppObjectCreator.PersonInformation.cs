/*
 * Builds one person's data package for the congregation app. It collects profile fields, duty
 * numbers, other-group memberships, contact data, delegated persons, publisher reports, yearly
 * summaries and away periods into one dynamic object with short keys. It serializes that object to
 * JSON and passes it to CompressEncryptAppData with a key derived from the person's ID.
 * CongregationApp flags decide which sections are filled, and most disabled sections are written
 * as empty strings, lists or objects. Any exception is logged and turns the result into an empty
 * string.
 */
using Google.Apis.Auth.OAuth2;
using Google.Cloud.Firestore;
using Microsoft.Identity.Client;
using Microsoft.WindowsAPICodePack.Shell.PropertySystem;
using Newtonsoft.Json;
using NWS_Desktop.Models;
using NWS_Desktop.UI_Objects;
using NWS_Desktop.UI_Objects.Enums;
using System;
using System.Collections.Generic;
using System.Dynamic;
using System.Globalization;
using System.Linq;
using System.Net.NetworkInformation;
using System.Net.Sockets;

namespace NWS_Desktop.DataConnection
{
    public static partial class AppObjectCreator
    {
        /// <summary>
        /// Returns the compressed, encrypted JSON for one person, or an empty string if any step
        /// throws, so callers must treat an empty result as failure.
        /// </summary>
        public static string CreatePersonInformationObject(NWSDataObject _nwsDataObject, Person person)
        {
            try
            {
                // Each member assigned to this ExpandoObject becomes a JSON property with that
                // exact name, so renaming a key here changes what the app receives.
                dynamic dynamicPersonObject = new ExpandoObject();

                dynamicPersonObject.n = person.DisplayName;
                dynamicPersonObject.pr = person.Privilege;
                dynamicPersonObject.pi = person.PioneerStatus;
                dynamicPersonObject.iRP = person.InfirmRP;
                // A missing date is sent as an empty string; otherwise the yyyy-MM-dd format with
                // invariant culture keeps the output independent of the machine's regional
                // settings.
                dynamicPersonObject.dRP = person.DateOfRP == null ? "" : person.DateOfRP.Value.ToString("yyyy-MM-dd", System.Globalization.CultureInfo.InvariantCulture);
                dynamicPersonObject.fID = person.FamilyID;
                dynamicPersonObject.gID = person.FieldServiceGroupID.ToString();
                dynamicPersonObject.gN = _nwsDataObject.GetFieldServiceGroupName(person.FieldServiceGroupID);
                dynamicPersonObject.gR = person.GroupResponsibility;
                dynamicPersonObject.pW = person.UseForPublicWitnessing;
                dynamicPersonObject.pWK = person.UseForPublicWitnessingKeyPerson;

                // Only the duty flags that are set are added, as digit strings in ascending order;
                // duties 2 and 5 give ["2","5"], and no duties give an empty list.
                List<string> personDuties = new List<string>();
                if (person.UseForDuty1) personDuties.Add("1");
                if (person.UseForDuty2) personDuties.Add("2");
                if (person.UseForDuty3) personDuties.Add("3");
                if (person.UseForDuty4) personDuties.Add("4");
                if (person.UseForDuty5) personDuties.Add("5");
                if (person.UseForDuty6) personDuties.Add("6");
                if (person.UseForDuty7) personDuties.Add("7");
                if (person.UseForDuty8) personDuties.Add("8");
                if (person.UseForDuty9) personDuties.Add("9");

                dynamicPersonObject.mAD = personDuties;
                // The sO key is added only for the service overseer, so for everyone else it is
                // absent from the JSON rather than false.
                if (_nwsDataObject.Congregation.ServiceOverseerPersonID == person.PersonID)
                {
                    dynamicPersonObject.sO = true;
                }

                //Other Groups
                List<string> otherGroups = new List<string>();
                // Adds the ID of every other-group whose member list holds this person's ID, as a
                // string; a person in no group gets an empty list.
                foreach (var group in _nwsDataObject.OtherGroupsList)
                {
                    if (group.PersonsInGroup.Contains(person.ID))
                    {
                        otherGroups.Add(group.ID.ToString());
                    }
                }

                dynamicPersonObject.oGID = otherGroups;

                if (_nwsDataObject.CongregationApp.AppShowMyContactInformation)
                {
                    dynamicPersonObject.cI = CreateContactInformationObject(_nwsDataObject, person);
                    // Emergency contacts are only considered when contact information is shown, so
                    // turning off contact information also blanks eC.
                    if (_nwsDataObject.CongregationApp.AppShowMyEmergencyContacts)
                    {
                        dynamicPersonObject.eC = CreateEmergencyContactsObject(_nwsDataObject, person);
                    }
                    else
                    {
                        dynamicPersonObject.eC = "";
                    }
                }
                else
                {
                    dynamicPersonObject.cI = "";
                    dynamicPersonObject.eC = "";
                }

                List<ExpandoObject> pastWitnessingPeriods = new List<ExpandoObject>();
                // Selects every person whose publisher's record delegate is this member.
                foreach (var wp in _nwsDataObject.PersonsListHere.Where(x => x.DelegateID == person.PersonID).ToList())
                {
                    pastWitnessingPeriods.Add(CreateDelegateObject(wp));
                }
                dynamicPersonObject.dP = pastWitnessingPeriods;



                List<ExpandoObject> publisherReportObjects = new List<ExpandoObject>();
                if (_nwsDataObject.CongregationApp.AppShowMyFieldServiceHistory)
                {
                    //Get Most Recent Report
                    var recentReport = _nwsDataObject.PublisherReportsList.OrderByDescending(x => x.Date).FirstOrDefault(x => x.PersonID == person.PersonID);
                    if (recentReport != null)
                    {
                        // Counts how many months back the loop must reach to get to September. A
                        // report in May (5) gives 8, so the loop covers May back to September,
                        // nine months. September gives 0, and December gives 3.
                        var monthCount = recentReport.Date.Month < 9 ? recentReport.Date.Month + 3 : recentReport.Date.Month - 9;

                        for (var i = 0; i <= monthCount; i++)
                        {
                            // Matches on year and month and keeps the first report found for that
                            // month; months with no report are skipped, so the list can have gaps.
                            var report = _nwsDataObject.PublisherReportsList.FirstOrDefault(x => x.Date.Year == recentReport.Date.AddMonths(-i).Year && x.Date.Month == recentReport.Date.AddMonths(-i).Month && x.PersonID == person.PersonID); ;
                            if (report != null)
                            {
                                ExpandoObject reportObject = CreatePublisherReportObject(report);

                                if (reportObject != null)
                                {
                                    publisherReportObjects.Add(reportObject);
                                }
                            }
                        }

                    }


                }
                else if (_nwsDataObject.CongregationApp.AppAllowSubmitReport)
                {
                    // When history is hidden but submitting is allowed, only the person's latest
                    // report is sent.
                    var report = _nwsDataObject.PublisherReportsList.OrderByDescending(x => x.Date).FirstOrDefault(x => x.PersonID == person.PersonID);
                    if (report != null)
                    {
                        ExpandoObject reportObject = CreatePublisherReportObject(report);
                        if (reportObject != null)
                        {
                            publisherReportObjects.Add(reportObject);
                        }
                    }
                }

                if (_nwsDataObject.CongregationApp.AppAllowSubmitReport)
                {
                    // The latest report of each person who has this member as delegate is added to
                    // the same pR list, after this person's own reports. pR can therefore hold
                    // other people's reports, and their own flags are not checked.
                    foreach (var delegatedPerson in _nwsDataObject.PersonsListHere.Where(x => x.DelegateID == person.PersonID).ToList())
                    {
                        var report = _nwsDataObject.PublisherReportsList.OrderByDescending(x => x.Date).FirstOrDefault(x => x.PersonID == delegatedPerson.PersonID);
                        if (report != null)
                        {
                            ExpandoObject reportObject = CreatePublisherReportObject(report);
                            if (reportObject != null)
                            {
                                publisherReportObjects.Add(reportObject);
                            }
                        }
                    }

                }



                dynamicPersonObject.pR = publisherReportObjects;

                ExpandoObject reportSummaries = new ExpandoObject();
                // Summaries need both the history flag and IsRPSPFM; otherwise the empty
                // ExpandoObject is sent, which serializes as {}.
                if (_nwsDataObject.CongregationApp.AppShowMyFieldServiceHistory && person.IsRPSPFM)
                {
                    reportSummaries = CreatePublisherReportYearSummaryObject(_nwsDataObject, person);
                }
                dynamicPersonObject.pRY = reportSummaries;

                List<ExpandoObject> awayPeriodObjects = new List<ExpandoObject>();
                if (_nwsDataObject.CongregationApp.AppAllowAwayPeriods)
                {
                    // Replaces the empty list with the person's away periods; when the flag is
                    // off, aP is sent as an empty list.
                    awayPeriodObjects = CreateAwayPeriodsObject(_nwsDataObject, person.PersonID);
                }
                dynamicPersonObject.aP = awayPeriodObjects;

                // Uses the class's shared jsonSettings, so any change to those settings affects
                // this payload's format.
                string data = Newtonsoft.Json.JsonConvert.SerializeObject(dynamicPersonObject, jsonSettings);

                // The key comes from this person's ID, so each person's package is encrypted with
                // its own key.
                return CompressEncryptAppData(data, _nwsDataObject.AppPersonDataKey(person.PersonID.ToString()));
            }
            catch (Exception ex)
            {
                // The full exception text is logged, but callers only receive an empty string.
                LogWriter.WriteErrorLog("Error AppConnector() - CreatePersonInformationObject: " + ex.ToString());
                return "";
            }
        }
    }
}
