/*
 * Imports people and field service groups from a CSV file. Header names are mapped to column
 * indexes, then two passes run over the data rows: the first collects distinct group names as
 * FieldServiceGroup objects, the second builds a Person for each named row and links it to its
 * group by name. Failing rows are logged and skipped, and the log, groups and people are returned
 * together.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using NWS_Desktop.Models;
using NWS_Desktop.UI_Objects.Enums;

internal sealed class PersonImporter2
{
  private readonly CongregationDataViewModel congregationData;
  /// <summary>
  /// Kept on the instance and never reset, so a second import on the same object returns the
  /// earlier errors as well.
  /// </summary>
  private string errorLog = string.Empty;

  public PersonImporter2(CongregationDataViewModel congregationData) => this.congregationData = congregationData;

  public (string, List<FieldServiceGroup>, List<Person>) ImportFromCsv(string path)
  {
    // One ColumnIndexes object is shared by reference with every RowContext, so the group index
    // found here is the one each row lookup reads.
    PersonImporter2.ColumnIndexes columnIndexes = new PersonImporter2.ColumnIndexes();
    List<Person> personList = new List<Person>();
    List<FieldServiceGroup> groups = new List<FieldServiceGroup>();
    string[] lines = File.ReadAllLines(path);
    // 0 doubles as "not found": each optional column is read only when its index is nonzero, so
    // such a column in the first position is ignored, while the name column falls back to the
    // first field.
    int nameColumn = 0;
    int addressColumn = 0;
    int phoneHomeColumn = 0;
    int phoneMobileColumn = 0;
    int emailColumn = 0;
    int elderColumn = 0;
    int servantColumn = 0;
    int statusColumn = 0;
    columnIndexes.GroupColumn = 0;
    if (lines.Length > 0 && lines[0] != null)
    {
      string[] headers = this.SplitCsvLine(lines[0]);
      for (int index = 0; index < headers.Length; ++index)
      {
        if (headers[index] == StringResolver.GetString(-280996488))
          nameColumn = index;
        else if (headers[index] == StringResolver.GetString(-280941444))
          addressColumn = index;
        else if (headers[index] == StringResolver.GetString(-280996536))
          phoneHomeColumn = index;
        else if (headers[index] == StringResolver.GetString(-280996517))
          phoneMobileColumn = index;
        else if (headers[index] == StringResolver.GetString(-280996684))
          emailColumn = index;
        else if (headers[index] == StringResolver.GetString(-280996677))
          elderColumn = index;
        else if (headers[index] == StringResolver.GetString(-280961166))
          servantColumn = index;
        else if (headers[index] == StringResolver.GetString(-280996733))
          statusColumn = index;
        else if (headers[index] == StringResolver.GetString(-280996708))
          columnIndexes.GroupColumn = index;
      }
    }
    // Group IDs start at 10002 and rise by one per new name in order of first appearance, e.g.
    // cells A, B, A give A=10002 and B=10003.
    int groupId = 10002;
    foreach (string line in lines.Skip(1))
    {
      PersonImporter2.GroupNameFilter groupFilter;
      try
      {
        groupFilter = new PersonImporter2.GroupNameFilter();
        string[] fields = this.SplitCsvLine(line);
        if (columnIndexes.GroupColumn != 0 && columnIndexes.GroupColumn < fields.Length)
        {
          groupFilter.GroupName = fields[columnIndexes.GroupColumn].Trim();
          // Blank names are skipped and duplicates are found by exact, case-sensitive comparison
          // of trimmed names.
          if (groupFilter.GroupName != string.Empty && !groups.Any(groupFilter.MatchesGroup))
          {
            groups.Add(new FieldServiceGroup()
            {
              ID = groupId,
              Name = groupFilter.GroupName
            });
            ++groupId;
          }
        }
      }
      catch (Exception ex)
      {
        this.errorLog = this.errorLog + StringResolver.GetString(-280996629) + Environment.NewLine + ex.Message;
        continue;
      }
    }
    // Person IDs start at 1 and only advance when a person is added, so skipped or failing rows
    // leave no gaps.
    int personId = 1;
    foreach (string line in lines.Skip(1))
    {
      PersonImporter2.RowContext rowContext;
      try
      {
        rowContext = new PersonImporter2.RowContext();
        rowContext.Columns = columnIndexes;
        Person person = new Person()
        {
          CongregationID = this.congregationData.Congregation.ID,
          ID = personId
        };
        rowContext.Fields = this.SplitCsvLine(line);
        string fullName = string.Empty;
        if (nameColumn < rowContext.Fields.Length)
          fullName = rowContext.Fields[nameColumn].Trim();
        // A row with no name cell or a blank name is skipped without any entry in the error log.
        if (string.IsNullOrEmpty(fullName))
          continue;
        if (!string.IsNullOrEmpty(fullName))
        {
          // Split on single spaces: the first part becomes LastName, the second FirstName, later
          // parts are dropped; e.g. "Smith John Paul" gives LastName Smith, FirstName John.
          string[] nameParts = fullName.Split(' ');
          if (nameParts.Length > 1)
            person.FirstName = nameParts[1];
          person.LastName = nameParts[0];
        }
        if (addressColumn != 0 && addressColumn < rowContext.Fields.Length)
          person.Address = rowContext.Fields[addressColumn].Trim();
        if (emailColumn != 0 && emailColumn < rowContext.Fields.Length)
          person.Email = rowContext.Fields[emailColumn].Trim();
        if (phoneMobileColumn != 0 && phoneMobileColumn < rowContext.Fields.Length)
          person.PhoneMobile = rowContext.Fields[phoneMobileColumn].Trim();
        if (phoneHomeColumn != 0 && phoneHomeColumn < rowContext.Fields.Length)
          person.PhoneHome = rowContext.Fields[phoneHomeColumn].Trim();
        // The first matching rule wins: a non-blank elder cell gives Male and E, else a non-blank
        // servant cell gives Male and MS, else a status cell equal to the resolved text gives
        // Female and No, otherwise Female and PUB.
        if (elderColumn != 0 && elderColumn < rowContext.Fields.Length && rowContext.Fields[elderColumn].Trim() != string.Empty)
        {
          person.Gender = Gender.Male;
          person.Privilege = Privilege.E;
        }
        else if (servantColumn != 0 && servantColumn < rowContext.Fields.Length && rowContext.Fields[servantColumn].Trim() != string.Empty)
        {
          person.Gender = Gender.Male;
          person.Privilege = Privilege.MS;
        }
        else if (statusColumn != 0 && statusColumn < rowContext.Fields.Length && rowContext.Fields[statusColumn].Trim() == StringResolver.GetString(-280913978))
        {
          person.Gender = Gender.Female;
          person.Privilege = Privilege.No;
        }
        else
        {
          person.Gender = Gender.Female;
          person.Privilege = Privilege.PUB;
        }
        if (rowContext.Columns.GroupColumn != 0 && rowContext.Columns.GroupColumn < rowContext.Fields.Length)
        {
          // The group cell is trimmed as in the first pass, so it finds the group created from it;
          // a blank cell matches nothing since blank names were never added.
          FieldServiceGroup fieldServiceGroup = groups.FirstOrDefault(rowContext.MatchesRowGroup);
          if (fieldServiceGroup != null)
            person.FieldServiceGroupID = fieldServiceGroup.ID;
        }
        personList.Add(person);
        ++personId;
      }
      catch (Exception ex)
      {
        this.errorLog = this.errorLog + StringResolver.GetString(-280996629) + Environment.NewLine + ex.Message;
        continue;
      }
    }
    return (this.errorLog, groups, personList);
  }

  /// <summary>
  /// Quotes toggle quoted mode and are never copied, commas split fields only outside quotes, and
  /// fields are not trimmed; e.g. a,"b,c",d gives a, b,c and d, and an empty line gives one empty
  /// field.
  /// </summary>
  private string[] SplitCsvLine(string line)
  {
    List<string> stringList = new List<string>();
    StringBuilder stringBuilder = new StringBuilder();
    bool inQuotes = false;
    for (int index = 0; index < line.Length; ++index)
    {
      if (line[index] == '"')
        inQuotes = !inQuotes;
      else if (line[index] == ',')
      {
        if (!inQuotes)
        {
          stringList.Add(stringBuilder.ToString());
          stringBuilder.Clear();
        }
        else
          stringBuilder.Append(line[index]);
      }
      else
        stringBuilder.Append(line[index]);
    }
    stringList.Add(stringBuilder.ToString());
    return stringList.ToArray();
  }

  private sealed class GroupNameFilter
  {
    public string GroupName;

    internal bool MatchesGroup(FieldServiceGroup group) => group.Name == this.GroupName;
  }

  private sealed class RowContext
  {
    public string[] Fields;
    public PersonImporter2.ColumnIndexes Columns;

    internal bool MatchesRowGroup(FieldServiceGroup group) => group.Name == this.Fields[this.Columns.GroupColumn].Trim();
  }

  private sealed class ColumnIndexes
  {
    public int GroupColumn;
  }
}
