/*
 * Turns the selected midweek schedule's assignments into one bindable property per meeting part,
 * and holds the auto-assign switches for those parts. When a source property changes and
 * isUpdating is false, OnSourcePropertyChanged keeps the entries of appContext.CLMAssignmentsList
 * that an AssignmentFilter's IsOnScheduleDate accepts for SelectedCLMSchedule. It then stores the
 * first match for each part in that part's assignment property. Each assignment setter also raises
 * a change for a matching ButtonText property, which asks appContext.GetPersonLabel for a label on
 * every read. The master auto-assign flags push their value into groups of part flags, and
 * clearing AutoAssignMainHall clears the main-hall group.
 */
using System.ComponentModel;
using System.Linq;
using System.Collections.Generic;
using MicroMvvm;
using NWS_Desktop.Models;
using NWS_Desktop.UI_Objects.Enums;

namespace PublicSpeakerSharing
{
    public sealed partial class MidweekScheduleViewModel : ObservableObject
    {

		/// <summary>
		/// Backing field for IsProcessing. Writing the field directly raises no change
		/// notification; only the property setter does.
		/// </summary>
		private bool isProcessing;

		/// <summary>
		/// Neither sender nor args is read, so any change on the source rebuilds every part
		/// assignment. While isUpdating is true the call does nothing, and the properties keep
		/// their old values until a later change arrives with isUpdating false.
		/// </summary>
		private void OnSourcePropertyChanged(object sender, PropertyChangedEventArgs args)
		{
			// A new filter is built and linked to this view model on every call, even when
			// isUpdating turns the rest of the method into a no-op.
			AssignmentFilter filter = new AssignmentFilter();
			filter.ViewModel = this;
			if (!isUpdating)
			{
				// Schedule must be set before the Where below runs IsOnScheduleDate, because
				// ToList evaluates the predicate immediately.
				filter.Schedule = SelectedCLMSchedule;
				// ToList materializes the matches once, so the twenty FirstOrDefault scans below
				// walk this short list and do not rerun the Where over the whole appContext list.
				// If nothing matches, every part property becomes null and each button text falls
				// back to person id 0.
				List<CLMAssignment> i = appContext.CLMAssignmentsList.Where(filter.IsOnScheduleDate).ToList();
				// FirstOrDefault picks the earliest entry in list order. If two assignments match
				// one part, the later one is never shown, and a part with no match is set to null.
				ChairmanAssignment = i.FirstOrDefault(PredicateCache.Instance.IsChairmanPart);
				OpeningPrayerAssignment = i.FirstOrDefault((CLMAssignment x) => x.PartType == PartTypes.OpeningPrayer);
				ClosingPrayerAssignment = i.FirstOrDefault((CLMAssignment y) => y.PartType == PartTypes.ClosingPrayer);
				TreasuresTalkAssignment = i.FirstOrDefault(PredicateCache.Instance.IsTreasuresTalkPart);
				SpiritualGemsAssignment = i.FirstOrDefault((CLMAssignment x) => x.PartType == PartTypes.SpiritualGems);
				Living1Assignment = i.FirstOrDefault(PredicateCache.Instance.IsLiving1Part);
				Living2Assignment = i.FirstOrDefault(PredicateCache.Instance.IsLiving2Part);
				Living3Assignment = i.FirstOrDefault(PredicateCache.Instance.IsLiving3Part);
				CBSAssignment = i.FirstOrDefault((CLMAssignment x) => x.PartType == PartTypes.CBS);
				CBSReaderAssignment = i.FirstOrDefault((CLMAssignment x) => x.PartType == PartTypes.CBSReader);
				// From here on the predicates are instance methods of this call's filter, so their
				// results can depend on the Schedule and ViewModel set on it above. The earlier
				// parts use PredicateCache predicates or a plain PartType comparison.
				AuxiliaryCounselorAssignment = i.FirstOrDefault(filter.IsCounselorForSchool);
				BibleReadingAssignment = i.FirstOrDefault(filter.IsBibleReadingForSelectedSchool);
				Apply1Assignment = i.FirstOrDefault(filter.IsApply1ForSchool);
				Apply2Assignment = i.FirstOrDefault(filter.IsApply2ForSchool);
				Apply3Assignment = i.FirstOrDefault(filter.IsApply3ForSchool);
				Apply4Assignment = i.FirstOrDefault(filter.IsApply4ForSchool);
				Apply1AssistantAssignment = i.FirstOrDefault(filter.IsApply1AssistantForSchool);
				Apply2AssistantAssignment = i.FirstOrDefault(filter.IsApply2AssistantForSchool);
				Apply3AssistantAssignment = i.FirstOrDefault(filter.IsApply3AssistantForSchool);
				Apply4AssistantAssignment = i.FirstOrDefault(filter.IsApply4AssistantForSchool);
			}
		}

