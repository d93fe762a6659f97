namespace NWS_Desktop.DataConnection
{
    #region

  using System.Collections.Generic;
  using System.Linq;

  using NWS_Desktop.Helpers;
  using NWS_Desktop.Models;
  using NWS_Desktop.UI_Objects;

  #endregion

    public partial class FileWriter
    {
      #region Public Methods and Operators

    /// <summary>
    /// Write a list of public speaker requests to a file.
    /// </summary>
    /// <param name="publicSpeakerRequests">
    /// List of PublicSpeakerRequest
    /// </param>
    public void WritePublicSpeakerRequests(List<PublicSpeakerRequest> publicSpeakerRequests)
    {
      // Entries sharing an ID are only reported here; the write below decides which one survives.
      // The log delegate is passed as a lambda, so the anonymous object and its captures are built
      // only if the helper invokes it.
      foreach(IGrouping<int, PublicSpeakerRequest> sameID in publicSpeakerRequests.GroupBy(a => a.ID).Where(a => a.Count() > 1))
        DiagnosticLogHelper.Write(
          DiagnosticLogHelper.LogEventKind.DuplicateFiltered,
          nameof(WritePublicSpeakerRequests),
          () => new { file = ProgramConstants.PUBLIC_SPEAKER_REQUESTS_FILENAME, id = sameID.Key, spr1 = DiagnosticLogHelper.Capture(sameID.First()), spr2 = DiagnosticLogHelper.Capture(sameID.Skip(1)) });

      // GroupBy keeps groups in order of each key's first appearance and elements in source order,
      // so this keeps the earliest entry per ID and the file order matches the input order of
      // first occurrences. Example: IDs [3, 7, 3, 5] are written as the entries at positions 0, 1
      // and 3. An empty list yields an empty list, which is still written.
      this.WriteVersionedData(ProgramConstants.PUBLIC_SPEAKER_REQUESTS_FILENAME, publicSpeakerRequests.GroupBy(a => a.ID).Select(a => a.First()).ToList());
    }

    /// <summary>
    /// Write a list of literature items to a file.
    /// </summary>
    /// <param name="literatureItems">
    /// List of LiteratureItem
    /// </param>
    public void WriteLiteratureItems(List<LiteratureItem> literatureItems)
    {
      foreach(IGrouping<int, LiteratureItem> sameID in literatureItems.GroupBy(a => a.ID).Where(a => a.Count() > 1))
        DiagnosticLogHelper.Write(
          DiagnosticLogHelper.LogEventKind.DuplicateFiltered,
          nameof(WriteLiteratureItems),
          () => new { file = ProgramConstants.LITERATURE_ITEMS_FILENAME, id = sameID.Key, li1 = DiagnosticLogHelper.Capture(sameID.First()), li2 = DiagnosticLogHelper.Capture(sameID.Skip(1)) });

      // The first entry of each ID is written; later entries with that ID were logged above and
      // are not saved.
      this.WriteVersionedData(ProgramConstants.LITERATURE_ITEMS_FILENAME, literatureItems.GroupBy(a => a.ID).Select(a => a.First()).ToList());
    }

    /// <summary>
    /// Write a list of LiteratureRequests to a file.
    /// </summary>
    /// <param name="literatureRequests">
    /// List of LiteratureRequest
    /// </param>
    public void WriteLiteratureRequests(List<LiteratureRequest> literatureRequests)
    {
      foreach(IGrouping<int, LiteratureRequest> sameID in literatureRequests.GroupBy(a => a.ID).Where(a => a.Count() > 1))
        DiagnosticLogHelper.Write(DiagnosticLogHelper.LogEventKind.DuplicateFiltered, nameof(WriteLiteratureRequests), () => new { file = ProgramConstants.LITERATURE_REQUESTS_FILENAME, id = sameID.Key, li1 = DiagnosticLogHelper.Capture(sameID.First()), li2 = DiagnosticLogHelper.Capture(sameID.Skip(1)) });

      // Same first-wins rule as the other writers, keyed by ID.
      this.WriteVersionedData(ProgramConstants.LITERATURE_REQUESTS_FILENAME, literatureRequests.GroupBy(a => a.ID).Select(a => a.First()).ToList());
    }

    /// <summary>
    /// Write a list of Persons to a file.
    /// </summary>
    /// <param name="persons">
    /// List of Person
    /// </param>
    public void WritePersons(List<Person> persons)
    {
      foreach(IGrouping<int, Person> sameID in persons.GroupBy(a => a.ID).Where(a => a.Count() > 1))
        DiagnosticLogHelper.Write(
          DiagnosticLogHelper.LogEventKind.DuplicateFiltered,
          nameof(WritePersons),
          () => new { file = ProgramConstants.PERSONS_FILENAME, id = sameID.Key, p1 = DiagnosticLogHelper.Capture(sameID.First()), p2 = DiagnosticLogHelper.Capture(sameID.Skip(1)) });

      // Keeps the first Person per ID in input order; any edits held only in a later duplicate are
      // lost from the file.
      this.WriteVersionedData(ProgramConstants.PERSONS_FILENAME, persons.GroupBy(a => a.ID).Select(a => a.First()).ToList());
    }

    /// <summary>
    /// Write a list of AwayPeriods to a file.
    /// </summary>
    /// <param name="awayPeriods">
    /// List of AwayPeriod
    /// </param>
    public void WriteAwayPeriods(List<AwayPeriod> awayPeriods)
    {
      foreach(IGrouping<int, AwayPeriod> sameID in awayPeriods.GroupBy(a => a.ID).Where(a => a.Count() > 1))
        DiagnosticLogHelper.Write(
          DiagnosticLogHelper.LogEventKind.DuplicateFiltered,
          nameof(WriteAwayPeriods),
          () => new { file = ProgramConstants.UNAVAILABLE_PERIODS_FILENAME, id = sameID.Key, ap1 = DiagnosticLogHelper.Capture(sameID.First()), ap2 = DiagnosticLogHelper.Capture(sameID.Skip(1)) });

      // Away periods are saved under the unavailable-periods file name; keep this and the name
      // used in the log above the same so logged duplicates point at the right file.
      this.WriteVersionedData(ProgramConstants.UNAVAILABLE_PERIODS_FILENAME, awayPeriods.GroupBy(a => a.ID).Select(a => a.First()).ToList());
    }

    /// <summary>
    /// Write a list of EmergencyContacts to a file.
    /// </summary>
    /// <param name="emergencyContacts">
    /// List of EmergencyContact
    /// </param>
    public void WriteEmergencyContacts(List<EmergencyContact> emergencyContacts)
    {
      foreach(IGrouping<int, EmergencyContact> sameID in emergencyContacts.GroupBy(a => a.ID).Where(a => a.Count() > 1))
        DiagnosticLogHelper.Write(
          DiagnosticLogHelper.LogEventKind.DuplicateFiltered,
          nameof(WriteEmergencyContacts),
          () => new { file = ProgramConstants.EMERGENCY_CONTACTS_FILENAME, id = sameID.Key, ec1 = DiagnosticLogHelper.Capture(sameID.First()), ec2 = DiagnosticLogHelper.Capture(sameID.Skip(1)) });

      // Keeps the first emergency contact per ID, in input order.
      this.WriteVersionedData(ProgramConstants.EMERGENCY_CONTACTS_FILENAME, emergencyContacts.GroupBy(a => a.ID).Select(a => a.First()).ToList());
    }

    /// <summary>
    /// Write a list of Families to a file.
    /// </summary>
    /// <param name="families">
    /// List of Family
    /// </param>
    public void WriteFamilies(List<Family> families)
    {
      foreach(IGrouping<int, Family> sameID in families.GroupBy(a => a.ID).Where(a => a.Count() > 1))
        DiagnosticLogHelper.Write(
          DiagnosticLogHelper.LogEventKind.DuplicateFiltered,
          nameof(WriteFamilies),
          () => new { file = ProgramConstants.FAMILIES_FILENAME,  id = sameID.Key, fam1 = DiagnosticLogHelper.Capture(sameID.First()), fam2 = DiagnosticLogHelper.Capture(sameID.Skip(1)) });

      // Keeps the first family per ID, in input order.
      this.WriteVersionedData(ProgramConstants.FAMILIES_FILENAME, families.GroupBy(a => a.ID).Select(a => a.First()).ToList());
    }

    /// <summary>
    /// Write a list of PublisherReports to a file.
    /// </summary>
    /// <param name="publisherReports">
    /// List of PublisherReport
    /// </param>
    public void WritePublisherReports(List<PublisherReport> publisherReports)
    {
      // Publisher reports are keyed by a long ID, so the grouping type is IGrouping<long, ...>;
      // changing the ID type of the model requires changing this declaration too.
      foreach(IGrouping<long, PublisherReport> sameID in publisherReports.GroupBy(a => a.ID).Where(a => a.Count() > 1))
         DiagnosticLogHelper.Write(DiagnosticLogHelper.LogEventKind.DuplicateFiltered, nameof(WritePublisherReports), () => new { file = ProgramConstants.PUBLISHER_REPORTS_FILENAME, id = sameID.Key, pr1 = DiagnosticLogHelper.Capture(sameID.First()), pr2 = DiagnosticLogHelper.Capture(sameID.Skip(1)) });

      // Keeps the first report per ID, in input order.
      this.WriteVersionedData(ProgramConstants.PUBLISHER_REPORTS_FILENAME, publisherReports.GroupBy(a => a.ID).Select(a => a.First()).ToList());
    }

    /// <summary>
    /// Write a list of CLMSchedules to a file.
    /// </summary>
    /// <param name="cLMSchedules">
    /// List of CLMSchedule
    /// </param>
    public void WriteCLMSchedules(List<CLMSchedule> cLMSchedules)
    {
      // Schedules are deduplicated by the string ID (date and language group). GroupBy uses
      // default string equality, so keys differing only in case count as different entries.
      foreach(IGrouping<string, CLMSchedule> sameID in cLMSchedules.GroupBy(a => a.ID).Where(a => a.Count() > 1))
        DiagnosticLogHelper.Write(
          DiagnosticLogHelper.LogEventKind.DuplicateFiltered,
          nameof(WriteCLMSchedules),
          () => new { file = ProgramConstants.CLM_SCHEDULES_FILENAME, id = sameID.Key,  cLM1 = DiagnosticLogHelper.Capture(sameID.First()), cLM2 = DiagnosticLogHelper.Capture(sameID.Skip(1)) });

      // Must group by the same key as the logging loop above; otherwise the log would report
      // duplicates that are not the ones actually dropped.
      this.WriteVersionedData(ProgramConstants.CLM_SCHEDULES_FILENAME, cLMSchedules.GroupBy(a => a.ID).Select(a => a.First()).ToList());
    }

    /// <summary>
    /// Write a list of CLMAssignments to a file.
    /// </summary>
    /// <param name="cLMAssignments">
    /// List of CLMAssignment
    /// </param>
    public void WriteCLMAssignments(List<CLMAssignment> cLMAssignments)
    {
      foreach(IGrouping<int, CLMAssignment> sameID in cLMAssignments.GroupBy(a => a.ID).Where(a => a.Count() > 1))
        DiagnosticLogHelper.Write(
          DiagnosticLogHelper.LogEventKind.DuplicateFiltered,
          nameof(WriteCLMAssignments),
          () => new { file = ProgramConstants.CLM_ASSIGNMENTS_FILENAME,  id = sameID.Key, cLM1 = DiagnosticLogHelper.Capture(sameID.First()), cLM2 = DiagnosticLogHelper.Capture(sameID.Skip(1)) });

      // Keeps the first assignment per ID, in input order.
      this.WriteVersionedData(ProgramConstants.CLM_ASSIGNMENTS_FILENAME, cLMAssignments.GroupBy(a => a.ID).Select(a => a.First()).ToList());
    }

    /// <summary>
    /// Write a list of LocalNeeds to a file.
    /// </summary>
    /// <param name="localNeeds">
    /// List of LocalNeed
    /// </param>
    public void WriteLocalNeeds(List<LocalNeed> localNeeds)
    {
      foreach(IGrouping<int, LocalNeed> sameID in localNeeds.GroupBy(a => a.ID).Where(a => a.Count() > 1))
        DiagnosticLogHelper.Write(
          DiagnosticLogHelper.LogEventKind.DuplicateFiltered,
          nameof(WriteLocalNeeds),
          () => new { file = ProgramConstants.LOCAL_NEEDS_FILENAME, id = sameID.Key, ln1 = DiagnosticLogHelper.Capture(sameID.First()), ln2 = DiagnosticLogHelper.Capture(sameID.Skip(1)) });

      // Keeps the first local need per ID, in input order.
      this.WriteVersionedData(ProgramConstants.LOCAL_NEEDS_FILENAME, localNeeds.GroupBy(a => a.ID).Select(a => a.First()).ToList());
    }

    #endregion
  }
}
