/*
 * Nested predicate classes each hold captured values in public fields and expose an instance
 * method that callers hand to LINQ as a delegate, so the fields must be set before that method
 * runs. They match requests, assignments, circuits and speakers by ID, date, status or name, and
 * RequestFilterMatcher combines a status filter with a text search over congregation and circuit
 * names. RoleFactory builds a fixed list of sixteen roles for one schedule.
 * ScheduleDocumentExporter fills a Spire.Doc template with congregation text and one run of text
 * per person, then saves it in the chosen format, returning false after reporting any failure.
 */
using Google.Cloud.Firestore;
using MicroMvvm;
using Newtonsoft.Json.Linq;
using NWS_Desktop.Helpers;
using NWS_Desktop.Models;
using NWS_Desktop.UI_Objects;
using NWS_Desktop.UI_Objects.Enums;
using PublicSpeakerSharing;
using Spire.Doc;
using Spire.Doc.Documents;
using Spire.Doc.Fields;
using System;
using System.Collections.Generic;
using System.Linq;

public sealed partial class PublicSpeakerSharingViewModel2 : ObservableObject
{
    private sealed partial class DocumentIdMatcher
    {
        /// <summary>
        /// Two request objects count as the same document when their DocumentID values are equal,
        /// even if they are different instances; Target must be set before this is used as a
        /// predicate.
        /// </summary>
        internal bool IsSameDocument(PublicSpeakerRequestItem request) => request.DocumentID == Target.DocumentID;
    }

    /// <summary>
    /// A caller sets Speaker before using MatchesSpeakerId, and sets Candidate and Owner before
    /// using IsAvailableOn; the two methods read separate fields.
    /// </summary>
    private sealed class SpeakerAvailabilityFilter
    {
        public SpeakerOutlines Speaker;

        public Person Candidate;

        public PublicSpeakerSharingViewModel2 Owner;

        public SpeakerAvailabilityFilter()
        {
        }

        /// <summary>
        /// Looks up the person by the speaker ID held in Speaker; a null SpeakerID is passed
        /// through unchanged, so MatchesPersonIDOrID decides what null matches.
        /// </summary>
        internal bool MatchesSpeakerId(Person person)
        {
            int? personIDOrID = Speaker.SpeakerID;
            return person.MatchesPersonIDOrID(personIDOrID);
        }

        internal bool IsAvailableOn(DateTime date)
        {
            // Only Item1 of the returned tuple is used, cast to int, with false passed as the last
            // argument. Any nonzero result counts as available, so only a value that casts to zero
            // rejects the date.
            int item = (int)HelperMethods.GetPublicTalkOutlineAvailability(Owner.appContext, date, Candidate, false).Item1;
            return item != 0;
        }
    }

    private sealed class AwayTalkMatcher
    {
        public DateTime Date;

        public DocumentMatchContext Context;

        public AwayTalkMatcher()
        {
        }

        internal bool IsAwayTalkForRequester(Assignment assignment)
        {
            // Comparing .Date on both sides ignores the time of day: an assignment at 19:00 still
            // matches when Date holds midnight of the same day.
            if (assignment.Type == AssignmentTypes.AwayPublicTalk && assignment.Date.Date == Date.Date)
            {
                // The congregation check runs only after the type and date checks pass. It reads
                // the owner's currently selected request at call time, so that selection must be
                // non-null while this predicate runs.
                return assignment.OutgoingTalkCongregationID == Context.owner.SelectedPublicSpeakerRequest.RequesterCongregationID;
            }

            return false;
        }
    }

    private sealed class AdministrationCircuitCheck
    {
        public string CircuitId;

        public AdministrationCircuitCheck()
        {
        }

        internal bool HasCircuitId(Circuit circuit)
        {
            // Plain string equality, so it is ordinal and case-sensitive; a null CircuitId matches
            // only circuits whose ID is also null.
            return circuit.ID == CircuitId;
        }
    }

    private sealed class AssignmentSpeakerMatcher
    {
        public Assignment Assignment;

        public AssignmentSpeakerMatcher()
        {
        }

        internal bool MatchesSpeaker(SpeakerOutlines outlines)
        {
            // Mirrors SpeakerAvailabilityFilter.MatchesSpeakerId from the assignment side: the
            // outline's nullable SpeakerID is handed to the assignment's own comparison.
            int? speakerIDOrUserID = outlines.SpeakerID;
            return Assignment.MatchesSpeakerIDOrUserID(speakerIDOrUserID);
        }
    }

    private sealed class CircuitNameCheck
    {
        public PublicSpeakerSharingViewModel2 Owner;

        public string Name;

        public CircuitNameCheck()
        {
        }

        internal bool IsSelectedCircuit(Circuit circuit)
        {
            // Ignores Name entirely and compares the circuit with the CircuitID stored on the
            // owner's congregation schedule.
            return circuit.ID == Owner.appContext.CongregationSchedule.CircuitID;
        }

