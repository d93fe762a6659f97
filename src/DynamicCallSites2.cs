/*
 * Reads emergency contacts from a CSV file into a list of EmergencyContact objects and returns
 * them with a text log. LoadEmergencyContacts walks each record and copies every column whose
 * header matches an EmergencyContact property name. It defaults missing or unparsable numbers to 0
 * and missing text to empty, using GetColumnText for each lookup. Failures are caught and written
 * to the log rather than thrown.
 */
using NWS_Desktop.Helpers;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Windows;
using NWS_Desktop.Models;
using NWS_Desktop.UI_Objects;

static partial class DynamicCallSites2
{
	// The text in one column of a CSV row read as dynamic (a dictionary of its columns); null when
	// the cell is empty.
	private static string GetColumnText(object record, string column)
	{
		// The indexer throws when the column is absent, so callers check HasProperty first; the ?.
		// turns a null cell value into a null string instead of an exception.
		return ((IDictionary<string, object>)record)[column]?.ToString();
	}


	#region Emergency Contacts
	/// <summary>
	/// Returns whatever contacts were built before any failure, so a mid-file error yields a
	/// partial list alongside the error text in the log.
	/// </summary>
	public static (string Log, List<EmergencyContact> ImportedEmergencyContacts) LoadEmergencyContacts(string emergencyContactFile, CongregationDataViewModel congregationDataViewModel)
	{
		// The log opens with a timestamp formatted with the invariant culture, followed by the
		// major and minor program versions; error messages are appended below it.
		string log = DateTime.Now.ToString(StringResolver.GetString(-280912567), CultureInfo.InvariantCulture)
			+ StringResolver.GetString(-280967267)
			+ ProgramConstants.MAJOR_VERSION 
			+ StringResolver.GetString(-280913476) 
			+ ProgramConstants.MINOR_VERSION.ToString() 
			+ Environment.NewLine;

		List<EmergencyContact> emergencyContacts = new List<EmergencyContact>();
		try
		{
			List<dynamic> records = HelperMethods.GetCSVRecords(emergencyContactFile, false, false);

			foreach(var record in records)
			{
				// TryParse leaves id at 0 on failure, so a missing column, an empty cell or text
				// such as "12a" all become 0.
				int id = 0;
				if (HelperMethods.HasProperty(record, nameof(EmergencyContact.ID)))
				{
					_ = int.TryParse(GetColumnText(record, nameof(EmergencyContact.ID)), out id);						
				}

				int publisherID = 0;
				if (HelperMethods.HasProperty(record, nameof(EmergencyContact.PublisherID)))
				{
					_ = int.TryParse(GetColumnText(record, nameof(EmergencyContact.PublisherID)), out publisherID);
				}

				int congregationPersonID = 0;
				if (HelperMethods.HasProperty(record, nameof(EmergencyContact.CongregationPersonID)))
				{
					_ = int.TryParse(GetColumnText(record, nameof(EmergencyContact.CongregationPersonID)), out congregationPersonID);
				}

				int order = 0;
				if (HelperMethods.HasProperty(record, nameof(EmergencyContact.Order)))
				{
					_ = int.TryParse(GetColumnText(record, nameof(EmergencyContact.Order)), out order);
				}

				// The empty default covers only a missing column; when the column exists but its
				// value is null, GetColumnText returns null and the field is null.
				string publisherFirstName = string.Empty;
				if (HelperMethods.HasProperty(record, nameof(EmergencyContact.PublisherFirstName)))
				{
					publisherFirstName = GetColumnText(record, nameof(EmergencyContact.PublisherFirstName));
				}

				string publisherLastName = string.Empty;
				if (HelperMethods.HasProperty(record, nameof(EmergencyContact.PublisherLastName)))
				{
					publisherLastName = GetColumnText(record, nameof(EmergencyContact.PublisherLastName));
				}

				string name = string.Empty;
				if (HelperMethods.HasProperty(record, nameof(EmergencyContact.Name)))
				{
					name = GetColumnText(record, nameof(EmergencyContact.Name));
				}

				string email = string.Empty;
				if (HelperMethods.HasProperty(record, nameof(EmergencyContact.Email)))
				{
					email = GetColumnText(record, nameof(EmergencyContact.Email));
				}

				string mobile = string.Empty;
				if (HelperMethods.HasProperty(record, nameof(EmergencyContact.Mobile)))
				{
					mobile = GetColumnText(record, nameof(EmergencyContact.Mobile));
				}

				string phone = string.Empty;
				if (HelperMethods.HasProperty(record, nameof(EmergencyContact.Phone)))
				{
					phone = GetColumnText(record, nameof(EmergencyContact.Phone));
				}

				string relationship = string.Empty;
				if (HelperMethods.HasProperty(record, nameof(EmergencyContact.Relationship)))
				{
					relationship = GetColumnText(record, nameof(EmergencyContact.Relationship));
				}

				string notes = string.Empty;
				if (HelperMethods.HasProperty(record, nameof(EmergencyContact.Notes)))
				{
					notes = GetColumnText(record, nameof(EmergencyContact.Notes));
				}

				// Columns are matched through nameof, so renaming an EmergencyContact property
				// changes which CSV header is read.
				EmergencyContact emergencyContact = new EmergencyContact()
				{
					ID = id,
					PublisherID = publisherID,
					CongregationPersonID = congregationPersonID,
					Order = order,
					PublisherFirstName = publisherFirstName,
					PublisherLastName = publisherLastName,
					Name = name,
					Email = email,
					Mobile = mobile,
					Phone = phone,
					Relationship = relationship,
					Notes = notes
				};
				// Records are added in file order with no check on ID, so duplicate IDs are kept.
				emergencyContacts.Add(emergencyContact);
			}
		}
		catch (IOException)
		{
			// An IOException gets two fixed messages rather than exception details, while any
			// other exception appends its full ToString text.
			log += Environment.NewLine + StringResolver.GetString(-280967635) + Environment.NewLine + StringResolver.GetString(-280942340);
		}
		catch (Exception ex)
		{
			log += StringResolver.GetString(-280967568) + Environment.NewLine + ex.ToString();
		}

		// Errors reach the caller only through the log, so callers must inspect it to tell a
		// failed load from an empty file.
		return (log, emergencyContacts);
	}
	#endregion Emergency Contacts


}
