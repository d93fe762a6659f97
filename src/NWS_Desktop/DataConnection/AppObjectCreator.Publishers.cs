/*
 * Builds the publisher-information payload for the congregation app as one encrypted string. A
 * dynamic ExpandoObject is filled with short-keyed lists: publishers ("p") and field service
 * groups ("g") always, plus away periods, contact, spiritual and emergency-contact data, and
 * publisher reports with year summaries, each depending on a CongregationApp switch. Every section
 * is read from lists on the NWSDataObject, some through creator helpers that turn one person or
 * report into an entry. The finished object is serialized to JSON with jsonSettings and passed
 * with AppCongregationDataKey to CompressEncryptAppData, whose result is returned.
 */
using Microsoft.CSharp.RuntimeBinder;
using NWS_Desktop.Models;
using NWS_Desktop.UI_Objects;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Dynamic;
using System.Globalization;
using System.Linq;

namespace NWS_Desktop.DataConnection
{
    public static partial class AppObjectCreator
    {
        public static string CreatePublishersObject(NWSDataObject _nwsDataObject)
        {
            dynamic appDataObject = new ExpandoObject();
            var publisherObjectsList = new List<ExpandoObject>();
            var awayPeriodsList = new List<ExpandoObject>();

            // Only persons whose Privilege is not No and who are not flagged
            // RemovePersonalInformationFromApp become publisher entries; the contact, spiritual,
            // emergency and report sections below iterate PersonsListHere without this filter.
            foreach (Person person in _nwsDataObject.PersonsListHere.Where(x => x.Privilege != UI_Objects.Enums.Privilege.No && !x.RemovePersonalInformationFromApp))
            {
                dynamic publisherObject = new ExpandoObject();      //<-- Normal Publisher Information
                publisherObject.pID = person.PersonID.ToString();
                publisherObject.n = person.DisplayName;
                publisherObject.lN = person.LastName;
                publisherObject.gID = person.FieldServiceGroupID.ToString();
                publisherObject.gr = person.GroupResponsibility;
                publisherObject.a = person.Active;

                publisherObjectsList.Add(publisherObject);      //<-- Add Normal Publisher to List

                if (_nwsDataObject.CongregationApp.AppShowPublisherInformationAwayPeriods)
                {
                    // Away periods are matched on person.ID, while the entry is keyed by PersonID.
                    // A period is kept only if its ToDate is not earlier than the current moment,
                    // so current and future absences are sent; a period ending yesterday is
                    // dropped.
                    foreach (AwayPeriod awayPeriod in _nwsDataObject.AwayPeriodsList.Where(x => x.PersonID == person.ID && x.ToDate >= DateTime.Now))
                    {
                        dynamic awayPeriodObject = new ExpandoObject();     //<-- Away Period Information
                        awayPeriodObject.pID = person.PersonID.ToString();
                        // Invariant culture with a fixed pattern keeps the dates as yyyy-MM-dd
                        // whatever the machine's locale is.
                        awayPeriodObject.fD = awayPeriod.FromDate.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture);
                        awayPeriodObject.tD = awayPeriod.ToDate.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture);

                        awayPeriodsList.Add(awayPeriodObject);      //<-- Add Away Period to List
                    }
                }
            }

            appDataObject.p = publisherObjectsList;
            // When the switch is off the "aP" key is left out of the JSON entirely rather than
            // sent as an empty list.
            if (_nwsDataObject.CongregationApp.AppShowPublisherInformationAwayPeriods)
            {
                appDataObject.aP = awayPeriodsList;
            }

            List<ExpandoObject> groupsList = new List<ExpandoObject>();
            // The list that includes the unassigned group is used, so every group in it is sent
            // even when no publisher entry points to it.
            foreach (FieldServiceGroup group in _nwsDataObject.FieldServiceGroupsListWithUnassigned)
            {
                dynamic groupObject = new ExpandoObject();
                groupObject.ID = group.ID.ToString();
                groupObject.n = group.Name;
                groupsList.Add(groupObject);
            }
            appDataObject.g = groupsList;

            if (_nwsDataObject.CongregationApp.AppShowPublisherInformationContactInformation)
            {
                List<ExpandoObject> contactInformationsList = new List<ExpandoObject>();
                foreach (Person person in _nwsDataObject.PersonsListHere)
                {
                    dynamic contactInformationObject = CreateContactInformationObject(_nwsDataObject, person);
                    contactInformationsList.Add(contactInformationObject);
                }
                appDataObject.cI = contactInformationsList;
            }

