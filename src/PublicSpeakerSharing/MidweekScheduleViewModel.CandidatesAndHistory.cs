/*
 * Builds the list of people offered for a midweek meeting part and the data shown alongside it.
 * BuildPersonCandidates narrows the congregation's persons by gender filter, language group and
 * the part's eligibility flag. CreateCandidateItems then turns each person into a display item
 * carrying warnings and their most recent matching assignment, ordered oldest first. The remaining
 * methods keep SelectedPerson in step with the chosen item, load that person's full assignment
 * history newest first, and refresh the events for the selected week.
 */
using MicroMvvm;
using NWS_Desktop.Helpers;
using NWS_Desktop.Models;
using NWS_Desktop.UI_Objects.Enums;
using System;
using System.Collections.Generic;
using System.Linq;

namespace PublicSpeakerSharing
{
	public sealed partial class MidweekScheduleViewModel : ObservableObject
	{
		/// <summary>
		/// Returns an empty list when clmSchedule is null or the part type matches none of the
		/// branches. It always sets SelectedApplyPartType first, even on the Unfiltered path, and
		/// every branch passes that value on to CreateCandidateItems.
		/// </summary>
		private List<SelectCLMPersonItem> BuildPersonCandidates(CLMSchedule clmSchedule, PartTypes partType, int partNumber, PersonFilterType personFilterType, bool includeLastAssignmentDates)
		{
			if (clmSchedule != null)
			{
				SelectedApplyPartType = HelperMethods.GetApplyPartType(partType, clmSchedule);

				// partDate is derived from the schedule's date and is the date the warnings are
				// checked against.
				DateTime partDate = HelperMethods.MondayDateToCongregationMidweekMeetingDateTime(clmSchedule.Date, appContext, null, 0);

				List<Person> tempPersonList = new List<Person>();

				// First, attempt to get the list of persons allowed for this part

				if (personFilterType == PersonFilterType.Unfiltered)
				{
					// Unfiltered skips the language group and eligibility filters entirely and
					// keeps the original list order.
					return CreateCandidateItems(partDate, appContext.PersonsListHere, partType, SelectedApplyPartType, includeLastAssignmentDates);
				}
				else if (personFilterType == PersonFilterType.MaleOnly)
				{
					// Ordering by a fresh Guid shuffles the list. Because the later OrderBy on
					// RecentDate is stable, people with equal dates, such as several never
					// assigned, come out in a different order each time.
					tempPersonList = appContext.PersonsListHere.Where(x => x.Gender == Gender.Male).OrderBy(id => Guid.NewGuid()).ToList();
				}
				else if (personFilterType == PersonFilterType.FemaleOnly)
				{
					tempPersonList = appContext.PersonsListHere.Where(x => x.Gender == Gender.Female).OrderBy(id => Guid.NewGuid()).ToList();
				}
				else
				{
					tempPersonList = appContext.PersonsListHere.OrderBy(id => Guid.NewGuid()).ToList();
				}

				// Next, if language group was provided, filter down to only persons in that group

				if (SelectedLanguageGroup != null && SelectedLanguageGroup.ID != -2)
				{
					// A group ID of -2 is handled the same as having no group selected;
					// RefreshCongregationEvents passes -2 when none is selected.
					tempPersonList = tempPersonList.Where(x => SelectedLanguageGroup.PersonsInGroup.Contains(x.ID)).ToList();
				}
				else if (appContext.OtherGroupsList.Any(x => x.IsLanguageGroup))
				{
					// No language group selected, but some exist: only select persons in normal congregation
					tempPersonList = tempPersonList.Where(x => !x.UseForLanguageGroupOnly).ToList();
				}

				// Finally filter the list of persons by part position

				if (partType == PartTypes.Chairman)
				{
					return CreateCandidateItems(partDate, tempPersonList.Where(x => x.UseForChairman).ToList(), partType, SelectedApplyPartType, includeLastAssignmentDates);
				}
				else if (partType == PartTypes.AuxiliaryClassroomCounselor)
				{
					return CreateCandidateItems(partDate, tempPersonList.Where(x => x.UseForAuxiliaryCounselor).ToList(), partType, SelectedApplyPartType, includeLastAssignmentDates);
				}
				else if (partType == PartTypes.OpeningPrayer || partType == PartTypes.ClosingPrayer)
				{
					return CreateCandidateItems(partDate, tempPersonList.Where(x => x.UseForPrayers).ToList(), partType, SelectedApplyPartType, includeLastAssignmentDates);
				}
				else if (partType == PartTypes.TreasuresTalk)
				{
					return CreateCandidateItems(partDate, tempPersonList.Where(x => x.UseForTreasuresTalk).ToList(), partType, SelectedApplyPartType, includeLastAssignmentDates);
				}
				else if (partType == PartTypes.SpiritualGems)
				{
					return CreateCandidateItems(partDate, tempPersonList.Where(x => x.UseForTreasuresGems).ToList(), partType, SelectedApplyPartType, includeLastAssignmentDates);
				}
				else if (partType == PartTypes.Living1 || partType == PartTypes.Living2 || partType == PartTypes.Living3)
				{
					return CreateCandidateItems(partDate, tempPersonList.Where(x => x.UseForLivingParts).ToList(), partType, SelectedApplyPartType, includeLastAssignmentDates);
				}
				else if (partType == PartTypes.CBS)
				{
					return CreateCandidateItems(partDate, tempPersonList.Where(x => x.UseForCBS).ToList(), partType, SelectedApplyPartType, includeLastAssignmentDates);
				}
				else if (partType == PartTypes.CBSReader)
				{
					return CreateCandidateItems(partDate, tempPersonList.Where(x => x.UseForCBSReader).ToList(), partType, SelectedApplyPartType, includeLastAssignmentDates);
				}
				else if (partType == PartTypes.BibleReading)
				{
					// The Apply and assistant branches exclude those same people.
					return CreateCandidateItems(partDate, tempPersonList.Where(x => x.UseForTreasuresBR).ToList(), partType, SelectedApplyPartType, includeLastAssignmentDates);
				}
				else if (partType == PartTypes.Apply1 || partType == PartTypes.Apply2 || partType == PartTypes.Apply3 || partType == PartTypes.Apply4)
				{
					// If SelectedApplyPartType matches none of the cases below, tempList stays
					// empty and no candidates are offered.
					List<Person> tempList = new List<Person>();

					if (SelectedApplyPartType == ApplyPartTypes.StartingAConversation)
					{
						tempList = tempPersonList.Where(x => x.UseForApplyIC).ToList();
					}
					else if (SelectedApplyPartType == ApplyPartTypes.FollowingUp)
					{
						tempList = tempPersonList.Where(x => x.UseForApplyRV).ToList();
					}
					else if (SelectedApplyPartType == ApplyPartTypes.MakingDisciples)
					{
						tempList = tempPersonList.Where(x => x.UseForApplyBS).ToList();
					}
					else if (SelectedApplyPartType == ApplyPartTypes.ExplainingYourBeliefsTalk)
					{
						// Only the Talk variant of Explaining Your Beliefs adds a male-only check;
						// the Demo variant accepts anyone with the same flag.
						tempList = tempPersonList.Where(x => x.UseForApplyExplaining && x.Gender == Gender.Male).ToList();
					}
					else if (SelectedApplyPartType == ApplyPartTypes.ExplainingYourBeliefsDemo)
					{
						tempList = tempPersonList.Where(x => x.UseForApplyExplaining).ToList();
					}
					else if (SelectedApplyPartType == ApplyPartTypes.Talk)
					{
						tempList = tempPersonList.Where(x => x.UseForApplyStudentTalk).ToList();
					}
					else if (SelectedApplyPartType == ApplyPartTypes.Discussion)
					{
						// Discussion reuses the Living parts eligibility flag rather than a flag
						// of its own.
						tempList = tempPersonList.Where(x => x.UseForLivingParts).ToList();
					}

					// Applied after every Apply sub-type, so a person flagged for Bible reading
					// never appears for an Apply part, whatever their other flags.
					tempList = tempList.Where(x => !x.UseForTreasuresBR).ToList();

					return CreateCandidateItems(partDate, tempList, partType, SelectedApplyPartType, includeLastAssignmentDates);
				}
				// Unique, assistants could be male or female
				else if (partType == PartTypes.Apply1Assistant || partType == PartTypes.Apply2Assistant || partType == PartTypes.Apply3Assistant || partType == PartTypes.Apply4Assistant)
				{
					(Gender linkedPartGender, int linkedFamilyID) = GetAssistantGenderAndFamily(clmSchedule.Date, partType, partNumber);

					// A candidate either matches the gender of the linked part's student, or
					// belongs to the student's family (FamilyID 0 or below never pairs).
					IEnumerable<Person> peoples = tempPersonList.Where(x => !x.UseForTreasuresBR && (x.Gender == linkedPartGender || (linkedFamilyID > 0 && x.FamilyID == linkedFamilyID)));

					return CreateCandidateItems(partDate, peoples.ToList(), partType, SelectedApplyPartType, includeLastAssignmentDates);
				}
			}

			// Reached when clmSchedule is null or partType is a value none of the branches handle.
			return new List<SelectCLMPersonItem>();
		}

