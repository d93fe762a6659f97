namespace NWS_Desktop.UI_Objects.Enums
{
    // The registration screen's purchase choices (RegistrationViewModel): what it offers to buy,
    // the upgrade path each price follows and the card kind chosen.
    public enum PurchaseTypes
    {
        Individual,
        CongregationSilver,
        CongregationGold
    }

    public enum PaymentTypes
    {
        None,
        CongregationSilver,
        CongregationGold,
        IndividualToCongregationSilver,
        IndividualToCongregationGold,
        CongregationSilverToGold
    }

    public enum PaymentMethods
    {
        None,
        Visa,
        Mastercard
    }
}
