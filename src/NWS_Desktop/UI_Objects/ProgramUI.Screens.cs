namespace NWS_Desktop.UI_Objects;

public partial class ProgramUI
{
    // Texts read from the language file by name, like the other plain texts of this class.
    public string ServiceSupervisor { get; set; }
    public string DowngradeToServiceSupervisor { get; set; }
    public string WarningHouseholdTooManyMembers { get; set; }
    public string WarningFamilyHeadNotSet { get; set; }

    public string UpgradeToCongregationGold => Upgrade + SPACECHAR + To + SPACECHAR + CongregationGold;
    public string UpgradeToServiceSupervisor => Upgrade + SPACECHAR + To + SPACECHAR + ServiceSupervisor;
}