		private void UpdateSelectedPerson()
		{
			if (SelectedCLMPersonItem != null)
			{
				// Resolves the item's PersonID against the full persons list. If no person
				// matches, SelectedPerson becomes null, the same as when no item is selected.
				SelectedPerson = appContext.PersonsListHere.FirstOrDefault(x => x.ID.Equals(SelectedCLMPersonItem.PersonID));
				return;
			}

			SelectedPerson = null;
		}

		/// <summary>
		/// Performs the same lookup as UpdateSelectedPerson but returns the result without changing
		/// any state. The parameter is a whole item, not an ID.
		/// </summary>
		private Person FindPersonForItem(SelectCLMPersonItem personId)
		{
			if (personId != null)
			{
				return appContext.PersonsListHere.FirstOrDefault(x => x.ID.Equals(personId.PersonID));
			}
			else
			{
				return null;
			}
		}

		private List<SelectCLMPersonItem> CreateCandidateItems(DateTime date, List<Person> persons, PartTypes partType, ApplyPartTypes applyPartType, bool includeLastAssignmentDates)
		{
			CLMAssignment xItem;

			// Apply and Bible reading parts use the school gap setting; all other parts use the
			// non-school gap.
			int timeBetweenParts = HelperMethods.IsApplyOrBibleReadingPart(partType) ? appContext.Settings.MinimumTimeBetweenCLMSchoolParts : appContext.Settings.MinimumTimeBetweenCLMNonSchoolParts;

			// When includeLastAssignmentDates is false, a null list is passed and the warning
			// helper receives the inverse flag. In that mode each item also gets a history
			// description and a group name.
			List<CLMAssignment> clmAssignments = includeLastAssignmentDates ? appContext.CLMAssignmentsList : null;

			var personItems = new List<SelectCLMPersonItem>();

			// A null or empty persons list yields an empty result.
			if (persons != null && persons.Count > 0)
			{
				foreach (var person in persons)
				{
					string warningText = string.Empty;
					bool warningAway = false;
					bool warningPart = false;
					bool warningDuty = false;
					bool warningWithinGap = false;

					(warningText, warningAway, warningPart, warningDuty, warningWithinGap) = HelperMethods.GetCLMSchedulePersonDisplayWarnings(appContext, person, partType, date, timeBetweenParts, appContext.Settings.FamilyOnSameDayAvoidScheduling, clmAssignments, !includeLastAssignmentDates);

					// Initialize last assignment date to null
					DateTime? lastAssignmentDate = null;
					string historyStringDescription = string.Empty;

					// Get last assignment per assignment type
					xItem = HelperMethods.FindBestAssignment(appContext, person.ID, partType, applyPartType, SelectedRecentCLMFilterType, clmAssignments);

					// With no matching assignment, RecentDate stays null. A nullable date that is
					// null sorts before any date, so a never-assigned person is listed ahead of
					// one assigned eight weeks ago, who in turn comes before one assigned last
					// week.
					if (xItem != null)
					{
						lastAssignmentDate = xItem.Date;

						// The text description is built only in the mode that also shows group
						// names.
						if (!includeLastAssignmentDates)
						{
							// Get a string description of the last assignment
							historyStringDescription = HelperMethods.DescribeAssignment(appContext, xItem, true);
						}
					}

					// Group is left null when includeLastAssignmentDates is true, so no group name
					// lookup is made in that mode.
					personItems.Add(new SelectCLMPersonItem
					{
						Away = warningAway,
						WarningPart = warningPart,
						WarningPartWithinGap = warningWithinGap,
						WarningDuty = warningDuty,
						WarningText = warningText,
						PersonID = person.ID,
						FirstName = person.FirstName,
						LastName = person.LastName,
						Gender = person.Gender,
						Privilege = person.Privilege,
						Group = includeLastAssignmentDates ? null : appContext.GetFieldServiceGroupName(person.FieldServiceGroupID),
						RecentDate = lastAssignmentDate,
						RecentDescription = historyStringDescription
					});
				}
			}

			// Sorts ascending so the people who have waited longest, or never had the part, come
			// first.
			return personItems.OrderBy(x => x.RecentDate).ToList();
		}

