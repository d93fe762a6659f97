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
		return ((IDictionary<string, object>)record)[column]?.ToString();
	}


	#region Emergency Contacts
	/// <summary>
	/// Reads one emergency contact per spreadsheet row and never throws: read failures are written
	/// to the returned log, and the returned list holds only the rows built before the failure.
	/// </summary>
	public static (string Log, List<EmergencyContact> ImportedEmergencyContacts) LoadEmergencyContacts(string emergencyContactFile, CongregationDataViewModel congregationDataViewModel)
	{
		string log = DateTime.Now.ToString(StringResolver.GetString(-280912567), CultureInfo.InvariantCulture)
			+ StringResolver.GetString(-280967267)
			+ ProgramConstants.MAJOR_VERSION 
			+ StringResolver.GetString(-280913476) 
			+ ProgramConstants.MINOR_VERSION.ToString() 
			+ Environment.NewLine;

		List<EmergencyContact> emergencyContacts = new List<EmergencyContact>();
		try
		{
			// Any failure here or while walking the rows ends the whole import, so a partial list
			// can come back alongside an error in the log.
			List<dynamic> records = HelperMethods.GetCSVRecords(emergencyContactFile, false, false);

			foreach(var record in records)
			{
				// Numeric fields fall back to 0 when the column is absent, and int.TryParse also
				// leaves 0 when the text is blank or not a whole number, so a bad ID is
				// indistinguishable from a missing one.
				int id = 0;
				if (HelperMethods.HasProperty(record, StringResolver.GetString(-280967211)))
				{
					_ = int.TryParse(GetColumnText(record, StringResolver.GetString(-280967211)), out id);						
				}

				int publisherID = 0;
				if (HelperMethods.HasProperty(record, StringResolver.GetString(-280967391)))
				{
					_ = int.TryParse(GetColumnText(record, StringResolver.GetString(-280967391)), out publisherID);
				}

				int congregationPersonID = 0;
				if (HelperMethods.HasProperty(record, StringResolver.GetString(-280967420)))
				{
					_ = int.TryParse(GetColumnText(record, StringResolver.GetString(-280967420)), out congregationPersonID);
				}

				int order = 0;
				if (HelperMethods.HasProperty(record, StringResolver.GetString(-280967326)))
				{
					_ = int.TryParse(GetColumnText(record, StringResolver.GetString(-280967326)), out order);
				}

				// Text fields default to an empty string when the column is absent, so the contact
				// never gets a null from a missing column.
				string publisherFirstName = string.Empty;
				if (HelperMethods.HasProperty(record, StringResolver.GetString(-280967301)))
				{
					publisherFirstName = GetColumnText(record, StringResolver.GetString(-280967301));
				}

				string publisherLastName = string.Empty;
				if (HelperMethods.HasProperty(record, StringResolver.GetString(-280967513)))
				{
					publisherLastName = GetColumnText(record, StringResolver.GetString(-280967513));
				}

				string name = string.Empty;
				if (HelperMethods.HasProperty(record, StringResolver.GetString(-280940588)))
				{
					name = GetColumnText(record, StringResolver.GetString(-280940588));
				}

				string email = string.Empty;
				if (HelperMethods.HasProperty(record, StringResolver.GetString(-280964561)))
				{
					email = GetColumnText(record, StringResolver.GetString(-280964561));
				}

				string mobile = string.Empty;
				if (HelperMethods.HasProperty(record, StringResolver.GetString(-280967522)))
				{
					mobile = GetColumnText(record, StringResolver.GetString(-280967522));
				}

				string phone = string.Empty;
				if (HelperMethods.HasProperty(record, StringResolver.GetString(-280967434)))
				{
					phone = GetColumnText(record, StringResolver.GetString(-280967434));
				}

				string relationship = string.Empty;
				if (HelperMethods.HasProperty(record, StringResolver.GetString(-280967473)))
				{
					relationship = GetColumnText(record, StringResolver.GetString(-280967473));
				}

				string notes = string.Empty;
				if (HelperMethods.HasProperty(record, StringResolver.GetString(-280940545)))
				{
					notes = GetColumnText(record, StringResolver.GetString(-280940545));
				}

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
				// Rows are added in file order; no duplicate IDs are checked or merged here.
				emergencyContacts.Add(emergencyContact);
			}
		}
		catch (IOException)
		{
			// IOException is caught before the general handler so that a file that cannot be read
			// gets its own message instead of a stack trace.
			log += Environment.NewLine + StringResolver.GetString(-280967635) + Environment.NewLine + StringResolver.GetString(-280942340);
		}
		catch (Exception ex)
		{
			log += StringResolver.GetString(-280967568) + Environment.NewLine + ex.ToString();
		}

		return (log, emergencyContacts);
	}
	#endregion Emergency Contacts


}
