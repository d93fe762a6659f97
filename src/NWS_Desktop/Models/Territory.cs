/*
 * Observable, syncable model of one territory, saved to JSON under short property names, with
 * Timestamp, Deleted and ExpiryDate written even when they hold default values. Delete turns a
 * live record into a marked tombstone: it logs the number and category, stamps the caller's
 * timestamp, blanks the map, note and location fields and sets an expiry a fixed number of days
 * ahead. Most setters raise a change event only when the value differs. Properties marked
 * JsonIgnore, such as IsSelected, WorkingNotes and the import and send fields, exist only in
 * memory. GetHistory reads the current user's assignment list through the CurrentAppViewModel
 * singleton, so it needs CurrentUser to be set.
 */
using MicroMvvm;
using Newtonsoft.Json;
using NWS_Desktop.Helpers;
using NWS_Desktop.UI_Objects;
using NWS_Desktop.ViewModels;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace NWS_Desktop.Models
{
    public class Territory : ObservableObject, ISyncableEntity
    {
        private int id;
        public int ID
        {
            get { return id; }
            set { id = value; }
        }

        /// <summary>
        /// Include writes the value even at its default, 0 here, when serializer settings would
        /// otherwise skip default values, so a zero timestamp still appears in the output.
        /// </summary>
        private long timestamp;
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Include)]
        public long Timestamp
        {
            get { return timestamp; }
            set { timestamp = value; }
        }

        /// <summary>
        /// Also written when false, so a record that is not deleted states that explicitly.
        /// </summary>
        private bool deleted;
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Include)]
        public bool Deleted
        {
            get { return deleted; }
            set { deleted = value; }
        }

        /// <summary>
        /// Include keeps default-skipping settings from dropping it; its text form comes from
        /// NullableDateTimeConverter.
        /// </summary>
        private DateTime? expiryDate;
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Include)]
        [JsonConverter(typeof(NullableDateTimeConverter))]
        public DateTime? ExpiryDate
        {
            get { return expiryDate; }
            set
            {
                if (expiryDate != value)
                {
                    expiryDate = value;
                    RaisePropertyChanged(nameof(ExpiryDate));
                }
            }
        }

        /// <summary>
        /// Within this class only Delete fills DeleteLog, and it is stored under the name "log".
        /// </summary>
        private string deleteLog = string.Empty;
        [JsonProperty(PropertyName = "log")]
        public string DeleteLog
        {
            get { return deleteLog; }
            set { deleteLog = value; }
        }

        /// <summary>
        /// The caller supplies the timestamp; Delete does not read the clock for it, though the
        /// expiry below uses today's date.
        /// </summary>
        public void Delete(long timestamp)
        {
            Deleted = true;
            // The log is built before the number and category are zeroed, otherwise it would
            // record 0; Number 12, Suffix "A" and CategoryID 3 give "Deleted Number: 12 - A" and
            // "CategoryID: 3" on two lines.
            DeleteLog = "Deleted Number: " + DisplayNumber + "\r\n" + "CategoryID: " + CategoryID;

            Timestamp = timestamp;

            // A chained assignment sets the right-hand property first, so MapID, then CategoryID,
            // then Number, then AreaID become 0; all of them except MapID raise a change event if
            // the value was not already 0.
            CategoryID = MapID = 0;
            AreaID = Number = 0;
            // These text fields become empty strings, not null, including MapPolygon and GeoJson,
            // which otherwise start null; ID, Type, AllowSelfAssign and WorkingNotes are left as
            // they were.
            Suffix = CustomNotes1 = CustomNotes2 = NotesFromPublisher = Link1 = Link2 = MapFileName = MapDownloadURL = MapPolygon = GeoJson = string.Empty;
            CenterLatitude = CenterLongitude = 0;
            HistoricalLastCompleted = null;
            // The tombstone expires DATA_EXPIRY_DAYS_DELETED_DATA days after today, counted from
            // midnight, because DateTime.Today has no time part.
            ExpiryDate = DateTime.Today.AddDays(ProgramConstants.DATA_EXPIRY_DAYS_DELETED_DATA);
        }

        /// <summary>
        /// IsSelected carries JsonIgnore, and Delete leaves it unchanged.
        /// </summary>
        private bool isSelected;
        [JsonIgnore]
        public bool IsSelected
        {
            get { return isSelected; }
            set
            {
                if (isSelected != value)
                {
                    isSelected = value;
                    RaisePropertyChanged(nameof(IsSelected));
                }
            }
        }

        /// <summary>
        /// Number is stored under "p"; together with Suffix it forms DisplayNumber, which raises no
        /// change event of its own when either of them changes.
        /// </summary>
        private int number;
        [JsonProperty(PropertyName = "p")]
        public int Number
        {
            get { return number; }
            set
            {
                if (number != value)
                {
                    number = value;
                    RaisePropertyChanged(nameof(Number));
                }
            }
        }

        /// <summary>
        /// DefaultValue("") marks the empty string as this property's default, so settings that
        /// skip or populate default values treat "" as absent; the same holds for each string
        /// marked this way below.
        /// </summary>
        private string suffix = string.Empty;
        [DefaultValue("")]
        [JsonProperty(PropertyName = "q")]
        public string Suffix
        {
            get { return suffix; }
            set
            {
                if (suffix != value)
                {
                    suffix = value;
                    RaisePropertyChanged(nameof(Suffix));
                }
            }
        }

        /// <summary>
        /// Returns the Number and if available the Suffix.
        /// </summary>
        [JsonIgnore]
        public string DisplayNumber
        {
            get
            {
                // A suffix that is null, empty or only whitespace is dropped: 12 with suffix " "
                // shows "12", and with suffix "A" shows "12 - A".
                if (string.IsNullOrWhiteSpace(Suffix))
                    return Number.ToString();
                else
                    return Number.ToString() + " - " + Suffix;
            }
        }

        private UI_Objects.Enums.TerritoryTypes territoryType;
        [JsonProperty(PropertyName = "z")]
        public UI_Objects.Enums.TerritoryTypes Type
        {
            get { return territoryType; }
            set
            {
                if (territoryType != value)
                {
                    territoryType = value;
                    RaisePropertyChanged(nameof(Type));
                    // TypeIndex is a view of Type, so both are announced whenever Type changes.
                    RaisePropertyChanged(nameof(TypeIndex));
                }
            }
        }

        /// <summary>
        /// TypeIndex casts to and from the enum's int values; the setter takes any int, even one
        /// matching no TerritoryTypes member, and assigns only when it differs, so Type's setter
        /// raises both events.
        /// </summary>
        [JsonIgnore]
        public int TypeIndex
        {
            get { return (int)Type; }
            set
            {
                if ((int)Type != value)
                {
                    Type = (UI_Objects.Enums.TerritoryTypes)value;
                }
            }
        }

        /// <summary>
        /// AreaID and CategoryID are plain ints, and Delete sets both to 0.
        /// </summary>
        private int areaId;
        [JsonProperty(PropertyName = "b")]
        public int AreaID
        {
            get { return areaId; }
            set
            {
                if (areaId != value)
                {
                    areaId = value;
                    RaisePropertyChanged(nameof(AreaID));
                }
            }
        }

        private int categoryId;
        [JsonProperty(PropertyName = "n")]
        public int CategoryID
        {
            get { return categoryId; }
            set
            {
                if (categoryId != value)
                {
                    categoryId = value;
                    RaisePropertyChanged(nameof(CategoryID));
                }
            }
        }

        /// <summary>
        /// The three note fields are stored under "f", "l" and "m", and Delete empties all three.
        /// </summary>
        private string box1Text = string.Empty;
        [DefaultValue("")]
        [JsonProperty(PropertyName = "f")]
        public string CustomNotes1
        {
            get { return box1Text; }
            set
            {
                if (box1Text != value)
                {
                    box1Text = value;
                    RaisePropertyChanged(nameof(CustomNotes1));
                }
            }
        }

        private string box2Text = string.Empty;
        [DefaultValue("")]
        [JsonProperty(PropertyName = "l")]
        public string CustomNotes2
        {
            get { return box2Text; }
            set
            {
                if (box2Text != value)
                {
                    box2Text = value;
                    RaisePropertyChanged(nameof(CustomNotes2));
                }
            }
        }

        private string box3Text = string.Empty;
        [DefaultValue("")]
        [JsonProperty(PropertyName = "m")]
        public string NotesFromPublisher
        {
            get { return box3Text; }
            set
            {
                if (box3Text != value)
                {
                    box3Text = value;
                    RaisePropertyChanged(nameof(NotesFromPublisher));
                }
            }
        }

        private string workingNotes = string.Empty;
        // Read and cleared by the other version's territory screen on check-in; not stored.
        [JsonIgnore]
        public string WorkingNotes
        {
            get { return workingNotes; }
            set
            {
                if (workingNotes != value)
                {
                    workingNotes = value;
                    RaisePropertyChanged(nameof(WorkingNotes));
                }
            }
        }

        private string link1Text = string.Empty;
        [DefaultValue("")]
        [JsonProperty(PropertyName = "i")]
        public string Link1
        {
            get { return link1Text; }
            set
            {
                if (link1Text != value)
                {
                    link1Text = value;
                    RaisePropertyChanged(nameof(Link1));
                }
            }
        }

        private string link2Text = string.Empty;
        [DefaultValue("")]
        [JsonProperty(PropertyName = "s")]
        public string Link2
        {
            get { return link2Text; }
            set
            {
                if (link2Text != value)
                {
                    link2Text = value;
                    RaisePropertyChanged(nameof(Link2));
                }
            }
        }

        /// <summary>
        /// MapID has a plain setter and raises no change event, unlike the map fields around it.
        /// </summary>
        private int mapId;
        [JsonProperty(PropertyName = "mID")]
        public int MapID
        {
            get { return mapId; }
            set { mapId = value; }
        }

        private string mapFileName = string.Empty;
        [DefaultValue("")]
        [JsonProperty(PropertyName = "g")]
        public string MapFileName
        {
            get { return mapFileName; }
            set
            {
                if (mapFileName != value)
                {
                    mapFileName = value;
                    RaisePropertyChanged(nameof(MapFileName));
                }
            }
        }

        private string mapDownloadURL = string.Empty;
        [DefaultValue("")]
        [JsonProperty(PropertyName = "h")]
        public string MapDownloadURL
        {
            get { return mapDownloadURL; }
            set
            {
                if (mapDownloadURL != value)
                {
                    mapDownloadURL = value;
                    RaisePropertyChanged(nameof(MapDownloadURL));
                }
            }
        }

        /// <summary>
        /// MapPolygon has no initializer, so it starts null even though its DefaultValue is "";
        /// GeoJson below starts null in the same way.
        /// </summary>
        private string mapPolygon;
        [DefaultValue("")]
        [JsonProperty(PropertyName = "t")]
        public string MapPolygon
        {
            get { return mapPolygon; }
            set
            {
                if (mapPolygon != value)
                {
                    mapPolygon = value;
                    RaisePropertyChanged(nameof(MapPolygon));
                }
            }
        }

        private string geoJson;
        [DefaultValue("")]
        [JsonProperty(PropertyName = "u")]
        public string GeoJson
        {
            get { return geoJson; }
            set
            {
                if (geoJson != value)
                {
                    geoJson = value;
                    RaisePropertyChanged(nameof(GeoJson));
                }
            }
        }

        /// <summary>
        /// The center coordinates start at 0, and Delete puts them back to 0.
        /// </summary>
        private double centerLatitude;
        [JsonProperty(PropertyName = "v")]
        public double CenterLatitude
        {
            get { return centerLatitude; }
            set
            {
                if (centerLatitude != value)
                {
                    centerLatitude = value;
                    RaisePropertyChanged(nameof(CenterLatitude));
                }
            }
        }

        private double centerLongitude;
        [JsonProperty(PropertyName = "w")]
        public double CenterLongitude
        {
            get { return centerLongitude; }
            set
            {
                if (centerLongitude != value)
                {
                    centerLongitude = value;
                    RaisePropertyChanged(nameof(CenterLongitude));
                }
            }
        }

        private bool allowSelfAssign;
        [JsonProperty(PropertyName = "ad")]
        public bool AllowSelfAssign
        {
            get { return allowSelfAssign; }
            set
            {
                if (allowSelfAssign != value)
                {
                    allowSelfAssign = value;
                    RaisePropertyChanged(nameof(AllowSelfAssign));
                }
            }
        }

        /// <summary>
        /// Written through NullableDateTimeConverter under "af"; Delete clears it to null.
        /// </summary>
        private DateTime? tempHistoricalLastCompleted;
        [JsonProperty(PropertyName = "af")]
        [JsonConverter(typeof(NullableDateTimeConverter))]
        public DateTime? HistoricalLastCompleted
        {
            get { return tempHistoricalLastCompleted; }
            set
            {
                if (tempHistoricalLastCompleted != value)
                {
                    tempHistoricalLastCompleted = value;
                    RaisePropertyChanged(nameof(HistoricalLastCompleted));
                }
            }
        }

        /// <summary>
        /// AppImportID, AppImportPreview and SendToApp carry JsonIgnore and have plain setters, so
        /// they exist only in memory and setting them notifies nothing.
        /// </summary>
        private string appImportID;
        [JsonIgnore]
        public string AppImportID
        {
            get { return appImportID; }
            set { appImportID = value; }
        }

        private string appImportPreview;
        [JsonIgnore]
        public string AppImportPreview
        {
            get { return appImportPreview; }
            set { appImportPreview = value; }
        }

        private bool sendToApp;
        [JsonIgnore]
        public bool SendToApp
        {
            get { return sendToApp; }
            set { sendToApp = value; }
        }

        /// <summary>
        /// The territory's assignments, most recent first: each with its notes and the date it was
        /// completed (or, while still out, assigned).
        /// </summary>
        public List<(string Description, DateTime Real)> GetHistory()
        {
            // Assignments are matched on TerritoryID; null notes become "", and an assignment with
            // neither a completion nor an assignment date gets DateTime.MinValue, which sorts it
            // last. Equal dates keep their order from the source list because OrderByDescending is
            // stable.
            return CurrentAppViewModel.Instance.CurrentUser.TerritoryAssignmentsList.Where(a => a.TerritoryID == ID)
                .Select(a => (a.NotesForTerritoryServant ?? string.Empty, a.DateCompleted ?? a.DateAssigned ?? DateTime.MinValue))
                .OrderByDescending(h => h.Item2).ToList();
        }
    }
}
