/*
 * Reads the CSV that a names, turns each dynamic row into a PersonRecord, and returns error text
 * paired with the records built so far. A column missing from a row falls back to a default, so
 * sparse files still import.
 */
using NWS_Desktop.Helpers;
using System;
using System.Collections.Generic;
using System.IO;

internal static partial class DynamicCallSites2
{
	/// <summary>
	/// Item1 stays empty on success; d is passed to GetDateFromString with each Date value.
	/// </summary>
	public static ValueTuple<string, List<PersonRecord>> ParseRecords(string a, string d)
	{
		string text = string.Empty;
		List<PersonRecord> list = new List<PersonRecord>();
		try
		{
			foreach (dynamic obj in HelperMethods.GetCSVRecords(a, false, false))
			{
				DateTime dateTime = default(DateTime);
				if (HelperMethods.HasProperty(obj, "Date"))
				{
					string str = obj.Date;
					dateTime = HelperMethods.GetDateFromString(str, d).Item1;
				}
				string text2 = string.Empty;
				if (HelperMethods.HasProperty(obj, "Name"))
				{
					text2 = obj.Name;
				}
				string text3 = string.Empty;
				if (HelperMethods.HasProperty(obj, "Site"))
				{
					text3 = obj.Site;
				}
				// Used only when the School column is absent; a present but unparseable value
				// leaves 0, since TryParse zeroes its output on failure.
				int num = 1;
				if (HelperMethods.HasProperty(obj, "School"))
				{
					int.TryParse(obj.School, out num);
				}
				int num2 = -2;
				if (HelperMethods.HasProperty(obj, "SkillLevel"))
				{
					int.TryParse(obj.SkillLevel, out num2);
				}
				// Missing, unparseable or non-positive levels all become -2, so "3" stays 3 but
				// "0" or "x" gives -2.
				if (num2 <= 0)
				{
					num2 = -2;
				}
				PersonRecord personRecord = new PersonRecord();
				personRecord.Date = dateTime;
				personRecord.PersonName = text2;
				personRecord.SetNotes(text3);
				personRecord.School = num;
				personRecord.SetRank(num2);
				list.Add(personRecord);
			}
		}
		catch (IOException)
		{
			// Rows added before the failure are still returned with this message.
			text = text + Environment.NewLine + "\"The process cannot access the file" + Environment.NewLine + "Please close the file in any other program and try again.";
		}
		catch (Exception ex)
		{
			text = text + "Import Error : An error occured while importing." + Environment.NewLine + ex.ToString();
		}
		return new ValueTuple<string, List<PersonRecord>>(text, list);
	}
}