        internal bool HasMatchingName(Circuit circuit)
        {
            // Both sides are trimmed and compared case-insensitively, so " North " matches
            // "north". A circuit with a null Name never matches, and Name itself must be non-null
            // or Trim throws.
            return string.Equals(circuit.Name?.Trim(), Name.Trim(), StringComparison.OrdinalIgnoreCase);
        }
    }

    private sealed class RequestDocumentMatcher
    {
        public string DocumentId;

        public PublicSpeakerRequestItem Request;

        public Func<Assignment, bool> Predicate;

        public RequestDocumentMatcher()
        {
        }

        internal bool MatchesDocumentId(PublicSpeakerRequestItem request)
        {
            // Compares request DocumentID with the captured DocumentId string using ordinal
            // equality.
            return request.DocumentID == DocumentId;
        }

        internal bool RequestMatches(Assignment assignment)
        {
            // Links an assignment to the captured request through RequestID; Request must be set
            // before this runs.
            return assignment.RequestID == Request.ID;
        }
    }

    private sealed class CircuitMembershipMatcher
    {
        public DocumentSnapshot Snapshot;

        public PublicSpeakerSharingViewModel2 Owner;

        public Func<Circuit, bool> Predicate;

        public CircuitMembershipMatcher()
        {
        }

        internal bool MatchesSnapshotId(PublicSpeakerCongregation congregation)
        {
            // Treats the congregation's ID as the Firestore document ID, so a congregation matches
            // only the snapshot it was read from.
            return congregation.ID == Snapshot.Id;
        }

        internal bool IsApprovedCircuit(Circuit circuit)
        {
            // Both conditions are required: Approved status alone is not enough if the circuit ID
            // is absent from the connection's ApprovedCircuitIDs list, which is searched with
            // default string equality.
            return circuit.Status == CircuitSharedCongregationStatuses.Approved && System.Linq.Enumerable.Contains(Owner.connection.ApprovedCircuitIDs, circuit.ID);
        }

        internal bool IsNotInCircuits(Circuit circuit)
        {
            // A new CircuitIdMatcher2 is built for each call to capture this circuit. The result
            // is true only when MatchesCircuitId fails for every circuit in appContext.Circuits,
            // including when that list is empty.
            CircuitIdMatcher2 matcher = new CircuitIdMatcher2();
            matcher.Circuit = circuit;
            return !System.Linq.Enumerable.Any(Owner.appContext.Circuits, matcher.MatchesCircuitId);
        }
    }

    private sealed class RequestFilterMatcher
    {
        public PublicSpeakerRequestStatuses? StatusFilter;

        public string SearchText;

        public PublicSpeakerSharingViewModel2 Owner;

        public RequestFilterMatcher()
        {
        }

        internal bool Matches(PublicSpeakerRequestItem request)
        {
            CircuitMatchContext context = new CircuitMatchContext();
            context.Request = request;
            // A null filter admits every status. A NewRequest filter also admits Edited requests,
            // and a Confirmed filter also admits ConfirmedUpdated: with the filter set to
            // Confirmed, a ConfirmedUpdated request passes this check.
            if (!StatusFilter.HasValue || context.Request.RequestStatus == StatusFilter.Value || (StatusFilter == PublicSpeakerRequestStatuses.NewRequest && context.Request.RequestStatus == PublicSpeakerRequestStatuses.Edited) || (StatusFilter == PublicSpeakerRequestStatuses.Confirmed && context.Request.RequestStatus == PublicSpeakerRequestStatuses.ConfirmedUpdated))
            {
                // An empty SearchText accepts the request. Otherwise the search uses the other
                // party's name: the requested congregation for outgoing requests and the requester
                // congregation for incoming ones. SearchText must be non-null.
                if (SearchText.Length != 0 && Owner.GetCongregationName(Owner.OutgoingRequestsSelected ? context.Request.RequestedCongregationID : context.Request.RequesterCongregationID, null).IndexOf(SearchText, StringComparison.CurrentCultureIgnoreCase) < 0)
                {
                    // When the congregation name lacks the text, the name of the first circuit
                    // accepted by MatchesRequestCircuit is tried. If no circuit is found or its
                    // name is null, the empty string is searched, and a non-empty SearchText never
                    // occurs in it, so the request is rejected.
                    return (System.Linq.Enumerable.FirstOrDefault(Owner.appContext.Circuits, context.MatchesRequestCircuit)?.Name ?? string.Empty).IndexOf(SearchText, StringComparison.CurrentCultureIgnoreCase) >= 0;
                }

                return true;
            }

            return false;
        }
    }

    private sealed class SelectedIndexHolder
    {
        public int SelectedIndex;
    }

