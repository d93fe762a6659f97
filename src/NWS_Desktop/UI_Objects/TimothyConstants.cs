namespace NWS_Desktop.UI_Objects
{
    // Values of the persons file written for the circuit overseer's program (PersonRecord4).
    public static class TimothyConstants
    {
        public const string MALE = "male";
        public const string FEMALE = "female";
        public const string CHRISTIAN = "christian";
        public const string OTHER_SHEEP = "otherSheep";
    }
}
