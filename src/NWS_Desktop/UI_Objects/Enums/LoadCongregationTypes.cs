namespace NWS_Desktop.UI_Objects.Enums
{
    /// <summary>
    /// What FileWriter.GetCongregation loads with the congregation.
    /// </summary>
    public enum LoadCongregationTypes
    {
        LoadCongregationPersons,
    }
}