            if (_nwsDataObject.CongregationApp.AppShowPublisherInformationSpiritualInformation)
            {
                List<ExpandoObject> spiritualInformationsList = new List<ExpandoObject>();
                foreach (Person person in _nwsDataObject.PersonsListHere)
                {
                    dynamic spiritualInformationObject = CreateSpiritualInformationObject(person);
                    spiritualInformationsList.Add(spiritualInformationObject);
                }
                appDataObject.sI = spiritualInformationsList;
            }

            if (_nwsDataObject.CongregationApp.AppShowPublisherInformationEmergencyContactInformation)
            {
                List<ExpandoObject> emergencyContactsList = new List<ExpandoObject>();
                foreach (Person person in _nwsDataObject.PersonsListHere)
                {
                    dynamic emergencyContactsObject = CreateEmergencyContactsObject(_nwsDataObject, person);
                    // AddRange is used because the helper yields a collection of entries for one
                    // person; a person with no emergency contacts adds nothing.
                    emergencyContactsList.AddRange(emergencyContactsObject);
                }
                appDataObject.eC = emergencyContactsList;
            }

            if (_nwsDataObject.CongregationApp.AppShowPublisherInformationViewReports ||
                _nwsDataObject.CongregationApp.AppShowPublisherInformationSubmitReports)
            {
                List<ExpandoObject> publisherReportsList = new List<ExpandoObject>();
                List<ExpandoObject> publisherReportsYearSummaryList = new List<ExpandoObject>();
                foreach (Person person in _nwsDataObject.PersonsListHere)
                {
                    List<PublisherReport> personPublisherReports = new List<PublisherReport>();
                    // When both switches are on, the view branch wins and the submit branch below
                    // is not used.
                    if (_nwsDataObject.CongregationApp.AppShowPublisherInformationViewReports)
                    {
                        // Takes up to 12 reports dated at least one month before now, newest
                        // first. For example, on 15 March the cutoff is 15 February, so a report
                        // dated 1 February is included and one dated 1 March is not.
                        personPublisherReports = _nwsDataObject.PublisherReportsList.Where(x => x.PersonID == person.PersonID && x.Date <= DateTime.Now.AddMonths(-1)).OrderByDescending(x => x.Date).Take(12).ToList();
                    }
                    else if (_nwsDataObject.CongregationApp.AppShowPublisherInformationSubmitReports)
                    {
                        // First day of the previous month: on 15 March this gives 1 February. Only
                        // a report on exactly that day is sent, and only if the person shared in
                        // ministry or wrote non-blank remarks.
                        DateTime lastMonth = new DateTime(DateTime.Now.AddMonths(-1).Year, DateTime.Now.AddMonths(-1).Month, 1);
                        personPublisherReports = _nwsDataObject.PublisherReportsList.
                            Where(x => x.PersonID == person.PersonID && (x.Date.Date == lastMonth.Date &&
                            (x.SharedInMinistry || !string.IsNullOrWhiteSpace(x.Remarks)))).ToList();
                    }

                    foreach (PublisherReport publisherReport in personPublisherReports)
                    {
                        dynamic publisherReportObject = CreatePublisherReportObject(publisherReport);
                        publisherReportsList.Add(publisherReportObject);
                    }

                    if (_nwsDataObject.CongregationApp.AppShowPublisherInformationViewReports)
                    {
                        // A year summary is added for every person whenever viewing is on, even if
                        // no reports were found for that person.
                        ExpandoObject publisherReportsCCYearSummaryObject = CreatePublisherReportYearSummaryObject(_nwsDataObject, person);
                        publisherReportsYearSummaryList.Add(publisherReportsCCYearSummaryObject);
                    }
                }
                // The "pR" and "pRYS" keys are written only when they hold at least one entry, so
                // an empty section is absent from the JSON.
                if (publisherReportsList.Count > 0)
                {
                    appDataObject.pR = publisherReportsList;
                }
                if (publisherReportsYearSummaryList.Count > 0)
                {
                    appDataObject.pRYS = publisherReportsYearSummaryList;
                }
            }

            string publisherAppJson = JsonConvert.SerializeObject(appDataObject, jsonSettings);

            // The JSON text is compressed and encrypted with the congregation's app key; the
            // caller receives only that result.
            return CompressEncryptAppData(publisherAppJson, _nwsDataObject.AppCongregationDataKey);
        }
    }
}
