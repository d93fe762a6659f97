/*
 * Assigns people to midweek meeting parts and keeps the stored assignments consistent with the
 * week's schedule. SelectPartType loads the current assignment for the chosen part, date and
 * school into the dialog's bound properties, shows the assignment dialog, and on confirmation
 * writes through SaveAssignment. SaveAssignment replaces any existing record for the same date,
 * part and school. The AssignJWStream, AssignNone and AssignOnline flags are set here, edited in
 * the dialog, and read back by SaveAssignment. Static helpers carry last week's apply-part
 * assignments forward and collect assignments for parts to rotate, while the rest clear
 * auto-assign flags, delete Living part assignments, reset school counts, raise change
 * notifications and build the language list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using MicroMvvm;
using NWS_Desktop.Helpers;
using NWS_Desktop.Models;
using NWS_Desktop.UI_Objects;
using NWS_Desktop.UI_Objects.Enums;

namespace PublicSpeakerSharing
{
public sealed partial class MidweekScheduleViewModel:ObservableObject
	{
		void SelectPartType (NWS_Desktop.UI_Objects.Enums.PartTypes partype)
		{
			{
				FilterText = string.Empty;
				// These locals keep the special-assignment flags as loaded, so that after the
				// dialog closes they can be compared with the edited properties to detect a
				// change.
				bool assignjwstream, assignnone;
				NWS_Desktop.Models.CLMAssignment clmassignment;
				
				// Reset first so flags from a previously opened part never carry over into this
				// one.
				AssignJWStream = AssignNone = AssignOnline = assignjwstream = assignnone = false;
				
				// The school number is the selected site's enum value plus one, so a site whose
				// underlying value is 0 maps to school 1.
				var school = (int) SelectedCLMSchool + 1;
			
				// These part types are always looked up and saved under school 1, whichever site
				// is selected.
				if (partype == PartTypes.Unknown ||
				    partype == PartTypes.OpeningPrayer ||
				    partype == PartTypes.ClosingPrayer ||
				    partype == PartTypes.TreasuresTalk ||
				    partype == PartTypes.SpiritualGems ||
				    partype == PartTypes.Living1 ||
				    partype == PartTypes.Living2 ||
				    partype == PartTypes.Living3 ||
				    partype == PartTypes.CBS ||
				    partype == PartTypes.CBSReader)
				{
					school = 1;
				}
			
				SelectedPartType = partype;

				SelectedApplyPartType =
					HelperMethods.GetApplyPartType (partype, SelectedCLMSchedule);
			
				SelectCLMPersonsList = BuildPersonCandidates (SelectedCLMSchedule, SelectedPartType, school, SelectedPersonFilter, false);

				SelectedPartTitle =
					appContext.GetPartDisplayTitle (SelectedCLMSchedule.Date, SelectedPartType,
						SelectedLanguageGroup?.ID ?? -2);

				SelectedPartDescription =
					appContext.GetPartDescription (SelectedCLMSchedule.Date, SelectedPartType,
						SelectedLanguageGroup?.ID ?? -2);

				// The first entry is a part-specific label, followed by brothers, sisters and
				// everyone; index 0 below selects the part-specific label.
				ShowPersonTypes = new List<string> ();

				// Bible reading and assistant parts are tested first, so the apply-part label is
				// only built for parts that neither test catches.
				if (partype == PartTypes.BibleReading)
				{
					ShowPersonTypes.Add (appContext.ProgramUI.Show + appContext.ProgramUI.SPACECHAR + appContext.ProgramUI.Assign +
					                     appContext.ProgramUI.SPACECHAR + appContext.ProgramUI.BibleReading);
				}
				else if (HelperMethods.IsAssistantPart (partype))
				{
					ShowPersonTypes.Add (appContext.ProgramUI.Show + appContext.ProgramUI.SPACECHAR + appContext.ProgramUI.Assign +
					                     appContext.ProgramUI.SPACECHAR + appContext.ProgramUI.AssistantCLM);
				}
				else if (HelperMethods.IsApplyOrBibleReadingPart (partype))
				{
					ShowPersonTypes.Add (appContext.ProgramUI.Show + appContext.ProgramUI.SPACECHAR + appContext.ProgramUI.Assign +
					                     appContext.ProgramUI.SPACECHAR +
					                     UiLabelResolver.GetApplyPartLabel (appContext.ProgramUI, SelectedApplyPartType, string.Empty));
				}
				else
				{
					ShowPersonTypes.Add (appContext.ProgramUI.Show + appContext.ProgramUI.SPACECHAR + appContext.ProgramUI.Assign +
					                     appContext.ProgramUI.SPACECHAR + SelectedPartTitle);
				}

				ShowPersonTypes.Add (appContext.ProgramUI.ShowBrothers);
				ShowPersonTypes.Add (appContext.ProgramUI.ShowSisters);
				ShowPersonTypes.Add (appContext.ProgramUI.ShowEveryone);

				SelectedShowPersonTypeIndex = 0;

				RecentTypes = HelperMethods.BuildRecentPartKeys (appContext, SelectedCLMSchedule.Date, partype,
					SelectedApplyPartType);

				// Apply and Bible reading parts start on recent-type index 1, while every other
				// part starts on index 0.
				if (HelperMethods.IsApplyOrBibleReadingPart (partype))
				{
					SelectedRecentTypeIndex = 1;
				}
				else
				{
					SelectedRecentTypeIndex = 0;
				}

				// The lookup key is the calendar day, part type and school, the same key
				// SaveAssignment uses to find the record it replaces.
				clmassignment = appContext.CLMAssignmentsList.FirstOrDefault (a =>
					a.Date.Date == SelectedCLMSchedule.Date.Date && a.PartType == partype && a.School == school);

				Person xperson = null;

				if (clmassignment != null)
				{
					// If no person has the stored ID, xperson stays null and the list's
					// preselected item is used further down.
					xperson = appContext.PersonsListHere.FirstOrDefault (a => a.ID == clmassignment.PersonID);
					AssignOnline = clmassignment.Online;

					if (clmassignment.PersonID == ProgramConstants.PERSON_ID_NONE)
					{
						AssignNone = true;
						assignnone = true;
					}
					else if (clmassignment.PersonID == ProgramConstants.PERSON_ID_JW_STREAM)
					{
						AssignJWStream = true;
						assignjwstream = true;
					}
				}

				// When the part is marked as stream or none, no person item is preselected.
				if (!AssignJWStream && !AssignNone)
				{
					if (xperson == null)
					{
						SelectedCLMPersonItem = SelectCLMPersonsList.FirstOrDefault (a => a.Selected);
					}
					else
					{
						SelectedCLMPersonItem = SelectCLMPersonsList.FirstOrDefault (a => a.PersonID == xperson.ID);
					}
				}

				var f = new APPLY_ASSIGNMENTS_ASSIGN ()
				{
					Owner = Application.Current.MainWindow,
					DataContext = this
				};

				// ShowDialog returns a nullable bool, and GetValueOrDefault treats null the same
				// as cancel.
				if (f.ShowDialog ().GetValueOrDefault ())
				{
					// A different person, or a change to either special flag, triggers a full
					// save; otherwise only the Online flag is updated in place.
					if (xperson != SelectedPerson || assignjwstream != AssignJWStream || assignnone != AssignNone)
					{
						SaveAssignment (SelectedCLMSchedule.Date, SelectedPerson, SelectedPartType, school);

						// Apply1Type is checked first, so Apply2Type is only considered when
						// Apply1Type is not 5. For Unknown or AuxiliaryClassroomCounselor parts,
						// the same person is then also saved to that apply part at the same
						// school.
						if (SelectedCLMSchedule.Apply1Type == 5)
						{
							if (partype == PartTypes.Unknown || partype == PartTypes.AuxiliaryClassroomCounselor)
							{
								SaveAssignment (SelectedCLMSchedule.Date, SelectedPerson, PartTypes.Apply1,
									school);
							}
						}
						else if (SelectedCLMSchedule.Apply2Type == 5)
						{
							if (partype == PartTypes.Unknown || partype == PartTypes.AuxiliaryClassroomCounselor)
							{
								SaveAssignment (SelectedCLMSchedule.Date, SelectedPerson, PartTypes.Apply2,
									school);
							}
						}

						RaiseAssignmentPropertiesChanged ();
					}
					else
					{
						if (xperson == SelectedPerson)
						{
							// This path changes only Online on the existing record, with no delete
							// or re-insert, so the record keeps its ID.
							var assignments = appContext.CLMAssignmentsList.FirstOrDefault (a =>
								a.Date.Date == SelectedCLMSchedule.Date.Date && a.PartType == partype &&
								a.School == school);

							if (assignments != null) assignments.Online = AssignOnline;
						}
					}
				}
			}
		}

		/// <summary>
		/// Replaces rather than edits: the first matching record is deleted, then a new one with a
		/// fresh ID is upserted. A person takes priority over stream, and stream over none. If none
		/// of the three applies, the part is left with no assignment.
		/// </summary>
		void SaveAssignment (DateTime clmdate, Person assignperson, PartTypes parttype, int school)
		{
			using (DiagnosticLogHelper.BeginOperation (StringResolver.GetString (-280776882), null, null, false, false))
			{
				// Parts that are neither apply, Bible reading nor counselor parts are normalized
				// to school 1, matching the lookup in SelectPartType.
				if (! HelperMethods.IsApplyOrBibleReadingPart (parttype) && parttype != PartTypes.AuxiliaryClassroomCounselor)
				{
					school = 1;
				}

				var oa = appContext.CLMAssignmentsList.FirstOrDefault (a =>
					a.Date.Date == clmdate.Date && a.PartType == parttype && a.School == school);

				if (oa != null)
				{
					appContext.DeleteCLMAssignment (oa.ID);
				}

				if (assignperson != null)
				{
					var newass = new CLMAssignment ()
					{
						ID = appContext.GenerateUniqueId (),
						Date = clmdate,
						LanguageGroupID = SelectedLanguageGroup?.ID ?? -2,
						PersonID = assignperson.ID,
						PartType = parttype,
						School = school,
						Draft = SelectedCLMSchedule.Draft,
						Online = AssignOnline
					};

					// The Draft flag is copied from the selected schedule, so a new record always
					// matches the schedule's draft state.
					appContext.UpsertAssignment (newass, false);
				}
				else if (AssignJWStream)
				{
					var newass = new CLMAssignment ()
					{
						ID = appContext.GenerateUniqueId (),
						Date = clmdate,
						LanguageGroupID = SelectedLanguageGroup?.ID ?? -2,
						PersonID = ProgramConstants.PERSON_ID_JW_STREAM,
						PartType = parttype,
						School = school,
						Draft = SelectedCLMSchedule.Draft,
						Online = AssignOnline
					};

					appContext.UpsertAssignment (newass, false);
				}
				else if (AssignNone)
				{
					var newass = new CLMAssignment ()
					{
						ID = appContext.GenerateUniqueId (),
						Date = clmdate,
						LanguageGroupID = SelectedLanguageGroup?.ID ?? -2,
						PersonID = ProgramConstants.PERSON_ID_NONE,
						PartType = parttype,
						School = school,
						Draft = SelectedCLMSchedule.Draft,
						Online = AssignOnline
					};

					appContext.UpsertAssignment (newass, false);
				}
			}
		}

		void ClearChairmanAndPrayerAutoAssign ()
		{
			// Turns off the auto-assign flags for the chairman, prayers, Treasures, gems, Living
			// and CBS parts in one chained assignment.
			AutoAssignChairman = AutoAssignPrayers = AutoAssignTreasuresTalk = AutoAssignDiggingForSpiritualGems =
				AutoAssignLivingParts = AutoAssignCongregationBibleStudy = AutoAssignCBSReader = false;
		}

		void ClearAuxiliaryAutoAssign ()
		{
			// Turns off the auto-assign flags for the auxiliary counselor, reading, school parts,
			// assistants and both auxiliary classrooms.
			AutoAssignAuxiliaryCounselor = AutoAssignBibleReading = AutoAssignSchoolParts =
				AutoAssignSchoolPartsAssistants = AutoAssignAuxiliaryClassroom1 = AutoAssignAuxiliaryClassroom2 = false;
		}

		void ClearUnusedAuxiliaryClassrooms ()
		{
			// HasSchool2 controls classroom 1 and HasSchool3 controls classroom 2; a flag is only
			// cleared when its classroom is absent.
			if (! HasSchool2) AutoAssignAuxiliaryClassroom1 = false;
			if (! HasSchool3) AutoAssignAuxiliaryClassroom2 = false;
		}

		void SetDraftForAllAssignments (bool v)
		{
			// Draft is changed on the in-memory objects only; no upsert is called here.
			foreach (var ass in appContext.CLMAssignmentsList.Where (IsSameScheduleAssignment))
			{
				ass.Draft = v;
			}
		}

		/// <summary>
		/// For each apply part whose type resolves to MakingDisciplesChairmanTalk, drops records
		/// for schools above SchoolsThisWeek, then copies the previous week's (date minus 7 days)
		/// assignment into each remaining school. A school is rewritten unless its record already
		/// matches in person, Online and draft. For example, if last week school 1 had person 12
		/// and this week has person 15, 15 is deleted and 12 is inserted. With no previous record,
		/// the current one is simply deleted.
		/// </summary>
		internal static void UpdateApplyAssignments (CongregationDataViewModel data, CLMSchedule clmschedule)
		{
			if (clmschedule == null || clmschedule.Deleted || ! clmschedule.HasMeetingData)
				return;

			var applypartslist = new PartTypes[]
				{PartTypes.Apply1, PartTypes.Apply2, PartTypes.Apply3, PartTypes.Apply4};

			foreach (var parttype in applypartslist)
			{
				if (HelperMethods.GetApplyPartType (parttype, clmschedule) !=
				    ApplyPartTypes.MakingDisciplesChairmanTalk) continue;
			
				//remove this week's applytalk assignments for schools not held this week
				foreach (var dbassignment in data.CLMAssignmentsList.Where (a => a.PartType == parttype &&
					         a.Date.Date == clmschedule.Date.Date && a.School > clmschedule.SchoolsThisWeek).ToList ())
				{
					data.DeleteCLMAssignment (dbassignment.ID);
				}

				for (int school = 1; school <= clmschedule.SchoolsThisWeek; school++)
				{
					var prevass = data.CLMAssignmentsList.FirstOrDefault (a =>
						a.Date.Date == clmschedule.Date.Date.AddDays (-7) && a.PartType == parttype &&
						a.School == school);

					var currass = data.CLMAssignmentsList.FirstOrDefault (a =>
						a.Date.Date == clmschedule.Date.Date && a.PartType == parttype && a.School == school);

					if (currass == null || prevass == null || prevass.PersonID != currass.PersonID ||
					    prevass.Online != currass.Online ||
					    currass.Draft != clmschedule.Draft)
					{
						if (currass != null)
						{
							data.DeleteCLMAssignment (currass.ID);
						}

						// A previous record with PersonID 0 is not copied, so that school is left
						// without an assignment.
						if (prevass != null && prevass.PersonID != 0)
						{
							data.UpsertAssignment (new CLMAssignment ()
								{
									ID = data.GenerateUniqueId (),
									Date = clmschedule.Date,
									LanguageGroupID = clmschedule.LanguageGroupID,
									PersonID = prevass.PersonID,
									PartType = parttype,
									School = school,
									Draft = clmschedule.Draft,
									Online = prevass.Online
								}, false
							);
						}
					}
				}
			}
		}

		/// <summary>
		/// Returns this date's assignments for the parts to rotate, plus each part's counterpart
		/// where one exists. A filter of Unknown means every listed part, and a null, deleted or
		/// data-less schedule gives an empty list.
		/// </summary>
		internal static List<CLMAssignment> GetUnassignedAssignments (
			CongregationDataViewModel data, CLMSchedule clmschedule, PartTypes filterparttype)
		{
			if (clmschedule == null || clmschedule.Deleted || ! clmschedule.HasMeetingData)
				return new List<CLMAssignment> ();

			var partstorotatelist = new List<PartTypes> ();

			var applypartslist = new PartTypes[]
			{
				PartTypes.Apply1, PartTypes.Apply2, PartTypes.Apply3, PartTypes.Apply4,
				PartTypes.Living1, PartTypes.Living2, PartTypes.Living3
			};

			foreach (var parttype in applypartslist)
			{
				if (filterparttype == PartTypes.Unknown || parttype == filterparttype)
				{
					switch (parttype)
					{
						case PartTypes.Living1:
							// Inside the switch, continue moves on to the next foreach item, so
							// this part is not added. Living parts qualify only when their type
							// field equals 2.
							if (clmschedule.Living1Type != 2) continue;
							break;
						case PartTypes.Living2:
							if (clmschedule.Living2Type != 2) continue;
							break;
						case PartTypes.Living3:
							if (clmschedule.Living3Type != 2) continue;
							break;
						default:
						{
							// Apply parts qualify only when their apply type resolves to None.
							if (HelperMethods.GetApplyPartType (parttype, clmschedule) !=
							    ApplyPartTypes.None) continue;
							break;
						}
					}

					partstorotatelist.Add (parttype);

					var notedparttype = HelperMethods.GetPartTypeCounterpart (parttype);
					if (notedparttype != PartTypes.Unknown)
					{
						partstorotatelist.Add (notedparttype);
					}
				}
			}

			// Dates are compared by calendar day only, so time-of-day differences between records
			// don't matter.
			return data.CLMAssignmentsList.Where (a =>
				a.Date.Date == clmschedule.Date.Date && partstorotatelist.Contains (a.PartType)).ToList ();
		}

		void ClearLiving1Assignments ()
		{
			if (SelectedCLMSchedule != null)
			{
				// ToList takes a snapshot first, because DeleteCLMAssignment changes the list that is
				// being enumerated.
				foreach (var ass in appContext.CLMAssignmentsList.Where (IsLiving1Assignment).ToList ())
				{
					appContext.DeleteCLMAssignment (ass.ID);
				}

				// Besides deleting the records, the Living part's theme and description are
				// emptied and its local-needs link is reset to 0.
				SelectedCLMSchedule.Living1Theme = SelectedCLMSchedule.Living1Description = string.Empty;
				SelectedCLMSchedule.Living1LocalNeedsID = 0;
			}
		}

		void ClearLiving2Assignments ()
		{
			if (SelectedCLMSchedule != null)
			{
				foreach (var ass in appContext.CLMAssignmentsList.Where (IsLiving2Assignment).ToList ())
				{
					appContext.DeleteCLMAssignment (ass.ID);
				}

				SelectedCLMSchedule.Living2Theme = SelectedCLMSchedule.Living2Description = string.Empty;
				SelectedCLMSchedule.Living2LocalNeedsID = 0;
			}
		}

		void ClearLiving3Assignments ()
		{
			if (SelectedCLMSchedule != null)
			{
				foreach (var ass in appContext.CLMAssignmentsList.Where (IsLiving3Assignment).ToList ())
				{
					appContext.DeleteCLMAssignment (ass.ID);
				}

				SelectedCLMSchedule.Living3Theme = SelectedCLMSchedule.Living3Description = string.Empty;
			}
		}

		void UpdateSchoolsThisWeek ()
		{
			// For weeks where the congregation usually has one school, a week is reset only if no
			// one is assigned on school 2, so a week with school-2 assignments keeps its extra
			// school. With any other usual count, the week is always reset.
			foreach (var clmsched in appContext.CLMSchedulesList.Where (IsRecentNonStandardSchedule))
			{
				{
					if (appContext.CongregationSchedule.UsualSchools == 1)
					{
						if (! HasAssignedPersonOnSchool (clmsched.Date, 2))
						{
							clmsched.SchoolsThisWeek = appContext.CongregationSchedule.UsualSchools;
						}
					}
					else
					{
						clmsched.SchoolsThisWeek = appContext.CongregationSchedule.UsualSchools;
					}
				}
			}
		}
		
		bool HasAssignedPersonOnSchool (DateTime date, int school)
		{
			var thedate = date;
			var theschool = school;

			// Only apply or Bible reading parts with a positive PersonID count as having someone
			// assigned.
			return appContext.CLMAssignmentsList.Any (x =>
				x.Date.Date == thedate.Date && x.School == theschool && HelperMethods.IsApplyOrBibleReadingPart (x.PartType) &&
				x.PersonID > 0);
		}

		void RaiseAssignmentPropertiesChanged ()
		{
			// Order matters: these notifications go out first, then the view falls back to the
			// main site when the selected auxiliary site no longer exists, and the rest follow
			// after OnSourcePropertyChanged.
			RaisePropertyChanged (StringResolver.GetString (-280695257));
			RaisePropertyChanged (StringResolver.GetString (-280695242));

			//if there is no second school switch back to the main school
			if (!HasSchool3 && SelectedCLMSchool == HallSites.Auxiliary2)
			{
				SetSchoolMain ();
			}
			
			if (!HasSchool2 && SelectedCLMSchool == HallSites.Auxiliary1)
			{
				SetSchoolMain ();
			}

			RaisePropertyChanged (StringResolver.GetString (-280813452));
			RaisePropertyChanged (StringResolver.GetString (-280822711));
			
			OnSourcePropertyChanged (null, null);

			RaisePropertyChanged (StringResolver.GetString (-280698462));
			RaisePropertyChanged (StringResolver.GetString (-280698487));
			RaisePropertyChanged (StringResolver.GetString (-280698380));
			RaisePropertyChanged (StringResolver.GetString (-280695295));
			RaisePropertyChanged (StringResolver.GetString (-280695183));
			RaisePropertyChanged (StringResolver.GetString (-280696415));
			RaisePropertyChanged (StringResolver.GetString (-280696431));
			RaisePropertyChanged (StringResolver.GetString (-280696352));
		}

		(Gender, int) GetAssistantGenderAndFamily (DateTime date, PartTypes apply, int display)
		{
			{
				var clmdate = date;

				// Maps an assistant part to its main part; any other value, including
				// Apply4Assistant, falls through to Apply4.
				if (apply == PartTypes.Apply1Assistant)
				{
					apply = PartTypes.Apply1;
				}
				else if (apply == PartTypes.Apply2Assistant)
				{
					apply = PartTypes.Apply2;
				}
				else if (apply == PartTypes.Apply3Assistant)
				{
					apply = PartTypes.Apply3;
				}
				else
				{
					apply = PartTypes.Apply4;
				}

				// display is used as the school number of the main part's record.
				var ass = appContext.CLMAssignmentsList.FirstOrDefault (a =>
					a.Date.Date == clmdate.Date && a.PartType == apply && a.School == display);

				if (ass != null)
				{
					//get assigned person
					var person = appContext.PersonsListHere.FirstOrDefault (a => a.ID == ass.PersonID);
					if (person != null)
					{
						return (person.Gender, person.FamilyID);
					}
				}

				// With no record, or no person with the stored ID, the result defaults to Female
				// with family ID 0.
				return (Gender.Female, 0);
			}
		}

		/// <summary>
		/// Casts the schedule's integer type field for the matching main part to ApplyPartTypes; a
		/// non-assistant part yields None.
		/// </summary>
		ApplyPartTypes GetAssistantApplyType (CLMSchedule clmschedule, PartTypes apply)
		{
			if (apply == PartTypes.Apply1Assistant)
			{
				return (ApplyPartTypes) clmschedule.Apply1Type;
			}

			if (apply == PartTypes.Apply2Assistant)
			{
				return (ApplyPartTypes) clmschedule.Apply2Type;
			}

			if (apply == PartTypes.Apply3Assistant)
			{
				return (ApplyPartTypes) clmschedule.Apply3Type;
			}

			if (apply == PartTypes.Apply4Assistant)
			{
				return (ApplyPartTypes) clmschedule.Apply4Type;
			}

			return ApplyPartTypes.None;
		}

		void LoadMidweekLanguages ()
		{
			List<string> filelist = new List<string> ();

			try
			{
				// Each non-blank subfolder name of the meeting data folder counts as a language
				// code; IO or access errors are reported, and the list then holds only the known
				// languages.
				if (System.IO.Directory.Exists (ProgramConstants.MEETING_DATA_FOLDER))
				{
					filelist = System.IO.Directory.GetDirectories (ProgramConstants.MEETING_DATA_FOLDER)
						.Select (System.IO.Path.GetFileName).Where (a => ! string.IsNullOrWhiteSpace (a))
						.ToList ();
				}
			}
			catch (Exception ex) when (ex is System.IO.IOException || ex is UnauthorizedAccessException)
			{
				HelperMethods.ReportException (ex, appContext.ProgramUI);
			}

			var templist = new List<LanguageInfo> ();
			templist.AddRange (appContext.Languages);

			foreach (var txlanguage in filelist)
			{
				if (! templist.Any (a => a.Code == txlanguage))
				{
					// Insert(0) puts unknown codes ahead of the known languages in reverse folder
					// order, so folders A then B end up as B, A, known. The code doubles as the
					// display name.
					templist.Insert (0, new LanguageInfo () {Code = txlanguage, Name = txlanguage});
				}
			}

			MidweekMeetingLanguageList = templist;
		}

		/// <summary>
		/// The getter builds a new RelayCommand on every access.
		/// </summary>
		public ICommand
			AutomaticallyImportMeetingData => new RelayCommand (ImportMeetingData, CanImportMeetingData);

		/// <summary>
		/// Import is enabled only outside the free trial and when the user has edit access to the
		/// midweek schedule.
		/// </summary>
		bool CanImportMeetingData () =>
			appContext.RegistrationProcessor.ProgramStatus != ProgramStatusTypes.FreeTrial &&
			appContext.UserAccess.ScheduleLifeAndMinistryMeetingAccess == ViewAccessTypes.Edit;

		void ImportMeetingData ()
		{
			ImportFirstMeetingData ();
		}
	}
}