		/// <summary>
		/// Every assignment property below follows this pattern. The setter returns early when the
		/// new value equals the stored one by !=, so repeated rebuilds with the same objects raise
		/// no events.
		/// </summary>
		public CLMAssignment ChairmanAssignment
		{
			get
			{
				return chairmanAssignment;
			}
			set
			{
				if (chairmanAssignment != value)
				{
					chairmanAssignment = value;
					// ChairmanButtonText is computed and has no notification of its own. Raising
					// its name here is what makes bound buttons refresh when the assignment
					// changes.
					RaisePropertyChanged("ChairmanAssignment");
					RaisePropertyChanged("ChairmanButtonText");
				}
			}
		}

		/// <summary>
		/// With no assignment, the person id passed is 0, so GetPersonLabel decides what an empty
		/// part shows. The label uses NameFormat.Duplicate with no contact information, and every button
		/// text in this class uses the same arguments.
		/// </summary>
		public string ChairmanButtonText => appContext.GetPersonLabel(ChairmanAssignment?.PersonID ?? 0, NameFormat.Duplicate, false);

		/// <summary>
		/// The fields clmAssignment02 through clmAssignment08 back, in order, the opening prayer,
		/// closing prayer, treasures talk, spiritual gems and the three living parts.
		/// </summary>
		public CLMAssignment OpeningPrayerAssignment
		{
			get
			{
				return clmAssignment02;
			}
			set
			{
				if (clmAssignment02 != value)
				{
					clmAssignment02 = value;
					RaisePropertyChanged("OpeningPrayerAssignment");
					// The second notification keeps the computed button text in step, exactly as
					// for the chairman.
					RaisePropertyChanged("OpeningPrayerButtonText");
				}
			}
		}

		/// <summary>
		/// The label is not cached. Each read calls GetPersonLabel again, so it reflects the
		/// current assignment's PersonID.
		/// </summary>
		public string OpeningPrayerButtonText => appContext.GetPersonLabel(OpeningPrayerAssignment?.PersonID ?? 0, NameFormat.Duplicate, false);

		public CLMAssignment ClosingPrayerAssignment
		{
			get
			{
				return clmAssignment03;
			}
			set
			{
				if (clmAssignment03 != value)
				{
					clmAssignment03 = value;
					RaisePropertyChanged("ClosingPrayerAssignment");
					RaisePropertyChanged("ClosingPrayerButtonText");
				}
			}
		}

		public string ClosingPrayerButtonText => appContext.GetPersonLabel(ClosingPrayerAssignment?.PersonID ?? 0, NameFormat.Duplicate, false);

		/// <summary>
		/// TreasuresTalkAssignment is filled from PredicateCache.Instance.IsTreasuresTalkPart
		/// rather than a PartType comparison.
		/// </summary>
		public CLMAssignment TreasuresTalkAssignment
		{
			get
			{
				return clmAssignment04;
			}
			set
			{
				if (clmAssignment04 != value)
				{
					clmAssignment04 = value;
					RaisePropertyChanged("TreasuresTalkAssignment");
					RaisePropertyChanged("TreasuresTalkButtonText");
				}
			}
		}

		public string TreasuresTalkButtonText => appContext.GetPersonLabel(TreasuresTalkAssignment?.PersonID ?? 0, NameFormat.Duplicate, false);

		/// <summary>
		/// SpiritualGemsAssignment is filled by matching PartTypes.SpiritualGems directly.
		/// </summary>
		public CLMAssignment SpiritualGemsAssignment
		{
			get
			{
				return clmAssignment05;
			}
			set
			{
				if (clmAssignment05 != value)
				{
					clmAssignment05 = value;
					RaisePropertyChanged("SpiritualGemsAssignment");
					RaisePropertyChanged("SpiritualGemsButtonText");
				}
			}
		}

		public string SpiritualGemsButtonText => appContext.GetPersonLabel(SpiritualGemsAssignment?.PersonID ?? 0, NameFormat.Duplicate, false);

