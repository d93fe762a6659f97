/*
 * Exports territory assignment records through a report printer and formats assignment details as
 * text from the congregation data. The nested classes hold captured state for territory, category
 * and completion filters and for selecting assignment dates.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows;
using NWS_Desktop.Models;
using NWS_Desktop.UI_Objects.Enums;

internal sealed class TerritoryAssignmentView
{
  private readonly CongregationDataViewModel congregationData;
  private readonly Regex regex = new Regex(StringResolver.GetString(-280989252));

  public TerritoryAssignmentView(CongregationDataViewModel congregationData) => this.congregationData = congregationData;

  /// <summary>
  /// A new printer is built per call and its SaveSchedule result returned; the NameFormat value is
  /// cast to NameFormats, which keeps its numeric value.
  /// </summary>
  public bool ExportAssignmentRecords(List<ServiceYear> serviceYears, int selectedTerritoryTypeIndex, TerritoryCategory selectedTerritoryCategory, int selectedTerritoryAreaIndex, bool useActualLastCompletedDate, NameFormat nameFormat, string templatePath, string outputPath, ExportFormat format)
  {
    return new NWS_Desktop.ReportPrinters.TerritoryPrinters.TerritoryAssignmentRecordsPrinter(this.congregationData).SaveSchedule(serviceYears, selectedTerritoryTypeIndex, selectedTerritoryCategory, selectedTerritoryAreaIndex, useActualLastCompletedDate, (NameFormats)nameFormat, templatePath, outputPath, format);
  }

  /// <summary>
  /// Picks the assignee in order: a nonzero publisher ID gives the person label, else a positive
  /// group ID gives the group name, else the congregation name for the public speaker congregation
  /// ID; a campaign adds the first character of the localized campaign word between two resolved
  /// strings.
  /// </summary>
  private string GetAssigneeText(TerritoryAssignment assignment, NameFormat nameFormat)
  {
    string text = string.Empty;
    if (assignment.AssignedPublisherID != 0)
      text = this.congregationData.GetPersonLabel(assignment.AssignedPublisherID, nameFormat, false);
    else if (assignment.AssignedFieldServiceGroupID > 0)
      text = this.congregationData.GetFieldServiceGroupName(assignment.AssignedFieldServiceGroupID);
    else
      text = this.congregationData.GetCongregationNameForAssignment(assignment.AssignedPublicSpeakerCongregationID, null);
    if (assignment.CampaignID > 0)
      text = text + StringResolver.GetString(-280916585) + this.congregationData.CongregationLanguageUI.Campaign.First().ToString() + StringResolver.GetString(-280914433);
    return text;
  }

  /// <summary>
  /// Returns empty text when no date is set, otherwise the date in the ShortDateFormat setting;
  /// GetDateCompletedText works the same way for the completion date.
  /// </summary>
  private string GetDateAssignedText(TerritoryAssignment assignment)
  {
    string str = string.Empty;
    if (assignment.DateAssigned.HasValue)
      str = assignment.DateAssigned.Value.ToString(this.congregationData.Settings.ShortDateFormat);
    return str;
  }

  private string GetDateCompletedText(TerritoryAssignment assignment)
  {
    string str = string.Empty;
    if (assignment.DateCompleted.HasValue)
      str = assignment.DateCompleted.Value.ToString(this.congregationData.Settings.ShortDateFormat);
    return str;
  }

  private sealed class CategoryFilter
  {
    public TerritoryCategory category;
    public TerritoryAssignmentView.TerritoryFilter filter;
    public Func<Territory, bool> predicate;

    internal bool MatchesCategory(Territory territory) => territory.CategoryID == this.category.ID;
  }

  private sealed class CompletedTerritoryFilter
  {
    public Territory territory;
    public TerritoryAssignmentView.CategoryFilter categoryMatch;

    /// <summary>
    /// True only for assignments of this territory that have a completion date.
    /// </summary>
    internal bool IsCompletedForTerritory(TerritoryAssignment assignment) => assignment.TerritoryID == this.territory.ID && assignment.DateCompleted.HasValue;
  }

  [Serializable]
  private sealed class DateSelectors
  {
    public static readonly TerritoryAssignmentView.DateSelectors Instance = new TerritoryAssignmentView.DateSelectors();
    public static Func<TerritoryAssignment, DateTime?> DateCompletedSelector;
    public static Func<TerritoryAssignment, DateTime?> DateCompletedSelectorAlt;
    public static Func<TerritoryAssignment, DateTime?> DateAssignedSelector;

    internal DateTime? SelectDateCompleted(TerritoryAssignment assignment) => assignment.DateCompleted;

    /// <summary>
    /// Returns the same value as SelectDateCompleted.
    /// </summary>
    internal DateTime? SelectDateCompletedAlt(TerritoryAssignment assignment) => assignment.DateCompleted;

    internal DateTime? SelectDateAssigned(TerritoryAssignment assignment) => assignment.DateAssigned;
  }

  private sealed class TerritoryFilter
  {
    public int TypeFilter;
    public TerritoryCategory Category;
    public int AreaIndex;
    public TerritoryAssignmentView Parent;
    public List<NumberedSelection> Items;

    /// <summary>
    /// TypeFilter 0 accepts any type, otherwise it compares with TypeFilter - 1, e.g. 1 matches
    /// type value 0; category ID -1 accepts any category; AreaIndex 0 accepts any area, otherwise
    /// the area at that position in TerritoryAreasListWithAll must match.
    /// </summary>
    internal bool Matches(Territory territory)
    {
      if (this.TypeFilter != 0 && (int) territory.Type != this.TypeFilter - 1 || this.Category.ID != -1 && territory.CategoryID != this.Category.ID)
        return false;
      return this.AreaIndex == 0 || territory.AreaID == this.Parent.congregationData.TerritoryAreasListWithAll.ElementAt(this.AreaIndex).ID;
    }

    /// <summary>
    /// Opens a modal dialog owned by the application's main window with Parent as its data context,
    /// so it must run on the UI thread.
    /// </summary>
    internal void Show()
    {
      new PublicSpeakerSharing.MessageDialog(StringResolver.GetString(-280874693), string.Empty)
      {
        Owner = Application.Current.MainWindow,
        DataContext = this.Parent
      }.ShowDialog();
    }
  }
}
