/*
 * Records a span of days when a person is away, as an observable, syncable entity. Setting ToDate
 * recomputes ExpiryDate, while setting FromDate does not. The person id is stored in JSON only
 * under key "a", through a private converter property. That property accepts integer, long or
 * string forms and notes when a non-integer form had to be converted. Delete logs the period and
 * then blanks it, in that order, so the log keeps the values.
 */
using MicroMvvm;
using Newtonsoft.Json;
using NWS_Desktop.UI_Objects;
using System;
using System.Linq;

namespace NWS_Desktop.Models
{
    public class AwayPeriod : ObservableObject, ISyncableEntity
    {
        public AwayPeriod() { }

        #region Firestore Properties
        private int id;
        public int ID { get => id; set => id = value; }

        private long timestamp;
        /// <summary>
        /// Include makes Json.NET write the value even when it is the default; Deleted and
        /// ExpiryDate are handled the same way.
        /// </summary>
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Include)]
        public long Timestamp { get => timestamp; set => timestamp = value; }

        private bool deleted = false;
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Include)]
        public bool Deleted { get => deleted; set => deleted = value; }

        private DateTime? expiryDate;
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Include), JsonConverter(typeof(NullableDateTimeConverter))]
        public DateTime? ExpiryDate
        {
            get { return expiryDate; }
            set {
                if (value != expiryDate)
                {
                    expiryDate = value;
                    RaisePropertyChanged("ExpiryDate");
                }
            }
        }

        private string deleteLog = string.Empty;
        [JsonProperty(PropertyName = "log")]
        public string DeleteLog { get => deleteLog; set => deleteLog = value; }

        /// <summary>
        /// The log is built before the person and dates are cleared, because once cleared they
        /// could no longer be recorded. The StringResolver text is followed by the person id and
        /// both dates in MM-dd-yyyy form.
        /// </summary>
        public void Delete(long timestamp)
        {
            Deleted = true;
            DeleteLog = StringResolver.GetString(-280998315) + PersonID.ToString() + ", " + FromDate.ToString("MM-dd-yyyy") + ", " + ToDate.ToString("MM-dd-yyyy");
            Timestamp = timestamp;

            // ToDate is assigned first and calls SetExpiryDate, but Deleted is already true at
            // this point, so the explicit expiry set below is the one that remains.
            FromDate = ToDate = DateTime.MinValue;
            PersonID = 0;
            ExpiryDate = DateTime.Today.AddDays(ProgramConstants.DATA_EXPIRY_DAYS_DELETED_DATA);
        }

        /// <summary>
        /// Only live records get an expiry here, counted from ToDate by
        /// DATA_EXPIRY_DAYS_AWAY_PERIOD. A deleted record keeps the expiry that Delete gave it.
        /// </summary>
        public void SetExpiryDate()
        {
            if (!Deleted)
            {
                ExpiryDate = ToDate.AddDays(ProgramConstants.DATA_EXPIRY_DAYS_AWAY_PERIOD);
            }
        }

        /// <summary>
        /// Json.NET reads and writes this private property because it carries JsonProperty.
        /// PersonID itself is JsonIgnore, so key "a" is the only JSON form of the person id.
        /// </summary>
        [JsonProperty(PropertyName = "a", DefaultValueHandling = DefaultValueHandling.Include)]
        private object LegacyPersonIDConverter
        {
            get { return PersonID; }
            set { PersonID = ConvertPersonIDLegacyToInt(value); }
        }
        /// <summary>
        /// Json.NET hands an integer number over as a long, so the long branch covers ordinary
        /// numeric input. Any other form, such as a string, goes through digit extraction and sets
        /// WasLegacyPersonIDConverted. The flag is cleared first, so it only ever describes the
        /// most recent read.
        /// </summary>
        int ConvertPersonIDLegacyToInt(object value)
        {
            WasLegacyPersonIDConverted = false;
            // Null has no value.
            if (value == null)
                return 0;

            if (value is int intValue)
                return intValue;

            if (value is long longValue)
                return (int)longValue;

            WasLegacyPersonIDConverted = true;
            return ConvertToInt32(value);
        }
        /// <summary>
        /// Keeps only the digits of the value's text; a value with no digits gives 0. For example,
        /// "P0042" becomes "0042", and Int32.Parse turns that into 42.
        /// </summary>
        static int ConvertToInt32(object value)
        {
            // Null has no value.
            if (value == null)
                return 0;

            string stringValue = value.ToString();

            // Null or empty string have no value.
            if (string.IsNullOrWhiteSpace(stringValue))
                return 0;

            System.Text.StringBuilder builder = new System.Text.StringBuilder();
            builder.Append(new string(stringValue.Where(c => Char.IsDigit(c)).ToArray()));

            if (string.IsNullOrWhiteSpace(builder.ToString()))
                return 0;

            return removeLeadingZeros(builder.ToString());
        }
        /// <summary>
        /// Keeps the last nine digits so that Int32.Parse cannot overflow, since nine digits are at
        /// most 999,999,999.
        /// </summary>
        static int removeLeadingZeros(string strint)
        {
            if (strint.Length > 9)
            {
                strint = strint.Substring(strint.Length - 9, 9);
            }
            return Int32.Parse(strint);
        }

        private int personID = 0;
        [JsonIgnore]
        public int PersonID
        {
            get { return personID; }
            set {
                if (personID != value)
                {
                    personID = value;
                    RaisePropertyChanged("PersonID");
                }
            }
        }

        private bool wasLegacyPersonIDConverted = false;
        [JsonIgnore]
        public bool WasLegacyPersonIDConverted { get => wasLegacyPersonIDConverted; private set => wasLegacyPersonIDConverted = value; }

        private DateTime fromDate;
        [JsonProperty(PropertyName = "b"), JsonConverter(typeof(DateOnlyJsonConverter2))]
        public DateTime FromDate
        {
            get { return fromDate; }
            set {
                if (fromDate != value)
                {
                    fromDate = value;
                    RaisePropertyChanged("FromDate");
                }
            }
        }

        private DateTime toDate;
        [JsonProperty(PropertyName = "c"), JsonConverter(typeof(DateOnlyJsonConverter2))]
        public DateTime ToDate
        {
            get { return toDate; }
            set {
                if (toDate != value)
                {
                    toDate = value;
                    RaisePropertyChanged("ToDate");
                    // A change of end date moves the expiry; a change of FromDate has no effect on
                    // it.
                    SetExpiryDate();
                }
            }
        }
        #endregion

        private bool sendToApp = false;
        [JsonIgnore]
        public bool SendToApp { get => sendToApp; set => sendToApp = value; }

        private string appImportID;
        [JsonIgnore]
        public string AppImportID { get => appImportID; set => appImportID = value; }

        private bool applyToAllFamilyMembers;
        /// <summary>
        /// Key "d" is still read from incoming JSON, but ShouldSerializeApplyToAllFamilyMembers
        /// returns false, so Json.NET never writes it despite the Include setting.
        /// </summary>
        [JsonProperty(PropertyName = "d", DefaultValueHandling = DefaultValueHandling.Include)]
        public bool ApplyToAllFamilyMembers
        {
            get => applyToAllFamilyMembers;
            set => applyToAllFamilyMembers = value;
        }
        public bool ShouldSerializeApplyToAllFamilyMembers()
        {
            return false;
        }
    }
}
