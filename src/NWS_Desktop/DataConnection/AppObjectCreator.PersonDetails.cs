/*
 * Builds the dynamic objects that carry a member's spiritual details, emergency contacts, delegate
 * summary and current away periods, keyed by short property names. Each builder reads from a
 * Person or from lists on an NWSDataObject and copies fields into an ExpandoObject. Optional
 * fields are left off entirely when they are null or blank, so consumers must treat a missing key
 * as empty. Dates are written as invariant yyyy-MM-dd text. On failure the spiritual builder
 * returns what it had built, the delegate and away-period builders return null, and the contacts
 * builder lets the exception reach its caller.
 */
using Google.Cloud.Firestore;
using NWS_Desktop.Models;
using NWS_Desktop.UI_Objects.Enums;
using System;
using System.Collections.Generic;
using System.Dynamic;
using System.Globalization;
using System.Linq;

namespace NWS_Desktop.DataConnection
{
    public static partial class AppObjectCreator
    {
        /// <summary>Used by CreatePersonObjectForUpload()</summary>
        static ExpandoObject CreateSpiritualInformationObject(Person person)
        {
            // The object is created outside the try so the catch can still return it, with
            // whatever keys were set before the failure.
            dynamic expando = new ExpandoObject();
            try
            {
                expando.pID = person.PersonID.ToString();
                // Nullable dates are written only when present; the invariant culture keeps the
                // text independent of the machine's regional settings.
                if (person.DOB != null) expando.dB = person.DOB.Value.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture);
                if (person.DateOfBaptism != null) expando.dBa = person.DateOfBaptism.Value.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture);
                // The enums are stored as their integer values.
                expando.pr = (int)person.Privilege;
                if (person.DateOfPrivilege != null) expando.dPr = person.DateOfPrivilege.Value.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture);
                expando.ps = (int)person.PioneerStatus;
                if (person.DateOfRP != null) expando.dRP = person.DateOfRP.Value.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture);
                if (person.DateOfPioneerSchool != null) expando.dPS = person.DateOfPioneerSchool.Value.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture);
                if (person.DateLastVisited != null) expando.dLV = person.DateLastVisited.Value.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture);
                // Only PINs above 10000 are sent, with a hyphen inserted after the fourth digit,
                // so 123456 becomes "1234-56"; any other value leaves the key absent.
                if (person.AppPIN > 10000) expando.aP = person.AppPIN.ToString().Insert(4, "-");
                if (!string.IsNullOrWhiteSpace(person.NotesSpiritual)) expando.n = person.NotesSpiritual.Trim();
                return expando;
            }
            catch (Exception ex)
            {
                LogWriter.WriteErrorLog("Error AppConnector() - CreateSpiritualInformationObject: " + ex.ToString());
                return expando;
            }
        }

        /// <summary>Used by CreatePersonObjectForUpload(); one object per emergency contact of the person, in their order.</summary>
        static List<ExpandoObject> CreateEmergencyContactsObject(NWSDataObject _nwsDataObject, Person person)
        {
            List<ExpandoObject> emergencyContacts = new List<ExpandoObject>();
            // Only this person's contacts are taken, sorted by Order; a person with none yields an
            // empty list. There is no try here, so an exception propagates to the caller.
            foreach (EmergencyContact contact in _nwsDataObject.EmergencyContactsList.Where(x => x.PersonID == person.PersonID).OrderBy(x => x.Order))
            {
                dynamic expando = new ExpandoObject();
                expando.pID = person.PersonID.ToString();
                if (!string.IsNullOrWhiteSpace(contact.Name)) expando.n = contact.Name.Trim();
                if (!string.IsNullOrWhiteSpace(contact.Relationship)) expando.r = contact.Relationship.Trim();
                if (!string.IsNullOrWhiteSpace(contact.Phone)) expando.h = contact.Phone.Trim();
                if (!string.IsNullOrWhiteSpace(contact.Mobile)) expando.m = contact.Mobile.Trim();
                if (!string.IsNullOrWhiteSpace(contact.Email)) expando.e = contact.Email.Trim();
                if (!string.IsNullOrWhiteSpace(contact.Notes)) expando.nt = contact.Notes.Trim();
                emergencyContacts.Add(expando);
            }
            return emergencyContacts;
        }

        /// <summary>Used by CreatePersonObjectForUpload()</summary>
        static ExpandoObject CreateDelegateObject(Person person)
        {
            try
            {
                dynamic expando = new ExpandoObject();
                expando.ID = person.PersonID.ToString();
                expando.gID = person.FieldServiceGroupID.ToString();
                expando.n = person.DisplayName;
                // Privilege is assigned as the enum itself, not cast to int as in the spiritual
                // object.
                expando.pr = person.Privilege;
                return expando;
            }
            catch (Exception ex)
            {
                LogWriter.WriteErrorLog("Error AppConnector() - CreateDelegateObject: " + ex.ToString());
                // Failure returns null, so callers must check the result before using it.
                return null;
            }
        }

        /// <summary>Used by SyncAppAwayPeriodsToFirestore()</summary>
        static List<ExpandoObject> CreateAwayPeriodsObject(NWSDataObject _nwsDataObject, int personID)
        {
            try
            {
                List<ExpandoObject> listOfExpando = new List<ExpandoObject>();
                // Only the member's periods whose end date is today or later are sent, so past
                // absences never reach the app.
                foreach (var period in _nwsDataObject.AwayPeriodsList.Where(x => x.PersonID == personID && x.ToDate.Date >= DateTime.Now.Date))
                {
                    dynamic expando = new ExpandoObject();
                    expando.ID = period.ID;
                    // Periods that began before today but are still running are included, since
                    // only the end date is filtered.
                    expando.fD = period.FromDate.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture);
                    expando.tD = period.ToDate.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture);
                    listOfExpando.Add(expando);
                }
                return listOfExpando;
            }
            catch (Exception ex)
            {
                LogWriter.WriteErrorLog("Error AppConnector() - CreateAwayPeriodsObject: " + ex.ToString());
                // Null here signals a failure, while an empty list means the member has no current
                // or future periods.
                return null;
            }
        }
    }
}
