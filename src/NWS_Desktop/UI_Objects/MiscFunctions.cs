namespace NWS_Desktop.Library
{
    /// <summary>
    /// The numbers ProgramUI puts before a unit in its period and count lists. The position of each
    /// entry in those lists is the stored value (months to re-verify, away speakers per week), so
    /// each text is that position's number.
    /// </summary>
    public static class MiscFunctions
    {
        public const string SevenDays = "1", TwoWeeks = "2", ThreeMonthsLOWERCASE = "3", ThirtyDays = "4", FourWeeks = "5",
            SixMonthsLOWERCASE = "6", NinetyDays = "7", OneHundredAndEightyDays = "8", ThreeHundredAndSixtyFiveDays = "9",
            SevenHundredAndThirtyDays = "10", TwoYearsLOWERCASE = "11";
    }
}
