/*
 * Holds the records for people offering help and for hospitality requests, saved as JSON under
 * short property keys. HelpPerson extends ObservableObject so that bound views are told of
 * changes: most setters compare the old and new value and call RaisePropertyChanged only when it
 * differs. The identity fields PersonID, CongregationID and MeEmail have plain setters that raise
 * nothing. The derived properties ID, HasPhone, HasEmail and IsOfferingHelp are worked out on each
 * read and marked JsonIgnore, so they are never saved. HospitalityRequest is a plain data holder
 * with no change notification.
 */
using MicroMvvm;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;

namespace NWS_Desktop.Models
{
    /// <summary>
    /// A Helpful person, whether the local elder or someone visiting the town
    /// </summary>
    public class HelpPerson : ObservableObject
    {
        /// <summary>
        /// The setter raises no change notification, so views bound to PersonID or ID do not
        /// refresh when it is reassigned.
        /// </summary>
        private int _personID;
        /// <summary>
        /// PersonID combined with CongregationID gives a unique ID for each person
        /// </summary>
        [JsonProperty("pID")]
        public int PersonID { get { return _personID; } set { _personID = value; } }

        /// <summary>
        /// Joined with PersonID in ID. For example, "C12" and 5 give "C12-5". A null CongregationID
        /// gives "-5", because string concatenation treats null as empty.
        /// </summary>
        private string _congregationID; 
        /// <summary>
        /// CongregationID combined with PersonID gives a unique ID for each person
        /// </summary>
        [JsonProperty("cID")]
        public string CongregationID { get { return _congregationID; } set { _congregationID = value; } }

        /// <summary>
        /// PersonID combined with CongregationID gives a unique ID for each person
        /// </summary>
        [JsonIgnore]
        public string ID { get { return CongregationID + "-" + PersonID.ToString(); } }

        /// <summary>
        /// Like the ID fields, this has a plain setter with no notification.
        /// </summary>
        private string _meEmail;
        /// <summary>
        /// The email of the person we contacted when trying to reach this person.
        /// </summary>
        [JsonProperty("pE")]
        public string MeEmail { get { return _meEmail; } set { _meEmail = value; } }


        /// <summary>
        /// The field starts as an empty string, so Name reads as "" rather than null until it is
        /// set. The setter compares by string value, so assigning the same text again raises
        /// nothing.
        /// </summary>
        private string _name = string.Empty;
        [System.ComponentModel.DefaultValue("")]
        [JsonProperty("a")]
        public string Name
        {
            get { return _name; }
            set
            {
                if (_name != value)
                {
                    _name = value;
                    RaisePropertyChanged("Name");
                }
            }
        }

        private string _countryCode = string.Empty;
        [System.ComponentModel.DefaultValue("")]
        [JsonProperty("b")]
        public string CountryCode
        {
            get { return _countryCode; }
            set
            {
                if (_countryCode != value)
                {
                    _countryCode = value;
                    RaisePropertyChanged("CountryCode");
                }
            }
        }


        private string _regionCode = string.Empty;
        [System.ComponentModel.DefaultValue("")]
        [JsonProperty("bb")]
        public string RegionCode
        {
            get { return _regionCode; }
            set
            {
                if (_regionCode != value)
                {
                    _regionCode = value;
                    RaisePropertyChanged("RegionCode");
                }
            }
        }


        private string _city = string.Empty;
        [System.ComponentModel.DefaultValue("")]
        [JsonProperty("c")]
        public string City
        {
            get { return _city; }
            set
            {
                if (_city != value)
                {
                    _city = value;
                    RaisePropertyChanged("City");
                }
            }
        }


        /// <summary>
        /// The setter compares by reference. Adding or removing codes in the existing list raises
        /// no notification; only assigning a different list instance does.
        /// </summary>
        private List<string> _languageCodes = new List<string>();
        [JsonProperty("d")]
        public List<string> LanguageCodes
        {
            get { return _languageCodes; }
            set
            {
                if (!object.ReferenceEquals(_languageCodes, value))
                {
                    _languageCodes = value;
                    RaisePropertyChanged("LanguageCodes");
                }
            }
        }

        private string _phone = string.Empty;
        /// <summary>
        /// The local's phone, including local area code
        /// </summary>
        [System.ComponentModel.DefaultValue("")]
        [JsonProperty("e")]
        public string Phone
        {
            get { return _phone; }
            set
            {
                if (_phone != value)
                {
                    _phone = value;
                    RaisePropertyChanged("Phone");
                }
            }
        }
        /// <summary>
        /// Whitespace-only text counts as no phone. The value is worked out on each read, and the
        /// Phone setter raises only "Phone".
        /// </summary>
        [JsonIgnore]
        public bool HasPhone { get { return !string.IsNullOrWhiteSpace(this.Phone); } }


        private string _email = string.Empty;
        /// <summary>
        /// The local's email address
        /// </summary>
        [System.ComponentModel.DefaultValue("")]
        [JsonProperty("f")]
        public string Email
        {
            get { return _email; }
            set
            {
                if (_email != value)
                {
                    _email = value;
                    RaisePropertyChanged("Email");
                }
            }
        }
        /// <summary>
        /// Same rule as HasPhone: null, empty or whitespace-only Email gives false.
        /// </summary>
        [JsonIgnore]
        public bool HasEmail { get { return !string.IsNullOrWhiteSpace(this.Email); } }



