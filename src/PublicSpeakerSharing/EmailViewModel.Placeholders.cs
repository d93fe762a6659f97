/*
 * Turns an email template into the text sent to one recipient. ReplaceEmailPlaceholders swaps each
 * #Token# in the template for data from the recipient's Email record, the shared appContext and
 * the selected filter period, then can convert emphasis to HTML. GetBrotherOrSisterTitle,
 * GetAppPin and GetMissingInformationNotes supply the values for some of these tokens.
 * GetPersonsForAssignments is separate from the template path: it collects the people who have
 * assignments in a seven-day window for a given duty type. Every lookup reads the appContext
 * lists, and GetAppPin can write a new PIN back onto a Person.
 */
using MicroMvvm; using NWS_Desktop.Helpers; using NWS_Desktop.Models; using NWS_Desktop.UI_Objects; using NWS_Desktop.UI_Objects.Enums; using System; using System.Collections.Generic; using System.Linq; using System.Text.RegularExpressions; using System.Threading.Tasks;
namespace PublicSpeakerSharing { 
internal sealed partial class EmailViewModel : ObservableObject  {
    /// <summary>
    /// Tokens are replaced one after another with string.Replace, so every occurrence of a token is
    /// replaced, and a value inserted early that itself contains a later token would also be
    /// replaced. Tokens whose guard fails are left in the text unchanged.
    /// </summary>
    private string ReplaceEmailPlaceholders(bool plainText, string text, Email email, List<ExportItem> attachments, bool convertEmphasis)
    {
      RaisePropertyChanged(StringResolver.GetString(-280700357));

      // A null template or recipient gives an empty string before the sharing check runs, so
      // nothing is thrown for them.
      if (text == null || email == null)
        return string.Empty;

      // When GetSharingWarningMessage returns a message, the whole substitution is aborted with
      // that message before any token is touched.
      var sourceDescription = GetSharingWarningMessage(text);
      if (sourceDescription != null)
        throw new InvalidOperationException(sourceDescription);

      if (text.Contains("#Name#"))
        text = text.Replace("#Name#", email.DisplayName);

      if (text.Contains("#FirstName#"))
        text = text.Replace("#FirstName#", email.FirstName);

      if (text.Contains("#OverseerFirstName#"))
      {
        // Takes the first overseer or assistant in PersonsListHere order, not one tied to the
        // recipient; if none exists the token stays in the text.
        var personOverseer = appContext.PersonsListHere.FirstOrDefault(p => p.GroupResponsibility == GroupResponsibilities.Overseer || p.GroupResponsibility == GroupResponsibilities.Assistant);
        if (personOverseer != null)
          text = text.Replace("#OverseerFirstName#", personOverseer.FirstName);
      }

      if (text.Contains("#LastName#"))
        text = text.Replace("#LastName#", email.LastName);

      if (text.Contains("#Honorific#"))
        text = text.Replace("#Honorific#", GetBrotherOrSisterTitle(email.PersonID));

      if (text.Contains("#CongregationName#"))
        text = text.Replace("#CongregationName#", appContext.Congregation.Name);

      if (text.Contains("#UserName#"))
        text = text.Replace("#UserName#", appContext.Settings.SenderName);

      if (text.Contains("#UserEmail#"))
        text = text.Replace("#UserEmail#", appContext.Settings.SenderEmail);

      // Every schedule token passes the currently selected entry of EmailFilterPeriods, so the
      // same template gives different text when the selected period changes.
      if (text.Contains("#EARecordsPD#"))
        text = text.Replace("#EARecordsPD#", BuildScheduleText(email.PersonID, EmailAssignmentDutiesTypes.CLMAll, EmailFilterPeriods[SelectedEmailFilterPeriod]));

      if (text.Contains("#EARecordsTGW#"))
        text = text.Replace("#EARecordsTGW#", BuildScheduleText(email.PersonID, EmailAssignmentDutiesTypes.CLMSchool, EmailFilterPeriods[SelectedEmailFilterPeriod]));

      if (text.Contains("#EARecordsFM#"))
        text = text.Replace("#EARecordsFM#", BuildScheduleText(email.PersonID, EmailAssignmentDutiesTypes.CLMNonSchool, EmailFilterPeriods[SelectedEmailFilterPeriod]));

      if (text.Contains("#EARecordsBR#"))
        text = text.Replace("#EARecordsBR#", BuildScheduleText(email.PersonID, EmailAssignmentDutiesTypes.Weekend, EmailFilterPeriods[SelectedEmailFilterPeriod]));

      if (text.Contains("#EARecordsAYFM#"))
        text = text.Replace("#EARecordsAYFM#", BuildScheduleText(email.PersonID, EmailAssignmentDutiesTypes.FieldService, EmailFilterPeriods[SelectedEmailFilterPeriod]));

      if (text.Contains("#EARecordsAYFMSA#"))
        text = text.Replace("#EARecordsAYFMSA#", BuildScheduleText(email.PersonID, EmailAssignmentDutiesTypes.Duties, EmailFilterPeriods[SelectedEmailFilterPeriod]));

      if (text.Contains("#EARecordsAYFMLDC#"))
        text = text.Replace("#EARecordsAYFMLDC#", BuildScheduleText(email.PersonID, EmailAssignmentDutiesTypes.All, EmailFilterPeriods[SelectedEmailFilterPeriod]));

      // Unlike its neighbours, this token is filled from BuildTerritoryText and takes no filter
      // period.
      if (text.Contains("#EARecordsAYFMTS#"))
        text = text.Replace("#EARecordsAYFMTS#", BuildTerritoryText(email.PersonID));

      if (text.Contains("#EARecordsLM#"))
        text = text.Replace("#EARecordsLM#", BuildScheduleText(email.PersonID, EmailAssignmentDutiesTypes.LocalPublicTalk, EmailFilterPeriods[SelectedEmailFilterPeriod]));

      if (text.Contains("#EARecordsCLMSpeakers#"))
        text = text.Replace("#EARecordsCLMSpeakers#", BuildScheduleText(email.PersonID, EmailAssignmentDutiesTypes.AwayPublicTalk, EmailFilterPeriods[SelectedEmailFilterPeriod]));

      if (text.Contains("#EATimeAway#"))
        text = text.Replace("#EATimeAway#", BuildWeekendContactText(EmailFilterPeriods[SelectedEmailFilterPeriod]));

      if (text.Contains("#EAMonthlyMeetings#"))
        text = text.Replace("#EAMonthlyMeetings#", GetSpeakerAddress(null));

      if (text.Contains("#EAWeeklyProgram#"))
        text = text.Replace("#EAWeeklyProgram#", BuildOnlineMeetingInfo());

      if (text.Contains("#EAActiveDisqualifications#"))
        text = text.Replace("#EAActiveDisqualifications#", BuildOpenWeekendsList());

      if (text.Contains("#EACOLeaders#"))
        text = text.Replace("#EACOLeaders#", BuildPublicTalkOutlinesText());

      if (text.Contains("#EAAppCOPIN#"))
        text = text.Replace("#EAAppCOPIN#", BuildSpeakerReminderText(email.CongregationID));

      // Only the first attachment's name is used; with an empty list this token is left as it is.
      if (attachments.Count() > 0 && text.Contains("#EAPhoneLink#"))
        text = text.Replace("#EAPhoneLink#", attachments.First().Name);

      if (text.Contains("#EAAppCOName#"))
      {
        // The filter object carries the recipient and this view model into the IsAppServer
        // predicate; when no server matches, a resolved fallback string is used instead of a
        // blank.
        var coName = appContext.AppServers.FirstOrDefault(new EmailRecipientFilter { Email = email, ViewModel = this }.IsAppServer)?.DisplayName ?? StringResolver.GetString(-280835614);
        text = text.Replace("#EAAppCOName#", coName);
      }

      // The congregation ID is inserted here, not its Name.
      if (text.Contains("#EAOurCOName#"))
        text = text.Replace("#EAOurCOName#", appContext.Congregation.ID);

      if (text.Contains("#EAOurRegionsResidentPhoneNumberInformation#"))
      {
        // The null-conditional lets a missing SharingRegions list fall through to the throw below.
        // A missing region or a blank name aborts the whole email with the SelectRegion message.
        var region = appContext.SharingRegions?.FirstOrDefault(new EmailRecipientFilter { Email = email, ViewModel = this }.IsSharingRegion);
        if (region == null || string.IsNullOrWhiteSpace(region.DisplayName))
          throw new InvalidOperationException(appContext.ProgramUI.SelectRegion);
        text = text.Replace("#EAOurRegionsResidentPhoneNumberInformation#", region.DisplayName);
      }

      // PINs of four characters or fewer are left unformatted and the token stays. Longer ones get
      // a dash after the fourth character, so "12345678" becomes "1234-5678".
      if (text.Contains("#EACOPIN#") && appContext.Settings.CongregationPIN.Length > 4)
        text = text.Replace("#EACOPIN#", appContext.Settings.CongregationPIN.Insert(4, "-"));

      if (text.Contains("#EAAppPIN#"))
        text = text.Replace("#EAAppPIN#", GetAppPin(email.PersonID));

      // The month before the current one, named in the congregation's culture: run in any March,
      // this gives that culture's name for February.
      if (text.Contains("#EARecordsLastMonth#"))
        text = text.Replace("#EARecordsLastMonth#", DateTime.Now.AddMonths(-1).ToString("MMMM", appContext.CongregationLanguageCultureInfo));

      if (text.Contains("#EAAAFAssemblyRoleBased#"))
        text = text.Replace("#EAAAFAssemblyRoleBased#", GetMissingInformationNotes(email.PersonID));

      if (text.Contains("#EARecordsEADate#"))
        text = text.Replace("#EARecordsEADate#", GetFieldServiceGroupName(email.PersonID));

      // FindLocalPerson is called again for each of these three tokens, and an unmatched person
      // gives an empty string rather than leaving the token.
      if (text.Contains("#EAManagingBody#"))
        text = text.Replace("#EAManagingBody#", FindLocalPerson(email.PersonID)?.DisplayName ?? string.Empty);

      if (text.Contains("#EAManagingBodyPhone#"))
        text = text.Replace("#EAManagingBodyPhone#", FindLocalPerson(email.PersonID)?.PhoneMobile ?? string.Empty);

      if (text.Contains("#EAManagingBodyEmail#"))
        text = text.Replace("#EAManagingBodyEmail#", FindLocalPerson(email.PersonID)?.Email ?? string.Empty);

      // Emphasis is converted only for HTML output with convertEmphasis set; plain text always
      // keeps its markers.
      if (!plainText & convertEmphasis)
        text = HelperMethods.ConvertEmphasisToHtml(text);

      return text;
    }

