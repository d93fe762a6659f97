using System;
using System.Collections.Generic;
using System.Linq;
using MicroMvvm;
using NWS_Desktop.Helpers;
using NWS_Desktop.UI_Objects;
using NWS_Desktop.UI_Objects.Enums;
using Newtonsoft.Json;
using System.Windows.Media;

namespace NWS_Desktop.Models
{
    /// <summary>
    /// Territory settings of the congregation (one record, ID = congregation ID): address display, the NW Publisher app options per kind of work, the address languages and the master map labels.
    /// </summary>
    public class CongregationTerritory : ObservableObject, ISyncableEntity
    {
        public string ID { get; set; }

        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Include)]
        public long Timestamp { get; set; }

        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Include)]
        public bool Deleted { get; set; }

        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Include)]
        public DateTime? ExpiryDate { get; set; }

        [JsonProperty(PropertyName = "log")]
        public string DeleteLog { get; set; } = string.Empty;

        /// <summary>
        /// Soft delete: the record stays, marked, so that the deletion reaches the other devices,
        /// and is dropped after the deleted-data expiry period.
        /// </summary>
        public void Delete(long timestamp)
        {
            Deleted = true;
            Timestamp = timestamp;
            ExpiryDate = DateTime.Today.AddDays(ProgramConstants.DATA_EXPIRY_DAYS_DELETED_DATA);
        }

        public List<Language> Languages { get; set; } = new List<Language>();

        public List<TerritoryLabel> MasterMapLabels { get; set; } = new List<TerritoryLabel>();

        /// <summary>
        /// The address languages in use (not deleted).
        /// </summary>
        [JsonIgnore]
        public List<Language> LanguagesList => Languages.Where(x => !x.Deleted).ToList();

        public void AddLanguage(Language language)
        {
            Languages.Add(language);
            LanguageChanged();
        }

        public void RemoveLanguage(int languageID)
        {
            Language language = Languages.FirstOrDefault(x => x.ID == languageID);
            if (language != null)
            {
                language.Delete(HelperMethods.GetTimestampUtcNow);
                LanguageChanged();
            }
        }

        public void LanguageChanged()
        {
            RaisePropertyChanged(nameof(Languages));
            RaisePropertyChanged(nameof(LanguagesList));
        }

        public void AddMasterMapLabel(TerritoryLabel territoryLabel)
        {
            MasterMapLabels.Add(territoryLabel);
            RaisePropertyChanged(nameof(MasterMapLabels));
        }

        public void RemoveMasterMapLabel(int territoryLabelID)
        {
            MasterMapLabels.RemoveAll(x => x.ID == territoryLabelID);
            RaisePropertyChanged(nameof(MasterMapLabels));
        }

        public int AddressDisplayFormat { get; set; }
        public int AllowSelfAssignTerritoriesOption { get; set; }
        public bool AllowSelfCompleteTerritories { get; set; }
        public int ApartmentDisplayFormat { get; set; }
        public string ApartmentSeparator { get; set; }
        public bool AppAllowEditAddressNotes { get; set; }
        public bool AppAllowSubmitNewAddresses { get; set; }
        public bool AppAllowTerritoryRequests { get; set; }
        public bool AppNavigateByCoordinates { get; set; }
        public bool AppTerritoryAddressShowPostalCodeBusiness { get; set; }
        public bool AppTerritoryAddressShowPostalCodeInPerson { get; set; }
        public bool AppTerritoryAddressShowPostalCodeLetterWriting { get; set; }
        public bool AppTerritoryAddressShowPostalCodePhone { get; set; }
        public bool AppTerritoryAddressShowSuburbBusiness { get; set; }
        public bool AppTerritoryAddressShowSuburbInPerson { get; set; }
        public bool AppTerritoryAddressShowSuburbLetterWriting { get; set; }
        public bool AppTerritoryAddressShowSuburbPhone { get; set; }
        public List<TerritoryAddressSortFields> AppTerritoryAddressSortBusiness { get; set; } = new List<TerritoryAddressSortFields>();
        public List<TerritoryAddressSortFields> AppTerritoryAddressSortInPerson { get; set; } = new List<TerritoryAddressSortFields>();
        public List<TerritoryAddressSortFields> AppTerritoryAddressSortLetterWriting { get; set; } = new List<TerritoryAddressSortFields>();
        public List<TerritoryAddressSortFields> AppTerritoryAddressSortPhone { get; set; } = new List<TerritoryAddressSortFields>();
        public string AppTerritoryMapCustom1ButtonColorString { get; set; }
        [JsonIgnore]
        public SolidColorBrush AppTerritoryMapCustom1ButtonColor => (SolidColorBrush)new BrushConverter().ConvertFrom(AppTerritoryMapCustom1ButtonColorString);
        public string AppTerritoryMapCustom1ButtonText { get; set; }
        public string AppTerritoryMapCustom2ButtonColorString { get; set; }
        [JsonIgnore]
        public SolidColorBrush AppTerritoryMapCustom2ButtonColor => (SolidColorBrush)new BrushConverter().ConvertFrom(AppTerritoryMapCustom2ButtonColorString);
        public string AppTerritoryMapCustom2ButtonText { get; set; }
        public string AppTerritoryMapCustom3ButtonColorString { get; set; }
        [JsonIgnore]
        public SolidColorBrush AppTerritoryMapCustom3ButtonColor => (SolidColorBrush)new BrushConverter().ConvertFrom(AppTerritoryMapCustom3ButtonColorString);
        public string AppTerritoryMapCustom3ButtonText { get; set; }
        public int AppTerritoryMapOverlayID { get; set; }
        public string AppTerritoryNotificationEmailMessage { get; set; }
        public string AppTerritoryNotificationEmails { get; set; }
        public bool AppTerritoryShowMapAtHomeButtonBusiness { get; set; }
        public bool AppTerritoryShowMapAtHomeButtonInPerson { get; set; }
        public bool AppTerritoryShowMapAtHomeButtonLetterWriting { get; set; }
        public bool AppTerritoryShowMapAtHomeButtonPhone { get; set; }
        public bool AppTerritoryShowMapCustom1ButtonBusiness { get; set; }
        public bool AppTerritoryShowMapCustom1ButtonInPerson { get; set; }
        public bool AppTerritoryShowMapCustom1ButtonLetterWriting { get; set; }
        public bool AppTerritoryShowMapCustom1ButtonPhone { get; set; }
        public bool AppTerritoryShowMapCustom2ButtonBusiness { get; set; }
        public bool AppTerritoryShowMapCustom2ButtonInPerson { get; set; }
        public bool AppTerritoryShowMapCustom2ButtonLetterWriting { get; set; }
        public bool AppTerritoryShowMapCustom2ButtonPhone { get; set; }
        public bool AppTerritoryShowMapCustom3ButtonBusiness { get; set; }
        public bool AppTerritoryShowMapCustom3ButtonInPerson { get; set; }
        public bool AppTerritoryShowMapCustom3ButtonLetterWriting { get; set; }
        public bool AppTerritoryShowMapCustom3ButtonPhone { get; set; }
        public bool AppTerritoryShowMapDoNotCallButtonBusiness { get; set; }
        public bool AppTerritoryShowMapDoNotCallButtonInPerson { get; set; }
        public bool AppTerritoryShowMapDoNotCallButtonLetterWriting { get; set; }
        public bool AppTerritoryShowMapDoNotCallButtonPhone { get; set; }
        public bool AppTerritoryShowMapNotHomeButtonBusiness { get; set; }
        public bool AppTerritoryShowMapNotHomeButtonInPerson { get; set; }
        public bool AppTerritoryShowMapNotHomeButtonLetterWriting { get; set; }
        public bool AppTerritoryShowMapNotHomeButtonPhone { get; set; }
        public string CongregationBorderPolygon { get; set; }
        public string CustomTerritoryNotes1 { get; set; }
        public string CustomTerritoryNotes2 { get; set; }
        public bool EnableAddressLanguageNWScheduler { get; set; }
        public double? KingdomHallLatitude { get; set; }
        public double? KingdomHallLongitude { get; set; }
        public bool SendToApp { get; set; }
        public bool ShowAddressLanguageNWPublisher { get; set; }
        public bool ShowAddressLanguageNWPublisherBusiness { get; set; }
        public bool ShowAddressLanguageNWPublisherInPerson { get; set; }
        public bool ShowAddressLanguageNWPublisherLetterWriting { get; set; }
        public bool ShowAddressLanguageNWPublisherPhone { get; set; }
        public bool ShowTerritoryWorkingNotes { get; set; }
        public int TerritoriesNotAtHomeAttempts { get; set; }
        public int TerritoriesNotHomeDateFormat { get; set; }
        public int TerritoriesNotHomeTimeFormat { get; set; }
        public int TerritoriesOverduePeriod { get; set; }
        public string TerritoryLink1Name { get; set; }
        public string TerritoryLink2Name { get; set; }
    }
}
