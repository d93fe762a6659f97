namespace NWS_Desktop.UI_Objects;

public partial class ProgramUI
{
    // Texts of the call list import log (DynamicCallSites2.BuildImportReport), read from the
    // language file by name like the other plain texts of this class.
    public string Call_List_Import_Institution_Program_No_Phone_Territory_Selected_Message { get; set; }
    public string Call_List_Import_Call_Records { get; set; }
    public string Call_List_Import_Institution_Processing_Percentage { get; set; }
    public string TerritoryNumberFrom { get; set; }
    public string NotFoundUsingUnknownInstead { get; set; }
    public string NotFoundMissingUnknownCategoryAndTerritory { get; set; }
    public string TerritoryNumberNotFoundCreatingNew { get; set; }
    public string MissingTerritoryNumberUsingUnknownTerritoryDot { get; set; }
    public string MissingTerritoryNumberUnableToFindUnknownTerritoryMessageCreatingUnknownTerritoryDot { get; set; }
    public string Added_Call_List_Record { get; set; }
    public string Unable_To_Import_Records_Territory_Must_Be_Phone { get; set; }
    public string Call_List_Import_Skipped_Phone_Dash { get; set; }
    public string Call_List_Import_Skipped_Phone_Not_Valid { get; set; }
    public string Call_List_Import_Error { get; set; }
    public string FolderOrFileIsLocked { get; set; }
}