    /// <summary>
    /// Specific <paramref name="personId"/> will return Honorific. e.g Bro.
    /// </summary>
    private string GetBrotherOrSisterTitle(int personId)
    {
      // If no person matches the ID, the congregation UI's Brother label is returned as the
      // default.
      var person = appContext.PersonsList.FirstOrDefault(p => p.MatchesPersonIDOrID(personId));
      return person != null ? UiLabelResolver.GetGenderLabel(appContext.CongregationLanguageUI, person.Gender) : appContext.CongregationLanguageUI.Brother;
    }

    private string GetAppPin(int personId)
    {
      string appPin = string.Empty;

      // The special circuit overseer ID uses the congregation-level PIN instead of any person
      // record.
      if (personId == ProgramConstants.PERSON_ID_CIRCUIT_OVERSEER)
      {
        appPin = appContext.CongregationApp.AppCOPIN.ToString();
      }
      else
      {
        var person = appContext.PersonsList.FirstOrDefault(p => p.MatchesPersonIDOrID(personId));
        if (person != null)
        {
          // A stored PIN below 100000 has fewer than six digits and counts as unset. A newly
          // generated one is written onto the Person object, so later calls return the same PIN.
          if (person.AppPIN >= 100000)
          {
            appPin = person.AppPIN.ToString();
          }
          else // We didn't have an AppPin for this Person, so generate it.
          {
            person.AppPIN = HelperMethods.GenerateRandomNumber();
            appPin = person.AppPIN.ToString();
          }
        }
        else
        {
          // An unknown person returns a resolved string as it is, skipping the dash formatting
          // below.
          return StringResolver.GetString(-280705231);
        }
      }

      // The dash goes after the fourth digit, so a stored PIN of 123456 is returned as "1234-56".
      return appPin.Insert(4, "-");
    }

