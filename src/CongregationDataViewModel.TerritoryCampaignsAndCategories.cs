/*
 * Keeps a congregation's territory campaigns, categories and areas in three observable collections
 * and builds sorted, filtered picker lists from them on every read. Each kind follows the same
 * path. A Load method fills the collection from DataService on the UI dispatcher and skips expired
 * records. A Save method replaces any item that has the same ID, an On…PropertyChanged handler
 * restamps edited items, and a Delete method soft-deletes. A local change stamps the item and the
 * matching DataTimestamps entry with one UTC value, schedules a sync when congregation sharing is
 * on, and sets a per-kind flag before calling ScheduleLogWrite. Campaign and category lookups go
 * through the filtered lists, so soft-deleted items resolve to empty strings.
 */
using MicroMvvm;
using NWS_Desktop.Helpers;
using NWS_Desktop.Models;
using NWS_Desktop.UI_Objects;
using NWS_Desktop.UI_Objects.Enums;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Media;

public sealed partial class CongregationDataViewModel : ObservableObject
{
    /// <summary>
    /// An explicit AllowSelfAssign always wins. Otherwise only an open assignment, one with a
    /// DateAssigned and no DateCompleted, can qualify, and only when no public speaker congregation
    /// holds it.
    /// </summary>
    public bool CanSelfAssign(TerritoryAssignment a)
    {
        if (a.AllowSelfAssign)
        {
            return true;
        }
        // Example: AllowSelfAssign false, DateAssigned set, DateCompleted null and
        // AssignedPublicSpeakerCongregationID blank gives true. The same case with a speaker
        // congregation ID gives false, and a completed assignment falls through to false.
        if (a.DateAssigned.HasValue && a.DateCompleted.HasValue == false)
        {
            return string.IsNullOrWhiteSpace(a.AssignedPublicSpeakerCongregationID);
        }
        return false;
    }

    /// <summary>
    /// Resolves a display name in priority order: the publisher's full name first, then the field
    /// service group's name. A blank result from either lookup counts as not found, and when
    /// neither gives a name the result is an empty string, never null.
    /// </summary>
    public string GetAssigneeName(TerritoryAssignment a)
    {
        string name = GetPersonLabel(a.AssignedPublisherID, NameFormat.FullName, false);
        if (string.IsNullOrWhiteSpace(name) == false)
        {
            return name;
        }

        string fsName = GetFieldServiceGroupName(a.AssignedFieldServiceGroupID);
        if (string.IsNullOrWhiteSpace(fsName) == false)
        {
            return fsName;
        }

        return string.Empty;
    }

    public ObservableCollection<TerritoryCampaign> TerritoryCampaigns
    {
        get => this.campaignItems;
        // The reference check stops needless notifications. Only TerritoryCampaigns is announced,
        // so bindings to TerritoryCampaignsList and TerritoryCampaignsListActive are not refreshed
        // by a swap, and items in a new collection are not hooked to any handler here.
        set
        {
            if (this.campaignItems != value)
            {
                this.campaignItems = value;
                this.RaisePropertyChanged($"{nameof(TerritoryCampaigns)}");
            }
        }
    }

    /// <summary>
    /// This property is rebuilt on every read, so code that changes the collection must raise a
    /// property change for it. Soft-deleted items are hidden, and the newest campaign by start date
    /// comes first.
    /// </summary>
    public List<TerritoryCampaign> TerritoryCampaignsList => this.campaignItems
        .Where(a => a.Deleted == false)
        .OrderByDescending(a => a.StartDate)
        .ToList();

    /// <summary>
    /// Builds on TerritoryCampaignsList, so deleted campaigns are already gone and the newest-first
    /// order holds. An ID 0 "no campaign" entry is placed before all active ones. With two active
    /// campaigns the list has three entries, and with none it still holds the placeholder.
    /// </summary>
    public List<TerritoryCampaign> TerritoryCampaignsListActive => this.TerritoryCampaignsList
        .Where(a => a.Active == true)
        .Prepend(new TerritoryCampaign()
        {
            ID = 0,
            Name = ProgramUI.NoCampaign,
            Active = true
        })
        .ToList();