		/// <summary>
		/// Living1 to Living3 each have their own PredicateCache predicate, so each slot holds at
		/// most one assignment.
		/// </summary>
		public CLMAssignment Living1Assignment
		{
			get
			{
				return clmAssignment06;
			}
			set
			{
				if (clmAssignment06 != value)
				{
					clmAssignment06 = value;
					RaisePropertyChanged("Living1Assignment");
					RaisePropertyChanged("Living1ButtonText");
				}
			}
		}

		public string Living1ButtonText => appContext.GetPersonLabel(Living1Assignment?.PersonID ?? 0, NameFormat.Duplicate, false);

		public CLMAssignment Living2Assignment
		{
			get
			{
				return clmAssignment07;
			}
			set
			{
				if (clmAssignment07 != value)
				{
					clmAssignment07 = value;
					RaisePropertyChanged("Living2Assignment");
					RaisePropertyChanged("Living2ButtonText");
				}
			}
		}

		public string Living2ButtonText => appContext.GetPersonLabel(Living2Assignment?.PersonID ?? 0, NameFormat.Duplicate, false);

		public CLMAssignment Living3Assignment
		{
			get
			{
				return clmAssignment08;
			}
			set
			{
				if (clmAssignment08 != value)
				{
					clmAssignment08 = value;
					RaisePropertyChanged("Living3Assignment");
					RaisePropertyChanged("Living3ButtonText");
				}
			}
		}

		public string Living3ButtonText => appContext.GetPersonLabel(Living3Assignment?.PersonID ?? 0, NameFormat.Duplicate, false);

		/// <summary>
		/// The CBS and CBS reader slots are filled by a plain PartType comparison with
		/// PartTypes.CBS and PartTypes.CBSReader.
		/// </summary>
		public CLMAssignment CBSAssignment
		{
			get
			{
				return cbsAssignment;
			}
			set
			{
				if (cbsAssignment != value)
				{
					cbsAssignment = value;
					RaisePropertyChanged("CBSAssignment");
					RaisePropertyChanged("CBSButtonText");
				}
			}
		}

		public string CBSButtonText => appContext.GetPersonLabel(CBSAssignment?.PersonID ?? 0, NameFormat.Duplicate, false);

		public CLMAssignment CBSReaderAssignment
		{
			get
			{
				return cbsReaderAssignment;
			}
			set
			{
				if (cbsReaderAssignment != value)
				{
					cbsReaderAssignment = value;
					RaisePropertyChanged("CBSReaderAssignment");
					RaisePropertyChanged("CBSReaderButtonText");
				}
			}
		}

		public string CBSReaderButtonText => appContext.GetPersonLabel(CBSReaderAssignment?.PersonID ?? 0, NameFormat.Duplicate, false);

		/// <summary>
		/// Filled through filter.IsCounselorForSchool, so which assignment lands here can change
		/// with the filter's state, unlike the main-hall slots above.
		/// </summary>
		public CLMAssignment AuxiliaryCounselorAssignment
		{
			get
			{
				return auxiliaryCounselorAssignment;
			}
			set
			{
				if (auxiliaryCounselorAssignment != value)
				{
					auxiliaryCounselorAssignment = value;
					RaisePropertyChanged("AuxiliaryCounselorAssignment");
					RaisePropertyChanged("AuxiliaryCounselorButtonText");
				}
			}
		}

		public string AuxiliaryCounselorButtonText => appContext.GetPersonLabel(AuxiliaryCounselorAssignment?.PersonID ?? 0, NameFormat.Duplicate, false);

		/// <summary>
		/// Filled through filter.IsBibleReadingForSelectedSchool.
		/// </summary>
		public CLMAssignment BibleReadingAssignment
		{
			get
			{
				return bibleReadingAssignment;
			}
			set
			{
				if (bibleReadingAssignment != value)
				{
					bibleReadingAssignment = value;
					RaisePropertyChanged("BibleReadingAssignment");
					RaisePropertyChanged("BibleReadingButtonText");
				}
			}
		}

		public string BibleReadingButtonText => appContext.GetPersonLabel(BibleReadingAssignment?.PersonID ?? 0, NameFormat.Duplicate, false);

