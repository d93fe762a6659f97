using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using NWS_Desktop.Models;

namespace NWS_Desktop.Helpers
{
    /// <summary>
    /// Sort keys of a house number for HelperMethods.OrderAddressesForTerritory. The number is split
    /// once at "-", "/" or the territory's apartment separator, e.g. "12a-14b" into "12a" and
    /// "14b"; each part gives its leading number (0 without one) and the text after it.
    /// </summary>
    internal sealed class TerritoryAddressSplitter
    {
        public CongregationTerritory Territory;

        private string Part(TerritoryAddress address, int index)
        {
            var separators = new List<string> { "-", "/" };
            if (!string.IsNullOrEmpty(Territory?.ApartmentSeparator))
                separators.Add(Territory.ApartmentSeparator);
            var parts = (address.Number ?? string.Empty).Split(separators.ToArray(), 2, StringSplitOptions.None);
            return index < parts.Length ? parts[index].Trim() : string.Empty;
        }

        private static int LeadingNumber(string part) => int.TryParse(Regex.Match(part, @"^\d+").Value, out int number) ? number : 0;

        private static string TextAfterNumber(string part) => Regex.Replace(part, @"^\d+", string.Empty).Trim();

        internal int GetFirstNumber(TerritoryAddress address) => LeadingNumber(Part(address, 0));
        internal string GetFirstLetters(TerritoryAddress address) => TextAfterNumber(Part(address, 0));
        internal string GetFirstPart(TerritoryAddress address) => Part(address, 0);
        internal int GetSecondNumber(TerritoryAddress address) => LeadingNumber(Part(address, 1));
        internal string GetSecondLetters(TerritoryAddress address) => TextAfterNumber(Part(address, 1));
        internal string GetSecondPart(TerritoryAddress address) => Part(address, 1);
    }

    /// <summary>
    /// Sort keys of addresses and apartments for HelperMethods.OrderAddressesForTerritory and
    /// OrderApartments. Missing texts read as empty; an apartment number's value is its digits (0
    /// without any) and its text is what remains.
    /// </summary>
    internal sealed class AssignmentDateSelector
    {
        internal static readonly AssignmentDateSelector Instance = new AssignmentDateSelector();

        internal string GetSuburb(TerritoryAddress address) => address.Suburb ?? string.Empty;
        internal string GetStreet(TerritoryAddress address) => address.Street ?? string.Empty;
        internal bool HasApartmentNumber(TerritoryAddressApartment apartment) => Regex.IsMatch(apartment.Number ?? string.Empty, @"\d");
        internal string GetApartmentNumberText(TerritoryAddressApartment apartment) => Regex.Replace(apartment.Number ?? string.Empty, @"\d", string.Empty).Trim();
        internal int GetApartmentNumberValue(TerritoryAddressApartment apartment) => int.TryParse(Regex.Replace(apartment.Number ?? string.Empty, @"\D", string.Empty), out int number) ? number : 0;
    }
}