        private string _notes = string.Empty;
        /// <summary>
        /// Notes about the local such as their moto bike or truck are in good working order or no driver's license
        /// </summary>
        [System.ComponentModel.DefaultValue("")]
        [JsonProperty("g")]
        public string Notes
        {
            get { return _notes; }
            set
            {
                if (_notes != value)
                {
                    _notes = value;
                    RaisePropertyChanged("Notes");
                }
            }
        }


        /// <summary>
        /// DateTime.MinValue means no expiry date has been set. Any later date makes IsOfferingHelp
        /// true, so it acts as the flag for whether this person offers help at all.
        /// </summary>
        private DateTime _expiryDate = DateTime.MinValue;
        /// <summary>
        /// Expiry Date is the last day or the last day after our convention when their help
        /// is needed.
        /// </summary>
        [JsonProperty("h")]
        [JsonConverter(typeof(DateOnlyJsonConverter2))]
        public DateTime ExpiryDate
        {
            get { return _expiryDate; }
            set
            {
                if (_expiryDate != value)
                {
                    _expiryDate = value;
                    RaisePropertyChanged("ExpiryDate");
                    // IsOfferingHelp has no backing field and depends only on ExpiryDate, so it is
                    // raised here to keep bound views in step.
                    RaisePropertyChanged("IsOfferingHelp");
                }
            }
        }
        [JsonIgnore]
        public bool IsOfferingHelp { get { return this.ExpiryDate > DateTime.MinValue; } }


        private bool _agreeOfferPersonalHelp = false;
        [JsonProperty("i")]
        public bool AgreeOfferPersonalHelp
        {
            get { return _agreeOfferPersonalHelp; }
            set
            {
                if (_agreeOfferPersonalHelp != value)
                {
                    _agreeOfferPersonalHelp = value;
                    RaisePropertyChanged("AgreeOfferPersonalHelp");
                }
            }
        }

        /// <summary>
        /// Maps each help topic to the level offered for it. A topic can appear only once as a key.
        /// Like LanguageCodes, the setter only notifies when a new dictionary instance is assigned.
        /// </summary>
        private Dictionary<NWS_Desktop.UI_Objects.Enums.HelpTopics, NWS_Desktop.UI_Objects.Enums.HelpOfferLevel> _helpOffered = new Dictionary<NWS_Desktop.UI_Objects.Enums.HelpTopics, NWS_Desktop.UI_Objects.Enums.HelpOfferLevel>();
        [JsonProperty("z")]
        public Dictionary<NWS_Desktop.UI_Objects.Enums.HelpTopics, NWS_Desktop.UI_Objects.Enums.HelpOfferLevel> HelpOffered
        {
            get { return _helpOffered; }
            set
            {
                if (!object.ReferenceEquals(_helpOffered, value))
                {
                    _helpOffered = value;
                    RaisePropertyChanged("HelpOffered");
                }
            }
        }

        /// <summary>
        /// Callers that add, change or remove entries in the existing HelpOffered dictionary call
        /// this afterwards, because those in-place edits do not go through the setter and would
        /// otherwise raise no notification.
        /// </summary>
        public void UpdateHelpOffered()
        {
            RaisePropertyChanged("HelpOffered");
        }
    }

    /// <summary>
    /// Has no JsonProperty attributes, so Newtonsoft uses the property names as keys, and it raises
    /// no change notifications. Only AppImportID is left out of serialization.
    /// </summary>
    public class HospitalityRequest
    {
        private int _personID;
        public int PersonID
        {
            get { return _personID; }
            set
            {
                // Assigned directly, with no validation or notification.
                _personID = value;
            }
        }


        private DateTime _dateReqested;
        public DateTime DateReqested { 
            get { return _dateReqested; } 
            set { _dateReqested = value; }
        }


        /// <summary>
        /// Kept apart from DateReqested; the two dates are stored and read independently of each
        /// other.
        /// </summary>
        private DateTime _dateOfRequest;
        public DateTime DateOfRequest
        {
            get { return _dateOfRequest; }
            set { _dateOfRequest = value; }
        }


        /// <summary>
        /// Starts at -2 rather than the int default of 0 until a value is assigned.
        /// </summary>
        private int _languageGroupID = -2;
        public int LanguageGroupID
        {
            get { return _languageGroupID; }
            set { _languageGroupID = value; }
        }

        /// <summary>
        /// Marked JsonIgnore, so Newtonsoft neither writes nor reads it; it must be set in code
        /// after deserializing.
        /// </summary>
        private string _appImportID;
        /// <summary>
        /// Used when importing from the app server. 
        /// AppImportID = RequestID
        /// and
        /// PersonID = PersonID
        /// </summary>
        [JsonIgnore]
        public string AppImportID { get { return _appImportID; } set { _appImportID = value; } }
    }
}