    /// <summary>
    /// Returns a success flag and an error text instead of throwing. Because items are added one at
    /// a time, any campaigns added before an exception stay in the collection after a failed load.
    /// </summary>
    public (bool, string) LoadCampaigns(bool fromSharingService)
    {
        try
        {
            var territoryCampaigns = this.DataService.LoadTerritoryCampaigns(ProgramConstants.MY_DATA_FOLDER, fromSharingService);

            foreach (var territoryCampaign in territoryCampaigns)
            {
                // Expired records are logged and left out of the collection, and FlagState43 is
                // set so the change is picked up by ScheduleLogWrite. They are never hooked to
                // PropertyChangeHandler44.
                if (AccessRules.IsValidPastDate(territoryCampaign.ExpiryDate))
                {
                    DiagnosticLogger.RecordExpiredObject(this, territoryCampaign);
                    this.FlagState43 = true;
                    this.ScheduleLogWrite();
                }
                else
                {
                    DiagnosticLogHelper.RememberRecord(territoryCampaign);
                    territoryCampaign.PropertyChanged += this.PropertyChangeHandler44;
                    // Invoke runs synchronously on the WPF UI thread, which is needed because the
                    // collection is bound to the UI and must change on that thread. This also lets
                    // the load run from a background thread.
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        this.campaignItems.Add(territoryCampaign);
                    });
                }
            }

