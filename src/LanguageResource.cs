namespace NWS_Desktop
{
    /// <summary>
    /// The labels of the person information text (HelperMethods.BuildPersonInfoText).
    /// </summary>
    internal static class LanguageResource
    {
        internal static string PersonSnapshot => "Person information";
        internal static string Name => "Name";
        internal static string FullName => "Full name";
        internal static string DateOfBirth => "Date of birth";
        internal static string Email => "Email";
        internal static string Gender => "Gender";
        internal static string Male => "Male";
        internal static string Female => "Female";
        internal static string PhoneHome => "Home phone";
        internal static string PhoneMobile => "Mobile phone";
        internal static string PhoneWork => "Work phone";
        internal static string Address => "Address";
    }
}