    /// <summary>
    /// Groups export inputs so they can be passed as one object.
    /// </summary>
    private sealed class ExportRequest
    {
        public string Text;
        public JObject Payload;

        public ProgramUI Ui;
    }

    private sealed class PersonCapture
    {
        public Person Person;
    }
}

internal sealed class RoleFactory
{
    /// <summary>
    /// Returns sixteen new roles for scheduleId, with Order 1 to 16 following list position.
    /// GenerateUniqueRoleId is called once per role in that order, every role has Memorial set and
    /// empty Notes, and names come from the language UI except the twelfth. Positions are 4 for the
    /// two server roles, attendants and car park attendants, 2 for audio video, and 1 for the other
    /// eleven, 29 in total.
    /// </summary>
    internal static List<Role> BuildRoles(CongregationDataViewModel congregationData, int scheduleId)
    {
        return new List<Role>
        {
            new Role
            {
                ID = congregationData.GenerateUniqueRoleId(),
                Name = congregationData.CongregationLanguageUI.Speaker,
                ScheduleID = scheduleId,
                Positions = 1,
                Notes = string.Empty,
                Order = 1,
                Memorial = true
            },
            new Role
            {
                ID = congregationData.GenerateUniqueRoleId(),
                Name = congregationData.CongregationLanguageUI.Chairman,
                ScheduleID = scheduleId,
                Positions = 1,
                Notes = string.Empty,
                Order = 2,
                Memorial = true
            },
            new Role
            {
                ID = congregationData.GenerateUniqueRoleId(),
                Name = congregationData.CongregationLanguageUI.OpeningPrayer,
                ScheduleID = scheduleId,
                Positions = 1,
                Notes = string.Empty,
                Order = 3,
                Memorial = true
            },
            new Role
            {
                ID = congregationData.GenerateUniqueRoleId(),
                Name = congregationData.CongregationLanguageUI.PrayerForBread,
                ScheduleID = scheduleId,
                Positions = 1,
                Notes = string.Empty,
                Order = 4,
                Memorial = true
            },
            new Role
            {
                ID = congregationData.GenerateUniqueRoleId(),
                Name = congregationData.CongregationLanguageUI.PrayerForWine,
                ScheduleID = scheduleId,
                Positions = 1,
                Notes = string.Empty,
                Order = 5,
                Memorial = true
            },
            new Role
            {
                ID = congregationData.GenerateUniqueRoleId(),
                Name = congregationData.CongregationLanguageUI.ServersLeft,
                ScheduleID = scheduleId,
                Positions = 4,
                Notes = string.Empty,
                Order = 6,
                Memorial = true
            },
            new Role
            {
                ID = congregationData.GenerateUniqueRoleId(),
                Name = congregationData.CongregationLanguageUI.ServersRight,
                ScheduleID = scheduleId,
                Positions = 4,
                Notes = string.Empty,
                Order = 7,
                Memorial = true
            },
            new Role
            {
                ID = congregationData.GenerateUniqueRoleId(),
                Name = congregationData.CongregationLanguageUI.Attendants,
                ScheduleID = scheduleId,
                Positions = 4,
                Notes = string.Empty,
                Order = 8,
                Memorial = true
            },
            new Role
            {
                ID = congregationData.GenerateUniqueRoleId(),
                Name = congregationData.CongregationLanguageUI.CarParkAttendants,
                ScheduleID = scheduleId,
                Positions = 4,
                Notes = string.Empty,
                Order = 9,
                Memorial = true
            },
            new Role
            {
                ID = congregationData.GenerateUniqueRoleId(),
                Name = congregationData.CongregationLanguageUI.AudioVideo,
                ScheduleID = scheduleId,
                Positions = 2,
                Notes = string.Empty,
                Order = 10,
                Memorial = true
            },
            new Role
            {
                ID = congregationData.GenerateUniqueRoleId(),
                Name = congregationData.CongregationLanguageUI.Platform,
                ScheduleID = scheduleId,
                Positions = 1,
                Notes = string.Empty,
                Order = 11,
                Memorial = true
            },
            new Role
            {
                ID = congregationData.GenerateUniqueRoleId(),
                Name = StringResolver.GetString(-280818121),
                ScheduleID = scheduleId,
                Positions = 1,
                Notes = string.Empty,
                Order = 12,
                Memorial = true
            },
            new Role
            {
                ID = congregationData.GenerateUniqueRoleId(),
                Name = congregationData.CongregationLanguageUI.PrepareBread,
                ScheduleID = scheduleId,
                Positions = 1,
                Notes = string.Empty,
                Order = 13,
                Memorial = true
            },
            new Role
            {
                ID = congregationData.GenerateUniqueRoleId(),
                Name = congregationData.CongregationLanguageUI.PrepareWine,
                ScheduleID = scheduleId,
                Positions = 1,
                Notes = string.Empty,
                Order = 14,
                Memorial = true
            },
            new Role
            {
                ID = congregationData.GenerateUniqueRoleId(),
                Name = congregationData.CongregationLanguageUI.PrepareFlowers,
                ScheduleID = scheduleId,
                Positions = 1,
                Notes = string.Empty,
                Order = 15,
                Memorial = true
            },
            new Role
            {
                ID = congregationData.GenerateUniqueRoleId(),
                Name = congregationData.CongregationLanguageUI.Count,
                ScheduleID = scheduleId,
                Positions = 1,
                Notes = string.Empty,
                Order = 16,
                Memorial = true
            }
        };
    }
}

