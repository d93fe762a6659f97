/*
 * Holds one map label tied to a territory number: its text, its position stored twice (meters in
 * the map's projection and WGS84 degrees), font size, rotation angle, and fill and outline
 * colours. Colours are kept as strings for JSON and exposed as WPF brushes through a per-instance
 * BrushConverter, and blank strings map to a black fill and a transparent outline. The content
 * setters call RaisePropertyChanged only on a real change, while ID, Timestamp, Deleted and
 * DeleteLog are plain stores. Delete writes a readable log line, resets the content to a blank
 * state and sets an expiry date.
 */
using System;
using System.Linq;
using MicroMvvm;
using NWS_Desktop.UI_Objects;

namespace NWS_Desktop.Models
{
    // A Territory Label is text that is displayed on a map
    public class TerritoryLabel : ObservableObject, ISyncableEntity
    {
        // private instance variables

        private int id = 0;
        /// <summary>
        /// Only changes when a caller sets it or Delete copies its argument in.
        /// </summary>
        private long timestamp = 0;
        private bool deleted = false;
        private DateTime? expiryDate = null;

        private string deleteLog = string.Empty;

        private int territoryId = 0;
        private string text = string.Empty;
        private double latitudeMeters = 0;
        private double longitudeMeters = 0;
        private double latitudeDegrees = 0;
        private double longitudeDegrees = 0;
        /// <summary>
        /// New labels start at 14, and Delete resets the size to 14 rather than 0.
        /// </summary>
        private int fontSize = 14;
        /// <summary>
        /// A six-digit hex string carries no alpha, so the fill starts opaque black. Delete clears
        /// it to empty, which the Color getter also reads as black.
        /// </summary>
        private string colorString = "#000000";
        /// <summary>
        /// The leading 00 is a zero alpha, so a new label's outline is invisible until it is
        /// changed.
        /// </summary>
        private string outlineColorString = "#00FFFFFF";
        private int angle = 0;
        /// <summary>
        /// Backing field for SendToApp. JsonIgnore on the property keeps it out of JSON.
        /// </summary>
        bool sendToApp = false;

        /// <summary>
        /// One converter per label, reused by the Color and OutlineColor getters and setters to
        /// parse and format colour strings.
        /// </summary>
        [NonSerialized] private readonly System.Windows.Media.BrushConverter brushConverter = new System.Windows.Media.BrushConverter();

        // Default Constructor
        public TerritoryLabel() { }

        // Properties

        // Label ID in the database
        public int ID
        {
            // Has no JsonProperty attribute, so it is serialized under the name ID, unlike the
            // short keys of the content properties.
            get { return id; }
            set
            {
                id = value;
            }
        }

        // Timestamp value to track when an item has been updated
        [Newtonsoft.Json.JsonProperty(DefaultValueHandling = Newtonsoft.Json.DefaultValueHandling.Include)]
        public long Timestamp
        {
            get { return timestamp; }
            set
            {
                timestamp = value;
            }
        }

        // A boolean flag for a deleted record
        [Newtonsoft.Json.JsonProperty(DefaultValueHandling = Newtonsoft.Json.DefaultValueHandling.Include)]
        public bool Deleted
        {
            get { return deleted; }
            set
            {
                deleted = value;
            }
        }

        // Optional date value when the deleted record can be permanently removed from the database
        [Newtonsoft.Json.JsonProperty(DefaultValueHandling = Newtonsoft.Json.DefaultValueHandling.Include)]
        [Newtonsoft.Json.JsonConverter(typeof(NullableDateTimeConverter))]
        public DateTime? ExpiryDate
        {
            get { return expiryDate; }
            set
            {
                // Lifted DateTime? comparison: null to null counts as equal, so no notification is
                // raised.
                if (expiryDate != value)
                {
                    expiryDate = value;
                    RaisePropertyChanged("ExpiryDate");
                }
            }
        }
        /// <summary>
        /// Written under the key log. Within this class, only Delete fills it.
        /// </summary>
        [Newtonsoft.Json.JsonProperty(PropertyName = "log")]
        public string DeleteLog
        {
            get { return deleteLog; }
            set { deleteLog = value; }
        }

        // Method to be called to mark an item as deleted
        public void Delete(long timestamp)
        {
            Deleted = true;
            // Built before TerritoryID and Text are cleared. For example, territory 12 with the
            // text Main St logs "Label in territory #12: Main St".
            DeleteLog = "Label in territory #" + TerritoryID.ToString() + ": " + Text;
            Timestamp = timestamp;

            TerritoryID = 0;
            Text = string.Empty;
            // The chained assignment runs innermost first: LatitudeMeters, then LongitudeMeters,
            // LatitudeDegrees and LongitudeDegrees all become 0. Each setter notifies only if its
            // value was nonzero.
            LongitudeDegrees = LatitudeDegrees = LongitudeMeters = LatitudeMeters = 0;
            // Goes back to the initial 14, matching a fresh label.
            FontSize = 14;
            Angle = 0;
            // Clears both strings to empty rather than to their initial values. The brush getters
            // then report a black fill and a transparent outline.
            OutlineColorString = ColorString = string.Empty;

            // Counts from today's local date, not from the timestamp argument.
            ExpiryDate = DateTime.Today.AddDays(UI_Objects.ProgramConstants.DATA_EXPIRY_DAYS_DELETED_DATA);
        }

        // Territory number
        [Newtonsoft.Json.JsonProperty(PropertyName = "a")]
        public int TerritoryID
        {
            get { return territoryId; }
            set
            {
                if (territoryId != value)
                {
                    territoryId = value;
                    RaisePropertyChanged("TerritoryID");
                }
            }
        }