    private string GetMissingInformationNotes(int personId)
    {
      // The recipient is looked up in PersonsList, but the report below loops over
      // PersonsListHere.
      var personGroupResp = appContext.PersonsList.FirstOrDefault(person => person.MatchesPersonIDOrID(personId));
      string assignment = string.Empty;

      // An unmatched personId gets an empty string. Only overseers and assistants get content;
      // everyone else gets an empty string.
      if (personGroupResp?.GroupResponsibility == GroupResponsibilities.Overseer ||
          personGroupResp?.GroupResponsibility == GroupResponsibilities.Assistant)
      {
        // The recipient's own field service group name, when found, heads the text.
        var groupName = appContext.FieldServiceGroupsList.FirstOrDefault(fsg => fsg.ID == personGroupResp.FieldServiceGroupID);

        if (groupName != null)
          assignment += $"{groupName.Name}{Environment.NewLine}";

        string missingInformation = string.Empty;
        // The loop is not narrowed to the recipient's group: every overseer and assistant in
        // PersonsListHere is checked.
        foreach (var person in appContext.PersonsListHere.Where(p => p.GroupResponsibility == GroupResponsibilities.Overseer || p.GroupResponsibility == GroupResponsibilities.Assistant))
        {
          // Each check is switched on by its own setting, and every missing field adds its label
          // followed by ", ". The trailing separator is cut off when the line is written.
          string missingInformationFields = string.Empty;
          if (appContext.Settings.MissingPersonInformationFieldsFirstName &&
              string.IsNullOrWhiteSpace(person.FirstName))
            missingInformationFields += $"{appContext.CongregationLanguageUI.FirstName}, ";

          if (appContext.Settings.MissingPersonInformationFieldsLastName &&
              string.IsNullOrWhiteSpace(person.LastName))
            missingInformationFields += $"{appContext.CongregationLanguageUI.LastName}, ";

          // An address counts as missing only when the person does not take the address from the
          // family.
          if (appContext.Settings.MissingPersonInformationFieldsAddress &&
              string.IsNullOrWhiteSpace(person.Address) &&
              !person.LinkAddressToFamily)
            missingInformationFields += $"{appContext.CongregationLanguageUI.Address}, ";

          if (appContext.Settings.MissingPersonInformationFieldsEmail &&
              string.IsNullOrWhiteSpace(person.Email))
            missingInformationFields += $"{appContext.CongregationLanguageUI.Email}, ";

          // A phone counts as missing only when both the home and mobile numbers are blank.
          if (appContext.Settings.MissingPersonInformationFieldsPhone &&
              string.IsNullOrWhiteSpace(person.PhoneHome) &&
              string.IsNullOrWhiteSpace(person.PhoneMobile))
            missingInformationFields += $"{appContext.CongregationLanguageUI.Phone}, ";

          if (appContext.Settings.MissingPersonInformationFieldsDateOfBirth)
          {
            if (!person.DOB.HasValue)
              missingInformationFields += $"{appContext.CongregationLanguageUI.DateOfBirth}, ";
          }

          // A FamilyID of zero or less means no family is linked.
          if (appContext.Settings.MissingPersonInformationFieldsFamily &&
              person.FamilyID <= 0)
            missingInformationFields += $"{appContext.CongregationLanguageUI.Family}, ";

          // The date immersed is only required for persons whose Privilege is neither No nor UBP.
          if (appContext.Settings.MissingPersonInformationFieldsDateImmersed &&
              person.Privilege != Privilege.No &&
              person.Privilege != Privilege.UBP)
          {
            if (!person.DateOfBaptism.HasValue)
              missingInformationFields += $"{appContext.CongregationLanguageUI.DateImmersed}, ";
          }

          string emergencyContactInformation = string.Empty;
          var emergencyContacts = appContext.EmergencyContactsList.Where(emergencyContact => emergencyContact.PersonID == person.PersonID).ToList();
          if (appContext.Settings.EmergencyContactsMissingContactDetails)
          {
            // With no contacts at all, the missing label is added with no ", ", and the trims
            // below leave it unchanged.
            if (emergencyContacts.Count == 0)
              emergencyContactInformation += appContext.CongregationLanguageUI.EmergencyContactsMissing;

            foreach (var emergencyContact in emergencyContacts)
            {
              // A contact marked as a congregation person is reported as not linked when no one in
              // PersonsListHere matches its CongregationPersonID.
              if (emergencyContact.CongregationPerson &&
                  !appContext.PersonsListHere.Any(congregationPerson => congregationPerson.MatchesPersonIDOrID(emergencyContact.CongregationPersonID)))
              {
                emergencyContactInformation += $"{emergencyContact.Name} ({appContext.CongregationLanguageUI.NotLinked}), ";
              }
              else if (!emergencyContact.CongregationPerson &&
                      string.IsNullOrWhiteSpace(emergencyContact.Phone) &&
                      string.IsNullOrWhiteSpace(emergencyContact.Mobile) && 
                      string.IsNullOrWhiteSpace(emergencyContact.Email))
              {
                emergencyContactInformation += $"{emergencyContact.Name} ({appContext.CongregationLanguageUI.ContactInformation}), ";
              }
            }
          }

          // A person appears only if at least one field or contact problem was found, so complete
          // records add nothing.
          if (!string.IsNullOrWhiteSpace(missingInformationFields) || !string.IsNullOrWhiteSpace(emergencyContactInformation))
          {
            missingInformation += $"{person.DisplayName}{Environment.NewLine}";

            if (!string.IsNullOrWhiteSpace(missingInformationFields))
              missingInformation += $"{Environment.NewLine}   {appContext.CongregationLanguageUI.MissingPersonInformation}: {missingInformationFields.TrimEnd(' ').TrimEnd(',')}{Environment.NewLine}";

            if (!string.IsNullOrWhiteSpace(emergencyContactInformation))
              missingInformation += $"{Environment.NewLine}   {appContext.CongregationLanguageUI.EmergencyContacts}: {emergencyContactInformation.TrimEnd(' ').TrimEnd(',')}{Environment.NewLine}";

            missingInformation += Environment.NewLine;
          }
        }

        // When no overseer or assistant has a gap, a single "missing information: none" line is
        // written instead of a blank.
        if (!string.IsNullOrWhiteSpace(missingInformation))
          assignment += $"{missingInformation}{Environment.NewLine}";
        else
          assignment += $"{appContext.CongregationLanguageUI.MissingPersonInformation}: {appContext.CongregationLanguageUI.None}{Environment.NewLine}";
      }

      // Remove any trailing new line or return characters.
      return assignment.TrimEnd('\r', '\n').TrimEnd('\r', '\n');
    }

