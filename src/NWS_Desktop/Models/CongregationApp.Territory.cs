using Newtonsoft.Json;

namespace NWS_Desktop.Models;

// The territory settings the app record held before they moved to CongregationTerritory. Only
// AutomaticDataMaintenance reads them, to move a value that differs from its default; they are not
// stored or sent to the app under this record any more.
public partial class CongregationApp
{
    [JsonIgnore] public bool AppAllowSubmitNewAddresses { get; set; }
    [JsonIgnore] public int AllowSelfAssignTerritoriesOption { get; set; }
    [JsonIgnore] public bool AllowSelfCompleteTerritories { get; set; } = true;
    [JsonIgnore] public bool AppAllowTerritoryRequests { get; set; }
    [JsonIgnore] public bool ShowTerritoryWorkingNotes { get; set; }
    [JsonIgnore] public bool AppAllowEditAddressNotes { get; set; }
    [JsonIgnore] public bool AppNavigateByCoordinates { get; set; }
    [JsonIgnore] public bool AppTerritoryShowMapAtHomeButtonInPerson { get; set; } = true;
    [JsonIgnore] public bool AppTerritoryShowMapNotHomeButtonInPerson { get; set; } = true;
    [JsonIgnore] public bool AppTerritoryShowMapDoNotCallButtonInPerson { get; set; } = true;
    [JsonIgnore] public bool AppTerritoryShowMapCustom1ButtonInPerson { get; set; }
    [JsonIgnore] public bool AppTerritoryShowMapCustom2ButtonInPerson { get; set; }
    [JsonIgnore] public bool AppTerritoryShowMapCustom3ButtonInPerson { get; set; }
    [JsonIgnore] public bool AppTerritoryAddressShowSuburbInPerson { get; set; }
    [JsonIgnore] public bool AppTerritoryAddressShowPostalCodeInPerson { get; set; }
    [JsonIgnore] public bool AppTerritoryShowMapAtHomeButtonPhone { get; set; } = true;
    [JsonIgnore] public bool AppTerritoryShowMapNotHomeButtonPhone { get; set; } = true;
    [JsonIgnore] public bool AppTerritoryShowMapDoNotCallButtonPhone { get; set; } = true;
    [JsonIgnore] public bool AppTerritoryShowMapCustom1ButtonPhone { get; set; }
    [JsonIgnore] public bool AppTerritoryShowMapCustom2ButtonPhone { get; set; }
    [JsonIgnore] public bool AppTerritoryShowMapCustom3ButtonPhone { get; set; }
    [JsonIgnore] public bool AppTerritoryAddressShowSuburbPhone { get; set; }
    [JsonIgnore] public bool AppTerritoryAddressShowPostalCodePhone { get; set; }
    [JsonIgnore] public bool AppTerritoryShowMapAtHomeButtonLetterWriting { get; set; } = true;
    [JsonIgnore] public bool AppTerritoryShowMapNotHomeButtonLetterWriting { get; set; } = true;
    [JsonIgnore] public bool AppTerritoryShowMapDoNotCallButtonLetterWriting { get; set; } = true;
    [JsonIgnore] public bool AppTerritoryShowMapCustom1ButtonLetterWriting { get; set; }
    [JsonIgnore] public bool AppTerritoryShowMapCustom2ButtonLetterWriting { get; set; }
    [JsonIgnore] public bool AppTerritoryShowMapCustom3ButtonLetterWriting { get; set; }
    [JsonIgnore] public bool AppTerritoryAddressShowSuburbLetterWriting { get; set; }
    [JsonIgnore] public bool AppTerritoryAddressShowPostalCodeLetterWriting { get; set; }
    [JsonIgnore] public bool AppTerritoryShowMapAtHomeButtonBusiness { get; set; } = true;
    [JsonIgnore] public bool AppTerritoryShowMapNotHomeButtonBusiness { get; set; } = true;
    [JsonIgnore] public bool AppTerritoryShowMapDoNotCallButtonBusiness { get; set; } = true;
    [JsonIgnore] public bool AppTerritoryShowMapCustom1ButtonBusiness { get; set; }
    [JsonIgnore] public bool AppTerritoryShowMapCustom2ButtonBusiness { get; set; }
    [JsonIgnore] public bool AppTerritoryShowMapCustom3ButtonBusiness { get; set; }
    [JsonIgnore] public bool AppTerritoryAddressShowSuburbBusiness { get; set; }
    [JsonIgnore] public bool AppTerritoryAddressShowPostalCodeBusiness { get; set; }
    [JsonIgnore] public string AppTerritoryMapCustom1ButtonText { get; set; } = "Custom";
    [JsonIgnore] public string AppTerritoryMapCustom1ButtonColorString { get; set; } = "#4B0076";
    [JsonIgnore] public string AppTerritoryMapCustom2ButtonText { get; set; } = "Custom";
    [JsonIgnore] public string AppTerritoryMapCustom2ButtonColorString { get; set; } = "#4B0076";
    [JsonIgnore] public string AppTerritoryMapCustom3ButtonText { get; set; } = "Custom";
    [JsonIgnore] public string AppTerritoryMapCustom3ButtonColorString { get; set; } = "#4B0076";
    [JsonIgnore] public string AppTerritoryNotificationEmails { get; set; } = "";
}
