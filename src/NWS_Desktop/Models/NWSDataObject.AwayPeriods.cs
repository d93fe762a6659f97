/*
 * Keeps the congregation's away periods: it adds or replaces entries, reacts to edits of an entry,
 * restamps or clears them all, hands out random IDs, and answers whether a person is away on a
 * date or within a range. Local adds and edits do the same follow-up work. They stamp the shared
 * away-periods timestamp onto the item, start the sharing timer when sharing is enabled, and flag
 * the person or publishers for the app while the period has not ended. Each add, edit or clear
 * then sets FlagState18 and restarts the save timer.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using MicroMvvm;
using NWS_Desktop.DataConnection;
using NWS_Desktop.Helpers;
using NWS_Desktop.UI_Objects;
using NWS_Desktop.UI_Objects.Enums;
using NWS_Desktop.Models;


public sealed partial class CongregationDataViewModel : ObservableObject
{
    #region [Away Periods]

    public void AddUpdateAwayPeriod(AwayPeriod awayPeriod, bool fromSharing)
    {
        // The handler is attached on every call, including replacements, before the collection is
        // touched.
        awayPeriod.PropertyChanged += PropertyChangeHandler20;

        // The collection change runs synchronously on the application's dispatcher. A matching ID
        // replaces the item at its current position, so the order is kept.
        Application.Current.Dispatcher.Invoke(() =>
        {
            var awayPeriodInfo = AwayPeriods.FirstOrDefault(x => x.ID == awayPeriod.ID);
            var index = awayPeriodInfo is not null ? AwayPeriods.IndexOf(awayPeriodInfo) : -1;

            if (index != -1)
                AwayPeriods[index] = awayPeriod;
            else
                AwayPeriods.Add(awayPeriod);
        });

        // Items that arrive through sharing keep their own timestamp and are not re-sent or pushed
        // to the app.
        if (!fromSharing)
        {
            DataTimestamps.AwayPeriodsTimestamp = HelperMethods.GetTimestampUtcNow;
            awayPeriod.Timestamp = DataTimestamps.AwayPeriodsTimestamp;

            if (Congregation.CongregationSharingEnabled)
            {
                StartSendSharedDataTimer();
            }

            if (CongregationApp.AppEnabled)
            {
                // Only periods ending today or later count for the app; a period that ended
                // yesterday flags nothing.
                if (awayPeriod.ToDate.Date >= DateTime.Now.Date)
                {
                    if (CongregationApp.AppAllowAwayPeriods)
                    {
                        var person = PersonsList.FirstOrDefault(x => x.ID == awayPeriod.PersonID);
                        if (person is not null)
                            person.SendToApp = true;
                    }

                    if (CongregationApp.AppShowPublisherInformationAwayPeriods)
                        PublishersSendToApp = true;
                }
            }
        }

        FlagState18 = true;
        StartResetSaveTimer();

        LogWriter.WriteAddUpdateDeleteDataLog(this, awayPeriod, awayPeriod.Deleted, fromSharing, false);

        RaisePropertyChanged("AwayPeriodsList");
        RaisePropertyChanged("AwayPeriods");
    }

    private void AwayPeriodChanged(object sender, PropertyChangedEventArgs e)
    {
        var awayPeriod = (AwayPeriod)sender;

        DataTimestamps.AwayPeriodsTimestamp = HelperMethods.GetTimestampUtcNow;
        awayPeriod.Timestamp = DataTimestamps.AwayPeriodsTimestamp;

        if (Congregation.CongregationSharingEnabled)
        {
            StartSendSharedDataTimer();
        }

        if (CongregationApp.AppEnabled)
        {
            if (awayPeriod.ToDate.Date >= DateTime.Now.Date)
            {
                if (CongregationApp.AppAllowAwayPeriods)
                {
                    var person = PersonsList.FirstOrDefault(x => x.ID == awayPeriod.PersonID);
                    if (person is not null)
                        person.SendToApp = true;
                }

                if (CongregationApp.AppShowPublisherInformationAwayPeriods)
                    PublishersSendToApp = true;
            }
        }

        // Unlike adding, an edit can also trigger public speaker sharing. It needs sharing
        // enabled, edit access, a current period and a person in PersonsListHere marked
        // UseForPublicTalksAway.
        if (CongregationSchedule.PublicSpeakerSharingEnabled
            && UserAccess.SchedulePublicTalksAccess == ViewAccessTypes.Edit
            && awayPeriod.ToDate.Date >= DateTime.Now.Date)
        {
            var awayPerson = PersonsListHere.FirstOrDefault(x => x.ID == awayPeriod.PersonID);

            if (awayPerson is not null && awayPerson.UseForPublicTalksAway)
                StartSendPublicSpeakerSharingDataTimer();
        }

        FlagState18 = true;
        StartResetSaveTimer();
    }

    public void UpdateAllAwayPeriodsTimestamp()
    {
        DataTimestamps.AwayPeriodsTimestamp = HelperMethods.GetTimestampUtcNow;

        // All items get the same timestamp, and the loop runs over a copied list.
        foreach (var awayPeriod in AwayPeriods.ToList())
        {
            awayPeriod.Timestamp = DataTimestamps.AwayPeriodsTimestamp;
        }
    }

    public void ClearAllAwayPeriods(bool pullData = false)
    {
        AwayPeriods.Clear();

        // A pull sets -1 and a plain clear sets 0, so code reading the timestamp can tell the two
        // cases apart.
        if (pullData)
            DataTimestamps.AwayPeriodsTimestamp = -1;
        else
            DataTimestamps.AwayPeriodsTimestamp = 0;

        FlagState18 = true;
        StartResetSaveTimer();
    }

    /// <summary>
    /// The method draws up to 10000 random IDs and returns the first one unused in AwayPeriods. If
    /// every draw collides, the final draw is returned unchecked and may duplicate an existing ID.
    /// </summary>
    public int AwayPeriodsNextID()
    {
        for (var i = 0; i < 10000; i++)
        {
            var id = Random.Next(1000000, 9999999);

            if (AwayPeriods.Any(x => x.ID == id))
                continue;

            return id;
        }

        return Random.Next(1000000, 9999999);
    }

    public bool IsAway(int personID, DateTime date)
    {
        // Both bounds are inclusive and times are ignored. A period from 1 to 5 March matches 5
        // March at 18:00.
        return AwayPeriodsList.Any(x => x.PersonID == personID && x.FromDate.Date <= date.Date && x.ToDate.Date >= date.Date);
    }

    public bool IsAwayDateRange(int personID, DateTime startDate, DateTime endDate)
    {
        // This is an overlap test. A period from 1 to 5 March matches the range 5 to 10 March,
        // because 1 March is on or before 10 March and 5 March is on or after 5 March.
        return AwayPeriodsList.Any(x => x.PersonID == personID && x.FromDate.Date <= endDate.Date && x.ToDate.Date >= startDate.Date);
    }

    #endregion
}
