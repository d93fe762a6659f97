/*
 * Reads a CSV file into PersonDateRecord2 objects and returns any error text alongside the list
 * instead of throwing. Each dynamic row's Date, FullName, Type and Notes columns are read only
 * when present, so a missing column leaves that field at its default.
 */
using System;
using System.Collections.Generic;
using static NWS_Desktop.Helpers.HelperMethods;

internal static partial class DynamicCallSites2
{
    public static (string ErrorMsg, List<PersonDateRecord2> NeedsList) ReadRecords(string filePath, string dateFormat)
    {
        string ErrorMsg = string.Empty;

        List<PersonDateRecord2> NeedsList = new List<PersonDateRecord2>();
        try
        {
            List<dynamic> data = GetCSVRecords(filePath);

            foreach (dynamic item in data)
            {
                // Stays at the default DateTime (year 1, January 1) when the row has no Date
                // column.
                var dt = new DateTime();

                // Read Date
                if (HasProperty(item, "Date"))
                {
                    string value = item.Date;
                    // Only the first element of the returned tuple is used as the date.
                    dt = GetDateFromString(value, dateFormat).Item1;
                }

                // Read Person Name
                string personName = string.Empty;
                if (HasProperty(item, "FullName"))
                {
                    personName = item.FullName;
                }

                // Read Need Type
                string type = string.Empty;
                if (HasProperty(item, "Type"))
                {
                    type = item.Type;
                }

                // Read Notes 
                string notes = string.Empty;
                if (HasProperty(item, "Notes"))
                {
                    notes = item.Notes;
                }


                // Create Need Object 
                var need = new PersonDateRecord2
                {
                    Date = dt,
                    PersonName = personName,
                    Type = type
                };
                // Notes go through SetNote rather than the initializer.
                need.SetNote(notes);


                NeedsList.Add(need);
            }

        }
        catch (System.IO.IOException)
        {
            // Any IOException, not only a missing file, produces this message.
            ErrorMsg += Environment.NewLine + "\tThe system cannot find the import file specified." + Environment.NewLine + "\tPlease use File > Import to try again.";
        }
        catch (Exception ex)
        {
            ErrorMsg += "There was a problem loading your data. " + Environment.NewLine + ex.ToString();
        }

        // An empty ErrorMsg signals success; after a failure, NeedsList still holds the rows added
        // before it.
        return (ErrorMsg, NeedsList);
    }
}
