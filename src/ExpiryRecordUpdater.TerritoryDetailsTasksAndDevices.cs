/*
 * Repairs and fills in stale fields on territory, assignment, task and device records held by a
 * CongregationDataViewModel, and reports each change as a text log. Each Build method walks one
 * collection of the view model, edits the matching records in place and appends a "<dn^>"-prefixed
 * line ending in Environment.NewLine for every change it makes, so an empty string means nothing
 * changed. Some changes also call view-model methods such as MarkApartmentsDirty,
 * NotifyCategoriesChanged or ScheduleSync. All methods but BuildDeviceExpiryLog run inside a
 * DiagnosticLogHelper operation scope that is disposed when the method exits, including on an
 * exception.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;
using NWS_Desktop.Helpers;
using NWS_Desktop.Models;
using NWS_Desktop.UI_Objects;
using NWS_Desktop.UI_Objects.Enums;
using ThinkGeo.Core;

internal static partial class ExpiryRecordUpdater
{
  /// <summary>
  /// Cleans up every apartment record and returns one log line per fix: it resets status 4, drops
  /// unknown language IDs, realigns the territory with the parent address, and clears old dates. It
  /// ends by merging the apartment timestamps.
  /// </summary>
  private static string BuildAddressUpdateLog(CongregationDataViewModel viewModel)
  {
    IDisposable operationScope = DiagnosticLogHelper.BeginOperation(nameof(BuildAddressUpdateLog), null, default(DiagnosticLogHelper.LogEventKind?), false, false);
    string result;
    try
    {
      string text = string.Empty;
      // The language IDs still defined; an apartment whose non-zero LanguageID is not among them
      // has its language reset to 0 further down.
      int[] array = (from il in viewModel.TerritoryAddressLanguages
                     select il.ID).ToArray<int>();
      // Addresses are grouped by ID so that duplicate IDs do not throw in ToDictionary; only the
      // first address with each ID is used as the parent.
      Dictionary<int, TerritoryAddress> dictionary = (from address in viewModel.TerritoryAddressesList
                                                      group address by address.ID).ToDictionary(id => id.Key, dg => dg.FirstOrDefault<TerritoryAddress>());
      // The loop works on a copy of the list, but the items are the same records, so the edits
      // still reach the view model.
      IList<TerritoryAddressApartment> list = viewModel.TerritoryAddressApartmentsList.ToList<TerritoryAddressApartment>();
      foreach (TerritoryAddressApartment current in list)
      {
        // Status 4 is turned back into 0 after the publisher's notes are passed through
        // AppendNewFromPublisher, and an "AC" line records the apartment ID.
        if (current.Status == 4)
        {
          current.NotesFromPublisher = PublicSpeakerSharing.TerritoryAssignmentViewModel.AppendNewFromPublisher(current.NotesFromPublisher, viewModel.ProgramUI);
          current.Status = 0;
          text = text + "<dn^>AC(" + current.ID.ToString() + Environment.NewLine;
        }
        if (current.LanguageID != 0 && !array.Contains(current.LanguageID))
        {
          text = string.Concat(new string[]
          {
            text,
            "<dn^>L:",
            current.LanguageID.ToString(),
            "(a:",
            current.Number,
            ";t:",
            viewModel.GetAddressLogAddress(current.TerritoryAddressID),
            ";u:",
            viewModel.GetDbTerritoryNumberById(current.TerritoryID, null),
            "(",
            current.ID.ToString(),
            ")",
            Environment.NewLine
          });
          current.LanguageID = 0;
        }
        TerritoryAddress territoryAddress;
        // An apartment whose territory differs from its parent address's territory is moved to the
        // address's territory. An apartment whose address ID is missing from the dictionary, or
        // maps to null, is left alone.
        if (dictionary.TryGetValue(current.TerritoryAddressID, out territoryAddress) && territoryAddress != null && current.TerritoryID != territoryAddress.TerritoryID)
        {
          // The log is built before the reassignment below, so both "u:" and the left side of "="
          // show the old territory number.
          text = text + "<dn^>T:" + viewModel.GetDbTerritoryNumberById(current.TerritoryID, null) + "=" + viewModel.GetDbTerritoryNumberById(territoryAddress.TerritoryID, null) + "(a:" + current.Number + ";t:" + viewModel.GetAddressLogAddress(current.TerritoryAddressID) + ";u:" + viewModel.GetDbTerritoryNumberById(current.TerritoryID, null) + "(" + current.ID.ToString() + ")" + Environment.NewLine;
          current.TerritoryID = territoryAddress.TerritoryID;
        }
        // Date1 to Date5 are cleared when their year is 2000 or earlier, for example 1999-12-31 is
        // cleared and 2001-01-01 is kept. Each cleared date gets its own D1 to D5 line.
        DateTime? date = current.Date1;
        if (date != null)
        {
          DateTime dateTime = date.Value.Date;
          if (dateTime.Year <= 2000)
          {
            text = text + "<dn^>D1:" + date.Value.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture) + "(a:" + current.Number + ";t:" + viewModel.GetAddressLogAddress(current.TerritoryAddressID) + ";u:" + viewModel.GetDbTerritoryNumberById(current.TerritoryID, null) + "(" + current.ID.ToString() + ")" + Environment.NewLine;
            current.Date1 = default(DateTime?);
          }
        }
        date = current.Date2;
        if (date != null)
        {
          DateTime dateTime = date.Value.Date;
          if (dateTime.Year <= 2000)
          {
            text = text + "<dn^>D2:" + date.Value.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture) + "(a:" + current.Number + ";t:" + viewModel.GetAddressLogAddress(current.TerritoryAddressID) + ";u:" + viewModel.GetDbTerritoryNumberById(current.TerritoryID, null) + "(" + current.ID.ToString() + ")" + Environment.NewLine;
            current.Date2 = default(DateTime?);
          }
        }
        date = current.Date3;
        if (date != null)
        {
          DateTime dateTime = date.Value.Date;
          if (dateTime.Year <= 2000)
          {
            text = text + "<dn^>D3:" + date.Value.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture) + "(a:" + current.Number + ";t:" + viewModel.GetAddressLogAddress(current.TerritoryAddressID) + ";u:" + viewModel.GetDbTerritoryNumberById(current.TerritoryID, null) + "(" + current.ID.ToString() + ")" + Environment.NewLine;
            current.Date3 = default(DateTime?);
          }
        }
        date = current.Date4;
        if (date != null)
        {
          DateTime dateTime = date.Value.Date;
          if (dateTime.Year <= 2000)
          {
            text = text + "<dn^>D4:" + date.Value.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture) + "(a:" + current.Number + ";t:" + viewModel.GetAddressLogAddress(current.TerritoryAddressID) + ";u:" + viewModel.GetDbTerritoryNumberById(current.TerritoryID, null) + "(" + current.ID.ToString() + ")" + Environment.NewLine;
            current.Date4 = default(DateTime?);
          }
        }
        date = current.Date5;
        if (date != null)
        {
          DateTime dateTime = date.Value.Date;
          if (dateTime.Year <= 2000)
          {
            text = text + "<dn^>D5:" + date.Value.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture) + "(a:" + current.Number + ";t:" + viewModel.GetAddressLogAddress(current.TerritoryAddressID) + ";u:" + viewModel.GetDbTerritoryNumberById(current.TerritoryID, null) + "(" + current.ID.ToString() + ")" + Environment.NewLine;
            current.Date5 = default(DateTime?);
          }
        }
        date = current.ExpiryDate;
        if (date != null)
        {
          DateTime dateTime = date.Value.Date;
          // ExpiryDate uses a later cutoff than Date1 to Date5: any year up to and including 2010
          // is cleared. Only this case marks the apartments dirty.
          if (dateTime.Year <= 2010)
          {
            text = text + "<dn^>E:" + date.Value.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture) + "(a:" + current.Number + ";t:" + viewModel.GetAddressLogAddress(current.TerritoryAddressID) + ";u:" + viewModel.GetDbTerritoryNumberById(current.TerritoryID, null) + "(" + current.ID.ToString() + ")" + Environment.NewLine;
            current.ExpiryDate = default(DateTime?);
            viewModel.MarkApartmentsDirty();
          }
        }
      }
      // The three apartment timestamps are folded into the combined one. For example, with values
      // 100, 250 and 180 the maximum is 250; if the combined timestamp is 200 it becomes 250, an
      // "AY" line is logged and a sync is scheduled. If it is already 250 or more, nothing
      // happens.
      long num = Math.Max(viewModel.DataTimestamps.TerritoryAddressApartments1Timestamp, Math.Max(viewModel.DataTimestamps.TerritoryAddressApartments2Timestamp, viewModel.DataTimestamps.TerritoryAddressApartments3Timestamp));
      if (num > viewModel.DataTimestamps.TerritoryAddressApartmentsTimestamp)
      {
        text = text + "<dn^>AY:" + Environment.NewLine;
        viewModel.DataTimestamps.TerritoryAddressApartmentsTimestamp = num;
        viewModel.ScheduleSync();
      }
      result = text;
    }
    finally
    {
      if (operationScope != null)
      {
        operationScope.Dispose();
      }
    }
    return result;
  }

  /// <summary>
  /// Gives expiry dates to assignments that lack a valid one, then fills in empty visibility lists
  /// on open assignments. One log line is returned per change.
  /// </summary>
  private static string BuildAssignmentNotice(CongregationDataViewModel viewModel)
  {
    IDisposable operationScope = DiagnosticLogHelper.BeginOperation(nameof(BuildAssignmentNotice), null, default(DiagnosticLogHelper.LogEventKind?), false, false);
    string result;
    try
    {
      string text = string.Empty;
      // The list is materialised first, so calling SetExpiryDate inside the loop does not alter
      // the set being enumerated.
      IList<TerritoryAssignment> list = (from et in viewModel.TerritoryAssignments
                                         where !HelperMethods.HasValidExpiryDate(et.ExpiryDate)
                                         select et).ToList<TerritoryAssignment>();
      foreach (TerritoryAssignment current in list)
      {
        current.SetExpiryDate();
        // ExpiryDate.Value is read right after SetExpiryDate, so this line depends on
        // SetExpiryDate leaving a value in place.
        text = string.Concat(new string[]
        {
          text,
          "<dn^>TA:",
          viewModel.GetDbTerritoryNumberById(current.TerritoryID, null),
          StringResolver.GetString(-280949599),
          viewModel.GetAssigneeName(current),
          "(",
          current.ID.ToString(),
          "):",
          current.ExpiryDate.Value.ToString(viewModel.Settings.ShortDateFormat),
          Environment.NewLine
        });
      }

      // Only assignments with no DateCompleted are checked for visibility.
      IEnumerable<TerritoryAssignment> enumerable = viewModel.TerritoryAssignmentsList.Where(x => !x.DateCompleted.HasValue);
      using (IEnumerator<TerritoryAssignment> enumerator = enumerable.GetEnumerator())
      {
        while (enumerator.MoveNext())
        {
          TerritoryAssignment ta = enumerator.Current;
          // The three branches are exclusive and are tested in order. An assignment with a
          // publisher in FieldServiceGroup mode takes the second branch even if that publisher has
          // no group, so the third branch, based on AssignedFieldServiceGroupID, is then never
          // tried for it.
          if (ta.AssignedPublisherID != 0 && ta.NWPAppShowTo == TerritoryNWPAppShowToOptions.Publisher && ta.ShowToPublisherIDs.Count == 0)
          {
            ta.ShowToPublisherIDs = new List<int>
            {
              ta.AssignedPublisherID
            };
            text = string.Concat(new string[]
            {
              text,
              "<dn^>TA:",
              viewModel.GetDbTerritoryNumberById(ta.TerritoryID, null),
              StringResolver.GetString(-280949599),
              viewModel.GetAssigneeName(ta),
              "(",
              ta.ID.ToString(),
              ")",
              Environment.NewLine
            });
          }
          else if (ta.AssignedPublisherID != 0 && ta.NWPAppShowTo == TerritoryNWPAppShowToOptions.FieldServiceGroup && ta.ShowToFieldServiceGroupIDs.Count == 0)
          {
            // If the assigned publisher is not in PersonsListHere, or has group 0, the group list
            // stays empty and nothing is logged.
            Person person = viewModel.PersonsListHere.FirstOrDefault(x => x.ID == ta.AssignedPublisherID);
            if (person != null && person.FieldServiceGroupID != 0)
            {
              ta.ShowToFieldServiceGroupIDs = new List<int>
              {
                person.FieldServiceGroupID
              };
              text = string.Concat(new string[]
              {
                text,
                "<dn^>TA:",
                viewModel.GetFieldServiceGroupName(person.FieldServiceGroupID),
                StringResolver.GetString(-280949549),
                viewModel.GetDbTerritoryNumberById(ta.TerritoryID, null),
                StringResolver.GetString(-280949599),
                viewModel.GetAssigneeName(ta),
                "(",
                ta.ID.ToString(),
                ")",
                Environment.NewLine
              });
            }
          }
          else if (ta.AssignedFieldServiceGroupID != 0 && ta.NWPAppShowTo == TerritoryNWPAppShowToOptions.FieldServiceGroup && ta.ShowToFieldServiceGroupIDs.Count == 0)
          {
            ta.ShowToFieldServiceGroupIDs = new List<int>
            {
              ta.AssignedFieldServiceGroupID
            };
            // Unlike the other branches, this line uses an "(fsg:" label in place of the resolved
            // strings and records no assignee name.
            text = text + "<dn^>TA:" + viewModel.GetFieldServiceGroupName(ta.AssignedFieldServiceGroupID) + "(fsg:" + viewModel.GetDbTerritoryNumberById(ta.TerritoryID, null) + "(" + ta.ID.ToString() + ")" + Environment.NewLine;
          }
        }
      }
      result = text;
    }
    finally
    {
      if (operationScope != null)
      {
        operationScope.Dispose();
      }
    }
    return result;
  }

  /// <summary>
  /// Clears any category expiry date whose year is 2010 or earlier and logs it with the category
  /// name and ID. NotifyCategoriesChanged is called once for each cleared category, not once per
  /// run.
  /// </summary>
  private static string BuildCategoryExpiryLog(CongregationDataViewModel viewModel)
  {
    IDisposable operationScope = DiagnosticLogHelper.BeginOperation(nameof(BuildCategoryExpiryLog), null, default(DiagnosticLogHelper.LogEventKind?), false, false);
    string result;
    try
    {
      string text = string.Empty;
      foreach (TerritoryCategory current in viewModel.TerritoryCategoriesList)
      {
        DateTime? expiryDate = current.ExpiryDate;
        if (expiryDate != null)
        {
          DateTime dateTime = expiryDate.Value.Date;
          if (dateTime.Year <= 2010)
          {
            text = text + "<dn^>E:" + expiryDate.Value.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture) + "(TC:";
            text = text + current.Name + ";i=" + current.ID.ToString() + ")" + Environment.NewLine;
            current.ExpiryDate = default(DateTime?);
            viewModel.NotifyCategoriesChanged();
          }
        }
      }
      result = text;
    }
    finally
    {
      if (operationScope != null)
      {
        operationScope.Dispose();
      }
    }
    return result;
  }

  /// <summary>
  /// Does the same as the category pass but for territory areas, tagging lines "TA:" and calling
  /// NotifyAreasChanged once for each cleared area.
  /// </summary>
  private static string BuildAreaExpiryLog(CongregationDataViewModel viewModel)
  {
    IDisposable operationScope = DiagnosticLogHelper.BeginOperation(nameof(BuildAreaExpiryLog), null, default(DiagnosticLogHelper.LogEventKind?), false, false);
    string result;
    try
    {
      string text = string.Empty;
      foreach (TerritoryArea current in viewModel.TerritoryAreasList)
      {
        DateTime? expiryDate = current.ExpiryDate;
        if (expiryDate != null)
        {
          DateTime dateTime = expiryDate.Value.Date;
          if (dateTime.Year <= 2010)
          {
            text = text + "<dn^>E:" + expiryDate.Value.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture) + "(TA:";
            text = text + current.Name + ";i=" + current.ID.ToString() + ")" + Environment.NewLine;
            current.ExpiryDate = default(DateTime?);
            viewModel.NotifyAreasChanged();
          }
        }
      }
      result = text;
    }
    finally
    {
      if (operationScope != null)
      {
        operationScope.Dispose();
      }
    }
    return result;
  }

  /// <summary>
  /// Fills in missing geographic coordinates on labels and clears old expiry dates. Unlike the
  /// other methods, it catches FileLoadException so that this failure is logged and reported in the
  /// returned text instead of being thrown.
  /// </summary>
  private static string BuildLabelUpdateLog(CongregationDataViewModel viewModel)
  {
    string result;
    using (DiagnosticLogHelper.BeginOperation(nameof(BuildLabelUpdateLog), null, default(DiagnosticLogHelper.LogEventKind?), false, false))
    {
      string text = string.Empty;
      try
      {
        // The snapshot guards the loop against changes to TerritoryLabelsList while labels are
        // edited.
        foreach (TerritoryLabel current in viewModel.TerritoryLabelsList.ToList<TerritoryLabel>())
        {
          // A conversion is done only when both meter values are non-zero and both degree values
          // are still zero, so labels already converted, or with an exact zero meter coordinate,
          // are skipped.
          if (current.LatitudeMeters != 0d && current.LongitudeMeters != 0d && current.LatitudeDegrees == 0d && current.LongitudeDegrees == 0d)
          {
            // The point is built with LatitudeMeters as X and LongitudeMeters as Y. The geographic
            // result's Y is stored as latitude and its X as longitude.
            PointShape topLeft = new PointShape(current.LatitudeMeters, current.LongitudeMeters);
            PointShape location = HelperMethods.ConvertPointToGeographic(topLeft);
            current.LatitudeDegrees = location.Y;
            current.LongitudeDegrees = location.X;
            // The degree values are turned into text with the current culture, unlike the expiry
            // dates, which use the invariant culture.
            text = string.Concat(new string[]
            {
              text,
              "<dn^>TL:lat(",
              current.LatitudeDegrees.ToString(),
              ")long(",
              current.LongitudeDegrees.ToString(),
              "):",
              current.Text,
              ";u:",
              viewModel.GetDbTerritoryNumberById(current.TerritoryID, null),
              ")(rec",
              current.ID.ToString(),
              ")",
              Environment.NewLine
            });
          }
          DateTime? expiryDate = current.ExpiryDate;
          if (expiryDate != null)
          {
            DateTime dateTime = expiryDate.Value.Date;
            // This uses the same 2010-or-earlier cutoff as categories and areas, with
            // MarkLabelsChanged called once for each cleared label.
            if (dateTime.Year <= 2010)
            {
              text = text + "<dn^>E:" + expiryDate.Value.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture) + "(TL:" + current.Text;
              text = string.Concat(new string[]
              {
                text,
                ";u:",
                viewModel.GetDbTerritoryNumberById(current.TerritoryID, null),
                ")(rec",
                current.ID.ToString(),
                ")",
                Environment.NewLine
              });
              current.ExpiryDate = default(DateTime?);
              viewModel.MarkLabelsChanged();
            }
          }
        }
      }
      catch (FileLoadException ex2)
      {
        // Labels processed before the exception keep their changes and their log lines. The loop
        // stops at the failing label, and the message below is added to the text gathered so far.
        DiagnosticLogHelper.Write(DiagnosticLogHelper.LogEventKind.Failed, nameof(BuildLabelUpdateLog), () => new FailureResult2<JObject>(DiagnosticLogHelper.CaptureFailure(ex2)), true);
        DiagnosticLogger.WriteErrorLog(string.Format(StringResolver.GetString(-280949051), ex2), null, nameof(BuildLabelUpdateLog), false);
        text = text + "<Error loading, data removed from file. Please re-save data use export feature" + Environment.NewLine;
      }
      result = text;
    }
    return result;
  }

  /// <summary>
  /// Sets an expiry date on every user task without a valid one and logs the task name, due date,
  /// ID and new expiry in the short date format from the settings.
  /// </summary>
  private static string BuildTaskExpiryLog(CongregationDataViewModel viewModel)
  {
    IDisposable operationScope = DiagnosticLogHelper.BeginOperation(nameof(BuildTaskExpiryLog), null, default(DiagnosticLogHelper.LogEventKind?), false, false);
    string result;
    try
    {
      string text = string.Empty;
      // The query is evaluated lazily while the loop runs; each task is filtered once, before
      // SetExpiryDate changes it.
      foreach (UserTask current in from task in viewModel.TasksUser
                                   where !HelperMethods.HasValidExpiryDate(task.ExpiryDate)
                                   select task)
      {
        current.SetExpiryDate();
        text = string.Concat(new string[]
        {
          text,
          "<dn^>T:",
          current.Name,
          "(DD ",
          current.DueDate.ToString(viewModel.Settings.ShortDateFormat),
          "(",
          current.ID.ToString(),
          "):",
          current.ExpiryDate.Value.ToString(viewModel.Settings.ShortDateFormat),
          Environment.NewLine
        });
      }
      result = text;
    }
    finally
    {
      if (operationScope != null)
      {
        operationScope.Dispose();
      }
    }
    return result;
  }

  /// <summary>
  /// Gives every device with no expiry date one set to half of DATA_EXPIRY_DAYS_APP_PERSON_DEVICE
  /// from now, and logs the device and its owner.
  /// </summary>
  private static string BuildDeviceExpiryLog(CongregationDataViewModel viewModel)
  {
    string text = string.Empty;
    foreach (Device current in from x in viewModel.Devices
                               where x.ExpiryDate.HasValue == false
                               select x)
    {
      // The halving is integer division before the conversion to double, so an odd constant loses
      // its remainder, for example 31 becomes 15 days. The time part is kept from DateTime.Now in
      // local time.
      current.ExpiryDate = new DateTime?(DateTime.Now.AddDays((double)(ProgramConstants.DATA_EXPIRY_DAYS_APP_PERSON_DEVICE / 2)));
      text = string.Concat(new string[]
      {
        text,
        "<dn^>Device:",
        current.Name,
        "(publisher:",
        viewModel.GetPersonLabel(current.PersonID, NameFormat.FullName, false),
        "(",
        current.PersonID.ToString(),
        "):",
        current.ExpiryDate.Value.ToString(viewModel.Settings.ShortDateFormat),
        Environment.NewLine
      });
    }
    return text;
  }
}