		/// <summary>
		/// Apply1 to Apply4 and their assistants each come from a separate filter predicate, so a
		/// student part and its assistant are stored apart and notify separately.
		/// </summary>
		public CLMAssignment Apply1Assignment
		{
			get
			{
				return apply1Assignment;
			}
			set
			{
				if (apply1Assignment != value)
				{
					apply1Assignment = value;
					RaisePropertyChanged("Apply1Assignment");
					RaisePropertyChanged("Apply1ButtonText");
				}
			}
		}

		public string Apply1ButtonText => appContext.GetPersonLabel(Apply1Assignment?.PersonID ?? 0, NameFormat.Duplicate, false);

		public CLMAssignment Apply2Assignment
		{
			get
			{
				return apply2Assignment;
			}
			set
			{
				if (apply2Assignment != value)
				{
					apply2Assignment = value;
					RaisePropertyChanged("Apply2Assignment");
					RaisePropertyChanged("Apply2ButtonText");
				}
			}
		}

		public string Apply2ButtonText => appContext.GetPersonLabel(Apply2Assignment?.PersonID ?? 0, NameFormat.Duplicate, false);

		public CLMAssignment Apply3Assignment
		{
			get
			{
				return apply3Assignment;
			}
			set
			{
				if (apply3Assignment != value)
				{
					apply3Assignment = value;
					RaisePropertyChanged("Apply3Assignment");
					RaisePropertyChanged("Apply3ButtonText");
				}
			}
		}

		public string Apply3ButtonText => appContext.GetPersonLabel(Apply3Assignment?.PersonID ?? 0, NameFormat.Duplicate, false);

		public CLMAssignment Apply4Assignment
		{
			get
			{
				return apply4Assignment;
			}
			set
			{
				if (apply4Assignment != value)
				{
					apply4Assignment = value;
					RaisePropertyChanged("Apply4Assignment");
					RaisePropertyChanged("Apply4ButtonText");
				}
			}
		}

		public string Apply4ButtonText => appContext.GetPersonLabel(Apply4Assignment?.PersonID ?? 0, NameFormat.Duplicate, false);

		/// <summary>
		/// The assistant slots follow the same setter pattern, and their button texts also fall
		/// back to person id 0 when the slot is null.
		/// </summary>
		public CLMAssignment Apply1AssistantAssignment
		{
			get
			{
				return apply1AssistantAssignment;
			}
			set
			{
				if (apply1AssistantAssignment != value)
				{
					apply1AssistantAssignment = value;
					RaisePropertyChanged("Apply1AssistantAssignment");
					RaisePropertyChanged("Apply1AssistantButtonText");
				}
			}
		}

		public string Apply1AssistantButtonText => appContext.GetPersonLabel(Apply1AssistantAssignment?.PersonID ?? 0, NameFormat.Duplicate, false);

		public CLMAssignment Apply2AssistantAssignment
		{
			get
			{
				return apply2AssistantAssignment;
			}
			set
			{
				if (apply2AssistantAssignment != value)
				{
					apply2AssistantAssignment = value;
					RaisePropertyChanged("Apply2AssistantAssignment");
					RaisePropertyChanged("Apply2AssistantButtonText");
				}
			}
		}

		public string Apply2AssistantButtonText => appContext.GetPersonLabel(Apply2AssistantAssignment?.PersonID ?? 0, NameFormat.Duplicate, false);

		public CLMAssignment Apply3AssistantAssignment
		{
			get
			{
				return apply3AssistantAssignment;
			}
			set
			{
				if (apply3AssistantAssignment != value)
				{
					apply3AssistantAssignment = value;
					RaisePropertyChanged("Apply3AssistantAssignment");
					RaisePropertyChanged("Apply3AssistantButtonText");
				}
			}
		}

		public string Apply3AssistantButtonText => appContext.GetPersonLabel(Apply3AssistantAssignment?.PersonID ?? 0, NameFormat.Duplicate, false);

		public CLMAssignment Apply4AssistantAssignment
		{
			get
			{
				return apply4AssistantAssignment;
			}
			set
			{
				if (apply4AssistantAssignment != value)
				{
					apply4AssistantAssignment = value;
					RaisePropertyChanged("Apply4AssistantAssignment");
					RaisePropertyChanged("Apply4AssistantButtonText");
				}
			}
		}

		public string Apply4AssistantButtonText => appContext.GetPersonLabel(Apply4AssistantAssignment?.PersonID ?? 0, NameFormat.Duplicate, false);