		public List<CLMAssignment> CLMAssignmentHistory
		{
			get
			{
				return clmAssignmentHistoryList;
			}
			set
			{
				// The comparison checks reference equality, so assigning the same list instance
				// raises no change notification even if its contents have changed.
				if (clmAssignmentHistoryList != value)
				{
					clmAssignmentHistoryList = value;
					RaisePropertyChanged(nameof(CLMAssignmentHistory));
				}
			}
		}

		/// <summary>
		/// When SelectedPerson is null, the previous history is left in place rather than cleared.
		/// </summary>
		private void UpdateAssignmentHistory()
		{
			if (SelectedPerson != null)
			{
				// Includes every assignment for the person, of any part type, newest first.
				CLMAssignmentHistory = appContext.CLMAssignmentsList
					.Where(x => x.PersonID.Equals(SelectedPerson.ID))
					.OrderByDescending(x => x.Date)
					.ToList();
			}
		}

		private void RefreshCongregationEvents()
		{
			// SelectedWeek must be set before this is called. -2 is passed when no language group
			// is selected.
			CongregationEventsThisWeek = appContext.GetEventsForWeek(SelectedWeek.Date, SelectedLanguageGroup?.ID ?? -2);

			CongregationEvent coEventThisWeek = appContext.FindEventForWeek(SelectedWeek.Date, SelectedLanguageGroup?.ID ?? -2);

			// Only a circuit overseer visit is kept; any other event type, or no event, sets
			// COEventThisWeek to null.
			COEventThisWeek = coEventThisWeek != null && coEventThisWeek.Type == EventTypes.CircuitOverseerVisit ? coEventThisWeek : null;
		}
	}
}