    /// <summary>
    /// Returns a List of <see cref="Person">Persons</see> where the filer type matches and
    /// the day <paramref name="startDay">day</paramref> matches the days of the filter.
    /// </summary>
    private List<Person> GetPersonsForAssignments(EmailAssignmentDutiesTypes reportType, DateTime startDay)
    {
      // The window covers seven days: the start day and the six days after it.
      var day = startDay;
      var lastDayOfweek = day.Date.AddDays(6);

      List<Person> persons = new List<Person>();
      if (reportType == EmailAssignmentDutiesTypes.CLMAll ||
          reportType == EmailAssignmentDutiesTypes.CLMSchool ||
          reportType == EmailAssignmentDutiesTypes.CLMNonSchool ||
          reportType == EmailAssignmentDutiesTypes.All)
      {
        // This query covers CLMAll and All. The two filters below replace it for the school and
        // non-school types.
        var clmAssignments = appContext.CLMAssignmentsList
                                  .Where(assignment => assignment.Date.Date >= day && assignment.Date.Date <= lastDayOfweek);
        // The school type keeps only Bible reading and apply parts and the non-school type keeps
        // the other parts. These replace the unfiltered query above.
        if (reportType == EmailAssignmentDutiesTypes.CLMSchool)
          clmAssignments = appContext.CLMAssignmentsList
                                        .Where(predicate: a1 => a1.Date.Date >= day && a1.Date.Date <= lastDayOfweek && HelperMethods.IsApplyOrBibleReadingPart(a1.PartType));
        else if (reportType == EmailAssignmentDutiesTypes.CLMNonSchool)
          clmAssignments = appContext.CLMAssignmentsList
                                        .Where(predicate: a1 => a1.Date.Date >= day && a1.Date.Date <= lastDayOfweek && !HelperMethods.IsApplyOrBibleReadingPart(a1.PartType));

        // A person is added only once, checked by MatchesPersonIDOrID, and only if
        // EmailToPersonsAssignFilter contains them.
        foreach (var clmAssignment in clmAssignments)
        {
          // Get who the CLM Assignment is with.
          if (!persons.Any(person => person.MatchesPersonIDOrID(clmAssignment.PersonID)))
          {
            var personOrSchool = appContext.EmailToPersonsAssignFilter.FirstOrDefault(person => person.MatchesPersonIDOrID(clmAssignment.PersonID));
            if (personOrSchool != null)
              persons.Add(personOrSchool);
          }
        }
      }

      if (reportType == EmailAssignmentDutiesTypes.Weekend ||
          reportType == EmailAssignmentDutiesTypes.All)
      {
        // Because the CLM branch may already have added people, the same check keeps All from
        // listing anyone twice.
        foreach (var assignment in appContext.AssignmentsList.Where(predicate: assignment => assignment.Date.Date >= day && assignment.Date.Date <= lastDayOfweek))
        {
          if (!persons.Any(person => person.MatchesPersonIDOrID(assignment.UserID)))
          {
            Person personOrSchool = null;
            if (assignment.Type == AssignmentTypes.LocalPublicTalk ||
                assignment.Type == AssignmentTypes.AwayPublicTalk)
            {
              // For public talks the congregation must match as well, so a speaker from another
              // congregation who shares an ID with a local person is not mistaken for that person.
              personOrSchool = appContext.EmailToPersonsAssignFilter.FirstOrDefault(person => person.MatchesPersonIDOrID(assignment.UserID) && person.CongregationID == assignment.PublicSpeakerCongregationID);
            }
            else
            {
              personOrSchool = appContext.EmailToPersonsAssignFilter.FirstOrDefault(person => person.MatchesPersonIDOrID(assignment.UserID));
            }

            if (personOrSchool != null)
              persons.Add(personOrSchool);
          }
        }
      }

      if (reportType == EmailAssignmentDutiesTypes.FieldService ||
          reportType == EmailAssignmentDutiesTypes.All)
      {
        // FieldService takes every assignment in the window, whatever its Type, matching only on
        // UserID.
        foreach (var assignment in appContext.AssignmentsList.Where(predicate: x => x.Date.Date >= day && x.Date.Date <= lastDayOfweek))
        {
          if (!persons.Any(person => person.MatchesPersonIDOrID(assignment.UserID)))
          {
            var person = appContext.EmailToPersonsAssignFilter.FirstOrDefault(p => p.MatchesPersonIDOrID(assignment.UserID));
            if (person != null)
              persons.Add(person);
          }
        }
      }

      if (reportType == EmailAssignmentDutiesTypes.LocalPublicTalk ||
          reportType == EmailAssignmentDutiesTypes.All)
      {
        // Every assignment in the window is checked here, whatever its Type. It is sorted by
        // PublicSpeakerCongregationID: the home congregation is looked up in
        // EmailToPersonsAssignFilter, another non-blank congregation in PublicSpeakersList.
        foreach (var assignment in appContext.AssignmentsList.Where(predicate: x => x.Date.Date >= day && x.Date.Date <= lastDayOfweek))
        {
          if (assignment.PublicSpeakerCongregationID == appContext.Congregation.ID)
          {
            var personOrSchool = appContext.EmailToPersonsAssignFilter.FirstOrDefault(person => person.MatchesPersonIDOrID(assignment.UserID));
            if (personOrSchool != null && !persons.Any(person => person.MatchesPersonIDOrID(assignment.UserID)))
            {
              persons.Add(personOrSchool);
            }
          }
          else if (!string.IsNullOrWhiteSpace(assignment.PublicSpeakerCongregationID))
          {
            var publicSpeaker = appContext.PublicSpeakersList.FirstOrDefault(person => person.MatchesPersonIDOrID(assignment.UserID));
            if (publicSpeaker != null && !persons.Any(person => person.MatchesPersonIDOrID(assignment.UserID)))
            {
              persons.Add(publicSpeaker);
            }
          }
        }
      }

      // The list is in the order people were first found, with the CLM branch first when All is
      // requested.
      return persons;
    }
  }
}
