/*
 * Looks up people in PersonsList and returns display data about them: last name, reversed full
 * name, map coordinates, a contact summary and the key-person flag. Each method does a linear
 * FirstOrDefault search, so with duplicate keys the first match wins. A missing person gives a
 * fallback value instead of an exception.
 */
using MicroMvvm;
using NWS_Desktop.UI_Objects;
using System;
using System.Collections.Generic;
using System.Linq;
using NWS_Desktop.Models;

    public sealed partial class CongregationDataViewModel : ObservableObject
    {
        #region Methods
        public string GetPersonLastName(int ID)
        {
            // Matches on ID, while GetFullNameReverse and IsKeyPerson match on PersonID.
            Person person = PersonsList.FirstOrDefault(x => x.ID == ID);
            if (person is not null)
            {
                return person.LastName;
            }
            else
            {
                return "NO NAME";
            }
        }
        public string GetFullNameReverse(int personID)
        {
            Person person = PersonsList.FirstOrDefault(x => x.PersonID == personID);
            if (person is not null)
            {
                return person.FullNameReverse;
            }
            else
            {
                return "";
            }
        }
        public (double? latitude, double? longitude) GetPersonLocationCoordinates(Person person)
        {
            // A non-head member whose address is linked to the family takes the coordinates of
            // that family's head.
            if (person is not null && person.LinkAddressToFamily && !person.FamilyHead)
            {
                Person familyHead = PersonsList.FirstOrDefault(x => x.FamilyID == person.FamilyID && x.FamilyHead);
                // If the family has no head, this falls through to (null, null) rather than using
                // the person's own address.
                if (familyHead is not null)
                {
                    return (familyHead.AddressLatitude, familyHead.AddressLongitude);
                }
            }
            else if (person is not null)
            {
                return (person.AddressLatitude, person.AddressLongitude);
            }

            return (null, null);
        }
        public string GetPersonContactDetails(int id)
        {
            // An unknown id leaves this empty, so the method returns "".
            string output = "";
            Person person = PersonsList.FirstOrDefault(x => x.ID == id);
            if (person is not null)
            {
                // Each line ends with a newline so the next part can be appended directly.
                output = person.DisplayName + Environment.NewLine;
                if (!string.IsNullOrWhiteSpace(person.PhoneMobile))
                {
                    output = $"{output}{ProgramUI.MobilePhoneAbbreviation} {person.PhoneMobile}{Environment.NewLine}";
                }

                if (!string.IsNullOrWhiteSpace(person.PhoneHome))
                {
                    output = $"{output}{ProgramUI.HomePhoneAbbreviation} {person.PhoneHome}{Environment.NewLine}";
                }

                if (!string.IsNullOrWhiteSpace(person.Email))
                {
                    output = $"{output}{person.Email}";
                }
            }

            // Removes the newline left at the end when there is no email, for example "Name\r\nM
            // 123\r\n" becomes "Name\r\nM 123".
            return output.TrimEnd('\r', '\n');
        }
        public bool IsKeyPerson(int personID)
        {
            Person person = PersonsList.FirstOrDefault(x => x.PersonID == personID);
            if (person is null)
            {
                return false;
            }
            return person.UseForPublicWitnessingKeyPerson;
        } 
        #endregion
    }
