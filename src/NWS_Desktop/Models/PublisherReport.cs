/*
 * Represents one person's report for one month as an observable object that WPF views can bind to
 * and that serializes to JSON under short property names. The record's ID is never stored; it is
 * always computed from the month and the person. When two copies with the same ID meet during a
 * sync, ShouldReplaceDuplicate walks ordered rules to pick one: deletion state, then content, then
 * SharedInMinistry, then remarks, then timestamp. Delete clears the content but keeps PersonID and
 * Date, so a deleted copy still has the same ID as a live copy and is resolved against it by those
 * same rules.
 */
using MicroMvvm;
using Newtonsoft.Json;
using NWS_Desktop.UI_Objects;
using System;
using System.ComponentModel;
using System.Globalization;
using System.Text;
using System.Windows;
using System.Windows.Input;

namespace NWS_Desktop.Models
{
    /// <summary>
    /// Property setters only raise change notifications when the value actually changes, so
    /// rebinding the same value causes no extra UI updates.
    /// </summary>
    public class PublisherReport : ObservableObject, ISyncableEntity
    {
        public PublisherReport()
        {

        }

        #region Serialization
        #region ID
        [JsonIgnore]
        public long ID
        {
            // Computed on every read, so it follows Date and PersonID and cannot go stale; March
            // 2024 with PersonID 42 gives "202403" + "42", which is 20240342.
            get { return GetPublisherReportID(Date, PersonID); }
            // Any value assigned here, including one read from JSON, is thrown away.
            set { } // I need this so that dgrid new row placeholder is not causing errors in DataGridLoadingRow event handler that uses FillColorHelper
        }
        #endregion

        #region ConvertJSON
        /// <summary>
        /// ID is JsonIgnore, so this private property is what writes the computed ID to JSON as
        /// "ID"; its empty setter means a deserialized report gets its ID from Date and PersonID
        /// instead.
        /// </summary>
        [JsonProperty(PropertyName = "ID")]
        private object ConvertID
        {
            get { return ID; } set { }
        }
        #endregion
        #endregion

