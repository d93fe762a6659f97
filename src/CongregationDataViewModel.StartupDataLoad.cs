/*
 * Loads the congregation's data sets one at a time in a fixed sequence. Each set comes through a
 * loader that reports a success flag and an error text, and the method builds a progress log whose
 * entries carry the stopwatch's elapsed time. The first loader that fails ends the run, returning
 * false, the log gathered so far, and a step-specific error header joined to that loader's error.
 * The speaker request files step is the one exception: its result goes into the pending flag, and
 * when the flag reads false its message joins the log while loading carries on. Once every set has
 * loaded, FindSharedPerson runs and clearing of the temp folder is queued in the background.
 */
using MicroMvvm;
using NWS_Desktop.Helpers;
using NWS_Desktop.UI_Objects;
using System;
using System.Threading.Tasks;

public sealed partial class CongregationDataViewModel : ObservableObject
{
    /// <summary>
    /// Returns (success, message, errMessage). The message is the accumulated progress log in every
    /// outcome. The errMessage is String.Empty on success, and otherwise a header plus the failing
    /// loader's error. The stopwatch is only read here, never started, stopped or reset, so the
    /// logged times reflect whatever the caller's timing has reached. isStartUp goes to every
    /// loader except LoadDataTimestamps and also feeds the diagnostic operation opened below. That
    /// operation is a using declaration, so it is disposed on every return path, including each
    /// early failure return.
    /// </summary>
    public (bool success, String message, String errMessage) RunStartupChecks(System.Diagnostics.Stopwatch stopWatch, bool isStartUp)
    {
        // Accumulator for the progress log. The first entry replaces its value by plain assignment
        // and every later entry appends with +=, so the log always starts with the first timed
        // entry.
        String resultMessage = "";
        // success and err are reassigned by tuple deconstruction from each loader in turn, so they
        // only ever hold the most recent step's result.
        bool success;
        String err;

        using IDisposable __diagOp = DiagnosticLogHelper.BeginOperation(
            StringResolver.GetString(-280797641),
            () => $"[IsStartUp]: " +
            isStartUp.ToString() +
            "",
            null,
            !isStartUp,
            false);

        // First entry, written before any loader runs: the elapsed time formatted by
        // STARTUP_LOG_TIME_FORMAT, then a resolved string, then a newline. Unlike every later
        // entry it has no shared prefix string, and it uses = rather than +=.
        resultMessage = stopWatch.Elapsed.ToString(ProgramConstants.STARTUP_LOG_TIME_FORMAT) + StringResolver.GetString(-280833476) + Environment.NewLine;
        (success, err) = LoadCongregation(isStartUp);
        // Every step has this shape: call the loader, and on false return at once so no later
        // loader runs. The log returned on failure ends with the entry written just before the
        // failing loader, because entries are appended only after the previous step has succeeded.
        if (success == false)
        {
            // Worked trace: if LoadCongregation fails, message holds only the first entry, and
            // errMessage is this step's header, a newline and the loader's err. success is false
            // here, so the tuple's first value is false without naming it.
            return (success, resultMessage, StringResolver.GetString(-280833525) + Environment.NewLine + err);
        }

        // Every later entry has the same parts: the shared resolved prefix, the elapsed time, a
        // step-specific string and a newline. If LoadCongregationApp fails next, the returned log
        // has exactly two entries, this one and the first.
        resultMessage += StringResolver.GetString(-280767183) + stopWatch.Elapsed.ToString(ProgramConstants.STARTUP_LOG_TIME_FORMAT) + StringResolver.GetString(-280833432) + Environment.NewLine;
        (success, err) = LoadCongregationApp(isStartUp);
        if (success == false)
        {
            // Each failing step returns its own header string, distinct from its progress string,
            // so errMessage identifies which loader stopped the run even without the log.
            return (success, resultMessage, StringResolver.GetString(-280833458) + Environment.NewLine + err);
        }

        resultMessage += StringResolver.GetString(-280767183) + stopWatch.Elapsed.ToString(ProgramConstants.STARTUP_LOG_TIME_FORMAT) + StringResolver.GetString(-280830542) + Environment.NewLine;
        (success, err) = LoadCongregationSchedule(isStartUp);
        if (success == false)
        {
            return (success, resultMessage, StringResolver.GetString(-280830489) + Environment.NewLine + err);
        }

        // These calls run in the order in which the sets are loaded. Moving a step changes the log
        // sequence and which sets are already in place when a later step fails.
        resultMessage += StringResolver.GetString(-280767183) + stopWatch.Elapsed.ToString(ProgramConstants.STARTUP_LOG_TIME_FORMAT) + StringResolver.GetString(-280830506) + Environment.NewLine;
        (success, err) = LoadCongregationTerritory(isStartUp);
        if (success == false)
        {
            return (success, resultMessage, StringResolver.GetString(-280830714) + Environment.NewLine + err);
        }

        resultMessage += StringResolver.GetString(-280767183) + stopWatch.Elapsed.ToString(ProgramConstants.STARTUP_LOG_TIME_FORMAT) + StringResolver.GetString(-280830608) + Environment.NewLine;
        (success, err) = LoadCongregationAnnouncements(isStartUp);
        if (success == false)
        {
            return (success, resultMessage, StringResolver.GetString(-280830813) + Environment.NewLine + err);
        }

        resultMessage += StringResolver.GetString(-280767183) + stopWatch.Elapsed.ToString(ProgramConstants.STARTUP_LOG_TIME_FORMAT) + StringResolver.GetString(-280830826) + Environment.NewLine;
        (success, err) = LoadDocuments(isStartUp);
        if (success == false)
        {
            return (success, resultMessage, StringResolver.GetString(-280830726) + Environment.NewLine + err);
        }

        resultMessage += StringResolver.GetString(-280767183) + stopWatch.Elapsed.ToString(ProgramConstants.STARTUP_LOG_TIME_FORMAT) + StringResolver.GetString(-280830931) + Environment.NewLine;
        (success, err) = LoadEvents(isStartUp);
        if (success == false)
        {
            return (success, resultMessage, StringResolver.GetString(-280830955) + Environment.NewLine + err);
        }

        resultMessage += StringResolver.GetString(-280767183) + stopWatch.Elapsed.ToString(ProgramConstants.STARTUP_LOG_TIME_FORMAT) + StringResolver.GetString(-280830861) + Environment.NewLine;
        (success, err) = LoadFieldServiceReports(isStartUp);
        if (success == false)
        {
            return (success, resultMessage, StringResolver.GetString(-280830882) + Environment.NewLine + err);
        }

        resultMessage += StringResolver.GetString(-280767183) + stopWatch.Elapsed.ToString(ProgramConstants.STARTUP_LOG_TIME_FORMAT) + StringResolver.GetString(-280830059) + Environment.NewLine;
        (success, err) = LoadFieldServiceGroups(isStartUp);
        if (success == false)
        {
            return (success, resultMessage, StringResolver.GetString(-280830015) + Environment.NewLine + err);
        }

        resultMessage += StringResolver.GetString(-280767183) + stopWatch.Elapsed.ToString(ProgramConstants.STARTUP_LOG_TIME_FORMAT) + StringResolver.GetString(-280830162) + Environment.NewLine;
        (success, err) = LoadOtherGroups(isStartUp);
        if (success == false)
        {
            return (success, resultMessage, StringResolver.GetString(-280830188) + Environment.NewLine + err);
        }

        resultMessage += StringResolver.GetString(-280767183) + stopWatch.Elapsed.ToString(ProgramConstants.STARTUP_LOG_TIME_FORMAT) + StringResolver.GetString(-280830091) + Environment.NewLine;
        (success, err) = LoadCircuits(isStartUp);
        if (success == false)
        {
            return (success, resultMessage, StringResolver.GetString(-280830133) + Environment.NewLine + err);
        }

        // Worked count: if LoadCongregations fails, the log holds twelve timed entries. These are
        // the first entry plus the one written before each loader from LoadCongregationApp through
        // LoadCongregations.
        resultMessage += StringResolver.GetString(-280767183) + stopWatch.Elapsed.ToString(ProgramConstants.STARTUP_LOG_TIME_FORMAT) + StringResolver.GetString(-280830292) + Environment.NewLine;
        (success, err) = LoadCongregations(isStartUp);
        if (success == false)
        {
            return (success, resultMessage, StringResolver.GetString(-280830330) + Environment.NewLine + err);
        }

        resultMessage += StringResolver.GetString(-280767183) + stopWatch.Elapsed.ToString(ProgramConstants.STARTUP_LOG_TIME_FORMAT) + StringResolver.GetString(-280830217) + Environment.NewLine;
        (success, err) = LoadPublicSpeakers(isStartUp);
        if (success == false)
        {
            return (success, resultMessage, StringResolver.GetString(-280830427) + Environment.NewLine + err);
        }

        resultMessage += StringResolver.GetString(-280767183) + stopWatch.Elapsed.ToString(ProgramConstants.STARTUP_LOG_TIME_FORMAT) + StringResolver.GetString(-280830457) + Environment.NewLine;
        (success, err) = LoadPublicSpeakerRequests(isStartUp);
        if (success == false)
        {
            return (success, resultMessage, StringResolver.GetString(-280830362) + Environment.NewLine + err);
        }

        // This entry is written before the speaker request files load. It is also the last timed
        // entry before LoadFamilies, because no new entry follows the pending block. A failure in
        // LoadFamilies therefore returns a log that ends here or with the pending message.
        resultMessage += StringResolver.GetString(-280767183) + stopWatch.Elapsed.ToString(ProgramConstants.STARTUP_LOG_TIME_FORMAT) + StringResolver.GetString(-280830392) + Environment.NewLine;
        (bool pendingSuccess, String pendingMessage) = LoadPublicSpeakerRequestFiles(isStartUp);
        // The file step never ends the run. Its bool goes into the pending flag instead of
        // success, and the run moves on whatever it returns.
        SetPendingFlag(pendingSuccess);
        // The check reads the flag back through GetPendingFlag rather than testing pendingSuccess,
        // so the append follows what the getter reports. When it reports false, pendingMessage is
        // added to the log as an ordinary entry, not to errMessage, so the caller sees it only in
        // message.
        if (!GetPendingFlag())
        {
            resultMessage += pendingMessage + Environment.NewLine;
        }

        (success, err) = LoadFamilies(isStartUp);
        if (success == false)
        {
            // LoadFamilies resumes the usual stop-on-failure pattern. success and err are freshly
            // reassigned by its call, so the file step's values play no part in this result.
            return (success, resultMessage, StringResolver.GetString(-280831565) + Environment.NewLine + err);
        }

        resultMessage += StringResolver.GetString(-280767183) + stopWatch.Elapsed.ToString(ProgramConstants.STARTUP_LOG_TIME_FORMAT) + StringResolver.GetString(-280831596) + Environment.NewLine;
        (success, err) = LoadMeetingAttendanceRecords(isStartUp);
        if (success == false)
        {
            return (success, resultMessage, StringResolver.GetString(-280831506) + Environment.NewLine + err);
        }

        resultMessage += StringResolver.GetString(-280767183) + stopWatch.Elapsed.ToString(ProgramConstants.STARTUP_LOG_TIME_FORMAT) + StringResolver.GetString(-280831523) + Environment.NewLine;
        (success, err) = LoadLiteratureItems(isStartUp);
        if (success == false)
        {
            return (success, resultMessage, StringResolver.GetString(-280831743) + Environment.NewLine + err);
        }

        resultMessage += StringResolver.GetString(-280767183) + stopWatch.Elapsed.ToString(ProgramConstants.STARTUP_LOG_TIME_FORMAT) + StringResolver.GetString(-280831646) + Environment.NewLine;
        (success, err) = LoadLiteratureRequestsModels(isStartUp);
        if (success == false)
        {
            return (success, resultMessage, StringResolver.GetString(-280831668) + Environment.NewLine + err);
        }

        // Worked count: if LoadPersonsModels fails, the log holds nineteen timed entries, up to
        // and including this one, plus the pending message if the flag read false.
        resultMessage += StringResolver.GetString(-280767183) + stopWatch.Elapsed.ToString(ProgramConstants.STARTUP_LOG_TIME_FORMAT) + StringResolver.GetString(-280831830) + Environment.NewLine;
        (success, err) = LoadPersonsModels(isStartUp);
        if (success == false)
        {
            return (success, resultMessage, StringResolver.GetString(-280831855) + Environment.NewLine + err);
        }

        resultMessage += StringResolver.GetString(-280767183) + stopWatch.Elapsed.ToString(ProgramConstants.STARTUP_LOG_TIME_FORMAT) + StringResolver.GetString(-280831765) + Environment.NewLine;
        (success, err) = LoadAwayPeriods(isStartUp);
        if (success == false)
        {
            return (success, resultMessage, StringResolver.GetString(-280831806) + Environment.NewLine + err);
        }

        resultMessage += StringResolver.GetString(-280767183) + stopWatch.Elapsed.ToString(ProgramConstants.STARTUP_LOG_TIME_FORMAT) + StringResolver.GetString(-280831960) + Environment.NewLine;
        (success, err) = LoadEmergencyContacts(isStartUp);
        if (success == false)
        {
            return (success, resultMessage, StringResolver.GetString(-280831977) + Environment.NewLine + err);
        }

        resultMessage += StringResolver.GetString(-280767183) + stopWatch.Elapsed.ToString(ProgramConstants.STARTUP_LOG_TIME_FORMAT) + StringResolver.GetString(-280831886) + Environment.NewLine;
        (success, err) = LoadPublisherReports(isStartUp);
        if (success == false)
        {
            return (success, resultMessage, StringResolver.GetString(-280831906) + Environment.NewLine + err);
        }

        resultMessage += StringResolver.GetString(-280767183) + stopWatch.Elapsed.ToString(ProgramConstants.STARTUP_LOG_TIME_FORMAT) + StringResolver.GetString(-280831046) + Environment.NewLine;
        (success, err) = LoadCLMSchedules(isStartUp);
        if (success == false)
        {
            return (success, resultMessage, StringResolver.GetString(-280831001) + Environment.NewLine + err);
        }

        resultMessage += StringResolver.GetString(-280767183) + stopWatch.Elapsed.ToString(ProgramConstants.STARTUP_LOG_TIME_FORMAT) + StringResolver.GetString(-280831033) + Environment.NewLine;
        (success, err) = LoadCLMAssignments(isStartUp);
        if (success == false)
        {
            return (success, resultMessage, StringResolver.GetString(-280831196) + Environment.NewLine + err);
        }

        resultMessage += StringResolver.GetString(-280767183) + stopWatch.Elapsed.ToString(ProgramConstants.STARTUP_LOG_TIME_FORMAT) + StringResolver.GetString(-280831226) + Environment.NewLine;
        (success, err) = LoadLocalNeeds(isStartUp);
        if (success == false)
        {
            return (success, resultMessage, StringResolver.GetString(-280831135) + Environment.NewLine + err);
        }

        resultMessage += StringResolver.GetString(-280767183) + stopWatch.Elapsed.ToString(ProgramConstants.STARTUP_LOG_TIME_FORMAT) + StringResolver.GetString(-280831161) + Environment.NewLine;
        (success, err) = LoadWeekendSchedules(isStartUp);
        if (success == false)
        {
            return (success, resultMessage, StringResolver.GetString(-280831142) + Environment.NewLine + err);
        }

        resultMessage += StringResolver.GetString(-280767183) + stopWatch.Elapsed.ToString(ProgramConstants.STARTUP_LOG_TIME_FORMAT) + StringResolver.GetString(-280831346) + Environment.NewLine;
        (success, err) = LoadAssignments2(isStartUp);
        if (success == false)
        {
            return (success, resultMessage, StringResolver.GetString(-280831245) + Environment.NewLine + err);
        }

        resultMessage += StringResolver.GetString(-280767183) + stopWatch.Elapsed.ToString(ProgramConstants.STARTUP_LOG_TIME_FORMAT) + StringResolver.GetString(-280831279) + Environment.NewLine;
        (success, err) = LoadFieldServiceLocations(isStartUp);
        if (success == false)
        {
            return (success, resultMessage, StringResolver.GetString(-280831436) + Environment.NewLine + err);
        }

        resultMessage += StringResolver.GetString(-280767183) + stopWatch.Elapsed.ToString(ProgramConstants.STARTUP_LOG_TIME_FORMAT) + StringResolver.GetString(-280831458) + Environment.NewLine;
        (success, err) = LoadFieldServiceMeetings(isStartUp);
        if (success == false)
        {
            return (success, resultMessage, StringResolver.GetString(-280831423) + Environment.NewLine + err);
        }

        resultMessage += StringResolver.GetString(-280767183) + stopWatch.Elapsed.ToString(ProgramConstants.STARTUP_LOG_TIME_FORMAT) + StringResolver.GetString(-280836696) + Environment.NewLine;
        (success, err) = LoadFieldServiceTemplates(isStartUp);
        if (success == false)
        {
            return (success, resultMessage, StringResolver.GetString(-280836720) + Environment.NewLine + err);
        }

        resultMessage += StringResolver.GetString(-280767183) + stopWatch.Elapsed.ToString(ProgramConstants.STARTUP_LOG_TIME_FORMAT) + StringResolver.GetString(-280836614) + Environment.NewLine;
        (success, err) = LoadPublicWitnessingLocations(isStartUp);
        if (success == false)
        {
            return (success, resultMessage, StringResolver.GetString(-280836819) + Environment.NewLine + err);
        }

        resultMessage += StringResolver.GetString(-280767183) + stopWatch.Elapsed.ToString(ProgramConstants.STARTUP_LOG_TIME_FORMAT) + StringResolver.GetString(-280836845) + Environment.NewLine;
        (success, err) = LoadPublicWitnessingReservations(isStartUp);
        if (success == false)
        {
            return (success, resultMessage, StringResolver.GetString(-280836794) + Environment.NewLine + err);
        }

        resultMessage += StringResolver.GetString(-280767183) + stopWatch.Elapsed.ToString(ProgramConstants.STARTUP_LOG_TIME_FORMAT) + StringResolver.GetString(-280836943) + Environment.NewLine;
        (success, err) = LoadTemplates(isStartUp);
        if (success == false)
        {
            return (success, resultMessage, StringResolver.GetString(-280836895) + Environment.NewLine + err);
        }

        resultMessage += StringResolver.GetString(-280767183) + stopWatch.Elapsed.ToString(ProgramConstants.STARTUP_LOG_TIME_FORMAT) + StringResolver.GetString(-280836905) + Environment.NewLine;
        (success, err) = LoadDuties(isStartUp);
        if (success == false)
        {
            return (success, resultMessage, StringResolver.GetString(-280837062) + Environment.NewLine + err);
        }

        resultMessage += StringResolver.GetString(-280767183) + stopWatch.Elapsed.ToString(ProgramConstants.STARTUP_LOG_TIME_FORMAT) + StringResolver.GetString(-280837091) + Environment.NewLine;
        (success, err) = LoadCategories(isStartUp);
        if (success == false)
        {
            return (success, resultMessage, StringResolver.GetString(-280837003) + Environment.NewLine + err);
        }

        resultMessage += StringResolver.GetString(-280767183) + stopWatch.Elapsed.ToString(ProgramConstants.STARTUP_LOG_TIME_FORMAT) + StringResolver.GetString(-280837029) + Environment.NewLine;
        (success, err) = LoadTasks(isStartUp);
        if (success == false)
        {
            return (success, resultMessage, StringResolver.GetString(-280836210) + Environment.NewLine + err);
        }

        resultMessage += StringResolver.GetString(-280767183) + stopWatch.Elapsed.ToString(ProgramConstants.STARTUP_LOG_TIME_FORMAT) + StringResolver.GetString(-280836118) + Environment.NewLine;
        (success, err) = LoadCOVisitActivities(isStartUp);
        if (success == false)
        {
            return (success, resultMessage, StringResolver.GetString(-280836137) + Environment.NewLine + err);
        }

        resultMessage += StringResolver.GetString(-280767183) + stopWatch.Elapsed.ToString(ProgramConstants.STARTUP_LOG_TIME_FORMAT) + StringResolver.GetString(-280836291) + Environment.NewLine;
        (success, err) = LoadSchedules2(isStartUp);
        if (success == false)
        {
            return (success, resultMessage, StringResolver.GetString(-280836328) + Environment.NewLine + err);
        }

        resultMessage += StringResolver.GetString(-280767183) + stopWatch.Elapsed.ToString(ProgramConstants.STARTUP_LOG_TIME_FORMAT) + StringResolver.GetString(-280836228) + Environment.NewLine;
        (success, err) = LoadRoles(isStartUp);
        if (success == false)
        {
            return (success, resultMessage, StringResolver.GetString(-280836271) + Environment.NewLine + err);
        }

        resultMessage += StringResolver.GetString(-280767183) + stopWatch.Elapsed.ToString(ProgramConstants.STARTUP_LOG_TIME_FORMAT) + StringResolver.GetString(-280836439) + Environment.NewLine;
        (success, err) = LoadTerritories(isStartUp);
        if (success == false)
        {
            return (success, resultMessage, StringResolver.GetString(-280836474) + Environment.NewLine + err);
        }

        resultMessage += StringResolver.GetString(-280767183) + stopWatch.Elapsed.ToString(ProgramConstants.STARTUP_LOG_TIME_FORMAT) + StringResolver.GetString(-280836380) + Environment.NewLine;
        (success, err) = TryLoadTerritoryAddressesFromFile(isStartUp);
        // Despite the Try prefix, a false result from TryLoadTerritoryAddressesFromFile stops the
        // run exactly like the other loaders and returns its own header.
        if (success == false)
        {
            return (success, resultMessage, StringResolver.GetString(-280836357) + Environment.NewLine + err);
        }

        resultMessage += StringResolver.GetString(-280767183) + stopWatch.Elapsed.ToString(ProgramConstants.STARTUP_LOG_TIME_FORMAT) + StringResolver.GetString(-280836575) + Environment.NewLine;
        (success, err) = LoadApartments(isStartUp);
        if (success == false)
        {
            return (success, resultMessage, StringResolver.GetString(-280836596) + Environment.NewLine + err);
        }

        resultMessage += StringResolver.GetString(-280767183) + stopWatch.Elapsed.ToString(ProgramConstants.STARTUP_LOG_TIME_FORMAT) + StringResolver.GetString(-280836483) + Environment.NewLine;
        (success, err) = LoadAssignments3(isStartUp);
        if (success == false)
        {
            return (success, resultMessage, StringResolver.GetString(-280837725) + Environment.NewLine + err);
        }

        resultMessage += StringResolver.GetString(-280767183) + stopWatch.Elapsed.ToString(ProgramConstants.STARTUP_LOG_TIME_FORMAT) + StringResolver.GetString(-280837749) + Environment.NewLine;
        (success, err) = LoadCampaigns(isStartUp);
        if (success == false)
        {
            return (success, resultMessage, StringResolver.GetString(-280837648) + Environment.NewLine + err);
        }

        resultMessage += StringResolver.GetString(-280767183) + stopWatch.Elapsed.ToString(ProgramConstants.STARTUP_LOG_TIME_FORMAT) + StringResolver.GetString(-280837666) + Environment.NewLine;
        (success, err) = LoadCategories2(isStartUp);
        if (success == false)
        {
            return (success, resultMessage, StringResolver.GetString(-280837883) + Environment.NewLine + err);
        }

        resultMessage += StringResolver.GetString(-280767183) + stopWatch.Elapsed.ToString(ProgramConstants.STARTUP_LOG_TIME_FORMAT) + StringResolver.GetString(-280837790) + Environment.NewLine;
        (success, err) = LoadAreas(isStartUp);
        if (success == false)
        {
            return (success, resultMessage, StringResolver.GetString(-280837816) + Environment.NewLine + err);
        }

        resultMessage += StringResolver.GetString(-280767183) + stopWatch.Elapsed.ToString(ProgramConstants.STARTUP_LOG_TIME_FORMAT) + StringResolver.GetString(-280837974) + Environment.NewLine;
        (success, err) = LoadTerritoryLabels(isStartUp);
        if (success == false)
        {
            return (success, resultMessage, StringResolver.GetString(-280837995) + Environment.NewLine + err);
        }

        resultMessage += StringResolver.GetString(-280767183) + stopWatch.Elapsed.ToString(ProgramConstants.STARTUP_LOG_TIME_FORMAT) + StringResolver.GetString(-280837898) + Environment.NewLine;
        (success, err) = LoadEmailTemplates(isStartUp);
        if (success == false)
        {
            return (success, resultMessage, StringResolver.GetString(-280837936) + Environment.NewLine + err);
        }

        resultMessage += StringResolver.GetString(-280767183) + stopWatch.Elapsed.ToString(ProgramConstants.STARTUP_LOG_TIME_FORMAT) + StringResolver.GetString(-280838094) + Environment.NewLine;
        (success, err) = LoadUserTasks(isStartUp);
        if (success == false)
        {
            return (success, resultMessage, StringResolver.GetString(-280838115) + Environment.NewLine + err);
        }

        resultMessage += StringResolver.GetString(-280767183) + stopWatch.Elapsed.ToString(ProgramConstants.STARTUP_LOG_TIME_FORMAT) + StringResolver.GetString(-280838030) + Environment.NewLine;
        (success, err) = LoadAutomaticTasks(isStartUp);
        if (success == false)
        {
            return (success, resultMessage, StringResolver.GetString(-280838064) + Environment.NewLine + err);
        }

        resultMessage += StringResolver.GetString(-280767183) + stopWatch.Elapsed.ToString(ProgramConstants.STARTUP_LOG_TIME_FORMAT) + StringResolver.GetString(-280837198) + Environment.NewLine;
        (success, err) = LoadDevices(isStartUp);
        if (success == false)
        {
            return (success, resultMessage, StringResolver.GetString(-280837219) + Environment.NewLine + err);
        }

        // This entry precedes LoadDataTimestamps, the only loader called without isStartUp. That
        // call is therefore identical whether or not this run is a startup.
        resultMessage += StringResolver.GetString(-280767183) + stopWatch.Elapsed.ToString(ProgramConstants.STARTUP_LOG_TIME_FORMAT) + StringResolver.GetString(-280837129) + Environment.NewLine;
        (success, err) = LoadDataTimestamps();
        if (success == false)
        {
            return (success, resultMessage, StringResolver.GetString(-280837170) + Environment.NewLine + err);
        }

        // Final entry, appended only once every loader, timestamps included, has succeeded. No
        // failure path ever returns a log containing it.
        resultMessage += StringResolver.GetString(-280767183) + stopWatch.Elapsed.ToString(ProgramConstants.STARTUP_LOG_TIME_FORMAT) + StringResolver.GetString(-280837321) + Environment.NewLine;
        // FindSharedPerson runs only after all sets have loaded, and its outcome is not checked
        // here, so it cannot turn the returned tuple into a failure.
        FindSharedPerson();

        // Task.Run queues the clearing on the thread pool, and the task is neither awaited nor
        // stored. The method returns without waiting for it, and any exception it throws is not
        // observed here.
        Task.Run(() => FileWriter.ClearTempFolder(true));
        // Success path: true, the full log, and String.Empty as errMessage, so a caller can test
        // errMessage for emptiness as well as the flag.
        return (true, resultMessage, String.Empty);
    }
}
