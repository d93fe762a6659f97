using MicroMvvm;
using LanbeRex.UI_Objects;
using System;
using System.Collections.Generic;
using System.Linq;

namespace LanbeRex.Models
{
    public partial class BRILEVIODataObject : ObservableObject
    {
        #region Methods
        /// <summary>
        /// A missing ID gives the text "NO NAME", not null, so a caller can't tell a missing person
        /// from a person whose surname is that text.
        /// </summary>
        public string GetPersonLastName(string ID)
        {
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
        /// <summary>
        /// This looks up by the int PersonID, while GetPersonLastName looks up by the string ID. A
        /// missing person gives an empty string.
        /// </summary>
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
        /// <summary>
        /// A non-head member whose address is linked to the family takes the family head's address.
        /// If no family head is found, the method returns an empty string rather than the member's
        /// own address. A null person also gives an empty string.
        /// </summary>
        public string GetPersonAddress(Person person)
        {
            if (person is not null && person.LinkAddressToFamily && !person.FamilyHead)
            {
                // A family head is found by FamilyID and FamilyHead. If several members of a
                // family are marked as head, the first one in PersonsList is used.
                Person familyHead = PersonsList.FirstOrDefault(x => x.FamilyID == person.FamilyID && x.FamilyHead);
                if (familyHead is not null)
                {
                    return familyHead.Address;
                }
            }
            else if (person is not null)
            {
                return person.Address;
            }

            return "";
        }
        /// <summary>
        /// This follows the same rules as GetPersonAddress, so the address and the coordinates
        /// always come from the same person. A linked member with no family head, or a null person,
        /// gives (null, null).
        /// </summary>
        public (double? latitude, double? longitude) GetPersonLocationCoordinates(Person person)
        {
            if (person is not null && person.LinkAddressToFamily && !person.FamilyHead)
            {
                Person familyHead = PersonsList.FirstOrDefault(x => x.FamilyID == person.FamilyID && x.FamilyHead);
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
        /// <summary>
        /// The lines are display name, mobile, home phone and then e-mail, and each is added only
        /// when it is not blank. For example, a person with only a mobile number gives "Name\r\nMob
        /// 123" once the trailing newline is trimmed. An unknown id gives an empty string.
        /// </summary>
        public string GetPersonContactDetails(string id)
        {
            string output = "";
            Person person = PersonsList.FirstOrDefault(x => x.ID == id);
            if (person is not null)
            {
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

            // The trim removes the newline left after the last phone line when there is no e-mail,
            // and the newline after the name when no contact is set.
            return output.TrimEnd('\r', '\n');
        }
        /// <summary>
        /// A missing person is treated as not a key person, the same as a person whose
        /// UseForPublicWitnessingKeyPerson flag is off.
        /// </summary>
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

        /// <summary>
        /// The two view-filter lists and the e-mail list are built in the same order, except that
        /// the e-mail list has no Families entry, so a position in one does not map to the same
        /// filter in the others. Each access builds a fresh list, so custom names set on
        /// Congregation show up without any refresh step.
        /// </summary>
        public List<string> PersonsViewFilters => [ProgramUI.Everyone,
            ProgramUI.Families,
            ProgramUI.AllPublishers,
            ProgramUI.ActivePublishers,
            ProgramUI.IrregularPublishers,
            ProgramUI.InactivePublishers,
            ProgramUI.UnbaptizedPublishers,
            ProgramUI.NonPublishers,
            ProgramUI.Baptized,
            ProgramUI.Elders,
            ProgramUI.MinisterialServants,
            ProgramUI.AppointedBrothers,
            ProgramUI.NonAppointedActiveBrothers,
            ProgramUI.Brothers,
            ProgramUI.Sisters,
            ProgramUI.AllPioneers,
            ProgramUI.RegularPioneers,
            ProgramUI.AuxiliaryPioneers,
            ProgramUI.SpecialPioneers,
            ProgramUI.FieldMissionaries,
            ProgramUI.GroupOverseers,
            ProgramUI.GroupAssistants,
            ProgramUI.FamilyHead,
            ProgramUI.ElderlyInfirm,
            ProgramUI.Child,
            ProgramUI.Blind,
            ProgramUI.Deaf,
            ProgramUI.Incarcerated,
            Congregation.CustomPersonInformation1,
            ProgramUI.Anointed,
            ProgramUI.KingdomHallKey,
            Congregation.CustomPersonSpiritual1,
            Congregation.CustomPersonSpiritual2,
            Congregation.CustomPersonSpiritual3,
            Congregation.CustomPersonSpiritual4,
            Congregation.CustomPersonSpiritual5,
            Congregation.CustomPersonSpiritual6,
            Congregation.CustomPersonSpiritual7,
            ProgramUI.ReportsDirectlyToBranch,
            ProgramUI.Removed,
            ProgramUI.Moved];

        /// <summary>
        /// This list has the same length and order as PersonsViewFilters, with the
        /// congregation-language text in place of the program text. The custom entries come from
        /// Congregation in both lists, so a pair can be matched by position; adding or moving an
        /// entry in one list without the other breaks that match.
        /// </summary>
        public List<string> PersonsViewFiltersCongregationUI => [CongregationLanguageUI.Everyone,
            CongregationLanguageUI.Families,
            CongregationLanguageUI.AllPublishers,
            CongregationLanguageUI.ActivePublishers,
            CongregationLanguageUI.IrregularPublishers,
            CongregationLanguageUI.InactivePublishers,
            CongregationLanguageUI.UnbaptizedPublishers,
            CongregationLanguageUI.NonPublishers,
            CongregationLanguageUI.Baptized,
            CongregationLanguageUI.Elders,
            CongregationLanguageUI.MinisterialServants,
            CongregationLanguageUI.AppointedBrothers,
            CongregationLanguageUI.NonAppointedActiveBrothers,
            CongregationLanguageUI.Brothers,
            CongregationLanguageUI.Sisters,
            CongregationLanguageUI.AllPioneers,
            CongregationLanguageUI.RegularPioneers,
            CongregationLanguageUI.AuxiliaryPioneers,
            CongregationLanguageUI.SpecialPioneers,
            CongregationLanguageUI.FieldMissionaries,
            CongregationLanguageUI.GroupOverseers,
            CongregationLanguageUI.GroupAssistants,
            CongregationLanguageUI.FamilyHead,
            CongregationLanguageUI.ElderlyInfirm,
            CongregationLanguageUI.Child,
            CongregationLanguageUI.Blind,
            CongregationLanguageUI.Deaf,
            CongregationLanguageUI.Incarcerated,
            Congregation.CustomPersonInformation1,
            CongregationLanguageUI.Anointed,
            CongregationLanguageUI.KingdomHallKey,
            Congregation.CustomPersonSpiritual1,
            Congregation.CustomPersonSpiritual2,
            Congregation.CustomPersonSpiritual3,
            Congregation.CustomPersonSpiritual4,
            Congregation.CustomPersonSpiritual5,
            Congregation.CustomPersonSpiritual6,
            Congregation.CustomPersonSpiritual7,
            CongregationLanguageUI.ReportsDirectlyToBranch,
            CongregationLanguageUI.Removed,
            CongregationLanguageUI.Moved];

        /// <summary>
        /// Unlike PersonsViewFilters, this list leaves out Families, so every later entry sits one
        /// place earlier than in the view lists.
        /// </summary>
        public List<string> EmailToPersonsViewFilters => [ProgramUI.Everyone,
            ProgramUI.AllPublishers,
            ProgramUI.ActivePublishers,
            ProgramUI.IrregularPublishers,
            ProgramUI.InactivePublishers,
            ProgramUI.UnbaptizedPublishers,
            ProgramUI.NonPublishers,
            ProgramUI.Baptized,
            ProgramUI.Elders,
            ProgramUI.MinisterialServants,
            ProgramUI.AppointedBrothers,
            ProgramUI.NonAppointedActiveBrothers,
            ProgramUI.Brothers,
            ProgramUI.Sisters,
            ProgramUI.AllPioneers,
            ProgramUI.RegularPioneers,
            ProgramUI.AuxiliaryPioneers,
            ProgramUI.SpecialPioneers,
            ProgramUI.FieldMissionaries,
            ProgramUI.GroupOverseers,
            ProgramUI.GroupAssistants,
            ProgramUI.FamilyHead,
            ProgramUI.ElderlyInfirm,
            ProgramUI.Child,
            ProgramUI.Blind,
            ProgramUI.Deaf,
            ProgramUI.Incarcerated,
            Congregation.CustomPersonInformation1,
            ProgramUI.Anointed,
            ProgramUI.KingdomHallKey,
            Congregation.CustomPersonSpiritual1,
            Congregation.CustomPersonSpiritual2,
            Congregation.CustomPersonSpiritual3,
            Congregation.CustomPersonSpiritual4,
            Congregation.CustomPersonSpiritual5,
            Congregation.CustomPersonSpiritual6,
            Congregation.CustomPersonSpiritual7,
            ProgramUI.ReportsDirectlyToBranch,
            ProgramUI.Removed,
            ProgramUI.Moved];

        /// <summary>
        /// The entries from CongregationSchedule are user-named, so two of them may hold the same
        /// text, or match a ProgramUI entry, and a lookup by text would then find the first match
        /// only.
        /// </summary>
        public List<string> PersonsAssignFilters => [ProgramUI.Any,
            ProgramUI.Chairman,
            ProgramUI.AuxiliaryClassroomCounselorShort,
            ProgramUI.Prayer,
            ProgramUI.TreasuresTalk,
            ProgramUI.SpiritualGems,
            ProgramUI.BibleReading,
            ProgramUI.CLMStudent,
            ProgramUI.StartingAConversation,
            ProgramUI.FollowingUp,
            ProgramUI.MakingDisciples,
            ProgramUI.ExplainingYourBeliefs,
            ProgramUI.Talk,
            ProgramUI.Assistant,
            ProgramUI.LivingParts,
            ProgramUI.CongregationBibleStudyAbbreviation,
            ProgramUI.Reader,
            ProgramUI.LocalPublicSpeaker,
            ProgramUI.AwayPublicSpeaker,
            ProgramUI.WeekendChairman,
            CongregationSchedule.CustomWatchtowerReader,
            CongregationSchedule.CustomWeekendAssignment1,
            CongregationSchedule.CustomWeekendAssignment2,
            ProgramUI.Hospitality,
            ProgramUI.PublicWitnessing,
            ProgramUI.ConductFieldServiceMeetings,
            CongregationSchedule.CustomFSAssignmentName,
            ProgramUI.FieldServicePrayers,
            CongregationSchedule.Duty1Name,
            CongregationSchedule.Duty2Name,
            CongregationSchedule.Duty3Name,
            CongregationSchedule.Duty4Name,
            CongregationSchedule.Duty5Name,
            CongregationSchedule.Duty6Name,
            CongregationSchedule.Duty7Name,
            CongregationSchedule.Duty8Name,
            CongregationSchedule.Duty9Name,
            ProgramUI.Maintenance,
            CongregationSchedule.CleaningType1,
            CongregationSchedule.CleaningType2,
            CongregationSchedule.CleaningType3,
            CongregationSchedule.CleaningType4,
            CongregationSchedule.GardenCareType1,
            CongregationSchedule.GardenCareType2];

        /// <summary>
        /// This list has the same length and order as PersonsAssignFilters, with the
        /// congregation-language text in place of the program text, so a pair can be matched by
        /// position.
        /// </summary>
        public List<string> PersonsAssignFiltersCongregationUI => [CongregationLanguageUI.Any,
            CongregationLanguageUI.Chairman,
            CongregationLanguageUI.AuxiliaryClassroomCounselorShort,
            CongregationLanguageUI.Prayer,
            CongregationLanguageUI.TreasuresTalk,
            CongregationLanguageUI.SpiritualGems,
            CongregationLanguageUI.BibleReading,
            CongregationLanguageUI.CLMStudent,
            CongregationLanguageUI.StartingAConversation,
            CongregationLanguageUI.FollowingUp,
            CongregationLanguageUI.MakingDisciples,
            CongregationLanguageUI.ExplainingYourBeliefs,
            CongregationLanguageUI.Talk,
            CongregationLanguageUI.Assistant,
            CongregationLanguageUI.LivingParts,
            CongregationLanguageUI.CongregationBibleStudyAbbreviation,
            CongregationLanguageUI.Reader,
            CongregationLanguageUI.LocalPublicSpeaker,
            CongregationLanguageUI.AwayPublicSpeaker,
            CongregationLanguageUI.WeekendChairman,
            CongregationSchedule.CustomWatchtowerReader,
            CongregationSchedule.CustomWeekendAssignment1,
            CongregationSchedule.CustomWeekendAssignment2,
            CongregationLanguageUI.Hospitality,
            CongregationLanguageUI.PublicWitnessing,
            CongregationLanguageUI.ConductFieldServiceMeetings,
            CongregationSchedule.CustomFSAssignmentName,
            CongregationLanguageUI.FieldServicePrayers,
            CongregationSchedule.Duty1Name,
            CongregationSchedule.Duty2Name,
            CongregationSchedule.Duty3Name,
            CongregationSchedule.Duty4Name,
            CongregationSchedule.Duty5Name,
            CongregationSchedule.Duty6Name,
            CongregationSchedule.Duty7Name,
            CongregationSchedule.Duty8Name,
            CongregationSchedule.Duty9Name,
            CongregationLanguageUI.Maintenance,
            CongregationSchedule.CleaningType1,
            CongregationSchedule.CleaningType2,
            CongregationSchedule.CleaningType3,
            CongregationSchedule.CleaningType4,
            CongregationSchedule.GardenCareType1,
            CongregationSchedule.GardenCareType2];
    }
}