        // Label content, which is displayed on the map
        [System.ComponentModel.DefaultValue("")]
        [Newtonsoft.Json.JsonProperty(PropertyName = "b")]
        public string Text
        {
            get { return text; }
            set
            {
                if (text != value)
                {
                    text = value;
                    RaisePropertyChanged("Text");
                }
            }
        }

        // Location Y (North-South) in reference to the map's CRS projection
        [Newtonsoft.Json.JsonProperty(PropertyName = "y")]
        public double LatitudeMeters
        {
            // The meter and degree positions are independent stores. Nothing in this class
            // converts one pair into the other or keeps them in step.
            get { return latitudeMeters; }
            set
            {
                if (latitudeMeters != value)
                {
                    latitudeMeters = value;
                    RaisePropertyChanged("LatitudeMeters");
                }
            }
        }

        // Longitude X (East-West) in reference to the map's CRS projection
        [Newtonsoft.Json.JsonProperty(PropertyName = "x")]
        public double LongitudeMeters
        {
            get { return longitudeMeters; }
            set
            {
                if (longitudeMeters != value)
                {
                    longitudeMeters = value;
                    RaisePropertyChanged("LongitudeMeters");
                }
            }
        }

        // Location Y (North-South) in reference to the WGS84 GPS coordinate system, in degrees
        [Newtonsoft.Json.JsonProperty(PropertyName = "yy")]
        public double LatitudeDegrees
        {
            get { return latitudeDegrees; }
            set
            {
                if (latitudeDegrees != value)
                {
                    latitudeDegrees = value;
                    RaisePropertyChanged("LatitudeDegrees");
                }
            }
        }

        // Location X (East-West) in reference to the WGS84 GPS coordinate system, in degrees
        [Newtonsoft.Json.JsonProperty(PropertyName = "xx")]
        public double LongitudeDegrees
        {
            get { return longitudeDegrees; }
            set
            {
                if (longitudeDegrees != value)
                {
                    longitudeDegrees = value;
                    RaisePropertyChanged("LongitudeDegrees");
                }
            }
        }

        // Font size (in points)
        [Newtonsoft.Json.JsonProperty(PropertyName = "c")]
        public int FontSize
        {
            get { return fontSize; }
            set
            {
                if (fontSize != value)
                {
                    fontSize = value;
                    RaisePropertyChanged("FontSize");
                }
            }
        }

        // Text color
        [System.ComponentModel.DefaultValue("#000000")]
        [Newtonsoft.Json.JsonProperty(PropertyName = "d")]
        public string ColorString
        {
            get { return colorString; }
            set
            {
                // Ordinal, case-sensitive comparison, so changing #ff0000 to #FF0000 counts as a
                // change and raises a notification.
                if (colorString != value)
                {
                    colorString = value;
                    RaisePropertyChanged("ColorString");
                }
            }
        }

        [Newtonsoft.Json.JsonIgnore]
        public System.Windows.Media.Brush Color
        {
            get
            {
                // A blank ColorString, such as the one Delete leaves, yields Black without being
                // parsed.
                if (string.IsNullOrWhiteSpace(ColorString))
                {
                    return System.Windows.Media.Brushes.Black;
                }

                // Parses the string on every read and casts the converter's object result to
                // Brush.
                return (System.Windows.Media.Brush)brushConverter.ConvertFrom(ColorString);
            }
            set
            {
                // Compares the formatted form of the incoming brush. A solid brush formats as
                // #AARRGGBB, so opaque black becomes #FF000000, which differs from the initial
                // #000000 and therefore does cause an update.
                if (ColorString != brushConverter.ConvertToString(value))
                {
                    // The ColorString setter announces only ColorString, so Color is raised
                    // separately here.
                    ColorString = brushConverter.ConvertToString(value);
                    RaisePropertyChanged("Color");
                }
            }
        }

        // Color for the outline of the text
        // 8 Character hexadecimal color string (the first two characters are for opacity) - #00FFFFFF
        [System.ComponentModel.DefaultValue("#00FFFFFF")]
        [Newtonsoft.Json.JsonProperty(PropertyName = "f")]
        public string OutlineColorString
        {
            get { return outlineColorString; }
            set
            {
                if (outlineColorString != value)
                {
                    outlineColorString = value;
                    RaisePropertyChanged("OutlineColorString");
                }
            }
        }

        [Newtonsoft.Json.JsonIgnore]
        public System.Windows.Media.Brush OutlineColor
        {
            get
            {
                if (string.IsNullOrWhiteSpace(OutlineColorString))
                {
                    // A blank outline string, such as the one Delete leaves, yields Transparent
                    // without being parsed.
                    return System.Windows.Media.Brushes.Transparent;
                }

                return (System.Windows.Media.Brush)brushConverter.ConvertFrom(OutlineColorString);
            }
            set
            {
                // Same formatted-string comparison as Color. Setting Transparent produces
                // #00FFFFFF, which matches the initial string and so changes nothing.
                if (OutlineColorString != brushConverter.ConvertToString(value))
                {
                    OutlineColorString = brushConverter.ConvertToString(value);
                    RaisePropertyChanged("OutlineColor");
                }
            }
        }

        // Angle (in degrees) for how the text should be rotated (0 for horizontal text)
        [Newtonsoft.Json.JsonProperty(PropertyName = "e")]
        public int Angle
        {
            get { return angle; }
            set
            {
                // No range is enforced, so values such as 370 or -10 are stored as given.
                if (angle != value)
                {
                    angle = value;
                    RaisePropertyChanged("Angle");
                }
            }
        }

        [Newtonsoft.Json.JsonIgnore]
        public bool SendToApp
        {
            get { return sendToApp; }
            set { sendToApp = value; }
        }
    }
}
