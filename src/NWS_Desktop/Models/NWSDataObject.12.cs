using System;
using System.Collections.Generic;
using MicroMvvm;
using NWS_Desktop.UI_Objects.Enums;
using System.Linq;
using NWS_Desktop.Managers;

namespace NWS_Desktop.Models
{
	public partial class NWSDataObject : ObservableObject
	{



		#region Properties

		/// <summary>
		/// Rebuilt on every read, so callers get a new list each time. Every case up to 37 keeps
		/// only people in the selected field service group, and a group ID of -1 means all groups.
		/// A filter value with no case returns an empty list.
		/// </summary>
		public List<Person> EmailToPersonsFilter
		{
			get
			{
				// SelectedFieldServiceGroup is read for each person, so it must be non-null
				// whenever the list being filtered has entries.
				switch (SelectedEmailToPersonsFilter)
				{
					case 0:
						// This is the only case that sorts. OrderBy on a bool puts false first, so
						// active people come before inactive ones. The sort is stable, so the
						// original order is kept within each half.
						return PersonsListHere.Where(x => (x.FieldServiceGroupID == SelectedFieldServiceGroup.ID || SelectedFieldServiceGroup.ID == -1)).OrderBy(x => x.Inactive).ToList();



					case 1://All
						   //===========PRIVILEGES
						return PersonsListHere.Where(x => x.Privilege != Privilege.No && (x.FieldServiceGroupID == SelectedFieldServiceGroup.ID || SelectedFieldServiceGroup.ID == -1)).ToList();

					case 2://Active
						return PersonsListHere.Where(x => x.Active && x.Privilege != Privilege.No && (x.FieldServiceGroupID == SelectedFieldServiceGroup.ID || SelectedFieldServiceGroup.ID == -1)).ToList();
					// This is case 2 with people whose Regular flag is set taken out.
					case 3://Active Not Regular
						return PersonsListHere.Where(x => x.Active && x.Privilege != Privilege.No && !x.Regular && (x.FieldServiceGroupID == SelectedFieldServiceGroup.ID || SelectedFieldServiceGroup.ID == -1)).ToList();
					case 4: //Inactive
						return PersonsListHere.Where(x => !x.Active && x.Privilege != Privilege.No && (x.FieldServiceGroupID == SelectedFieldServiceGroup.ID || SelectedFieldServiceGroup.ID == -1)).ToList();

					case 5://UBP
						return PersonsListHere.Where(x => x.Privilege == Privilege.UBP && (x.FieldServiceGroupID == SelectedFieldServiceGroup.ID || SelectedFieldServiceGroup.ID == -1)).ToList();
					case 6://No
						return PersonsListHere.Where(x => x.Privilege == Privilege.No && (x.FieldServiceGroupID == SelectedFieldServiceGroup.ID || SelectedFieldServiceGroup.ID == -1)).ToList();
					// This excludes only No and UBP, so elders and MS are counted as Pub.
					case 7://Pub
						return PersonsListHere.Where(x => x.Privilege != Privilege.No && x.Privilege != Privilege.UBP && (x.FieldServiceGroupID == SelectedFieldServiceGroup.ID || SelectedFieldServiceGroup.ID == -1)).ToList();
					case 8://Elder
						return PersonsListHere.Where(x => x.Privilege == Privilege.E && (x.FieldServiceGroupID == SelectedFieldServiceGroup.ID || SelectedFieldServiceGroup.ID == -1)).ToList();
					case 9://MS
						return PersonsListHere.Where(x => x.Privilege == Privilege.MS && (x.FieldServiceGroupID == SelectedFieldServiceGroup.ID || SelectedFieldServiceGroup.ID == -1)).ToList();
					case 10://ElderMS
						return PersonsListHere.Where(x => (x.Privilege == Privilege.E || x.Privilege == Privilege.MS) && (x.FieldServiceGroupID == SelectedFieldServiceGroup.ID || SelectedFieldServiceGroup.ID == -1)).ToList();
					// This checks only for active males who are not E or MS, so people whose
					// privilege is No or UBP are included too.
					case 11://Brothers
						return PersonsListHere.Where(x => x.Active && x.Gender == Gender.Male && x.Privilege != Privilege.E && x.Privilege != Privilege.MS && (x.FieldServiceGroupID == SelectedFieldServiceGroup.ID || SelectedFieldServiceGroup.ID == -1)).ToList();

					// Cases 12 and 13 use the same privilege rule as case 7, split by gender.
					case 12://MaleAll
						return PersonsListHere.Where(x => x.Gender == Gender.Male && x.Privilege != Privilege.No && x.Privilege != Privilege.UBP && (x.FieldServiceGroupID == SelectedFieldServiceGroup.ID || SelectedFieldServiceGroup.ID == -1)).ToList();
					case 13://FMaleAll
						return PersonsListHere.Where(x => x.Gender == Gender.Female && x.Privilege != Privilege.No && x.Privilege != Privilege.UBP && (x.FieldServiceGroupID == SelectedFieldServiceGroup.ID || SelectedFieldServiceGroup.ID == -1)).ToList();

					case 14://Active Pioneer
						// A person counts if they have any pioneer status other than None, or if
						// any report of theirs with AP set falls in the same month and year as
						// DateTime.Now.
						return PersonsListHere.Where(x => ((x.PioneerStatus != PioneerStatusTypes.None ) || (PublisherReportsList.ToList().Any(y => (y.PersonID == x.PersonID && y.Date.Month == DateTime.Now.Month && y.Date.Year == DateTime.Now.Year && y.AP)))) && (x.FieldServiceGroupID == SelectedFieldServiceGroup.ID || SelectedFieldServiceGroup.ID == -1)).ToList();
					case 15://RP
						return PersonsListHere.Where(x => x.PioneerStatus == PioneerStatusTypes.RegularPioneer && (x.FieldServiceGroupID == SelectedFieldServiceGroup.ID || SelectedFieldServiceGroup.ID == -1)).ToList();
					case 16://AP
						// Unlike case 15, this also takes someone whose status is not
						// AuxiliaryPioneer, such as a regular pioneer, if they have a
						// current-month report with AP set.
						return PersonsListHere.Where(x => (x.FieldServiceGroupID == SelectedFieldServiceGroup.ID || SelectedFieldServiceGroup.ID == -1) && (x.PioneerStatus == PioneerStatusTypes.AuxiliaryPioneer || (PublisherReportsList.ToList().Any(y => (y.PersonID == x.PersonID && y.Date.Month == DateTime.Now.Month && y.Date.Year == DateTime.Now.Year && y.AP))))).ToList();
					case 17://SP
						return PersonsListHere.Where(x => x.PioneerStatus == PioneerStatusTypes.SpecialPioneer && (x.FieldServiceGroupID == SelectedFieldServiceGroup.ID || SelectedFieldServiceGroup.ID == -1)).ToList();
					case 18://MF
						return PersonsListHere.Where(x => x.PioneerStatus == PioneerStatusTypes.FieldMissionary && (x.FieldServiceGroupID == SelectedFieldServiceGroup.ID || SelectedFieldServiceGroup.ID == -1)).ToList();

					case 19://Overseer
						return PersonsListHere.Where(x => x.GroupResponsibility == GroupResponsibilities.Overseer && (x.FieldServiceGroupID == SelectedFieldServiceGroup.ID || SelectedFieldServiceGroup.ID == -1)).ToList();
					case 20://Assistant
						return PersonsListHere.Where(x => x.GroupResponsibility == GroupResponsibilities.Assistant && (x.FieldServiceGroupID == SelectedFieldServiceGroup.ID || SelectedFieldServiceGroup.ID == -1)).ToList();
					case 21://Family Head
						return PersonsListHere.Where(x => x.FamilyHead && (x.FieldServiceGroupID == SelectedFieldServiceGroup.ID || SelectedFieldServiceGroup.ID == -1)).ToList();
					case 22://ElderlyInfirm
						return PersonsListHere.Where(x => x.ElderlyInfirm && (x.FieldServiceGroupID == SelectedFieldServiceGroup.ID || SelectedFieldServiceGroup.ID == -1)).ToList();
					case 23://Child
						return PersonsListHere.Where(x => x.Child && (x.FieldServiceGroupID == SelectedFieldServiceGroup.ID || SelectedFieldServiceGroup.ID == -1)).ToList();
					case 24://Blind
						return PersonsListHere.Where(x => x.Blind && (x.FieldServiceGroupID == SelectedFieldServiceGroup.ID || SelectedFieldServiceGroup.ID == -1)).ToList();
					case 25://Deaf
						return PersonsListHere.Where(x => x.Deaf && (x.FieldServiceGroupID == SelectedFieldServiceGroup.ID || SelectedFieldServiceGroup.ID == -1)).ToList();
					case 27:
						return PersonsListHere.Where(x => x.CustomInformation1  && (x.FieldServiceGroupID == SelectedFieldServiceGroup.ID || SelectedFieldServiceGroup.ID == -1)).ToList();
					case 28:
						return PersonsListHere.Where(x => x.Anointed && (x.FieldServiceGroupID == SelectedFieldServiceGroup.ID || SelectedFieldServiceGroup.ID == -1)).ToList();
					case 29:
						return PersonsListHere.Where(x => x.KingdomHallKey && (x.FieldServiceGroupID == SelectedFieldServiceGroup.ID || SelectedFieldServiceGroup.ID == -1)).ToList();
					case 30:
						return PersonsListHere.Where(x => x.CustomSpiritual1 && (x.FieldServiceGroupID == SelectedFieldServiceGroup.ID || SelectedFieldServiceGroup.ID == -1)).ToList();
					case 31:
						return PersonsListHere.Where(x => x.CustomSpiritual2 && (x.FieldServiceGroupID == SelectedFieldServiceGroup.ID || SelectedFieldServiceGroup.ID == -1)).ToList();
					case 32:
						return PersonsListHere.Where(x => x.CustomSpiritual3 && (x.FieldServiceGroupID == SelectedFieldServiceGroup.ID || SelectedFieldServiceGroup.ID == -1)).ToList();
					case 33:
						return PersonsListHere.Where(x => x.CustomSpiritual4 && (x.FieldServiceGroupID == SelectedFieldServiceGroup.ID || SelectedFieldServiceGroup.ID == -1)).ToList();
					case 34:
						return PersonsListHere.Where(x => x.CustomSpiritual5 && (x.FieldServiceGroupID == SelectedFieldServiceGroup.ID || SelectedFieldServiceGroup.ID == -1)).ToList();
					case 35:
						return PersonsListHere.Where(x => x.CustomSpiritual6 && (x.FieldServiceGroupID == SelectedFieldServiceGroup.ID || SelectedFieldServiceGroup.ID == -1)).ToList();
					case 36:
						return PersonsListHere.Where(x => x.CustomSpiritual7 && (x.FieldServiceGroupID == SelectedFieldServiceGroup.ID || SelectedFieldServiceGroup.ID == -1)).ToList();
					case 37:
						return PersonsListHere.Where(x => x.DoesNotReportHere && (x.FieldServiceGroupID == SelectedFieldServiceGroup.ID || SelectedFieldServiceGroup.ID == -1)).ToList();

					// Removed people who have not moved. These come from PersonsList rather than
					// PersonsListHere, and the group filter is not applied.
					case 38:
						return PersonsList.Where(x => !x.Moved && x.Removed).ToList();
					// Moved people, whether or not Removed is set, also from PersonsList and
					// across all groups.
					case 39:
						return PersonsList.Where(x => x.Moved).ToList();
					default:
						return new List<Person>();
				}
			}
		}

		#endregion


	}
}
