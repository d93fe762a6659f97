namespace NWS_Desktop.Helpers
{
    /// <summary>
    /// Checks a circuit name before a circuit is created for sharing: it must hold a circuit number. The program
    /// holds no per-country name formats, so the format, language code and extra information come back empty.
    /// </summary>
    public static class CircuitNameValidator
    {
        public static (bool valid, string circuitNameFormat, string circuitNameFormatLanguageCode, string additionalCircuitNameInfo) ValidateCircuitName(CongregationDataViewModel nwsDataObject, string countryCode, string circuitName)
        {
            bool valid = !string.IsNullOrWhiteSpace(circuitName) && HelperMethods.ParseCircuitName(circuitName.Trim()).Item3.HasValue;
            return (valid, string.Empty, string.Empty, string.Empty);
        }
    }
}
