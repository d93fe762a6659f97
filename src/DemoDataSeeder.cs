/*
 * Fills a CongregationDataViewModel with a randomly generated demo congregation. It sets up
 * meeting settings, events, announcements, groups, circuits with visiting speakers, three years of
 * attendance, a hundred members with families and reports, talk and meeting schedules, cart
 * witnessing, territories and addresses from an embedded JSON resource, maintenance tasks and a
 * circuit overseer visit. SeedDemoData runs these steps in a fixed order because later steps read
 * what earlier ones saved: members need the groups, role picks and talk schedules need the
 * members, and visit activities need the overseer event and the field service locations. Names
 * come from RandomNameGeneratorLibrary generators and every random number from the shared
 * CongregationDataViewModel.RandomSource, so each run produces different data. Two small helpers
 * return the ID of a random person or location, or 0 when the list is empty.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using NWS_Desktop.Helpers;
using NWS_Desktop.Models;
using NWS_Desktop.UI_Objects;
using NWS_Desktop.UI_Objects.Enums;
using RandomNameGeneratorLibrary;
using ThinkGeo.Core;

/// <summary>
/// Static seeder with one public entry point. The constants set the size of the generated
/// congregation, and the private helpers pick random IDs from the view model's current lists.
/// </summary>
public static class DemoDataSeeder
{
    /// <summary>
    /// Number of members created by the main person loop, each adding 100 / 400 = 0.25 to the
    /// progress value. The role bands in that loop use literal index bounds (0–8, 9–16, 17–40,
    /// 41–92, 93–96, 97–99), so changing this count does not move them; any extra people land in
    /// the last band.
    /// </summary>
    private static readonly int PublisherCount = 100;
    /// <summary>
    /// The group loop runs from 0 to this value inclusive, so it creates 9 groups. The overseer
    /// band of the member loop also uses it as its upper index, and the assistant band uses it as
    /// the offset back to a group index.
    /// </summary>
    private static readonly int GroupCount = 8;
    /// <summary>
    /// Neighbouring congregations created to hold visiting speakers. Indexes 1–11 go into the first
    /// circuit and 12–16 into the second.
    /// </summary>
    private static readonly int SpeakerCongregationCount = 16;
    /// <summary>
    /// Speakers created for each neighbouring congregation, so 16 × 8 = 128 visiting speakers in
    /// total.
    /// </summary>
    private static readonly int SpeakersPerCongregation = 8;
    /// <summary>
    /// Builds the whole demo data set through the view model's save methods and returns true from
    /// its only return statement at the end. There is no try/catch, so any exception from a step
    /// leaves the data partly seeded and propagates to the caller. The order of steps matters
    /// because later lookups (groups, families, elders, locations, the overseer event) read lists
    /// that earlier steps filled.
    /// </summary>
    public static bool SeedDemoData(CongregationDataViewModel viewModel)
    {
        // The using declaration disposes this diagnostic log operation when the method exits,
        // whether it returns or throws.
        using var operation = DiagnosticLogHelper.BeginOperation(StringResolver.GetString(-281008450), null, default(DiagnosticLogHelper.LogEventKind?), false, true);
        // One name generator and one place generator are shared by every step below.
        var personNames = new PersonNameGenerator();
        var placeNames = new PlaceNameGenerator();
        // The embedded JSON resource supplies the Kingdom Hall address and coordinates, the
        // territory categories, the territory shapes and the addresses. GetManifestResourceStream
        // returns null for an unknown resource name, and the StreamReader constructor then throws.
        var stream = typeof(DemoDataSeeder).Assembly.GetManifestResourceStream(StringResolver.GetString(-281008495));
        var data = new JObject();
        // Reads the whole resource into one JObject, replacing the empty object from the line
        // above. The reader, and with it the stream, is closed when the using statement ends.
        using (var reader = new StreamReader(stream)) data = JObject.Parse(reader.ReadToEnd());
        // Progress starts at 0. Later steps add 10, then 0.25 per member (25 in all), then 10, 10,
        // 10, 5, 3 and 3, so the value reaches 76 when the method ends.
        viewModel.WaitingProgressPercent = 0;
        viewModel.Congregation.Name = placeNames.GenerateRandomPlaceName();
        // Sets the midweek meeting to 19:30 and the weekend meeting to 9:30; these values are set
        // through DateTime constructors with a fixed date.
        viewModel.Congregation.MidweekMeetingTime = new DateTime(2020, 1, 1, 19, 30, 0);
        viewModel.Congregation.WeekendMeetingTime = new DateTime(2020, 1, 1, 9, 30, 0);
        // The app, schedule and territory records take the congregation's ID so all three refer to
        // the same congregation.
        viewModel.CongregationApp.ID = viewModel.Congregation.ID;
        viewModel.CongregationSchedule.ID = viewModel.Congregation.ID;
        viewModel.CongregationTerritory.ID = viewModel.Congregation.ID;
        // The next-year settings target the calendar year after today. The four lines below copy
        // this year's meeting days and times into them, so next year starts out unchanged.
        viewModel.Congregation.NextYear = DateTime.Today.Year + 1;
        viewModel.Congregation.MidweekMeetingDayNextYear = viewModel.Congregation.MidweekMeetingDay;
        viewModel.Congregation.MidweekMeetingTimeNextYear = viewModel.Congregation.MidweekMeetingTime;
        viewModel.Congregation.WeekendMeetingDayNextYear = viewModel.Congregation.WeekendMeetingDay;
        viewModel.Congregation.WeekendMeetingTimeNextYear = viewModel.Congregation.WeekendMeetingTime;
        // Fills the token refresh time only while it still holds default(DateTime), so an existing
        // value is kept.
        if (viewModel.Settings.VerificationTokenRefreshed == default) viewModel.Settings.VerificationTokenRefreshed = DateTime.Now;
        viewModel.Congregation.CountryCode = StringResolver.GetString(-281008441);
        // The hall address and both coordinates come from the same nested object in the resource.
        // A missing inner key gives a null address but makes the double casts below throw.
        viewModel.Congregation.KingdomHallAddress = (string)data[StringResolver.GetString(-281008434)][StringResolver.GetString(-280941444)]!;
        viewModel.CongregationTerritory.KingdomHallLatitude = (double)data[StringResolver.GetString(-281008434)][StringResolver.GetString(-280941528)]!;
        viewModel.CongregationTerritory.KingdomHallLongitude = (double)data[StringResolver.GetString(-281008434)][StringResolver.GetString(-280941566)]!;
        // The overseer's details are random: a male full name, a female first name for his wife,
        // an email built from a male first name plus a suffix string, and a phone number.
        viewModel.Congregation.CircuitOverseerName = personNames.GenerateRandomMaleFirstAndLastName();
        viewModel.Congregation.CircuitOverseerWifeName = personNames.GenerateRandomFemaleFirstName();
        viewModel.Congregation.CircuitOverseerEmail = personNames.GenerateRandomMaleFirstName() + StringResolver.GetString(-281008424);
        // The phone number is a fixed prefix followed by Next(0, 9999), a number from 0 to 9998
        // with no zero padding. For example, 42 yields a two-digit tail. Every phone number in
        // this method uses this pattern.
        viewModel.Congregation.CircuitOverseerPhone = StringResolver.GetString(-281008588) + CongregationDataViewModel.RandomSource.Next(0, 9999);
        viewModel.CongregationSchedule.GardenCareAssignByPeriod = 1;
        // The visit starts on the Tuesday that GetNextWeekday returns from one month ahead, and
        // ends on the Sunday it returns from that Tuesday. The visit activities near the end of
        // the method are timed from this start date.
        var coVisitStart = HelperMethods.GetNextWeekday(DateTime.Now.Date.AddMonths(1), DayOfWeek.Tuesday);
        var coVisitEnd = HelperMethods.GetNextWeekday(coVisitStart, DayOfWeek.Sunday);
        // Saves the overseer visit event. The visit-activity step looks it up again by type, so it
        // must be saved before that step runs.
        viewModel.SaveEvent(new()
        {
            ID = viewModel.GenerateEventId(),
            Type = EventTypes.CircuitOverseer,
            StartDate = coVisitStart,
            EndDate = coVisitEnd,
            Name = viewModel.ProgramUI.CircuitOverseer,
        }, false);
        // The assembly is set on the Sunday found two months ahead, with no end date. Its name
        // joins the current year, the localized assembly label and the overseer abbreviation using
        // literal separator strings.
        viewModel.SaveEvent(new()
        {
            ID = viewModel.GenerateEventId(),
            Type = EventTypes.Assembly,
            StartDate = HelperMethods.GetNextWeekday(DateTime.Now.Date.AddMonths(2), DayOfWeek.Sunday),
            Name = DateTime.Now.Year + StringResolver.GetString(-280913476) + viewModel.ProgramUI.CircuitAssembly + StringResolver.GetString(-280916585) + viewModel.ProgramUI.CircuitOverseerAbbreviation + StringResolver.GetString(-280914433),
        }, false);
        // Two announcements expire 14 and 30 days from now; both use the same link string.
        viewModel.SaveAnnouncement(new() { ID = viewModel.GenerateAnnouncementId(), ExpiryDate = DateTime.Now.AddDays(14), Title = StringResolver.GetString(-281008583), Announcement = StringResolver.GetString(-281008537), Link = StringResolver.GetString(-281008566) }, false);
        viewModel.SaveAnnouncement(new() { ID = viewModel.GenerateAnnouncementId(), ExpiryDate = DateTime.Now.AddDays(30), Title = StringResolver.GetString(-281009755), Announcement = StringResolver.GetString(-281009789), Link = StringResolver.GetString(-281008566) }, false);
        // Saves four local needs from a fixed list of titles, each with a freshly generated ID.
        foreach (var need in new string[] { StringResolver.GetString(-281009674), StringResolver.GetString(-281009697), StringResolver.GetString(-281009908), StringResolver.GetString(-281009803) }) viewModel.SaveLocalNeed(new() { ID = viewModel.GenerateUniqueLocalNeedId(), Title = need }, false);
        // The condition groupIndex <= GroupCount runs the loop nine times, creating nine groups
        // with random place names. The overseer band below reads FieldServiceGroups at indexes 0
        // to 8, one for each group.
        for (var groupIndex = 0; groupIndex <= GroupCount; groupIndex++) viewModel.SaveFieldServiceGroup(new() { ID = viewModel.NextFreeGroupId(), Name = placeNames.GenerateRandomPlaceName() }, false);
        // First progress step, after settings, events, announcements, needs and groups.
        viewModel.WaitingProgressPercent += 10;
        // Two circuits are created. The home congregation and speaker congregations 1–11 go into
        // the first circuit, and speaker congregations 12–16 into the second.
        var firstCircuitId = viewModel.GenerateCircuitId();
        {
            var secondCircuitId = viewModel.GenerateCircuitId();
            viewModel.SaveCircuit(new() { ID = firstCircuitId, Name = StringResolver.GetString(-281009846) }, false);
            viewModel.SaveCircuit(new() { ID = secondCircuitId, Name = StringResolver.GetString(-281009828) }, false);
            // Ties the home congregation's schedule to the first circuit.
            viewModel.CongregationSchedule.CircuitID = firstCircuitId;
            {
                // Counts from 1 to SpeakerCongregationCount inclusive; besides bounding the loop,
                // it decides each congregation's circuit.
                var congregationIndex = 1;
                while (congregationIndex <= SpeakerCongregationCount)
                {
                    // Each neighbouring congregation gets a new unique ID, which its speakers then
                    // reference.
                    var congregationId = viewModel.CreateUniqueCongregationId();
                    // The test congregationIndex < 12 sends indexes 1–11 to the first circuit and
                    // 12–16 to the second. The contact fields with the COBE and PTC prefixes get
                    // random male names, prefixed phone numbers, and emails built from a first
                    // name plus the shared suffix. Every one uses Sunday as its weekend meeting
                    // day and next year as its next year.
                    viewModel.SaveCongregation(new() { ID = congregationId, CircuitID = congregationIndex < 12 ? firstCircuitId : secondCircuitId, Name = placeNames.GenerateRandomPlaceName(), WeekendMeetingDay = DayOfWeek.Sunday, NextYear = DateTime.Today.Year + 1, COBEFirstName = personNames.GenerateRandomMaleFirstName(), COBELastName = personNames.GenerateRandomLastName(), COBEPhone = StringResolver.GetString(-281008588) + CongregationDataViewModel.RandomSource.Next(0, 9999), COBEEmail = personNames.GenerateRandomMaleFirstName() + StringResolver.GetString(-281009993), PTCFirstName = personNames.GenerateRandomMaleFirstName(), PTCLastName = personNames.GenerateRandomLastName(), PTCPhone = StringResolver.GetString(-281008588) + CongregationDataViewModel.RandomSource.Next(0, 9999), PTCEmail = personNames.GenerateRandomMaleFirstName() + StringResolver.GetString(-281009993) }, false);
                    var speakerIndex = 1;
                    // Creates SpeakersPerCongregation speakers for the congregation just saved,
                    // each with its own speaker ID and that congregation's ID.
                    while (speakerIndex <= SpeakersPerCongregation)
                    {
                        var speaker = new Person();
                        speaker.ID = viewModel.GenerateSpeakerId();
                        speaker.CongregationID = congregationId;
                        speaker.FirstName = personNames.GenerateRandomMaleFirstName();
                        speaker.LastName = personNames.GenerateRandomLastName();
                        // Home and mobile numbers are drawn independently, so they usually differ.
                        speaker.PhoneHome = StringResolver.GetString(-281008588) + CongregationDataViewModel.RandomSource.Next(0, 9999);
                        speaker.PhoneMobile = StringResolver.GetString(-281008588) + CongregationDataViewModel.RandomSource.Next(0, 9999);
                        // Email is a random last name, a number from 100 to 998 and the shared
                        // suffix. The number makes two speakers with the same last name less
                        // likely to share an address.
                        speaker.Email = personNames.GenerateRandomLastName() + CongregationDataViewModel.RandomSource.Next(100, 999) + StringResolver.GetString(-281009993);
                        // The talk list is four numbers joined by the same separator string, drawn
                        // from 1–49, 51–89, 91–139 and 141–189. Because these ranges don't overlap
                        // and rise, the four numbers are always distinct and in ascending order.
                        speaker.PublicTalksCanGive = CongregationDataViewModel.RandomSource.Next(1, 50) + StringResolver.GetString(-280918485) + CongregationDataViewModel.RandomSource.Next(51, 90) + StringResolver.GetString(-280918485) + CongregationDataViewModel.RandomSource.Next(91, 140) + StringResolver.GetString(-280918485) + CongregationDataViewModel.RandomSource.Next(141, 190);
                        // Next(2) gives 0 or 1, so each speaker has even odds of being a
                        // ministerial servant or an elder.
                        if (CongregationDataViewModel.RandomSource.Next(2) == 1) speaker.Privilege = Privilege.MS;
                        else speaker.Privilege = Privilege.E;
                        viewModel.SavePublicSpeaker(speaker, false);
                        speakerIndex++;
                    }

                    congregationIndex++;
                }
            }

            // Attendance runs from 35 months before the first day of the current month through
            // next month inclusive, giving 37 monthly records. Each record's Date is the first of
            // its month.
            var year = DateTime.Today.Year;
            var currentMonth = new DateTime(year, DateTime.Today.Month, 1);
            DateTime month;
            for (month = currentMonth.AddMonths(-35); month <= currentMonth.AddMonths(1); month = month.AddMonths(1))
            {
                // Weeks 1 to 5 are placed at +0, +7, +14, +21 and +28 days from the first midweek
                // and weekend meeting dates that GetNextWeekday returns for the month's first day.
                var midweek = HelperMethods.GetNextWeekday(month, viewModel.Congregation.MidweekMeetingDay);
                var weekend = HelperMethods.GetNextWeekday(month, viewModel.Congregation.WeekendMeetingDay);
                // A week gets a count only if its meeting date is not after today, so future weeks
                // stay null. Midweek counts are 80–99 and weekend counts 90–119, because Next's
                // upper bound is exclusive. Week 5 also requires the +28 date to stay in the same
                // month; for example, a first meeting on the 4th would put week 5 on the 32nd,
                // which is really the next month, so it stays null.
                var record = new MeetingAttendanceRecord
                {
                    Date = month,
                    LanguageGroupID = -2,
                    Week1Midweek = midweek <= DateTime.Today ? CongregationDataViewModel.RandomSource.Next(80, 100) : null,
                    Week1Weekend = weekend <= DateTime.Today ? CongregationDataViewModel.RandomSource.Next(90, 120) : null,
                    Week2Midweek = midweek.AddDays(7) <= DateTime.Today ? CongregationDataViewModel.RandomSource.Next(80, 100) : null,
                    Week2Weekend = weekend.AddDays(7) <= DateTime.Today ? CongregationDataViewModel.RandomSource.Next(90, 120) : null,
                    Week3Midweek = midweek.AddDays(14) <= DateTime.Today ? CongregationDataViewModel.RandomSource.Next(80, 100) : null,
                    Week3Weekend = weekend.AddDays(14) <= DateTime.Today ? CongregationDataViewModel.RandomSource.Next(90, 120) : null,
                    Week4Midweek = midweek.AddDays(21) <= DateTime.Today ? CongregationDataViewModel.RandomSource.Next(80, 100) : null,
                    Week4Weekend = weekend.AddDays(21) <= DateTime.Today ? CongregationDataViewModel.RandomSource.Next(90, 120) : null,
                    Week5Midweek = midweek.AddDays(28).Month == month.Month && midweek.AddDays(28) <= DateTime.Today ? CongregationDataViewModel.RandomSource.Next(80, 100) : null,
                    Week5Weekend = weekend.AddDays(28).Month == month.Month && weekend.AddDays(28) <= DateTime.Today ? CongregationDataViewModel.RandomSource.Next(90, 120) : null,
                };
                // Online figures are 10–20% of in-person attendance. For 85, Ceiling(8.5) = 9 and
                // Floor(17) + 1 = 18, so Next(9, 18) gives 9 to 17. The + 1 makes the 20% value
                // reachable when it is a whole number; for example, 100 gives 10 to 20. A null
                // week stays null, because the condition guards the .Value access.
                record.Week1MidweekOnline = record.Week1Midweek == null ? null : CongregationDataViewModel.RandomSource.Next((int)Math.Ceiling(record.Week1Midweek!.Value * 0.1), (int)Math.Floor(record.Week1Midweek!.Value * 0.2) + 1);
                record.Week1WeekendOnline = record.Week1Weekend == null ? null : CongregationDataViewModel.RandomSource.Next((int)Math.Ceiling(record.Week1Weekend!.Value * 0.1), (int)Math.Floor(record.Week1Weekend!.Value * 0.2) + 1);
                record.Week2MidweekOnline = record.Week2Midweek == null ? null : CongregationDataViewModel.RandomSource.Next((int)Math.Ceiling(record.Week2Midweek!.Value * 0.1), (int)Math.Floor(record.Week2Midweek!.Value * 0.2) + 1);
                record.Week2WeekendOnline = record.Week2Weekend == null ? null : CongregationDataViewModel.RandomSource.Next((int)Math.Ceiling(record.Week2Weekend!.Value * 0.1), (int)Math.Floor(record.Week2Weekend!.Value * 0.2) + 1);
                record.Week3MidweekOnline = record.Week3Midweek == null ? null : CongregationDataViewModel.RandomSource.Next((int)Math.Ceiling(record.Week3Midweek!.Value * 0.1), (int)Math.Floor(record.Week3Midweek!.Value * 0.2) + 1);
                record.Week3WeekendOnline = record.Week3Weekend == null ? null : CongregationDataViewModel.RandomSource.Next((int)Math.Ceiling(record.Week3Weekend!.Value * 0.1), (int)Math.Floor(record.Week3Weekend!.Value * 0.2) + 1);
                record.Week4MidweekOnline = record.Week4Midweek == null ? null : CongregationDataViewModel.RandomSource.Next((int)Math.Ceiling(record.Week4Midweek!.Value * 0.1), (int)Math.Floor(record.Week4Midweek!.Value * 0.2) + 1);
                record.Week4WeekendOnline = record.Week4Weekend == null ? null : CongregationDataViewModel.RandomSource.Next((int)Math.Ceiling(record.Week4Weekend!.Value * 0.1), (int)Math.Floor(record.Week4Weekend!.Value * 0.2) + 1);
                record.Week5MidweekOnline = record.Week5Midweek == null ? null : CongregationDataViewModel.RandomSource.Next((int)Math.Ceiling(record.Week5Midweek!.Value * 0.1), (int)Math.Floor(record.Week5Midweek!.Value * 0.2) + 1);
                record.Week5WeekendOnline = record.Week5Weekend == null ? null : CongregationDataViewModel.RandomSource.Next((int)Math.Ceiling(record.Week5Weekend!.Value * 0.1), (int)Math.Floor(record.Week5Weekend!.Value * 0.2) + 1);
                // Saves one record per month, including next month's, which has no counts yet.
                viewModel.SaveAttendanceRecord(record, false);
            }

            // Member loop. The index picks the role band: 0–8 elders, 9–16 servants, 17–40
            // brothers (37–40 unbaptized), 41–92 sisters (89–92 unbaptized), 93–96 brothers and
            // 97–99 sisters with no privilege and no baptism date.
            for (var index = 0; index < PublisherCount; index++)
            {
                // 100 / 400d adds 0.25 per member, 25 over the whole loop.
                viewModel.WaitingProgressPercent += PublisherCount / 400d;
                // Fields shared by every member. First name, gender, privilege, group and family
                // are set afterwards in the bands.
                var person = new Person
                {
                    CongregationID = viewModel.Congregation.ID,
                    ID = viewModel.GenerateUniquePersonId(),
                    LastName = personNames.GenerateRandomLastName(),
                    PhoneHome = StringResolver.GetString(-281008588) + CongregationDataViewModel.RandomSource.Next(0, 9999),
                    PhoneMobile = StringResolver.GetString(-281008588) + CongregationDataViewModel.RandomSource.Next(0, 9999),
                    PhoneWork = StringResolver.GetString(-281008588) + CongregationDataViewModel.RandomSource.Next(0, 9999),
                    AppPIN = HelperMethods.GenerateRandomNumber(),
                };
                // The email is DisplayName with one substring removed, lowercased, plus the shared
                // suffix. It is computed here, before the bands assign FirstName.
                person.Email = person.DisplayName.Replace(StringResolver.GetString(-280913476), string.Empty).ToLower() + StringResolver.GetString(-281009993);
                // The address is a house number from 1 to 998, two random place names and a code
                // from 10000 to 99998, joined by literal separators. The demo field service
                // locations below use the same format.
                person.Address = CongregationDataViewModel.RandomSource.Next(1, 999) + StringResolver.GetString(-280913476) + placeNames.GenerateRandomPlaceName() + StringResolver.GetString(-281010042) + placeNames.GenerateRandomPlaceName() + StringResolver.GetString(-280913476) + CongregationDataViewModel.RandomSource.Next(10000, 99999);
                // The birth year is 25 to 69 years before the current year. Months are drawn as
                // 1–11 and days as 1–27, from exclusive upper bounds; capping the day at 27 keeps
                // the date valid in every month, February included.
                person.DOB = new(DateTime.Now.Year - CongregationDataViewModel.RandomSource.Next(25, 70), CongregationDataViewModel.RandomSource.Next(1, 12), CongregationDataViewModel.RandomSource.Next(1, 28));
                // Baptism falls 15 to 19 years after birth, and the first month of service is set
                // to the same date. The unbaptized bands clear these dates again.
                person.DateOfBaptism = person.DOB.Value.AddYears(CongregationDataViewModel.RandomSource.Next(15, 20));
                person.DateOfFirstMonth = person.DateOfBaptism;
                // The person is saved here, before the bands below change privilege, group, family
                // and other flags on the same object.
                viewModel.SavePerson(person, false, false);
                // Every sixth index from 0 to 84 (fifteen people, spread across the elder,
                // servant, brother and sister bands) becomes a regular pioneer before the bands
                // run. Each band then skips its own report filling through its PioneerStatus
                // check, so pioneer reports keep the figures set here.
                if (index <= 88 && index % 6 == 0)
                {
                    person.PioneerStatus = PioneerStatusTypes.RegularPioneer;
                    person.UseForPublicWitnessing = true;
                    // The regular pioneer date is 1 to 4 years plus 1 to 11 months after baptism.
                    person.DateOfRP = person.DateOfBaptism.Value.AddYears(CongregationDataViewModel.RandomSource.Next(1, 5)).AddMonths(CongregationDataViewModel.RandomSource.Next(1, 12));
                    // Fills only this person's reports dated at least a month ago, matched by
                    // MatchesPersonIDOrID. Each gets shared-in-ministry, 50 to 89 hours and 2 to 5
                    // studies.
                    foreach (var report in viewModel.PublisherReportsList.Where(r => person.MatchesPersonIDOrID(r.PersonID) && r.Date <= DateTime.Now.AddMonths(-1)))
                    {
                        report.SharedInMinistry = true;
                        report.Hours = CongregationDataViewModel.RandomSource.Next(50, 90);
                        report.BibleStudies = CongregationDataViewModel.RandomSource.Next(2, 6);
                        // Next(3) == 1 gives a one-in-three chance of 10 to 19 credit hours,
                        // together with a remark.
                        if (CongregationDataViewModel.RandomSource.Next(3) == 1) { report.Credit = CongregationDataViewModel.RandomSource.Next(10, 20); report.Remarks = StringResolver.GetString(-281010026); }
                    }
                }

                // Set to true for every member, whatever their band.
                person.CustomInformation1 = true;
                // Indexes 0 to GroupCount (0–8) become elders. Each one is the overseer of the
                // group with the same index and heads a new family.
                if (index <= GroupCount)
                {
                    person.FirstName = personNames.GenerateRandomMaleFirstName();
                    person.Gender = Gender.Male;
                    person.Privilege = Privilege.E;
                    // The group index equals the loop index, so person 0 oversees group 0 and
                    // person 8 oversees group 8.
                    person.FieldServiceGroupID = viewModel.FieldServiceGroups[index].ID;
                    person.GroupResponsibility = GroupResponsibilities.Overseer;
                    person.FamilyHead = true;
                    // The family name joins the last name and first name with two literal
                    // separator strings; the same format is used in every band that creates
                    // families.
                    var family = new Family { ID = viewModel.GenerateFamilyId(), FamilyHeadID = person.ID, Name = person.LastName + StringResolver.GetString(-280916585) + person.FirstName + StringResolver.GetString(-280914433) };
                    viewModel.SaveFamily(family, false);
                    person.FamilyID = family.ID;
                    person.KingdomHallKey = true;
                    // The chained assignment sets every one of these flags to true. This band is
                    // the only place in the method that sets UseForPublicTalksLocal and
                    // UseForPublicTalksAway, so the local and away talk schedules below draw their
                    // home speakers from these elders.
                    person.UseForDuty1 = person.UseForConductFSGroups = person.UseForPublicWitnessing = person.UseForHospitality = person.UseForPublicTalksAway = person.UseForPublicTalksLocal = person.UseForWatchtowerReader = person.UseForWeekendChairman = person.UseForCBS = person.UseForLivingParts = person.UseForTreasuresTalk = person.UseForPrayers = person.UseForAuxiliaryCounselor = person.UseForChairman = true;
                    // The talk list uses the same four-range pattern as the visiting speakers,
                    // giving four distinct numbers in ascending order.
                    person.PublicTalksCanGive = CongregationDataViewModel.RandomSource.Next(1, 50) + StringResolver.GetString(-280918485) + CongregationDataViewModel.RandomSource.Next(51, 90) + StringResolver.GetString(-280918485) + CongregationDataViewModel.RandomSource.Next(91, 140) + StringResolver.GetString(-280918485) + CongregationDataViewModel.RandomSource.Next(141, 190);
                    // Reports for non-pioneers, dated at least a month ago, get shared-in-ministry
                    // and 0 to 2 studies. Next(1, 10) yields 1–9, so matching 5 gives a
                    // one-in-nine chance of auxiliary pioneering with 50 to 59 hours. Next(10) ==
                    // 1 gives a one-in-ten chance of a remark. The servant and publisher bands
                    // repeat this rule.
                    if (person.PioneerStatus != PioneerStatusTypes.RegularPioneer)
                    {
                        foreach (var report in viewModel.PublisherReportsList.Where(r => person.MatchesPersonIDOrID(r.PersonID) && r.Date <= DateTime.Now.AddMonths(-1)))
                        {
                            report.SharedInMinistry = true;
                            if (CongregationDataViewModel.RandomSource.Next(1, 10) == 5) { report.AP = true; report.Hours = CongregationDataViewModel.RandomSource.Next(50, 60); }
                            report.BibleStudies = CongregationDataViewModel.RandomSource.Next(0, 3);
                            if (CongregationDataViewModel.RandomSource.Next(10) == 1) report.Remarks = StringResolver.GetString(-281009943);
                        }
                    }
                }
                else if (index <= 16)
                {
                    // Indexes 9–16 become ministerial servants. Each assists group index −
                    // GroupCount, which is groups 1 to 8, so group 0 gets an overseer but no
                    // assistant from this loop. Each servant heads a new family.
                    person.FirstName = personNames.GenerateRandomMaleFirstName();
                    person.Gender = Gender.Male;
                    person.Privilege = Privilege.MS;
                    person.FieldServiceGroupID = viewModel.FieldServiceGroups[index - GroupCount].ID;
                    person.GroupResponsibility = GroupResponsibilities.Assistant;
                    person.KingdomHallKey = true;
                    // Elders and servants both get UseForConductFSGroups; that pool supplies the
                    // conductors for the field service meetings below.
                    person.UseForDuty1 = person.UseForDuty2 = person.UseForDuty3 = person.UseForDuty5 = person.UseForDuty6 = person.UseForDuty7 = person.UseForConductFSGroups = person.UseForPublicWitnessing = person.UseForHospitality = person.UseForWatchtowerReader = person.UseForWeekendChairman = person.UseForCBSReader = person.UseForLivingParts = person.UseForTreasuresGems = person.UseForPrayers = true;
                    person.FamilyHead = true;
                    var family = new Family { ID = viewModel.GenerateFamilyId(), FamilyHeadID = person.ID, Name = person.LastName + StringResolver.GetString(-280916585) + person.FirstName + StringResolver.GetString(-280914433) };
                    viewModel.SaveFamily(family, false);
                    person.FamilyID = family.ID;
                    // Applies the same non-pioneer report rule as the elder band; index 12 is a
                    // pioneer and is skipped here.
                    if (person.PioneerStatus != PioneerStatusTypes.RegularPioneer)
                    {
                        foreach (var report in viewModel.PublisherReportsList.Where(r => person.MatchesPersonIDOrID(r.PersonID) && r.Date <= DateTime.Now.AddMonths(-1)))
                        {
                            report.SharedInMinistry = true;
                            if (CongregationDataViewModel.RandomSource.Next(1, 10) == 5) { report.AP = true; report.Hours = CongregationDataViewModel.RandomSource.Next(50, 60); }
                            report.BibleStudies = CongregationDataViewModel.RandomSource.Next(0, 3);
                            if (CongregationDataViewModel.RandomSource.Next(10) == 1) report.Remarks = StringResolver.GetString(-281009943);
                        }
                    }
                }
                else if (index <= 40)
                {
                    // Indexes 17–40 become brothers. Indexes 37–40 are unbaptized publishers with
                    // the baptism date cleared; 17–36 are baptized publishers.
                    person.FirstName = personNames.GenerateRandomMaleFirstName();
                    person.Gender = Gender.Male;
                    if (index > 36)
                    {
                        person.Privilege = Privilege.UBP;
                        person.DateOfBaptism = null;
                    }
                    else
                    {
                        person.Privilege = Privilege.PUB;
                        // Every baptized brother gets duty 8. Next(2) == 1 gives even odds of also
                        // getting duties 1–3, 5 and 6.
                        person.UseForDuty8 = true;
                        if (CongregationDataViewModel.RandomSource.Next(2) == 1) person.UseForDuty1 = person.UseForDuty2 = person.UseForDuty3 = person.UseForDuty5 = person.UseForDuty6 = true;
                    }

                    // Picks a random group: Next(count) returns 0 to count − 1, a valid index into
                    // FieldServiceGroups.
                    person.FieldServiceGroupID = viewModel.FieldServiceGroups[CongregationDataViewModel.RandomSource.Next(viewModel.FieldServiceGroupsList.Count())].ID;
                    // Next(1, 6) yields 1–5, so the test > 1 makes about four in five of these
                    // people students.
                    person.CLMStudent = CongregationDataViewModel.RandomSource.Next(1, 6) > 1;
                    if (person.CLMStudent)
                    {
                        person.UseForHospitality = person.UseForApplyAssistant = person.UseForApplyBS = person.UseForApplyRV = person.UseForApplyIC = person.UseForApplyStudentTalk = person.UseForTreasuresBR = true;
                        // Next(1, 4) yields 1 to 3. A 3 limits the student to hall 1, which
                        // happens for about one student in three.
                        var hallChoice = CongregationDataViewModel.RandomSource.Next(1, 4);
                        if (hallChoice == 3) person.AllowedHall = 1;
                        else if (hallChoice == 4) person.AllowedHall = 2;
                    }

                    // Half of these brothers head a new family; the rest join a random family
                    // already in FamiliesList.
                    if (CongregationDataViewModel.RandomSource.Next(2) == 1)
                    {
                        person.FamilyHead = true;
                        var family = new Family { ID = viewModel.GenerateFamilyId(), FamilyHeadID = person.ID, Name = person.LastName + StringResolver.GetString(-280916585) + person.FirstName + StringResolver.GetString(-280914433) };
                        viewModel.SaveFamily(family, false);
                        person.FamilyID = family.ID;
                    }
                    else
                    {
                        // Next(0, Count) keeps the index within FamiliesList.
                        var family = viewModel.FamiliesList[CongregationDataViewModel.RandomSource.Next(0, viewModel.FamiliesList.Count())];
                        person.FamilyID = family.ID;
                    }

                    // Applies the same non-pioneer report rule; indexes 18, 24, 30 and 36 are
                    // pioneers and are skipped.
                    if (person.PioneerStatus != PioneerStatusTypes.RegularPioneer)
                    {
                        foreach (var report in viewModel.PublisherReportsList.Where(r => person.MatchesPersonIDOrID(r.PersonID) && r.Date <= DateTime.Now.AddMonths(-1)))
                        {
                            report.SharedInMinistry = true;
                            if (CongregationDataViewModel.RandomSource.Next(1, 10) == 5) { report.AP = true; report.Hours = CongregationDataViewModel.RandomSource.Next(50, 60); }
                            report.BibleStudies = CongregationDataViewModel.RandomSource.Next(0, 3);
                            if (CongregationDataViewModel.RandomSource.Next(10) == 1) report.Remarks = StringResolver.GetString(-281009943);
                        }
                    }
                }
                else if (index <= 92)
                {
                    // Indexes 41–92 become sisters. Indexes 89–92 are unbaptized with the baptism
                    // date cleared. Sisters never head families here; each joins a random existing
                    // family.
                    person.FirstName = personNames.GenerateRandomFemaleFirstName();
                    person.Gender = Gender.Female;
                    if (index > 88)
                    {
                        person.Privilege = Privilege.UBP;
                        person.DateOfBaptism = null;
                    }
                    else person.Privilege = Privilege.PUB;

                    person.FieldServiceGroupID = viewModel.FieldServiceGroups[CongregationDataViewModel.RandomSource.Next(viewModel.FieldServiceGroupsList.Count())].ID;
                    // Same four-in-five student chance as the brothers, but students in this band
                    // don't get the ApplyStudentTalk and TreasuresBR flags.
                    person.CLMStudent = CongregationDataViewModel.RandomSource.Next(1, 6) > 1;
                    if (person.CLMStudent)
                    {
                        person.UseForHospitality = person.UseForApplyAssistant = person.UseForApplyBS = person.UseForApplyRV = person.UseForApplyIC = true;
                        var hallChoice = CongregationDataViewModel.RandomSource.Next(1, 4);
                        if (hallChoice == 3) person.AllowedHall = 1;
                        else if (hallChoice == 4) person.AllowedHall = 2;
                    }

                    // Joins a family drawn from the whole FamiliesList, so a sister can land in
                    // any household created so far.
                    var family = viewModel.FamiliesList[CongregationDataViewModel.RandomSource.Next(0, viewModel.FamiliesList.Count())];
                    person.FamilyID = family.ID;
                    // Applies the same report rule; pioneer sisters, at every sixth index from 42
                    // to 84, are skipped.
                    if (person.PioneerStatus != PioneerStatusTypes.RegularPioneer)
                    {
                        foreach (var report in viewModel.PublisherReportsList.Where(r => person.MatchesPersonIDOrID(r.PersonID) && r.Date <= DateTime.Now.AddMonths(-1)))
                        {
                            report.SharedInMinistry = true;
                            if (CongregationDataViewModel.RandomSource.Next(1, 10) == 5) { report.AP = true; report.Hours = CongregationDataViewModel.RandomSource.Next(50, 60); }
                            report.BibleStudies = CongregationDataViewModel.RandomSource.Next(0, 3);
                            if (CongregationDataViewModel.RandomSource.Next(10) == 1) report.Remarks = StringResolver.GetString(-281009943);
                        }
                    }
                }
                else if (index <= 96)
                {
                    // Indexes 93–96 become brothers with no privilege and no baptism or
                    // first-month date. Half are marked as children, each joins a random family,
                    // and no reports are filled for them.
                    person.FirstName = personNames.GenerateRandomMaleFirstName();
                    person.Gender = Gender.Male;
                    person.Privilege = Privilege.No;
                    person.DateOfFirstMonth = person.DateOfBaptism = null;
                    person.FieldServiceGroupID = viewModel.FieldServiceGroups[CongregationDataViewModel.RandomSource.Next(viewModel.FieldServiceGroupsList.Count())].ID;
                    person.Child = CongregationDataViewModel.RandomSource.Next(2) == 1;
                    var family = viewModel.FamiliesList[CongregationDataViewModel.RandomSource.Next(0, viewModel.FamiliesList.Count())];
                    person.FamilyID = family.ID;
                }
                else
                {
                    // Indexes 97–99 become sisters set up the same way as the band above: no
                    // privilege, no baptism date, half marked as children, and a random family.
                    person.FirstName = personNames.GenerateRandomFemaleFirstName();
                    person.Gender = Gender.Female;
                    person.Privilege = Privilege.No;
                    person.DateOfFirstMonth = person.DateOfBaptism = null;
                    person.FieldServiceGroupID = viewModel.FieldServiceGroups[CongregationDataViewModel.RandomSource.Next(viewModel.FieldServiceGroupsList.Count())].ID;
                    person.Child = CongregationDataViewModel.RandomSource.Next(2) == 1;
                    var family = viewModel.FamiliesList[CongregationDataViewModel.RandomSource.Next(0, viewModel.FamiliesList.Count())];
                    person.FamilyID = family.ID;
                }
            }

            // Progress step after the member loop.
            viewModel.WaitingProgressPercent += 10;
            {
                // Each member gets two emergency contacts. Order 0 is another congregation member,
                // linked by ID; order 1 is an outside name with a random phone number.
                foreach (var member in viewModel.Persons)
                {
                    // Filtering out the member before picking means nobody is listed as their own
                    // contact.
                    var contactPerson = viewModel.PersonsList.Where(p => p.ID != member.ID).ToArray()[CongregationDataViewModel.RandomSource.Next(0, viewModel.PersonsList.Count - 1)];
                    viewModel.SaveEmergencyContact(new()
                    {
                        ID = viewModel.GenerateUniqueEmergencyContactId(),
                        PersonID = member.ID,
                        Order = 0,
                        Name = contactPerson.DisplayName,
                        CongregationPerson = true,
                        CongregationPersonID = contactPerson.ID,
                        Relationship = StringResolver.GetString(-281009926),
                    }, false);
                    // This phone number is the prefix plus two numbers from 0 to 998, joined by a
                    // separator string.
                    viewModel.SaveEmergencyContact(new()
                    {
                        ID = viewModel.GenerateUniqueEmergencyContactId(),
                        PersonID = member.ID,
                        Order = 1,
                        Name = personNames.GenerateRandomFirstAndLastName(),
                        Phone = StringResolver.GetString(-281008588) + CongregationDataViewModel.RandomSource.Next(0, 999) + StringResolver.GetString(-280913405) + CongregationDataViewModel.RandomSource.Next(0, 999),
                        Relationship = StringResolver.GetString(-281009975),
                    }, false);
                }

                // Role holders are taken from the full person list by privilege. Each role below
                // is an independent random draw, so one elder or servant can hold several roles.
                var elders = viewModel.PersonsList.Where(p => p.Privilege == Privilege.E).ToArray();
                var servants = viewModel.PersonsList.Where(p => p.Privilege == Privilege.MS).ToArray();
                viewModel.Congregation.COBEPersonID = elders[CongregationDataViewModel.RandomSource.Next(elders.Count())].ID;
                viewModel.Congregation.COBEAssistant1PersonID = elders[CongregationDataViewModel.RandomSource.Next(elders.Count())].ID;
                viewModel.Congregation.SecretaryPersonID = elders[CongregationDataViewModel.RandomSource.Next(elders.Count())].ID;
                viewModel.Congregation.ServiceOverseerPersonID = elders[CongregationDataViewModel.RandomSource.Next(elders.Count())].ID;
                viewModel.Congregation.LMMOPersonID = elders[CongregationDataViewModel.RandomSource.Next(elders.Count())].ID;
                viewModel.Congregation.WatchtowerStudyConductorPersonID = elders[CongregationDataViewModel.RandomSource.Next(elders.Count())].ID;
                viewModel.Congregation.AuxiliaryCounselorPersonID = elders[CongregationDataViewModel.RandomSource.Next(elders.Count())].ID;
                viewModel.Congregation.PublicTalkCoordinatorPersonID = elders[CongregationDataViewModel.RandomSource.Next(elders.Count())].ID;
                viewModel.Congregation.MaintenanceCoordinatorPersonID = elders[CongregationDataViewModel.RandomSource.Next(servants.Count())].ID;
                // Servant roles draw from the servants array, in the same way as the elder roles
                // above.
                viewModel.Congregation.AttendantsServantPersonID = servants[CongregationDataViewModel.RandomSource.Next(servants.Count())].ID;
                viewModel.Congregation.AttendantsServantAssistant1PersonID = servants[CongregationDataViewModel.RandomSource.Next(servants.Count())].ID;
                viewModel.Congregation.AudioVideoSupportCoordinatorPersonID = servants[CongregationDataViewModel.RandomSource.Next(servants.Count())].ID;
                viewModel.Congregation.TerritoryServantPersonID = servants[CongregationDataViewModel.RandomSource.Next(servants.Count())].ID;
                viewModel.Congregation.AccountsServantPersonID = servants[CongregationDataViewModel.RandomSource.Next(servants.Count())].ID;
                viewModel.Congregation.PublicTalkCoordinatorAssistant1PersonID = servants[CongregationDataViewModel.RandomSource.Next(servants.Count())].ID;
                viewModel.Congregation.MaintenanceCoordinatorAssistant1PersonID = servants[CongregationDataViewModel.RandomSource.Next(servants.Count())].ID;
                viewModel.Congregation.CleaningCoordinatorPersonID = servants[CongregationDataViewModel.RandomSource.Next(servants.Count())].ID;
            }
            // Progress step before the talk schedules.
            viewModel.WaitingProgressPercent += 10;
            {
                // Local public talks alternate each week between a home speaker and a visiting
                // speaker, starting with a home speaker. Home speakers are taken in list order and
                // wrap around.
                var localSpeakers = viewModel.PersonsList.Where(p => p.UseForPublicTalksLocal).ToList();
                var localTurn = true;
                var localIndex = 0;
                // The first Saturday is the one GetNextWeekday returns from today minus
                // (DATA_EXPIRY_DAYS_ASSIGNMENT_LOCAL_PUBLIC_TALK − 1) days. Talks then repeat
                // every seven days until six months from now.
                var firstSaturday = HelperMethods.GetNextWeekday(DateTime.Today.AddDays(1 - ProgramConstants.DATA_EXPIRY_DAYS_ASSIGNMENT_LOCAL_PUBLIC_TALK), DayOfWeek.Saturday);
                for (var date = firstSaturday; date <= DateTime.Now.AddMonths(6); date = date.AddDays(7))
                {
                    // The wrap happens before the index is used, so it never equals Count. For
                    // example, with 9 home speakers the tenth home week goes back to index 0.
                    if (localIndex == localSpeakers.Count) localIndex = 0;
                    if (localTurn)
                    {
                        localTurn = false;
                        // The outline number is a random entry from ProgramLanguageOutlines, with
                        // an empty outline name. These assignments are saved with true as the last
                        // argument, unlike most saves here.
                        viewModel.SaveAssignment(new()
                        {
                            ID = viewModel.GenerateUniqueAssignmentId(),
                            Date = date,
                            Type = AssignmentTypes.LocalPublicTalk,
                            UserID = localSpeakers[localIndex].ID,
                            PublicSpeakerCongregationID = viewModel.Congregation.ID,
                            OutlineNumber = viewModel.ProgramLanguageOutlines[CongregationDataViewModel.RandomSource.Next(viewModel.ProgramLanguageOutlines.Count())].Number,
                            OutlineName = string.Empty,
                        }, true);
                        // Advances only on home weeks, so visiting weeks don't use up home
                        // speakers.
                        localIndex++;
                    }
                    else
                    {
                        localTurn = true;
                        // The visiting speaker is random, and the assignment records that
                        // speaker's own congregation.
                        var visitingSpeaker = viewModel.PublicSpeakers[CongregationDataViewModel.RandomSource.Next(viewModel.PublicSpeakersList.Count())];
                        viewModel.SaveAssignment(new()
                        {
                            ID = viewModel.GenerateUniqueAssignmentId(),
                            Date = date,
                            Type = AssignmentTypes.LocalPublicTalk,
                            UserID = visitingSpeaker.ID,
                            PublicSpeakerCongregationID = visitingSpeaker.CongregationID,
                            OutlineNumber = viewModel.ProgramLanguageOutlines[CongregationDataViewModel.RandomSource.Next(viewModel.ProgramLanguageOutlines.Count())].Number,
                            OutlineName = string.Empty,
                        }, true);
                    }
                }
            }
            viewModel.WaitingProgressPercent += 10;
            {
                // Away talks are scheduled every Saturday from about a year ago to a year ahead.
                // Each goes to a random away speaker, sent to a random speaker congregation, with
                // an outline from that speaker's PublicTalkNumbersCanGive.
                var awaySpeakers = viewModel.PersonsList.Where(p => p.UseForPublicTalksAway).ToArray();
                for (var date = HelperMethods.GetNextWeekday(DateTime.Now.Date.AddMonths(-12), DayOfWeek.Saturday); date <= DateTime.Now.AddYears(1); date = date.AddDays(7))
                {
                    var speaker = awaySpeakers[CongregationDataViewModel.RandomSource.Next(awaySpeakers.Count())];
                    viewModel.SaveAssignment(new()
                    {
                        ID = viewModel.GenerateUniqueAssignmentId(),
                        Date = date,
                        Type = AssignmentTypes.AwayPublicTalk,
                        UserID = speaker.ID,
                        PublicSpeakerCongregationID = viewModel.Congregation.ID,
                        OutgoingTalkCongregationID = viewModel.PublicSpeakerCongregations[CongregationDataViewModel.RandomSource.Next(viewModel.PublicSpeakerCongregationsList.Count())].ID,
                        OutlineNumber = speaker.PublicTalkNumbersCanGive[CongregationDataViewModel.RandomSource.Next(speaker.PublicTalkNumbersCanGive.Count())],
                    }, false);
                }
            }

            // Creates ten field service locations. Each is named after a random member's last name
            // plus a suffix and gets an address in the member address format.
            for (var locationIndex = 0; locationIndex < 10; locationIndex++) viewModel.SaveFieldServiceLocation(new() { ID = viewModel.GenerateUniqueLocationId(), Name = viewModel.Persons[CongregationDataViewModel.RandomSource.Next(0, viewModel.PersonsList.Count)].LastName + StringResolver.GetString(-281009956), Address = CongregationDataViewModel.RandomSource.Next(1, 999) + StringResolver.GetString(-280913476) + placeNames.GenerateRandomPlaceName() + StringResolver.GetString(-281010042) + placeNames.GenerateRandomPlaceName() + StringResolver.GetString(-280913476) + CongregationDataViewModel.RandomSource.Next(10000, 99999) }, false);
            // Weekly meeting template from the Monday that GetNextWeekday returns from one month
            // ago, until one month ahead. Each week gets nine meetings, at day offsets 0, 0, 1, 2,
            // 2, 2, 3, 4 and 6 from that Monday.
            for (var weekStart = HelperMethods.GetNextWeekday(DateTime.Today.AddMonths(-1), DayOfWeek.Monday); weekStart <= DateTime.Now.AddMonths(1); weekStart = weekStart.AddDays(7))
            {
                // For each meeting, the conductor is drawn from the members flagged
                // UseForConductFSGroups (the elders and servants), and the filter is rebuilt every
                // time. The location is a random saved field service location.
                viewModel.SaveFieldServiceMeeting(new() { ID = viewModel.GenerateFieldServiceMeetingId(), DateAndTime = new(weekStart.Year, weekStart.Month, weekStart.Day, 9, 30, 0), ConductorPersonID = viewModel.PersonsList.Where(p => p.UseForConductFSGroups).ToList()[CongregationDataViewModel.RandomSource.Next(0, viewModel.PersonsList.Where(p => p.UseForConductFSGroups).Count())].ID, LocationID = GetRandomLocationId(viewModel) }, false);
                viewModel.SaveFieldServiceMeeting(new() { ID = viewModel.GenerateFieldServiceMeetingId(), DateAndTime = new(weekStart.Year, weekStart.Month, weekStart.Day, 13, 30, 0), ConductorPersonID = viewModel.PersonsList.Where(p => p.UseForConductFSGroups).ToList()[CongregationDataViewModel.RandomSource.Next(0, viewModel.PersonsList.Where(p => p.UseForConductFSGroups).Count())].ID, LocationID = GetRandomLocationId(viewModel) }, false);
                // The year, month and day are taken from the shifted date and combined with a
                // fixed time, so a day offset that crosses a month end still produces a valid
                // date.
                viewModel.SaveFieldServiceMeeting(new() { ID = viewModel.GenerateFieldServiceMeetingId(), DateAndTime = new(weekStart.AddDays(1).Year, weekStart.AddDays(1).Month, weekStart.AddDays(1).Day, 19, 0, 0), ConductorPersonID = viewModel.PersonsList.Where(p => p.UseForConductFSGroups).ToList()[CongregationDataViewModel.RandomSource.Next(0, viewModel.PersonsList.Where(p => p.UseForConductFSGroups).Count())].ID, LocationID = GetRandomLocationId(viewModel) }, false);
                viewModel.SaveFieldServiceMeeting(new() { ID = viewModel.GenerateFieldServiceMeetingId(), DateAndTime = new(weekStart.AddDays(2).Year, weekStart.AddDays(2).Month, weekStart.AddDays(2).Day, 7, 0, 0), ConductorPersonID = viewModel.PersonsList.Where(p => p.UseForConductFSGroups).ToList()[CongregationDataViewModel.RandomSource.Next(0, viewModel.PersonsList.Where(p => p.UseForConductFSGroups).Count())].ID, LocationID = GetRandomLocationId(viewModel) }, false);
                viewModel.SaveFieldServiceMeeting(new() { ID = viewModel.GenerateFieldServiceMeetingId(), DateAndTime = new(weekStart.AddDays(2).Year, weekStart.AddDays(2).Month, weekStart.AddDays(2).Day, 10, 0, 0), ConductorPersonID = viewModel.PersonsList.Where(p => p.UseForConductFSGroups).ToList()[CongregationDataViewModel.RandomSource.Next(0, viewModel.PersonsList.Where(p => p.UseForConductFSGroups).Count())].ID, LocationID = GetRandomLocationId(viewModel) }, false);
                viewModel.SaveFieldServiceMeeting(new() { ID = viewModel.GenerateFieldServiceMeetingId(), DateAndTime = new(weekStart.AddDays(2).Year, weekStart.AddDays(2).Month, weekStart.AddDays(2).Day, 13, 15, 0), ConductorPersonID = viewModel.PersonsList.Where(p => p.UseForConductFSGroups).ToList()[CongregationDataViewModel.RandomSource.Next(0, viewModel.PersonsList.Where(p => p.UseForConductFSGroups).Count())].ID, LocationID = GetRandomLocationId(viewModel) }, false);
                viewModel.SaveFieldServiceMeeting(new() { ID = viewModel.GenerateFieldServiceMeetingId(), DateAndTime = new(weekStart.AddDays(3).Year, weekStart.AddDays(3).Month, weekStart.AddDays(3).Day, 9, 30, 0), ConductorPersonID = viewModel.PersonsList.Where(p => p.UseForConductFSGroups).ToList()[CongregationDataViewModel.RandomSource.Next(0, viewModel.PersonsList.Where(p => p.UseForConductFSGroups).Count())].ID, LocationID = GetRandomLocationId(viewModel) }, false);
                viewModel.SaveFieldServiceMeeting(new() { ID = viewModel.GenerateFieldServiceMeetingId(), DateAndTime = new(weekStart.AddDays(4).Year, weekStart.AddDays(4).Month, weekStart.AddDays(4).Day, 9, 30, 0), ConductorPersonID = viewModel.PersonsList.Where(p => p.UseForConductFSGroups).ToList()[CongregationDataViewModel.RandomSource.Next(0, viewModel.PersonsList.Where(p => p.UseForConductFSGroups).Count())].ID, LocationID = GetRandomLocationId(viewModel) }, false);
                viewModel.SaveFieldServiceMeeting(new() { ID = viewModel.GenerateFieldServiceMeetingId(), DateAndTime = new(weekStart.AddDays(6).Year, weekStart.AddDays(6).Month, weekStart.AddDays(6).Day, 14, 0, 0), ConductorPersonID = viewModel.PersonsList.Where(p => p.UseForConductFSGroups).ToList()[CongregationDataViewModel.RandomSource.Next(0, viewModel.PersonsList.Where(p => p.UseForConductFSGroups).Count())].ID, LocationID = GetRandomLocationId(viewModel) }, false);
            }

            // Three named places for the carts. They are saved after the meeting loop, so the
            // meetings above drew only from locations saved before this point.
            var firstPlaceId = viewModel.GenerateUniqueLocationId();
            var secondPlaceId = viewModel.GenerateUniqueLocationId();
            var thirdPlaceId = viewModel.GenerateUniqueLocationId();
            viewModel.SaveFieldServiceLocation(new() { ID = firstPlaceId, Name = StringResolver.GetString(-281010142) }, false);
            viewModel.SaveFieldServiceLocation(new() { ID = secondPlaceId, Name = StringResolver.GetString(-281010113) }, false);
            viewModel.SaveFieldServiceLocation(new() { ID = thirdPlaceId, Name = StringResolver.GetString(-281010168) }, false);
            // Cart IDs and shift IDs come from the same generator: three carts, then six shifts.
            var firstCartId = viewModel.GeneratePublicWitnessingLocationId();
            var secondCartId = viewModel.GeneratePublicWitnessingLocationId();
            var thirdCartId = viewModel.GeneratePublicWitnessingLocationId();
            var shift1Id = viewModel.GeneratePublicWitnessingLocationId();
            var shift2Id = viewModel.GeneratePublicWitnessingLocationId();
            var shift3Id = viewModel.GeneratePublicWitnessingLocationId();
            var shift4Id = viewModel.GeneratePublicWitnessingLocationId();
            var shift5Id = viewModel.GeneratePublicWitnessingLocationId();
            var shift6Id = viewModel.GeneratePublicWitnessingLocationId();
            // The byte DayOfWeek values follow System.DayOfWeek, where 0 is Sunday. Cart one has
            // two Monday shifts, 9:00–10:30 and 10:30–12:00, for 2 people each. Cart two has a
            // Tuesday shift from 7:00 to 9:00 and a Wednesday shift from 6:30 to 7:30, for 3
            // people each. Cart three has a Friday shift from 10:00 to 11:00 and a Saturday shift
            // from 14:30 to 15:30, for 2 people each.
            var firstCartShifts = new ObservableCollection<WitnessingSlot> { new() { ID = shift1Id, DayOfWeek = 1, PublicWitnessingLocationID = firstCartId, StartTime = new DateTime(2000, 1, 1, 9, 0, 0), EndTime = new DateTime(2000, 1, 1, 10, 30, 0), MaxPersons = 2 }, new() { ID = shift2Id, DayOfWeek = 1, PublicWitnessingLocationID = firstCartId, StartTime = new DateTime(2000, 1, 1, 10, 30, 0), EndTime = new DateTime(2000, 1, 1, 12, 0, 0), MaxPersons = 2 } };
            var secondCartShifts = new ObservableCollection<WitnessingSlot> { new() { ID = shift3Id, DayOfWeek = 2, PublicWitnessingLocationID = secondCartId, StartTime = new DateTime(2000, 1, 1, 7, 0, 0), EndTime = new DateTime(2000, 1, 1, 9, 0, 0), MaxPersons = 3 }, new() { ID = shift4Id, DayOfWeek = 3, PublicWitnessingLocationID = secondCartId, StartTime = new DateTime(2000, 1, 1, 6, 30, 0), EndTime = new DateTime(2000, 1, 1, 7, 30, 0), MaxPersons = 3 } };
            var thirdCartShifts = new ObservableCollection<WitnessingSlot> { new() { ID = shift5Id, DayOfWeek = 5, PublicWitnessingLocationID = thirdCartId, StartTime = new DateTime(2000, 1, 1, 10, 0, 0), EndTime = new DateTime(2000, 1, 1, 11, 0, 0), MaxPersons = 2 }, new() { ID = shift6Id, DayOfWeek = 6, PublicWitnessingLocationID = thirdCartId, StartTime = new DateTime(2000, 1, 1, 14, 30, 0), EndTime = new DateTime(2000, 1, 1, 15, 30, 0), MaxPersons = 2 } };
            // Each cart is placed at its named place and is available from today for six months.
            viewModel.SavePublicWitnessingLocation(new() { ID = firstCartId, CartNumber = StringResolver.GetString(-281010059), LocationID = firstPlaceId, PublicWitnessingShifts = firstCartShifts, AvailableFrom = DateTime.Today, AvailableTo = DateTime.Today.AddMonths(6) }, false);
            viewModel.SavePublicWitnessingLocation(new() { ID = secondCartId, CartNumber = StringResolver.GetString(-281010051), LocationID = secondPlaceId, PublicWitnessingShifts = secondCartShifts, AvailableFrom = DateTime.Today, AvailableTo = DateTime.Today.AddMonths(6) }, false);
            viewModel.SavePublicWitnessingLocation(new() { ID = thirdCartId, CartNumber = StringResolver.GetString(-281010109), LocationID = thirdPlaceId, PublicWitnessingShifts = thirdCartShifts, AvailableFrom = DateTime.Today, AvailableTo = DateTime.Today.AddMonths(6) }, false);
            // Books every shift of every cart location. The public witnessing members are shuffled
            // by sorting on a random key for each shift, and the first ones are booked.
            foreach (var shift in viewModel.PublicWitnessingLocationsList.SelectMany(l => l.PublicWitnessingShifts))
            {
                var candidates = viewModel.PersonsListPublicWitnessing.OrderBy(p => CongregationDataViewModel.RandomSource.Next()).ToList();
                // Monday shifts get two bookings, matching their MaxPersons of 2; other shifts get
                // one. This needs at least two candidates in the list.
                var slots = shift.DayOfWeek == (byte)DayOfWeek.Monday ? 2 : 1;
                for (var position = 1; position <= slots; position++)
                {
                    // Each reservation falls on the next matching weekday from today. Position is
                    // 1-based, and candidates[position − 1] makes the two Monday bookings go to
                    // different people.
                    var reservation = new PublicWitnessingReservation
                    {
                        ID = viewModel.NextReservationId(),
                        Date = HelperMethods.GetNextWeekday(DateTime.Today, (DayOfWeek)shift.DayOfWeek),
                        PersonID = candidates[position - 1].ID,
                        ShiftID = shift.ID,
                        Position = position,
                    };
                    // The expiry date is derived from the reservation's own fields before it is
                    // saved.
                    reservation.EnsureExpiryDate();
                    viewModel.SavePublicWitnessingReservation(reservation, false, false);
                }
            }

            // Progress step before territories.
            viewModel.WaitingProgressPercent += 5;
            // The categoryIds and areaIds lists are filled in parallel, one area per category with
            // the same name. A territory's index value from the JSON therefore selects both its
            // area and its category.
            var categoryIds = new List<int>();
            var areaIds = new List<int>();
            // Each category token supplies a code, a name and a colour string; its ID is generated
            // here.
            foreach (var categoryToken in data[StringResolver.GetString(-281010101)]!)
            {
                var category = new TerritoryCategory { ID = viewModel.GenerateCategoryId(), Code = (string)categoryToken[StringResolver.GetString(-280918247)], Name = (string)categoryToken[StringResolver.GetString(-280940588)], ColorString = (string)categoryToken[StringResolver.GetString(-281010086)] };
                viewModel.SaveCategory(category, false);
                categoryIds.Add(category.ID);
                var area = new TerritoryArea { ID = viewModel.GenerateUniqueAreaId(), Name = (string)categoryToken[StringResolver.GetString(-280940588)] };
                viewModel.SaveArea(area, false);
                areaIds.Add(area.ID);
            }

            // Keeps the created territories so the addresses below can point at the first one.
            var territories = new List<Territory>();
            foreach (var territoryToken in data[StringResolver.GetString(-280978963)]!)
            {
                // Wraps a deep copy of one value from the territory token, together with an empty
                // object, in a small JSON object. It is serialized without indentation and parsed
                // into a ThinkGeo Feature.
                var feature = Feature.CreateFeatureFromGeoJson(new JObject { [StringResolver.GetString(-280965621)] = StringResolver.GetString(-281009234), [StringResolver.GetString(-280994988)] = new JObject(), [StringResolver.GetString(-280995238)] = territoryToken[StringResolver.GetString(-280995238)]!.DeepClone() }.ToString(Formatting.None));
                // The territory number comes from the JSON, and one index value picks both the
                // area and the category. GeoJson is the feature's GeoJSON reserialized, and
                // MapPolygon is its Web Mercator WKT. The centre is the shape's centre point, with
                // Y as latitude and X as longitude.
                var territory = new Territory { ID = viewModel.GenerateUniqueTerritoryId(), Number = (int)territoryToken[StringResolver.GetString(-280966521)]!, Type = TerritoryTypes.InPerson, AreaID = areaIds[(int)territoryToken[StringResolver.GetString(-281009220)]!], CategoryID = categoryIds[(int)territoryToken[StringResolver.GetString(-281009220)]!], GeoJson = HelperMethods.ReserializeJson(feature.GetGeoJson()), MapPolygon = HelperMethods.ConvertFeatureToWebMercator(feature).GetWellKnownText(), CenterLatitude = feature.GetShape().GetCenterPoint().Y, CenterLongitude = feature.GetShape().GetCenterPoint().X };
                viewModel.AddUpdateTerritory(territory, false);
                territories.Add(territory);
            }

            // The counter is incremented before use, so the first address counts as 1.
            var addressCount = 0;
            foreach (var addressToken in data[StringResolver.GetString(-280980948)]!)
            {
                addressCount++;
                // All addresses are attached to the first territory created above. Every tenth
                // address (counts 10, 20, …) gets type 1; the rest get type 0.
                var address = new TerritoryAddress { ID = viewModel.GenerateUniqueAddressId(), TerritoryID = territories[0].ID, AddressType = addressCount % 10 == 0 ? 1 : 0, Status = 0, Number = (string)addressToken[StringResolver.GetString(-280966521)]!, Street = (string)addressToken[StringResolver.GetString(-280955906)]!, Suburb = (string)addressToken[StringResolver.GetString(-280955941)]!, State = (string)addressToken[StringResolver.GetString(-280956055)]!, PostalCode = (string)addressToken[StringResolver.GetString(-281009272)]!, Latitude = (double)addressToken[StringResolver.GetString(-280941528)]!, Longitude = (double)addressToken[StringResolver.GetString(-280941566)]! };
                viewModel.UpdateAddress(address, false, false);
                if (address.AddressType == 1)
                {
                    // A type 1 address gets 1 to 10 apartments, numbered as strings from "1".
                    // Their IDs come from the address ID generator.
                    var apartmentCount = CongregationDataViewModel.RandomSource.Next(1, 11);
                    for (var apartmentNumber = 1; apartmentNumber <= apartmentCount; apartmentNumber++)
                    {
                        var apartment = new TerritoryAddressApartment { ID = viewModel.GenerateUniqueAddressId(), TerritoryID = address.TerritoryID, TerritoryAddressID = address.ID, Number = apartmentNumber.ToString(), Status = 0 };
                        viewModel.UpdateApartment(apartment, false, false);
                    }
                }
            }

            // Builds the territory assignment history: one assignment every four days from twelve
            // months ago to one week ago. Each is completed seven days after it is assigned and
            // goes to a random person and a random territory.
            for (var assignedDate = DateTime.Today.AddMonths(-12); assignedDate <= DateTime.Today.AddDays(-7); assignedDate = assignedDate.AddDays(4)) viewModel.UpdateAssignment(new() { ID = viewModel.GenerateUniqueAssignmentId2(), DateAssigned = assignedDate, DateCompleted = assignedDate.AddDays(7), AssignedPublisherID = GetRandomPersonId(viewModel), TerritoryID = viewModel.Territories[CongregationDataViewModel.RandomSource.Next(viewModel.TerritoriesList.Count)].ID }, false, false);
            // Runs after the history exists, so each territory's last completed date reflects the
            // assignments just saved.
            foreach (var completedTerritory in viewModel.TerritoriesList) completedTerritory.HistoricalLastCompleted = viewModel.GetTerritoryDateLastCompleted(completedTerritory.ID);
            // Progress step before maintenance tasks.
            viewModel.WaitingProgressPercent += 3;
            // Creates two maintenance categories; the first gets ten tasks and the second seven.
            // The three task IDs below are taken in advance for the tasks that have completion
            // dates, so the duties can refer to them.
            var firstCategoryId = viewModel.NextCategoryId();
            var secondCategoryId = viewModel.NextCategoryId();
            viewModel.SaveCategory(new MaintenanceTaskCategory { ID = firstCategoryId, Name = StringResolver.GetString(-281009253) }, false);
            viewModel.SaveCategory(new MaintenanceTaskCategory { ID = secondCategoryId, Name = StringResolver.GetString(-281009156) }, false);
            // Completion dates are the first day of a month: task one at −6, −3 and 0 months, task
            // two at −5, −3 and −1, and task three at −2 and 0.
            var firstTaskDates = new List<DateTime> { new(DateTime.Now.AddMonths(-6).Year, DateTime.Now.AddMonths(-6).Month, 1), new(DateTime.Now.AddMonths(-3).Year, DateTime.Now.AddMonths(-3).Month, 1), new(DateTime.Now.Year, DateTime.Now.Month, 1) };
            var secondTaskDates = new List<DateTime> { new(DateTime.Now.AddMonths(-5).Year, DateTime.Now.AddMonths(-5).Month, 1), new(DateTime.Now.AddMonths(-3).Year, DateTime.Now.AddMonths(-3).Month, 1), new(DateTime.Now.AddMonths(-1).Year, DateTime.Now.AddMonths(-1).Month, 1) };
            var thirdTaskDates = new List<DateTime> { new(DateTime.Now.AddMonths(-2).Year, DateTime.Now.AddMonths(-2).Month, 1), new(DateTime.Now.Year, DateTime.Now.Month, 1) };
            var firstTaskId = viewModel.NextTaskId();
            var secondTaskId = viewModel.NextTaskId();
            var thirdTaskId = viewModel.NextTaskId();
            viewModel.SaveTask(new() { ID = firstTaskId, CategoryID = firstCategoryId, Name = StringResolver.GetString(-281009193), DatesCompleted = firstTaskDates }, false);
            viewModel.SaveTask(new() { ID = secondTaskId, CategoryID = firstCategoryId, Name = StringResolver.GetString(-281009366), DatesCompleted = secondTaskDates }, false);
            // These tasks have no completion dates; each takes a fresh ID when it is saved.
            viewModel.SaveTask(new() { ID = viewModel.NextTaskId(), CategoryID = firstCategoryId, Name = StringResolver.GetString(-281009399) }, false);
            viewModel.SaveTask(new() { ID = viewModel.NextTaskId(), CategoryID = firstCategoryId, Name = StringResolver.GetString(-281009299) }, false);
            viewModel.SaveTask(new() { ID = viewModel.NextTaskId(), CategoryID = firstCategoryId, Name = StringResolver.GetString(-281009342) }, false);
            viewModel.SaveTask(new() { ID = viewModel.NextTaskId(), CategoryID = firstCategoryId, Name = StringResolver.GetString(-281009493) }, false);
            viewModel.SaveTask(new() { ID = viewModel.NextTaskId(), CategoryID = firstCategoryId, Name = StringResolver.GetString(-281009522) }, false);
            viewModel.SaveTask(new() { ID = viewModel.NextTaskId(), CategoryID = firstCategoryId, Name = StringResolver.GetString(-281009435) }, false);
            viewModel.SaveTask(new() { ID = viewModel.NextTaskId(), CategoryID = firstCategoryId, Name = StringResolver.GetString(-281009460) }, false);
            viewModel.SaveTask(new() { ID = viewModel.NextTaskId(), CategoryID = firstCategoryId, Name = StringResolver.GetString(-281009617) }, false);
            // The third dated task belongs to the second category and uses the ID taken earlier.
            viewModel.SaveTask(new() { ID = thirdTaskId, CategoryID = secondCategoryId, Name = StringResolver.GetString(-281009652), DatesCompleted = thirdTaskDates }, false);
            viewModel.SaveTask(new() { ID = viewModel.NextTaskId(), CategoryID = secondCategoryId, Name = StringResolver.GetString(-281009565) }, false);
            viewModel.SaveTask(new() { ID = viewModel.NextTaskId(), CategoryID = secondCategoryId, Name = StringResolver.GetString(-281009543) }, false);
            viewModel.SaveTask(new() { ID = viewModel.NextTaskId(), CategoryID = secondCategoryId, Name = StringResolver.GetString(-281009571) }, false);
            viewModel.SaveTask(new() { ID = viewModel.NextTaskId(), CategoryID = secondCategoryId, Name = StringResolver.GetString(-281006715) }, false);
            viewModel.SaveTask(new() { ID = viewModel.NextTaskId(), CategoryID = secondCategoryId, Name = StringResolver.GetString(-281006699) }, false);
            viewModel.SaveTask(new() { ID = viewModel.NextTaskId(), CategoryID = secondCategoryId, Name = StringResolver.GetString(-281006602) }, false);
            // The duties match the completion dates. Task one has U1 on all three dates and U2 on
            // the first two; task two has U1 on its three dates; task three has U1 and U2 at −2
            // months and U1 at 0. Each duty goes to a random person.
            viewModel.SaveDuty(new() { ID = viewModel.GenerateUniqueDutyId(), Type = DutyTypes.MaintenanceTaskU1, MaintenanceTaskID = firstTaskId, AssignTo = AssignToTypes.Person, UserID = GetRandomPersonId(viewModel), Date = new(DateTime.Now.AddMonths(-6).Year, DateTime.Now.AddMonths(-6).Month, 1) }, false);
            viewModel.SaveDuty(new() { ID = viewModel.GenerateUniqueDutyId(), Type = DutyTypes.MaintenanceTaskU2, MaintenanceTaskID = firstTaskId, AssignTo = AssignToTypes.Person, UserID = GetRandomPersonId(viewModel), Date = new(DateTime.Now.AddMonths(-6).Year, DateTime.Now.AddMonths(-6).Month, 1) }, false);
            viewModel.SaveDuty(new() { ID = viewModel.GenerateUniqueDutyId(), Type = DutyTypes.MaintenanceTaskU1, MaintenanceTaskID = firstTaskId, AssignTo = AssignToTypes.Person, UserID = GetRandomPersonId(viewModel), Date = new(DateTime.Now.AddMonths(-3).Year, DateTime.Now.AddMonths(-3).Month, 1) }, false);
            viewModel.SaveDuty(new() { ID = viewModel.GenerateUniqueDutyId(), Type = DutyTypes.MaintenanceTaskU2, MaintenanceTaskID = firstTaskId, AssignTo = AssignToTypes.Person, UserID = GetRandomPersonId(viewModel), Date = new(DateTime.Now.AddMonths(-3).Year, DateTime.Now.AddMonths(-3).Month, 1) }, false);
            viewModel.SaveDuty(new() { ID = viewModel.GenerateUniqueDutyId(), Type = DutyTypes.MaintenanceTaskU1, MaintenanceTaskID = firstTaskId, AssignTo = AssignToTypes.Person, UserID = GetRandomPersonId(viewModel), Date = new(DateTime.Now.Year, DateTime.Now.Month, 1) }, false);
            viewModel.SaveDuty(new() { ID = viewModel.GenerateUniqueDutyId(), Type = DutyTypes.MaintenanceTaskU1, MaintenanceTaskID = secondTaskId, AssignTo = AssignToTypes.Person, UserID = GetRandomPersonId(viewModel), Date = new(DateTime.Now.AddMonths(-5).Year, DateTime.Now.AddMonths(-5).Month, 1) }, false);
            viewModel.SaveDuty(new() { ID = viewModel.GenerateUniqueDutyId(), Type = DutyTypes.MaintenanceTaskU1, MaintenanceTaskID = secondTaskId, AssignTo = AssignToTypes.Person, UserID = GetRandomPersonId(viewModel), Date = new(DateTime.Now.AddMonths(-3).Year, DateTime.Now.AddMonths(-3).Month, 1) }, false);
            viewModel.SaveDuty(new() { ID = viewModel.GenerateUniqueDutyId(), Type = DutyTypes.MaintenanceTaskU1, MaintenanceTaskID = secondTaskId, AssignTo = AssignToTypes.Person, UserID = GetRandomPersonId(viewModel), Date = new(DateTime.Now.AddMonths(-1).Year, DateTime.Now.AddMonths(-1).Month, 1) }, false);
            viewModel.SaveDuty(new() { ID = viewModel.GenerateUniqueDutyId(), Type = DutyTypes.MaintenanceTaskU1, MaintenanceTaskID = thirdTaskId, AssignTo = AssignToTypes.Person, UserID = GetRandomPersonId(viewModel), Date = new(DateTime.Now.AddMonths(-2).Year, DateTime.Now.AddMonths(-2).Month, 1) }, false);
            viewModel.SaveDuty(new() { ID = viewModel.GenerateUniqueDutyId(), Type = DutyTypes.MaintenanceTaskU2, MaintenanceTaskID = thirdTaskId, AssignTo = AssignToTypes.Person, UserID = GetRandomPersonId(viewModel), Date = new(DateTime.Now.AddMonths(-2).Year, DateTime.Now.AddMonths(-2).Month, 1) }, false);
            viewModel.SaveDuty(new() { ID = viewModel.GenerateUniqueDutyId(), Type = DutyTypes.MaintenanceTaskU1, MaintenanceTaskID = thirdTaskId, AssignTo = AssignToTypes.Person, UserID = GetRandomPersonId(viewModel), Date = new(DateTime.Now.Year, DateTime.Now.Month, 1) }, false);
            viewModel.WaitingProgressPercent += 3;
            {
                // Looks up the overseer visit event saved at the start by its type. StartDate is
                // dereferenced directly, so that event must exist and have a start date.
                var coEvent = viewModel.CongregationEventsList.FirstOrDefault(e => e.Type == EventTypes.CircuitOverseer);
                // Activities are placed at day offsets from the visit start: day 0 is the evening
                // midweek meeting; days 1 to 3 have morning and afternoon field service around a
                // lunch; days 2 and 3 add shepherding; day 3 ends with the elders-and-servants
                // meeting; day 4 has field service and a pioneer meeting; day 5 is the weekend
                // meeting.
                viewModel.SaveVisitActivity(new()
                {
                    ID = viewModel.GenerateUniqueVisitActivityId(),
                    DateAndTime = new DateTime(coEvent.StartDate!.Value.Year, coEvent.StartDate!.Value.Month, coEvent.StartDate!.Value.Day, 19, 30, 0),
                    EventID = coEvent.ID,
                    Type = COVisitActivityTypes.Meeting,
                    MeetingType = COVisitMeetingTypes.LifeAndMinistryMeeting,
                    TimeCategory = COVisitTimeCategories.Evening,
                }, false);
                // Each field service activity gets one random partner for the overseer and one for
                // his wife. The draws are independent, so the same person can appear in several
                // activities.
                viewModel.SaveVisitActivity(new()
                {
                    ID = viewModel.GenerateUniqueVisitActivityId(),
                    DateAndTime = new DateTime(coEvent.StartDate!.Value.Year, coEvent.StartDate!.Value.Month, coEvent.StartDate!.Value.Day, 9, 30, 0).AddDays(1),
                    EventID = coEvent.ID,
                    Type = COVisitActivityTypes.FieldService,
                    TimeCategory = COVisitTimeCategories.Morning,
                    LocationID = GetRandomLocationId(viewModel),
                    COPartnersIDs = new()
                    {
                        GetRandomPersonId(viewModel),
                    },
                    COWifePartnersIDs = new()
                    {
                        GetRandomPersonId(viewModel),
                    },
                }, false);
                // Each meal activity has a random location and a random host member.
                viewModel.SaveVisitActivity(new()
                {
                    ID = viewModel.GenerateUniqueVisitActivityId(),
                    DateAndTime = new DateTime(coEvent.StartDate!.Value.Year, coEvent.StartDate!.Value.Month, coEvent.StartDate!.Value.Day, 12, 30, 0).AddDays(1),
                    EventID = coEvent.ID,
                    Type = COVisitActivityTypes.Meal,
                    TimeCategory = COVisitTimeCategories.Lunch,
                    LocationID = GetRandomLocationId(viewModel),
                    PublisherID = GetRandomPersonId(viewModel),
                }, false);
                viewModel.SaveVisitActivity(new()
                {
                    ID = viewModel.GenerateUniqueVisitActivityId(),
                    DateAndTime = new DateTime(coEvent.StartDate!.Value.Year, coEvent.StartDate!.Value.Month, coEvent.StartDate!.Value.Day, 13, 30, 0).AddDays(1),
                    EventID = coEvent.ID,
                    Type = COVisitActivityTypes.FieldService,
                    TimeCategory = COVisitTimeCategories.Afternoon,
                    LocationID = GetRandomLocationId(viewModel),
                    COPartnersIDs = new()
                    {
                        GetRandomPersonId(viewModel),
                    },
                    COWifePartnersIDs = new()
                    {
                        GetRandomPersonId(viewModel),
                    },
                }, false);
                viewModel.SaveVisitActivity(new()
                {
                    ID = viewModel.GenerateUniqueVisitActivityId(),
                    DateAndTime = new DateTime(coEvent.StartDate!.Value.Year, coEvent.StartDate!.Value.Month, coEvent.StartDate!.Value.Day, 9, 30, 0).AddDays(2),
                    EventID = coEvent.ID,
                    Type = COVisitActivityTypes.FieldService,
                    TimeCategory = COVisitTimeCategories.Morning,
                    LocationID = GetRandomLocationId(viewModel),
                    COPartnersIDs = new()
                    {
                        GetRandomPersonId(viewModel),
                    },
                    COWifePartnersIDs = new()
                    {
                        GetRandomPersonId(viewModel),
                    },
                }, false);
                viewModel.SaveVisitActivity(new()
                {
                    ID = viewModel.GenerateUniqueVisitActivityId(),
                    DateAndTime = new DateTime(coEvent.StartDate!.Value.Year, coEvent.StartDate!.Value.Month, coEvent.StartDate!.Value.Day, 12, 30, 0).AddDays(2),
                    EventID = coEvent.ID,
                    Type = COVisitActivityTypes.Meal,
                    TimeCategory = COVisitTimeCategories.Lunch,
                    LocationID = GetRandomLocationId(viewModel),
                    PublisherID = GetRandomPersonId(viewModel),
                }, false);
                viewModel.SaveVisitActivity(new()
                {
                    ID = viewModel.GenerateUniqueVisitActivityId(),
                    DateAndTime = new DateTime(coEvent.StartDate!.Value.Year, coEvent.StartDate!.Value.Month, coEvent.StartDate!.Value.Day, 13, 30, 0).AddDays(2),
                    EventID = coEvent.ID,
                    Type = COVisitActivityTypes.FieldService,
                    TimeCategory = COVisitTimeCategories.Afternoon,
                    LocationID = GetRandomLocationId(viewModel),
                    COPartnersIDs = new()
                    {
                        GetRandomPersonId(viewModel),
                    },
                    COWifePartnersIDs = new()
                    {
                        GetRandomPersonId(viewModel),
                    },
                }, false);
                // Shepherding pairs one partner with the member being visited, both random.
                viewModel.SaveVisitActivity(new()
                {
                    ID = viewModel.GenerateUniqueVisitActivityId(),
                    DateAndTime = new DateTime(coEvent.StartDate!.Value.Year, coEvent.StartDate!.Value.Month, coEvent.StartDate!.Value.Day, 15, 30, 0).AddDays(2),
                    EventID = coEvent.ID,
                    Type = COVisitActivityTypes.Shepherding,
                    TimeCategory = COVisitTimeCategories.Afternoon,
                    LocationID = GetRandomLocationId(viewModel),
                    COPartnersIDs = new()
                    {
                        GetRandomPersonId(viewModel),
                    },
                    PublisherID = GetRandomPersonId(viewModel),
                }, false);
                viewModel.SaveVisitActivity(new()
                {
                    ID = viewModel.GenerateUniqueVisitActivityId(),
                    DateAndTime = new DateTime(coEvent.StartDate!.Value.Year, coEvent.StartDate!.Value.Month, coEvent.StartDate!.Value.Day, 10, 0, 0).AddDays(3),
                    EventID = coEvent.ID,
                    Type = COVisitActivityTypes.FieldService,
                    TimeCategory = COVisitTimeCategories.Morning,
                    LocationID = GetRandomLocationId(viewModel),
                    COPartnersIDs = new()
                    {
                        GetRandomPersonId(viewModel),
                    },
                    COWifePartnersIDs = new()
                    {
                        GetRandomPersonId(viewModel),
                    },
                }, false);
                viewModel.SaveVisitActivity(new()
                {
                    ID = viewModel.GenerateUniqueVisitActivityId(),
                    DateAndTime = new DateTime(coEvent.StartDate!.Value.Year, coEvent.StartDate!.Value.Month, coEvent.StartDate!.Value.Day, 12, 30, 0).AddDays(3),
                    EventID = coEvent.ID,
                    Type = COVisitActivityTypes.Meal,
                    TimeCategory = COVisitTimeCategories.Lunch,
                    LocationID = GetRandomLocationId(viewModel),
                    PublisherID = GetRandomPersonId(viewModel),
                }, false);
                viewModel.SaveVisitActivity(new()
                {
                    ID = viewModel.GenerateUniqueVisitActivityId(),
                    DateAndTime = new DateTime(coEvent.StartDate!.Value.Year, coEvent.StartDate!.Value.Month, coEvent.StartDate!.Value.Day, 13, 30, 0).AddDays(3),
                    EventID = coEvent.ID,
                    Type = COVisitActivityTypes.FieldService,
                    TimeCategory = COVisitTimeCategories.Afternoon,
                    LocationID = GetRandomLocationId(viewModel),
                    COPartnersIDs = new()
                    {
                        GetRandomPersonId(viewModel),
                    },
                    COWifePartnersIDs = new()
                    {
                        GetRandomPersonId(viewModel),
                    },
                }, false);
                viewModel.SaveVisitActivity(new()
                {
                    ID = viewModel.GenerateUniqueVisitActivityId(),
                    DateAndTime = new DateTime(coEvent.StartDate!.Value.Year, coEvent.StartDate!.Value.Month, coEvent.StartDate!.Value.Day, 16, 0, 0).AddDays(3),
                    EventID = coEvent.ID,
                    Type = COVisitActivityTypes.Shepherding,
                    TimeCategory = COVisitTimeCategories.Afternoon,
                    LocationID = GetRandomLocationId(viewModel),
                    COPartnersIDs = new()
                    {
                        GetRandomPersonId(viewModel),
                    },
                    PublisherID = GetRandomPersonId(viewModel),
                }, false);
                // The elders-and-servants meeting has no location or partners, only its meeting
                // type.
                viewModel.SaveVisitActivity(new()
                {
                    ID = viewModel.GenerateUniqueVisitActivityId(),
                    DateAndTime = new DateTime(coEvent.StartDate!.Value.Year, coEvent.StartDate!.Value.Month, coEvent.StartDate!.Value.Day, 19, 0, 0).AddDays(3),
                    EventID = coEvent.ID,
                    Type = COVisitActivityTypes.Meeting,
                    MeetingType = COVisitMeetingTypes.EldersAndServants,
                    TimeCategory = COVisitTimeCategories.Evening,
                }, false);
                // The day 4 morning session has two partners on each side. The draws are
                // independent, so the same ID can appear twice.
                viewModel.SaveVisitActivity(new()
                {
                    ID = viewModel.GenerateUniqueVisitActivityId(),
                    DateAndTime = new DateTime(coEvent.StartDate!.Value.Year, coEvent.StartDate!.Value.Month, coEvent.StartDate!.Value.Day, 9, 0, 0).AddDays(4),
                    EventID = coEvent.ID,
                    Type = COVisitActivityTypes.FieldService,
                    TimeCategory = COVisitTimeCategories.Morning,
                    LocationID = GetRandomLocationId(viewModel),
                    COPartnersIDs = new()
                    {
                        GetRandomPersonId(viewModel), GetRandomPersonId(viewModel),
                    },
                    COWifePartnersIDs = new()
                    {
                        GetRandomPersonId(viewModel), GetRandomPersonId(viewModel),
                    },
                }, false);
                // The pioneer meeting falls on the afternoon of day 4.
                viewModel.SaveVisitActivity(new()
                {
                    ID = viewModel.GenerateUniqueVisitActivityId(),
                    DateAndTime = new DateTime(coEvent.StartDate!.Value.Year, coEvent.StartDate!.Value.Month, coEvent.StartDate!.Value.Day, 14, 0, 0).AddDays(4),
                    EventID = coEvent.ID,
                    Type = COVisitActivityTypes.Meeting,
                    MeetingType = COVisitMeetingTypes.Pioneer,
                    TimeCategory = COVisitTimeCategories.Afternoon,
                }, false);
                // The weekend meeting closes the visit on day 5.
                viewModel.SaveVisitActivity(new()
                {
                    ID = viewModel.GenerateUniqueVisitActivityId(),
                    DateAndTime = new DateTime(coEvent.StartDate!.Value.Year, coEvent.StartDate!.Value.Month, coEvent.StartDate!.Value.Day, 10, 0, 0).AddDays(5),
                    EventID = coEvent.ID,
                    Type = COVisitActivityTypes.Meeting,
                    MeetingType = COVisitMeetingTypes.WeekendMeeting,
                    TimeCategory = COVisitTimeCategories.Morning,
                }, false);
                // Runs after all activities are saved, so every activity in the list gets its
                // expiry date.
                foreach (var activity in viewModel.COVisitActivitiesList) activity.SetExpiryDate();
                // The memorial schedule uses selected-dates mode with an empty date list.
                // RoleFactory builds the roles for its ID, which are then saved.
                var memorialSchedule = new Schedule { ID = viewModel.GenerateUniqueScheduleId(), Name = viewModel.CongregationLanguageUI.Memorial, Type = CustomScheduleTypes.Memorial, DateMode = ScheduleDateMode.SelectedDates, SelectedDates = new() };
                viewModel.SaveSchedule(memorialSchedule, false);
                foreach (var role in RoleFactory.BuildRoles(viewModel, memorialSchedule.ID)) viewModel.SaveRole(role, false);
                // Default automatic tasks are built from the seeded view model and then added.
                foreach (var task in DefaultAutomaticTasks.CreateAutomaticTasks(viewModel)) viewModel.AddAutomaticTask(task);
                // Runs last, after groups, members and schedules exist, so weekend schedules can
                // be created for each group.
                viewModel.EnsureWeekendSchedulesForGroups();
                return true;
            }
        }
    }

    /// <summary>
    /// Returns the ID of a random entry in PersonsList. For a non-empty list, Next(0, Count) stays
    /// below Count. For an empty list, Next(0, 0) returns 0, the guard fails, and the method
    /// returns 0.
    /// </summary>
    private static int GetRandomPersonId(CongregationDataViewModel viewModel)
    {
        var index = CongregationDataViewModel.RandomSource.Next(0, viewModel.PersonsList.Count());
        return index < viewModel.PersonsList.Count() ? viewModel.PersonsList.ElementAt(index).ID : 0;
    }

    /// <summary>
    /// Returns the ID of a random entry in FieldServiceLocationsList, using the same guard: it
    /// returns 0 when there are no locations.
    /// </summary>
    private static int GetRandomLocationId(CongregationDataViewModel viewModel)
    {
        var index = CongregationDataViewModel.RandomSource.Next(0, viewModel.FieldServiceLocationsList.Count());
        return index < viewModel.FieldServiceLocationsList.Count() ? viewModel.FieldServiceLocationsList.ElementAt(index).ID : 0;
    }
}