            return (true, string.Empty);
        }
        catch (Exception ex)
        {
            // The logged entry is a checkpoint that carries the exception. The returned message
            // uses ex.ToString(), so it includes the stack trace, not just the message.
            DiagnosticLogHelper.Write(DiagnosticLogHelper.LogEventKind.Failed, "Failed to load territory campaigns.", () => { return new { Error = ex }; }, checkpoint: true);
            return (false, "Failed to load territory campaigns: " + ex.ToString());
        }
    }

    /// <summary>
    /// Serves both local edits and the sharing service, and the flag decides whether the timestamps
    /// move. The handler is attached before the object enters the collection, so later edits to
    /// this instance go through PropertyChangeHandler44.
    /// </summary>
    public void SaveCampaign(TerritoryCampaign obj, bool fromSharingService)
    {
        using var lm = DiagnosticLogHelper.BeginOperation("Save territory campaign.", () => new { obj.ID, fromSharingService });
        DiagnosticLogHelper.RememberRecord(obj);
        obj.PropertyChanged += this.PropertyChangeHandler44;

        // Removing by ID before adding keeps at most one item per ID. A saved object that replaces
        // an older one ends up at the end of the collection, not in the old one's place.
        Application.Current.Dispatcher.Invoke(() =>
        {
            var existing = this.campaignItems.FirstOrDefault(a => a.ID == obj.ID);
            if (existing != null)
            {
                this.campaignItems.Remove(existing);
            }

            this.campaignItems.Add(obj);
        });

        if (fromSharingService == false)
        {
            //The sharing service will be calling this method when it's done writing the data from the server to our local database.
            //Since this will be calling the event handler below, we don't want to set these timestamps, since it may not be sharing enabled or they didn't download
            //every congregation's data. Set the timestamp has the chance to overwrite the congregation that wasn't set to be downloaded from the server.

            this.DataTimestamps.TerritoryCampaignsTimestamp = HelperMethods.GetTimestampUtcNow;
            obj.Timestamp = this.DataTimestamps.TerritoryCampaignsTimestamp;

            if (this.Congregation.CongregationSharingEnabled)
            {
                this.ScheduleSync();
            }
        }

        // These steps run for both local and shared saves, so incoming server data still sets
        // FlagState43 and gets logged even though it does not restamp anything.
        this.FlagState43 = true;
        this.ScheduleLogWrite();
        DiagnosticLogger.RecordObjectChange(this, obj, obj.Deleted, fromSharingService, false);
        // Both names are raised because TerritoryCampaignsList is computed on read and would
        // otherwise keep showing stale data.
        this.RaisePropertyChanged($"{nameof(TerritoryCampaigns)}");
        this.RaisePropertyChanged($"{nameof(TerritoryCampaignsList)}");
    }


    /// <summary>
    /// Every property change on a tracked campaign, whatever the property, moves both the
    /// collection timestamp and the item's own Timestamp to the same new UTC value.
    /// </summary>
    private void OnCampaignPropertyChanged(object sender, PropertyChangedEventArgs e)
    {
        DiagnosticLogHelper.RecordFieldChange(sender, e.PropertyName);
        var a = (TerritoryCampaign)sender;
        this.DataTimestamps.TerritoryCampaignsTimestamp = HelperMethods.GetTimestampUtcNow;
        a.Timestamp = this.DataTimestamps.TerritoryCampaignsTimestamp;

        if (this.Congregation.CongregationSharingEnabled)
        {
            this.ScheduleSync();
        }

        // SendToApp is only raised, never cleared here, and only when the congregation app is
        // enabled and set to show territories.
        if (this.CongregationApp.AppEnabled && this.CongregationApp.AppShowTerritories)
        {
            a.SendToApp = true;
        }

        this.FlagState43 = true;
        this.ScheduleLogWrite();
    }

    /// <summary>
    /// A soft delete: the campaign stays in TerritoryCampaigns with Deleted set and only drops out
    /// of the derived lists. An unknown ID does nothing, with no logging of the change and no
    /// notifications.
    /// </summary>
    public void DeleteCampaign(int territoryCampaignId)
    {
        using var lm = DiagnosticLogHelper.BeginOperation("Delete territory campaign.");
        var obj = this.TerritoryCampaigns.FirstOrDefault(a => a.ID == territoryCampaignId);

        if (obj != null)
        {
            // One captured value serves both the collection timestamp and obj.Delete, so both
            // share the same instant.
            long now = HelperMethods.GetTimestampUtcNow;
            this.DataTimestamps.TerritoryCampaignsTimestamp = now;

            if (this.Congregation.CongregationSharingEnabled)
            {
                this.ScheduleSync();
            }

            if (this.CongregationApp.AppEnabled && this.CongregationApp.AppShowTerritories)
            {
                obj.SendToApp = true;
            }

            // The change is recorded with deleted = true before Delete runs, so the log entry is
            // written while the object still holds its pre-delete state.
            DiagnosticLogger.RecordObjectChange(this, obj, true, false, false);

            obj.Delete(now);
            DiagnosticLogHelper.RecordFieldChange(obj, StringResolver.GetString(-280922194));
            this.FlagState43 = true;
            this.ScheduleLogWrite();
            this.RaisePropertyChanged($"{nameof(TerritoryCampaigns)}");
            this.RaisePropertyChanged($"{nameof(TerritoryCampaignsList)}");
        }
    }

    /// <summary>
    /// Restamps every campaign, soft-deleted ones included, with one shared value. It does not
    /// schedule a sync or set FlagState43.
    /// </summary>
    public void UpdateCampaignTimestamps()
    {
        DataTimestamps.TerritoryCampaignsTimestamp = HelperMethods.GetTimestampUtcNow;

        // Loops over a copy so the live collection is not being enumerated while item setters run.
        foreach (var item in TerritoryCampaigns.ToList())
        {
            item.Timestamp = this.DataTimestamps.TerritoryCampaignsTimestamp;
        }
    }
    /// <summary>
    /// Drops every campaign from memory instead of soft-deleting it, and schedules no sync.
    /// deleteLocally sets the collection timestamp to -1, otherwise it is set to 0.
    /// </summary>
    public void ClearCampaigns(bool deleteLocally)
    {
        using var lm = DiagnosticLogHelper.BeginOperation("Delete all territory campaigns.");
        TerritoryCampaigns.Clear();

        if (deleteLocally)
        {
            this.DataTimestamps.TerritoryCampaignsTimestamp = -1;
        }
        else
        {
            this.DataTimestamps.TerritoryCampaignsTimestamp = 0;
        }

        this.FlagState43 = true;
        this.ScheduleLogWrite();
    }

    /// <summary>
    /// Draws a random nine-digit-range ID from RandomSource and retries on any clash with an
    /// existing campaign, soft-deleted ones included. After 1000 clashes in a row it throws, so
    /// callers must be ready for InvalidOperationException.
    /// </summary>
    public int GenerateCampaignId()
    {
        int num;
        for (var i = 0; i < 1000; i++)
        {
            num = RandomSource.Next(100000000, 1000000000);
            if (this.TerritoryCampaigns.Any(a => a.ID == num))
            {
                continue;
            }

            return num;

        }

        throw new InvalidOperationException("There are too many territory categories. We couldn't generate another random number.");
    }

    /// <summary>
    /// Looks only among non-deleted campaigns, so a deleted or unknown ID gives an empty string.
    /// </summary>
    public string GetCampaignName(int campaignId)
    {
        var campaign = this.TerritoryCampaignsList.FirstOrDefault(a => a.ID == campaignId);

        if (campaign != null)
        {
            return campaign.Name;
        }

        return string.Empty;
    }

    public ObservableCollection<TerritoryCategory> TerritoryCategories
    {
        get => this.categoryItems;
        // The same reference-change rule as TerritoryCampaigns. The derived category lists are not
        // announced by a swap.
        set
        {
            if (this.categoryItems != value)
            {
                this.categoryItems = value;
                this.RaisePropertyChanged($"{nameof(TerritoryCategories)}");
            }
        }
    }

    /// <summary>
    /// Non-deleted categories are sorted by DisplayName, with an ID 0 "no category" entry in black
    /// placed first. Example: categories "B" and "A" give [NoCategory, A, B].
    /// </summary>
    public List<TerritoryCategory> TerritoryCategoriesList => this.categoryItems
        .Where(a => a.Deleted == false)
        .OrderBy(a => a.DisplayName)
        .Prepend(new TerritoryCategory()
        {
            ID = 0,
            Name = ProgramUI.NoCategory,
            Color = Brushes.Black
        })
        .ToList();

    /// <summary>
    /// Adds an ID -1 "all categories" entry in white in front of TerritoryCategoriesList. The
    /// result is [AllCategories, NoCategory, sorted categories…], and -1 never clashes with real
    /// IDs or the 0 placeholder.
    /// </summary>
    public List<TerritoryCategory> TerritoryCategoriesListWithAll => this.TerritoryCategoriesList
        .Prepend(new TerritoryCategory()
        {
            ID = -1,
            Name = ProgramUI.AllCategories,
            Color = Brushes.White,
        })
        .ToList();

    /// <summary>
    /// Works like LoadCampaigns for categories. Expired records set FlagState45 and are skipped,
    /// and live ones are hooked to PropertyChangeHandler47 and added on the UI thread. Partial
    /// results stay in the collection if an exception stops the loop.
    /// </summary>
    public (bool, string) LoadCategories2(bool fromSharingService)
    {
        try
        {
            var territoryCategories = this.DataService.LoadTerritoryCategories(ProgramConstants.MY_DATA_FOLDER, fromSharingService);

            foreach (var territoryCategory in territoryCategories)
            {
                if (AccessRules.IsValidPastDate(territoryCategory.ExpiryDate))
                {
                    DiagnosticLogger.RecordExpiredObject(this, territoryCategory);
                    this.FlagState45 = true;
                    this.ScheduleLogWrite();
                }
                else
                {
                    DiagnosticLogHelper.RememberRecord(territoryCategory);
                    territoryCategory.PropertyChanged += this.PropertyChangeHandler47;
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        this.TerritoryCategories.Add(territoryCategory);
                    });
                }
            }

            return (true, string.Empty);
        }
        catch (Exception ex)
        {
            DiagnosticLogHelper.Write(DiagnosticLogHelper.LogEventKind.Failed, "Failed to load territory categories.", () => { return new { Error = ex }; }, checkpoint: true);
            return (false, "Failed to load territory categories: " + ex.ToString());
        }
    }

    /// <summary>
    /// Works like SaveCampaign but also raises TerritoryCategoriesListWithAll, because that list is
    /// built from TerritoryCategoriesList and would go stale without it.
    /// </summary>
    public void SaveCategory(TerritoryCategory obj, bool fromSharingService)
    {
        using var lm = DiagnosticLogHelper.BeginOperation("Save territory category.", () => new { obj.ID, fromSharingService });
        DiagnosticLogHelper.RememberRecord(obj);
        obj.PropertyChanged += this.PropertyChangeHandler47;

        Application.Current.Dispatcher.Invoke(() =>
        {
            var existing = this.TerritoryCategories.FirstOrDefault(a => a.ID == obj.ID);
            if (existing != null)
            {
                this.TerritoryCategories.Remove(existing);
            }

            this.TerritoryCategories.Add(obj);
        });

        if (fromSharingService == false)
        {
            //The sharing service will be calling this method when it's done writing the data from the server to our local database.
            //Since this will be calling the event handler below, we don't want to set these timestamps, since it may not be sharing enabled or they didn't download
            //every congregation's data. Set the timestamp has the chance to overwrite the congregation that wasn't set to be downloaded from the server.

            this.DataTimestamps.TerritoryCategoriesTimestamp = HelperMethods.GetTimestampUtcNow;
            obj.Timestamp = this.DataTimestamps.TerritoryCategoriesTimestamp;

            if (this.Congregation.CongregationSharingEnabled)
            {
                this.ScheduleSync();
            }
        }

        this.FlagState45 = true;
        this.ScheduleLogWrite();
        DiagnosticLogger.RecordObjectChange(this, obj, obj.Deleted, fromSharingService, false);
        this.RaisePropertyChanged($"{nameof(TerritoryCategories)}");
        this.RaisePropertyChanged($"{nameof(TerritoryCategoriesList)}");
        this.RaisePropertyChanged($"{nameof(TerritoryCategoriesListWithAll)}");
    }

    /// <summary>
    /// Restamps the edited category and the collection timestamp. It schedules a sync when sharing
    /// is on, raises SendToApp when the app shows territories, and then sets FlagState45.
    /// </summary>
    private void OnCategoryPropertyChanged2(object sender, PropertyChangedEventArgs e)
    {
        DiagnosticLogHelper.RecordFieldChange(sender, e.PropertyName);
        var a = (TerritoryCategory)sender;

        // Only color changes refresh TerritoryCategoriesListWithAll, so pickers that show category
        // colors redraw. TerritoryCategoriesList is not raised here.
        if (e.PropertyName == nameof(TerritoryCategory.ColorString)
            || e.PropertyName == nameof(TerritoryCategory.Color))
        {
            this.RaisePropertyChanged(nameof(TerritoryCategoriesListWithAll));
        }

        this.DataTimestamps.TerritoryCategoriesTimestamp = HelperMethods.GetTimestampUtcNow;
        a.Timestamp = this.DataTimestamps.TerritoryCategoriesTimestamp;

        if (this.Congregation.CongregationSharingEnabled)
        {
            this.ScheduleSync();
        }

        if (this.CongregationApp.AppEnabled && this.CongregationApp.AppShowTerritories)
        {
            a.SendToApp = true;
        }

        this.FlagState45 = true;
        this.ScheduleLogWrite();
    }

    /// <summary>
    /// Lets other parts of the class mark categories for the next ScheduleLogWrite without touching
    /// timestamps or sync.
    /// </summary>
    internal void NotifyCategoriesChanged()
    {
        this.FlagState45 = true;
        this.ScheduleLogWrite();
    }

    /// <summary>
    /// A soft delete that follows DeleteCampaign step for step. One captured time is shared by the
    /// collection timestamp and obj.Delete, and the change is logged before Delete runs. All three
    /// category property names are raised, and a missing ID does nothing.
    /// </summary>
    public void DeleteCategory2(int terriotryCategoryId)
    {
        using var lm = DiagnosticLogHelper.BeginOperation("Delete territory category.");
        var obj = this.TerritoryCategories.FirstOrDefault(a => a.ID == terriotryCategoryId);

        if (obj != null)
        {
            long now = HelperMethods.GetTimestampUtcNow;
            this.DataTimestamps.TerritoryCategoriesTimestamp = now;

            if (this.Congregation.CongregationSharingEnabled)
            {
                this.ScheduleSync();
            }

            if (this.CongregationApp.AppEnabled && this.CongregationApp.AppShowTerritories)
            {
                obj.SendToApp = true;
            }

            DiagnosticLogger.RecordObjectChange(this, obj, true, false, false);

            obj.Delete(now);
            DiagnosticLogHelper.RecordFieldChange(obj, StringResolver.GetString(-280922194));
            this.FlagState45 = true;
            this.ScheduleLogWrite();
            this.RaisePropertyChanged($"{nameof(TerritoryCategories)}");
            this.RaisePropertyChanged($"{nameof(TerritoryCategoriesList)}");
            this.RaisePropertyChanged($"{nameof(TerritoryCategoriesListWithAll)}");
        }
    }

    /// <summary>
    /// Gives every category, deleted ones included, the same fresh stamp by iterating a copy. No
    /// sync is scheduled and no flag is set.
    /// </summary>
    public void UpdateCategoryTimestamps()
    {
        DataTimestamps.TerritoryCategoriesTimestamp = HelperMethods.GetTimestampUtcNow;

        foreach (var item in TerritoryCategories.ToList())
        {
            item.Timestamp = DataTimestamps.TerritoryCategoriesTimestamp;
        }
    }

    /// <summary>
    /// Clears on the UI dispatcher because the collection is bound to the UI. The timestamp rule
    /// matches ClearCampaigns: -1 when deleteLocally, else 0.
    /// </summary>
    public void ClearCategories(bool deleteLocally)
    {
        using var lm = DiagnosticLogHelper.BeginOperation("Delete all territory categories.");
        Application.Current.Dispatcher.Invoke(() =>
        {
            TerritoryCategories.Clear();
        });

        if (deleteLocally)
        {
            this.DataTimestamps.TerritoryCategoriesTimestamp = -1;
        }
        else
        {
            this.DataTimestamps.TerritoryCategoriesTimestamp = 0;
        }

        this.FlagState45 = true;
        this.ScheduleLogWrite();
    }

    /// <summary>
    /// The same retry scheme as GenerateCampaignId: up to 1000 random draws, each checked against
    /// every category ID, before it throws InvalidOperationException.
    /// </summary>
    public int GenerateCategoryId()
    {
        int num;
        for (var i = 0; i < 1000; i++)
        {
            num = RandomSource.Next(100000000, 1000000000);
            if (this.TerritoryCategories.Any(a => a.ID == num))
            {
                continue;
            }

            return num;

        }

        throw new InvalidOperationException("There are too many territory categories. We couldn't generate another random number.");
    }

    /// <summary>
    /// Prefers the explicit Code and falls back to the first character of Name. Because the lookup
    /// uses TerritoryCategoriesList, ID 0 matches the no-category placeholder instead of going
    /// straight to empty.
    /// </summary>
    public string GetCategoryCode(int categoryId)
    {
        var category = this.TerritoryCategoriesList.FirstOrDefault(a => a.ID == categoryId);

        if (category != null)
        {
            if (string.IsNullOrWhiteSpace(category.Code) == false)
            {
                return category.Code;
            }
            else if (string.IsNullOrWhiteSpace(category.Name) == false)
            {
                // Example: Code blank and Name "North" gives "N". A blank Code with a blank Name
                // gives an empty string.
                return category.Name.FirstOrDefault().ToString();
            }
        }

        return string.Empty;
    }

    public string GetCategoryName(int categoryId)
    {
        // ID 0 is returned as empty early on, so the no-category placeholder's label is never
        // returned as a name.
        if (categoryId == 0)
        {
            return string.Empty;
        }

        var category = this.TerritoryCategoriesList.FirstOrDefault(i => i.ID == categoryId);

        if (category != null)
        {
            return category.Name;
        }

        return string.Empty;
    }

    /// <summary>
    /// The category ID wins when it is non-zero. Otherwise the territory's own CategoryID is looked
    /// up in TerritoriesList.
    /// </summary>
    public string GetCategoryDisplayName(int categoryId, int territoryId)
    {
        if (categoryId != 0)
        {
            var category = this.TerritoryCategoriesList.FirstOrDefault(i => i.ID == categoryId);

            if (category != null)
            {
                return category.DisplayName;
            }
        }
        else if (territoryId != 0)
        {
            var territory = this.TerritoriesList.FirstOrDefault(i => i.ID == territoryId);

            if (territory != null)
            {
                // The recursive call passes territoryId 0, so recursion goes at most one level
                // deep. Example: category 0 with territory 5 whose CategoryID is 12 returns
                // category 12's DisplayName, and a territory with CategoryID 0 gives an empty
                // string.
                return this.GetCategoryDisplayName(territory.CategoryID, 0);
            }
        }

        return string.Empty;
    }

    /// <summary>
    /// Returns the stored ColorString of a non-deleted category. ID 0 matches the placeholder, and
    /// an unknown ID gives an empty string.
    /// </summary>
    public string GetCategoryColor(int categoryId)
    {
        var category = this.TerritoryCategoriesList.FirstOrDefault(i => i.ID == categoryId);

        if (category != null)
        {
            return category.ColorString;
        }

        return string.Empty;
    }

    public ObservableCollection<TerritoryArea> TerritoryAreas
    {
        get => this.areaItems;
        set
        {
            if (this.areaItems != value)
            {
                this.areaItems = value;
                this.RaisePropertyChanged($"{nameof(TerritoryAreas)}");
            }
        }
    }

    /// <summary>
    /// Non-deleted areas are sorted by name, with an ID 0 "none" entry placed first.
    /// </summary>
    public List<TerritoryArea> TerritoryAreasList => this.areaItems.Where(a => a.Deleted == false).OrderBy(a => a.Name).Prepend(new TerritoryArea
    {
        ID = 0,
        Name = ProgramUI.None,
    }).ToList();

    /// <summary>
    /// The same filtering and order as TerritoryAreasList, but the ID 0 entry is labelled as all
    /// areas. Callers tell the two lists apart by the list they bind to, not by the placeholder's
    /// ID.
    /// </summary>
    public List<TerritoryArea> TerritoryAreasListWithAll => this.areaItems.Where(a => a.Deleted == false).OrderBy(a => a.Name).Prepend(new TerritoryArea
    {
        ID = 0,
        Name = ProgramUI.AllAreas,
    }).ToList();

    /// <summary>
    /// Works like LoadCampaigns for areas, except that expired records set areasDirty instead of a
    /// numbered flag, and live ones are hooked to PropertyChangeHandler46.
    /// </summary>
    public (bool, string) LoadAreas(bool fromSharingService)
    {
        try
        {
            var territoryAreas = this.DataService.LoadTerritoryAreas(ProgramConstants.MY_DATA_FOLDER, fromSharingService);

            foreach (var territoryArea in territoryAreas)
            {
                if (AccessRules.IsValidPastDate(territoryArea.ExpiryDate))
                {
                    DiagnosticLogger.RecordExpiredObject(this, territoryArea);
                    this.areasDirty = true;
                    this.ScheduleLogWrite();
                }
                else
                {
                    DiagnosticLogHelper.RememberRecord(territoryArea);
                    territoryArea.PropertyChanged += this.PropertyChangeHandler46;
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        this.TerritoryAreas.Add(territoryArea);
                    });
                }
            }

            return (true, string.Empty);
        }
        catch (Exception ex)
        {
            DiagnosticLogHelper.Write(DiagnosticLogHelper.LogEventKind.Failed, "Failed to load territory areas.", () => { return new { Error = ex }; }, checkpoint: true);
            return (false, "Failed to load territory areas: " + ex.ToString());
        }
    }

    /// <summary>
    /// Replaces any area with the same ID, restamps and schedules a sync only for local saves, and
    /// always sets areasDirty and raises all three area property names.
    /// </summary>
    public void SaveArea(TerritoryArea obj, bool fromSharingService)
    {
        using var lm = DiagnosticLogHelper.BeginOperation("Save territory area.", () => new { obj.ID, fromSharingService });
        DiagnosticLogHelper.RememberRecord(obj);
        obj.PropertyChanged += this.PropertyChangeHandler46;

        Application.Current.Dispatcher.Invoke(() =>
        {
            // TerritoryAreas returns areaItems, so the removal and the add act on the same
            // collection.
            var existing = this.TerritoryAreas.FirstOrDefault(a => a.ID == obj.ID);
            if (existing != null)
            {
                this.TerritoryAreas.Remove(existing);
            }

            this.areaItems.Add(obj);
        });

        if (fromSharingService == false)
        {
            //The sharing service will be calling this method when it's done writing the data from the server to our local database.
            //Since this will be calling the event handler below, we don't want to set these timestamps, since it may not be sharing enabled or they didn't download
            //every congregation's data. Set the timestamp has the chance to overwrite the congregation that wasn't set to be downloaded from the server.

            this.DataTimestamps.TerritoryAreasTimestamp = HelperMethods.GetTimestampUtcNow;
            obj.Timestamp = this.DataTimestamps.TerritoryAreasTimestamp;

            if (this.Congregation.CongregationSharingEnabled)
            {
                this.ScheduleSync();
            }
        }

        this.areasDirty = true;
        this.ScheduleLogWrite();
        DiagnosticLogger.RecordObjectChange(this, obj, obj.Deleted, fromSharingService, false);
        this.RaisePropertyChanged($"{nameof(TerritoryAreas)}");
        this.RaisePropertyChanged($"{nameof(TerritoryAreasList)}");
        this.RaisePropertyChanged($"{nameof(TerritoryAreasListWithAll)}");
    }

    /// <summary>
    /// Unlike the campaign handler, this one also raises TerritoryAreasList on every change, so
    /// renamed areas are re-sorted in bound pickers. TerritoryAreasListWithAll is not raised here.
    /// </summary>
    private void OnAreaPropertyChanged(object sender, PropertyChangedEventArgs e)
    {
        DiagnosticLogHelper.RecordFieldChange(sender, e.PropertyName);
        var a = (TerritoryArea)sender;

        this.DataTimestamps.TerritoryAreasTimestamp = HelperMethods.GetTimestampUtcNow;
        a.Timestamp = this.DataTimestamps.TerritoryAreasTimestamp;

        if (this.Congregation.CongregationSharingEnabled)
        {
            this.ScheduleSync();
        }

        if (this.CongregationApp.AppEnabled && this.CongregationApp.AppShowTerritories)
        {
            a.SendToApp = true;
        }

        this.RaisePropertyChanged($"{nameof(TerritoryAreasList)}");

        this.areasDirty = true;
        this.ScheduleLogWrite();
    }

    /// <summary>
    /// Marks areas dirty for the next ScheduleLogWrite without changing timestamps, sync or app
    /// flags.
    /// </summary>
    internal void NotifyAreasChanged()
    {
        this.areasDirty = true;
        this.ScheduleLogWrite();
    }

    /// <summary>
    /// A soft delete that matches DeleteCategory2. One captured time stamps the collection and is
    /// passed to obj.Delete, the change is logged before Delete runs, and areasDirty is set. An
    /// unknown ID leaves everything unchanged.
    /// </summary>
    public void DeleteArea(int terriotryAreaId)
    {
        using var lm = DiagnosticLogHelper.BeginOperation("Delete territory area.");
        var obj = this.TerritoryAreas.FirstOrDefault(y => y.ID == terriotryAreaId);

        if (obj != null)
        {
            long now = HelperMethods.GetTimestampUtcNow;
            this.DataTimestamps.TerritoryAreasTimestamp = now;

            if (this.Congregation.CongregationSharingEnabled)
            {
                this.ScheduleSync();
            }

            if (this.CongregationApp.AppEnabled && this.CongregationApp.AppShowTerritories)
            {
                obj.SendToApp = true;
            }

            DiagnosticLogger.RecordObjectChange(this, obj, true, false, false);

            obj.Delete(now);
            DiagnosticLogHelper.RecordFieldChange(obj, StringResolver.GetString(-280922194));
            this.areasDirty = true;
            this.ScheduleLogWrite();
            this.RaisePropertyChanged($"{nameof(TerritoryAreas)}");
            this.RaisePropertyChanged($"{nameof(TerritoryAreasList)}");
            this.RaisePropertyChanged($"{nameof(TerritoryAreasListWithAll)}");
        }
    }
}