        public static long GetPublisherReportID(DateTime date, int personID)
        {
            // An unset date or a non-positive person gives 0, so an incomplete row never produces
            // an ID built from year 0001.
            if (date == DateTime.MinValue || personID <= 0)
            {
                return 0;
            }

            // The month part always has six digits and an int has at most ten, so the string has
            // at most 16 digits and cannot overflow Int64.Parse.
            return Int64.Parse(date.ToString("yyyyMM", CultureInfo.InvariantCulture) + personID.ToString(CultureInfo.InvariantCulture), CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Returns true when incomingReport should replace existingReport. The rules are checked in
        /// order and the first one that differs decides; both logs are optional and only record the
        /// reasoning.
        /// </summary>
        public static bool ShouldReplaceDuplicate(PublisherReport existingReport, PublisherReport incomingReport, StringBuilder decisionLog = null, StringBuilder maintenanceLog = null)
        {
            if (existingReport == null)
            {
                maintenanceLog?.AppendLine("KEPT existing report: existing report is null, incoming report is not null");
                decisionLog?.AppendLine("DECISION: Keep incoming report (existing is null)");
                // If both reports are null, the result is false.
                return incomingReport != null;
            }
            if (incomingReport == null)
            {
                maintenanceLog?.AppendLine("KEPT existing report: existing report is null, incoming report is not null");
                decisionLog?.AppendLine("DECISION: Keep existing report (incoming is null)");
                return false;
            }

            decisionLog?.AppendLine($"Existing: ID={existingReport.ID}, PersonID={existingReport.PersonID}, Timestamp={existingReport.Timestamp}, Deleted={existingReport.Deleted}, " +
                $"Incoming: ID={incomingReport.ID}, PersonID={incomingReport.PersonID}, Timestamp={incomingReport.Timestamp}, Deleted={incomingReport.Deleted} report");


            // Handle deletion status
            if (existingReport.Deleted != incomingReport.Deleted)
            {
                // A live report always beats a deleted one, whatever their timestamps.
                maintenanceLog?.AppendLine("DECISION BASED ON DELETED: One of data is deleted. Keeping non-deleted report.");
                decisionLog?.AppendLine($"DECISION: {(incomingReport.Deleted ? "Keep existing" : "Keep incoming")} report");
                // If one is deleted, pick the non-deleted
                return !incomingReport.Deleted;
            }

            // If both are deleted, pick the one with more recent timestamp
            if (existingReport.Deleted && incomingReport.Deleted)
            {
                // When both are deleted, the higher Timestamp wins and a tie keeps the existing
                // report.
                if (incomingReport.Timestamp != existingReport.Timestamp)
                {
                    maintenanceLog?.AppendLine("DECISION BASED ON TIME: Both are deleted, keeping reecent data.");
                    decisionLog?.AppendLine($"DECISION: {(incomingReport.Timestamp > existingReport.Timestamp ? "Keep incoming" : "Keep existing")} report");
                    return incomingReport.Timestamp > existingReport.Timestamp;
                }
                else
                {
                    maintenanceLog?.AppendLine("KEPT existing report: Both reports are deleted and have same timestamps");
                    decisionLog?.AppendLine("DECISION: Keep existing (both deleted with same timestamp)");
                    return false;
                }
            }

            // Compare hours/credit data for non-deleted reports
            bool existingHasData = existingReport.SharedInMinistry ||
                                 (existingReport.Hours ?? 0) > 0 ||
                                 (existingReport.Credit ?? 0) > 0 ||
                                 (existingReport.BibleStudies ?? 0) > 0 ||
                                 existingReport.AP;

            // Null Hours, Credit or BibleStudies count as 0, so a report with Hours 0.5 has data
            // but one with Hours 0 and nothing else ticked does not.
            bool incomingHasData = incomingReport.SharedInMinistry ||
                                 (incomingReport.Hours ?? 0) > 0 ||
                                 (incomingReport.Credit ?? 0) > 0 ||
                                 (incomingReport.BibleStudies ?? 0) > 0 ||
                                 incomingReport.AP;

            // A remark made only of whitespace counts as no remark.
            bool existingHasRemarks = !String.IsNullOrWhiteSpace(existingReport.Remarks);
            bool incomingHasRemarks = !String.IsNullOrWhiteSpace(incomingReport.Remarks);

            decisionLog?.AppendLine($"Data check: Existing(hasData={existingHasData}, remarks={existingHasRemarks}, hasContent={!existingHasData && !existingHasRemarks}), Incoming(hasData={incomingHasData}, remarks={incomingHasRemarks}, hasContent={!incomingHasData && !incomingHasRemarks})");

            // If one has data, and other doesn't, pick the one with data
            if ((existingHasData || existingHasRemarks) != (incomingHasData || incomingHasRemarks))
            {
                // A report that has data or remarks beats an empty one; for example, an existing
                // report with only a remark is kept over a blank incoming one.
                maintenanceLog?.AppendLine("DECISION BASED ON DATA: One of data is clear.");
                decisionLog?.AppendLine($"DECISION: {(incomingHasData || incomingHasRemarks ? "Keep incoming" : "Keep existing")} report");
                return incomingHasData || incomingHasRemarks;
            }

            // If both have data, the one with SharedInMinistry checked wins
            if (existingReport.SharedInMinistry != incomingReport.SharedInMinistry)
            {
                // This rule is reached only when both reports have content, and the one with
                // SharedInMinistry ticked wins.
                maintenanceLog?.AppendLine("KEPT existing report: Default report has sharedInMinistry checkmarked but the old report was not.");
                decisionLog?.AppendLine($"DECISION: (existing={existingReport.SharedInMinistry}, incoming={incomingReport.SharedInMinistry}) {(incomingReport.SharedInMinistry ? "Keep incoming" : "Keep existing")} report");
                return incomingReport.SharedInMinistry;
            }

            // Still reached only when both have content and agree on SharedInMinistry; the copy
            // that has remarks wins.
            if (existingHasRemarks != incomingHasRemarks)
            {
                maintenanceLog?.AppendLine("DECISION BASED ON REMARKS: Both have remarks but one is cleared out.");
                decisionLog?.AppendLine($"DECISION: {(incomingHasRemarks ? "Keep incoming" : "Keep existing")} report");
                return incomingHasRemarks;
            }

            // Fallback rule: the strictly newer Timestamp wins, so equal timestamps keep the
            // existing report.
            maintenanceLog?.AppendLine(existingReport.Timestamp == incomingReport.Timestamp ? "KEPT existing report: Both reports have identical content" : "IMPORTED new report: Both reports have differing remarks");
            decisionLog?.AppendLine($"DECISION BASED ON TIME: {(incomingReport.Timestamp > existingReport.Timestamp ? "Keep incoming" : "Keep existing")} report");
            return incomingReport.Timestamp > existingReport.Timestamp;
        }

        #region Server properties
        /// <summary>
        /// Include makes a zero Timestamp and a false Deleted appear in the JSON instead of being
        /// omitted as defaults.
        /// </summary>
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Include)]
        public long Timestamp { get; set; }
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Include)]
        public bool Deleted { get; set; }
        /// <summary>
        /// Written even when null; it is set by Delete so that deleted data has an end date.
        /// </summary>
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Include)]
        [JsonConverter(typeof(NullableDateTimeConverter))]
        public DateTime? ExpiryDate
        {
            get => _expiryDate;
            set
            {
                if (_expiryDate != value)
                {
                    _expiryDate = value;
                    RaisePropertyChanged("ExpiryDate");
                }
            }
        } private DateTime? _expiryDate;

        /// <summary>
        /// Serialized as "log" and, unlike most properties here, raises no change notification.
        /// </summary>
        [JsonProperty(PropertyName = "log")]
        public string DeleteLog { get => deleteLog; set => deleteLog = value; } private string deleteLog = String.Empty;

        /// <summary>
        /// When Deleted is set to true and saved to Firebase, the report will be considered as deleted everywhere. Provide a timestamp to delete it. 
        /// </summary>
        public void Delete(long timestamp)
        {
            // Deleted becomes true before the content is cleared, so ShouldReplaceDuplicate treats
            // this copy as deleted and compares it only by deletion state and Timestamp.
            Deleted = true;
            // Built from PersonID and Date, which Delete leaves unchanged, so the text still names
            // the right report; the month format uses the current culture.
            DeleteLog = $"Deleted report of personID: {PersonID}, date: {Date.ToString("MM/yyyy")}";
            // Callers supply the timestamp; comparing it is how two deleted copies are resolved.
            Timestamp = timestamp; // for syncing between apps, compare finished timestamps to determine the actual finished report in the event a conflict occurs in duplicate (new ID) reports from both apps.
            AP = Late = SharedInMinistry = false;
            Hours = null;
            Credit = BibleStudies = null;
            Remarks = String.Empty;
            // Set to DateTime.MinValue rather than null, unlike SetLateTickedDateExecute when Late
            // is off.
            LateTickedDate = DateTime.MinValue;
            // Counted from today's date, not from the given timestamp.
            ExpiryDate = DateTime.Today.AddDays(ProgramConstants.DATA_EXPIRY_DAYS_DELETED_DATA);
        }
        #endregion
        #region Local Properties
        /// <summary>
        /// Also raises "ID", because ID is computed from this value.
        /// </summary>
        [JsonProperty(PropertyName = "a")]
        public int PersonID { get => personID; set { if (personID != value) { personID = value; RaisePropertyChanged("PersonID"); RaisePropertyChanged("ID"); } } } int personID;

        /// <summary>
        /// Represents a date; always ensure that date.day == 1.
        /// </summary>
        [JsonProperty(PropertyName = "c")]
        [JsonConverter(typeof(DateOnlyJsonConverter2))]
        public DateTime Date { get => date; set { if (date != value) { date = value; RaisePropertyChanged("Date"); RaisePropertyChanged("DateShort"); RaisePropertyChanged("ID"); } } } DateTime date;
        /// <summary>
        /// Date in the format MM/yyyy
        /// </summary>
        [JsonIgnore]
        public string DateShort => Date.ToString("MM/yyyy", CultureInfo.InvariantCulture);


        #region Ministry Credits
        /// <summary>
        /// Short JSON names keep the payload small; these names must match those used by the other
        /// apps that read the same data.
        /// </summary>
        [JsonProperty(PropertyName = "n")]
        public bool SharedInMinistry { get => sharedInMinistry; set { if (sharedInMinistry != value) { sharedInMinistry = value; RaisePropertyChanged("SharedInMinistry"); } } } bool sharedInMinistry;
        [JsonProperty(PropertyName = "f")]
        public float? Hours { get => hours; set { if (hours != value) { hours = value; RaisePropertyChanged("Hours"); } } } float? hours;
        [JsonProperty(PropertyName = "h")]
        public int? BibleStudies { get => bibleStudies; set { if (bibleStudies != value) { bibleStudies = value; RaisePropertyChanged("BibleStudies"); } } } int? bibleStudies;
        [JsonProperty(PropertyName = "i")]
        public int? Credit { get => credit; set { if (credit != value) { credit = value; RaisePropertyChanged("Credit"); } } } int? credit;
        [JsonProperty(PropertyName = "j")]
        public bool AP { get => aux; set { if (aux != value) { aux = value; RaisePropertyChanged("AP"); } } } bool aux;
        // Counts of the report as numbers (0 when not reported), for file exports.
        [JsonIgnore]
        public int TimeInMinutes => (int)Math.Round((Hours ?? 0) * 60);
        [JsonIgnore]
        public int IWT_Studies => BibleStudies ?? 0;
        [JsonIgnore]
        public int HoursCredited => Credit ?? 0;
        #endregion
        #region Local settings
        /// <summary>
        /// Late and LateTickedDate are kept in step only through the SetLateTickedDate command, not
        /// by this setter.
        /// </summary>
        [JsonProperty(PropertyName = "k")]
        public bool Late { get => late; set { if (late != value) { late = value; RaisePropertyChanged("Late"); } } } bool late;
        [JsonProperty(PropertyName = "l")]
        [JsonConverter(typeof(NullableDateTimeConverter))]
        public DateTime? LateTickedDate { get => lateTickedDate; set { if (lateTickedDate != value) { lateTickedDate = value; RaisePropertyChanged("LateTickedDate"); } } } DateTime? lateTickedDate;
        #endregion
        /// <summary>
        /// Marks the empty string as the default value for serializer settings that honour
        /// DefaultValueAttribute.
        /// </summary>
        [DefaultValue("")]
        [JsonProperty(PropertyName = "m")]
        public string Remarks { get => remarks; set { if (remarks != value) { remarks = value; RaisePropertyChanged("Remarks"); } } } string remarks = String.Empty;
        /// <summary>
        /// UI selection state only; it is never serialized.
        /// </summary>
        [JsonIgnore]
        public bool IsSelected { get => isSelected; set { if (isSelected != value) { isSelected = value; RaisePropertyChanged("IsSelected"); } } }
        bool isSelected;
        /// <summary>
        /// Not serialized, and it raises no change notification, so a view bound to it is not
        /// updated when it changes.
        /// </summary>
        [JsonIgnore]
        public bool SendToApp { get => sendToApp; set => sendToApp = value; }
        bool sendToApp;
        #endregion

        #region Commands
        /// <summary>
        /// Each read creates a new RelayCommand that calls SetLateTickedDateExecute.
        /// </summary>
        [JsonIgnore]
        public ICommand SetLateTickedDate => new RelayCommand(SetLateTickedDateExecute);
        public void SetLateTickedDateExecute()
        {
            // Reads Late as it is now, so the view must have updated Late before running the
            // command; ticking records the current local time and unticking clears it.
            if (Late)
            {
                LateTickedDate = DateTime.Now;
            }
            else
            {
                LateTickedDate = null;
            }
        }
        #endregion

        #region App interopability
        /// <summary>
        /// Null unless a caller sets it; it is not serialized, so it is lost on every JSON round
        /// trip.
        /// </summary>
        [JsonIgnore]
        public string AppImportID { get; set; } = null;
        #endregion
    }
}