		/// <summary>
		/// Switching this off clears the seven main-hall flags, and each flag raises its own change
		/// if it was set. Switching it on sets nothing else, so the flags keep whatever values they
		/// had. AutoAssignMainHall's own notification is raised after that cascade.
		/// </summary>
		public bool AutoAssignMainHall
		{
			get
			{
				return autoAssignMainHall;
			}
			set
			{
				if (autoAssignMainHall != value)
				{
					autoAssignMainHall = value;
					if (!autoAssignMainHall)
					{
						AutoAssignChairman = false;
						AutoAssignPrayers = false;
						AutoAssignTreasuresTalk = false;
						AutoAssignDiggingForSpiritualGems = false;
						AutoAssignLivingParts = false;
						AutoAssignCongregationBibleStudy = false;
						AutoAssignCBSReader = false;
					}
					RaisePropertyChanged("AutoAssignMainHall");
				}
			}
		}

		/// <summary>
		/// This setter has no equality check and raises no change notification, so a bound control
		/// does not see a value set from code. The same holds for AutoAssignAuxiliaryClassroom2.
		/// </summary>
		public bool AutoAssignAuxiliaryClassroom1
		{
			get
			{
				return autoAssignAuxiliaryClassroom1;
			}
			set
			{
				autoAssignAuxiliaryClassroom1 = value;
			}
		}

		public bool AutoAssignAuxiliaryClassroom2
		{
			get
			{
				return autoAssignAuxiliaryClassroom2;
			}
			set
			{
				autoAssignAuxiliaryClassroom2 = value;
			}
		}

		/// <summary>
		/// The master flag raises its change before the cascade. It then sets the same seven flags
		/// that turning off AutoAssignMainHall clears.
		/// </summary>
		public bool AutoAssignAllNonSchoolParts
		{
			get
			{
				return autoAssignAllNonSchoolParts;
			}
			set
			{
				if (autoAssignAllNonSchoolParts != value)
				{
					autoAssignAllNonSchoolParts = value;
					RaisePropertyChanged("AutoAssignAllNonSchoolParts");
					if (value)
					{
						// The chained assignment runs right to left and passes the assigned value
						// along. AutoAssignCBSReader is set first and AutoAssignChairman last, so
						// all seven flags end up true. Each one raises a change only if it was
						// false before.
						AutoAssignChairman = (AutoAssignPrayers = (AutoAssignTreasuresTalk = (AutoAssignDiggingForSpiritualGems = (AutoAssignLivingParts = (AutoAssignCongregationBibleStudy = AutoAssignCBSReader = true)))));
					}
					else
					{
						// The same chain with false. Turning the master flag off clears all seven,
						// even ones the user had set one by one.
						AutoAssignChairman = (AutoAssignPrayers = (AutoAssignTreasuresTalk = (AutoAssignDiggingForSpiritualGems = (AutoAssignLivingParts = (AutoAssignCongregationBibleStudy = AutoAssignCBSReader = false)))));
					}
				}
			}
		}

		/// <summary>
		/// The cascade covers the counselor, bible reading, school parts and assistants flags. It
		/// does not touch the auxiliary classroom flags.
		/// </summary>
		public bool AutoAssignAllSchoolParts
		{
			get
			{
				return autoAssignAllSchoolParts;
			}
			set
			{
				if (autoAssignAllSchoolParts != value)
				{
					autoAssignAllSchoolParts = value;
					RaisePropertyChanged("AutoAssignAllSchoolParts");
					if (value)
					{
						// Right to left: AutoAssignSchoolPartsAssistants is set first and
						// AutoAssignAuxiliaryCounselor last, all to true.
						AutoAssignAuxiliaryCounselor = (AutoAssignBibleReading = (AutoAssignSchoolParts = (AutoAssignSchoolPartsAssistants = true)));
					}
					else
					{
						AutoAssignAuxiliaryCounselor = (AutoAssignBibleReading = (AutoAssignSchoolParts = (AutoAssignSchoolPartsAssistants = false)));
					}
				}
			}
		}

		/// <summary>
		/// Setting a single flag does not write back to AutoAssignAllNonSchoolParts or
		/// AutoAssignMainHall. A master flag can therefore stay true while one of its part flags is
		/// false.
		/// </summary>
		public bool AutoAssignChairman
		{
			get
			{
				return autoAssignChairman;
			}
			set
			{
				if (autoAssignChairman != value)
				{
					autoAssignChairman = value;
					RaisePropertyChanged("AutoAssignChairman");
				}
			}
		}

