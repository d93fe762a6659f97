using System;
using System.Linq;
using MicroMvvm;
using System.ComponentModel;

namespace NWS_Desktop.Models
{
    /// <summary>
    /// A category shown with a colour on the map, identified to users by DisplayName.
    /// </summary>
    public class TerritoryCategory : ObservableObject, ISyncableEntity
    {
        // private instance variables

        private int id = 0;
        private long timestamp = 0;
        private bool deleted = false;
        private DateTime? expiryDate = null;

        /// <summary>
        /// Brush conversion runs on every Color get, so one converter is kept per instance.
        /// </summary>
        [NonSerialized]
        private readonly System.Windows.Media.BrushConverter brushConverter = new System.Windows.Media.BrushConverter();

        private string deleteLog = string.Empty;

        private string name = string.Empty;
        private string code = string.Empty;
        /// <summary>
        /// Defaults to opaque black, the same colour Color falls back to for a blank string.
        /// </summary>
        private string colorString = "#000000";

        // default constructor
        public TerritoryCategory() { }


        // Properties

        // The database ID for the category
        [Newtonsoft.Json.JsonProperty(DefaultValueHandling = Newtonsoft.Json.DefaultValueHandling.Include)]
        public int ID
        {
            get { return id; }
            set
            {
                id = value;
            }
        }

        // Timestamp to track when an item has been updated
        [Newtonsoft.Json.JsonProperty(DefaultValueHandling = Newtonsoft.Json.DefaultValueHandling.Include)]
        public long Timestamp
        {
            get { return timestamp; }
            set
            {
                timestamp = value;
            }
        }

        // Boolean flag for a deleted record
        [Newtonsoft.Json.JsonProperty(DefaultValueHandling = Newtonsoft.Json.DefaultValueHandling.Include)]
        public bool Deleted
        {
            get { return deleted; }
            set
            {
                deleted = value;
            }
        }

        // Date value when the deleted record is permanently removed from the database
        [Newtonsoft.Json.JsonProperty(DefaultValueHandling = Newtonsoft.Json.DefaultValueHandling.Include)]
        [Newtonsoft.Json.JsonConverter(typeof(NullableDateTimeConverter))]
        public DateTime? ExpiryDate
        {
            get { return expiryDate; }
            set
            {
                if (expiryDate != value)
                {
                    expiryDate = value;
                    RaisePropertyChanged("ExpiryDate");
                }
            }
        }
        [Newtonsoft.Json.JsonProperty(PropertyName = "log")]
        public string DeleteLog
        {
            get { return deleteLog; }
            set { deleteLog = value; }
        }

        // Method to mark an item as deleted
        public void Delete(long timestamp)
        {
            Deleted = true;
            // The name is copied into the log before Name is cleared two lines below; reversing
            // the order would log an empty string.
            DeleteLog = Name;
            Timestamp = timestamp;

            // Clearing Name and Code also raises DisplayName, so bound views show an empty label
            // after deletion.
            Code = ColorString = Name = string.Empty;

            ExpiryDate = DateTime.Today.AddDays(UI_Objects.ProgramConstants.DATA_EXPIRY_DAYS_DELETED_DATA);
        }

        // Category title
        [DefaultValue("")]
        [Newtonsoft.Json.JsonProperty(PropertyName = "a")]
        public string Name
        {
            get { return name; }
            set
            {
                if (name != value)
                {
                    name = value;
                    RaisePropertyChanged("Name");
                    // DisplayName is computed, so both Name and Code must raise it or the combined
                    // text goes stale.
                    RaisePropertyChanged("DisplayName");
                }
            }
        }

        // Category code (usually an acroynm of the category title)
        [DefaultValue("")]
        [Newtonsoft.Json.JsonProperty(PropertyName = "b")]
        public string Code
        {
            get { return code; }
            set
            {
                if (code != value)
                {
                    code = value;
                    RaisePropertyChanged("Code");
                    RaisePropertyChanged("DisplayName");
                }
            }
        }

        // A color string which can be used by the UI to display the category distinctly on a map
        // Color can optionally be solid, or partial-transparency
        [Newtonsoft.Json.JsonProperty(PropertyName = "c")]
        public string ColorString
        {
            get { return colorString; }
            set
            {
                if (colorString != value)
                {
                    colorString = value;
                    RaisePropertyChanged("ColorString");
                }
            }
        }

        [Newtonsoft.Json.JsonIgnore]
        public bool SendToApp { get; set; } = false;


        /// <summary>
        /// Reads parse ColorString on every call; a non-blank string that is not a valid colour
        /// makes ConvertFrom throw.
        /// </summary>
        [Newtonsoft.Json.JsonIgnore]
        public System.Windows.Media.Brush Color
        {
            get
            {
                // A deleted category has an empty ColorString, which this turns into black instead
                // of a conversion error.
                if (string.IsNullOrWhiteSpace(ColorString))
                {
                    return System.Windows.Media.Brushes.Black;
                }

                return (System.Windows.Media.Brush)brushConverter.ConvertFrom(ColorString);
            }
            set
            {
                // Comparing the converted string means setting an equal brush raises nothing;
                // ColorString raises its own notification and Color is raised after it.
                if (ColorString != brushConverter.ConvertToString(value))
                {
                    ColorString = brushConverter.ConvertToString(value);
                    RaisePropertyChanged("Color");
                }
            }
        }

        // A combined text string made by combining the code and title
        [Newtonsoft.Json.JsonIgnore]
        public string DisplayName
        {
            // For example Code "BUS" and Name "Business" give "BUS: Business"; whitespace-only
            // parts count as missing.
            get
            {
                // if there is both a code and title (normal case)
                if (!string.IsNullOrWhiteSpace(Code) && !string.IsNullOrWhiteSpace(Name))
                {
                    return Code + ": " + Name;
                }
                // if the title is missing (rare) use the code as the display name
                else if (!string.IsNullOrWhiteSpace(Code))
                {
                    return Code;
                }
                // if the code is missing (rare) use the title as the display name
                else if (!string.IsNullOrWhiteSpace(Name))
                {
                    return Name;
                }
                else
                {
                    return string.Empty;
                }
            }
        }
    }
}