internal sealed class ScheduleDocumentExporter
{
    /// <summary>
    /// Supplies congregation name, language strings, date format, person labels and the ProgramUI
    /// used when reporting errors.
    /// </summary>
    private readonly CongregationDataViewModel congregationData;

    public ScheduleDocumentExporter(CongregationDataViewModel data)
    {
        congregationData = data;
    }

    /// <summary>
    /// Returns true after saving and false after any exception is reported. A format that is none
    /// of the four handled values saves nothing, but the document is still closed and true is
    /// returned.
    /// </summary>
    public bool ExportScheduleDocument(List<Person> people, string headerText, bool detailed, NameFormat nameFormat, string templatePath, string outputPath, ExportFormat format)
    {
        try
        {
            Document document = new Document();
            // The template must load before any placeholder replacement; a missing or unreadable
            // file goes straight to the catch block.
            document.LoadFromFile(templatePath);
            HelperMethods.ReplaceDocumentText(document, StringResolver.GetString(-280864497), congregationData.Congregation.Name);
            HelperMethods.ReplaceDocumentText(document, StringResolver.GetString(-280864461), congregationData.CongregationLanguageUI.CongregationResponsibilitiesByPerson);
            HelperMethods.ReplaceDocumentText(document, StringResolver.GetString(-280861201), headerText);
            // The printed stamp joins the language UI label, a resolved separator and the current
            // local time, formatted with the congregation's DateFormat setting.
            HelperMethods.ReplaceDocumentText(document, StringResolver.GetString(-280864661), congregationData.CongregationLanguageUI.Printed + StringResolver.GetString(-280913476) + DateTime.Now.ToString(congregationData.Settings.DateFormat));
            // All person text goes into the first paragraph of the first section, so the template
            // needs at least one section containing a paragraph, or indexing throws and the method
            // returns false.
            Paragraph lastParagraph = document.Sections[0].Paragraphs[0];
            // People are ordered by FullNameReverse with the default comparer; OrderBy is stable,
            // so equal names keep their input order.
            foreach (Person person in System.Linq.Enumerable.OrderBy(people, (Person p) => p.FullNameReverse))
            {
                // Only this label run is bold and 12 point; the responsibilities text appended
                // next keeps the paragraph's default character format.
                TextRange textRange = lastParagraph.AppendText(congregationData.GetPersonLabel(person.ID, nameFormat, false) + StringResolver.GetString(-280864037));
                textRange.CharacterFormat.Bold = true;
                textRange.CharacterFormat.FontSize = 12f;
                string responsibilities = AssignmentsViewModel.DescribeResponsibilities(congregationData, person, detailed, congregationData.CongregationLanguageUI);
                // Empty or whitespace-only descriptions get one resolved string appended, and
                // non-empty ones get the same string used after the label, so each person's entry
                // ends with a resolved suffix.
                if (string.IsNullOrWhiteSpace(responsibilities))
                {
                    responsibilities += StringResolver.GetString(-280765322);
                }
                else
                {
                    responsibilities += StringResolver.GetString(-280864037);
                }

                // Responsibilities are appended to the same paragraph as the label, so all people
                // share that single paragraph.
                textRange = lastParagraph.AppendText(responsibilities);
            }

            if (format == ExportFormat.Word)
            {
                document.SaveToFile(outputPath, FileFormat.Docx);
            }
            else if (format == ExportFormat.Pdf)
            {
                document.SaveToFile(outputPath, FileFormat.PDF);
            }
            else if (format == ExportFormat.Html)
            {
                document.SaveToFile(outputPath, FileFormat.Html);
            }
            else if (format == ExportFormat.Image)
            {
                // Only page index 0 is rendered to a bitmap and written as PNG, so any later pages
                // are not included in image output.
                System.Drawing.Image image = document.SaveToImages(0, Spire.Doc.Documents.ImageType.Bitmap);
                image.Save(outputPath, System.Drawing.Imaging.ImageFormat.Png);
            }

            document.Close();
            return true;
        }
        catch (Exception ex)
        {
            // The exception is passed to the shared reporter with the program UI, and callers see
            // only the false return.
            HelperMethods.ReportException(ex, congregationData.ProgramUI);
            return false;
        }
    }
}