		/// <summary>
		/// This one flag covers both the opening and the closing prayer slot.
		/// </summary>
		public bool AutoAssignPrayers
		{
			get
			{
				return autoAssignPrayers;
			}
			set
			{
				if (autoAssignPrayers != value)
				{
					autoAssignPrayers = value;
					RaisePropertyChanged("AutoAssignPrayers");
				}
			}
		}

		public bool AutoAssignTreasuresTalk
		{
			get
			{
				return autoAssignTreasuresTalk;
			}
			set
			{
				if (autoAssignTreasuresTalk != value)
				{
					autoAssignTreasuresTalk = value;
					RaisePropertyChanged("AutoAssignTreasuresTalk");
				}
			}
		}

		public bool AutoAssignDiggingForSpiritualGems
		{
			get
			{
				return autoAssignDiggingForSpiritualGems;
			}
			set
			{
				if (autoAssignDiggingForSpiritualGems != value)
				{
					autoAssignDiggingForSpiritualGems = value;
					RaisePropertyChanged("AutoAssignDiggingForSpiritualGems");
				}
			}
		}

		/// <summary>
		/// This one flag covers all three living part slots.
		/// </summary>
		public bool AutoAssignLivingParts
		{
			get
			{
				return autoAssignLivingParts;
			}
			set
			{
				if (autoAssignLivingParts != value)
				{
					autoAssignLivingParts = value;
					RaisePropertyChanged("AutoAssignLivingParts");
				}
			}
		}

		/// <summary>
		/// AutoAssignCBSReader is separate from this flag, although both masters set the two
		/// together.
		/// </summary>
		public bool AutoAssignCongregationBibleStudy
		{
			get
			{
				return autoAssignCongregationBibleStudy;
			}
			set
			{
				if (autoAssignCongregationBibleStudy != value)
				{
					autoAssignCongregationBibleStudy = value;
					RaisePropertyChanged("AutoAssignCongregationBibleStudy");
				}
			}
		}

		public bool AutoAssignCBSReader
		{
			get
			{
				return autoAssignCBSReader;
			}
			set
			{
				if (autoAssignCBSReader != value)
				{
					autoAssignCBSReader = value;
					RaisePropertyChanged("AutoAssignCBSReader");
				}
			}
		}

		/// <summary>
		/// The four school-side flags are set together by AutoAssignAllSchoolParts, but
		/// AutoAssignMainHall leaves them alone.
		/// </summary>
		public bool AutoAssignAuxiliaryCounselor
		{
			get
			{
				return autoAssignAuxiliaryCounselor;
			}
			set
			{
				if (autoAssignAuxiliaryCounselor != value)
				{
					autoAssignAuxiliaryCounselor = value;
					RaisePropertyChanged("AutoAssignAuxiliaryCounselor");
				}
			}
		}

		public bool AutoAssignBibleReading
		{
			get
			{
				return autoAssignBibleReading;
			}
			set
			{
				if (autoAssignBibleReading != value)
				{
					autoAssignBibleReading = value;
					RaisePropertyChanged("AutoAssignBibleReading");
				}
			}
		}

		/// <summary>
		/// This one flag covers the Apply1 to Apply4 slots, while their assistants are controlled
		/// by AutoAssignSchoolPartsAssistants.
		/// </summary>
		public bool AutoAssignSchoolParts
		{
			get
			{
				return autoAssignSchoolParts;
			}
			set
			{
				if (autoAssignSchoolParts != value)
				{
					autoAssignSchoolParts = value;
					RaisePropertyChanged("AutoAssignSchoolParts");
				}
			}
		}

		public bool AutoAssignSchoolPartsAssistants
		{
			get
			{
				return autoAssignSchoolPartsAssistants;
			}
			set
			{
				if (autoAssignSchoolPartsAssistants != value)
				{
					autoAssignSchoolPartsAssistants = value;
					RaisePropertyChanged("AutoAssignSchoolPartsAssistants");
				}
			}
		}

		/// <summary>
		/// A plain notifying flag. Nothing in this file reads it, so what it blocks or shows
		/// depends on the bindings and callers that use it.
		/// </summary>
		public bool IsProcessing
		{
			get
			{
				return isProcessing;
			}
			set
			{
				if (isProcessing != value)
				{
					isProcessing = value;
					RaisePropertyChanged("IsProcessing");
				}
			}
		}
	}
}
