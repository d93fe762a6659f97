/*
 * Keeps CLM schedules and assignments in step with change timestamps, congregation sharing, the
 * app send queue and saving, and builds display text for individual parts. The property-change
 * handlers and the add, delete and clear methods follow one sequence. They stamp the record and
 * its collection timestamp with one value, start the shared-data timer when sharing is on, and
 * mark items or (date, language group) pairs for the app. Then they set FlagState21 or FlagState22
 * and call StartResetSaveTimer. The lookup methods find the schedule or assignment for a part by
 * calendar day and language group, and for assignments also by part type and school.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using GongSolutions.Wpf.DragDrop.Utilities;
using LiveCharts;
using MicroMvvm;
using NWS_Desktop.UI_Objects;
using NWS_Desktop.Models;
using NWS_Desktop.Helpers;
using NWS_Desktop.DataConnection;
using Newtonsoft.Json.Linq;
using static System.Windows.Forms.VisualStyles.VisualStyleElement.Window;
using System.Windows;
using System.Collections.ObjectModel;
using static System.Windows.Forms.VisualStyles.VisualStyleElement.TrackBar;
using System.Windows.Controls;
using PartTypes = NWS_Desktop.UI_Objects.Enums.PartTypes;
using NameFormats = NWS_Desktop.UI_Objects.Enums.NameFormats;

	public sealed partial class CongregationDataViewModel : ObservableObject
	{
		/// <summary>
		/// Sender must be a CLMSchedule or the cast throws. Every change is stamped, flagged and
		/// followed by a save-timer call, even when the app filter below rejects it.
		/// </summary>
		private void CLMScheduleChanged(object sender, PropertyChangedEventArgs e)
		{
			var cLMSchedule = (CLMSchedule)sender;

			// The timestamp is read once and copied to the schedule, so the schedule and the
			// collection carry the same value.
			DataTimestamps.CLMSchedulesTimestamp = HelperMethods.GetTimestampUtcNow;
			cLMSchedule.Timestamp = DataTimestamps.CLMSchedulesTimestamp;

			if (Congregation.CongregationSharingEnabled) StartSendSharedDataTimer();

			// A change to SendToApp alone never queues anything for the app. Changes made
			// while schedules are loading, or to drafts or schedules without meeting data, are
			// stamped and saved but not queued.
			if (CongregationApp.AppEnabled && !IsLoadingCLMSchedules && cLMSchedule.HasMeetingData && !cLMSchedule.Draft && e.PropertyName != nameof(CLMSchedule.SendToApp))
			{
				// A ChairmanNotes change marks only that day's chairman assignment, and only when
				// someone is assigned (PersonID != 0). It does not queue the date pair, because it
				// takes this branch instead of the date-window branch.
				if (e.PropertyName == nameof(CLMSchedule.ChairmanNotes))
				{
				var cLMAssignment = CLMAssignmentsList.FirstOrDefault(x => x.Date.Date == cLMSchedule.Date.Date && x.PartType == PartTypes.Chairman && x.PersonID != 0 && x.LanguageGroupID == cLMSchedule.LanguageGroupID);
				if (cLMAssignment != null) cLMAssignment.SendToApp = true;
				}
				else if (cLMSchedule.Date >= DateTime.Now.AddDays(-6))
				{
					// The window runs from six days ago to MONTHS_TO_SEND_CLM_SCHEDULE months
					// ahead, compared against the current time of day. A schedule dated three days
					// ago passes both checks; one dated ten days ago fails the first check and is
					// not queued. The Contains check keeps each (date, group) pair in the list
					// once.
					if (cLMSchedule.Date <= DateTime.Now.AddMonths(ProgramConstants.MONTHS_TO_SEND_CLM_SCHEDULE))
					{
					if (!MidweekMeetingScheduleAssignmentsSendToAppDates.Contains((cLMSchedule.Date, cLMSchedule.LanguageGroupID))) MidweekMeetingScheduleAssignmentsSendToAppDates.Add((cLMSchedule.Date, cLMSchedule.LanguageGroupID));
					}
				}

				// These Living checks sit outside the date window above. A Living theme, length or
				// description change on an older schedule still marks the matching assigned Living
				// part for the app.
				if (e.PropertyName == nameof(CLMSchedule.Living1Theme) || e.PropertyName == nameof(CLMSchedule.Living1Length) || e.PropertyName == nameof(CLMSchedule.Living1Description))
				{
					var cLMAssignment = CLMAssignmentsList.FirstOrDefault(x => x.Date.Date == cLMSchedule.Date.Date && x.PartType == PartTypes.Living1 && x.PersonID != 0 && x.LanguageGroupID == cLMSchedule.LanguageGroupID);
					if (cLMAssignment != null) cLMAssignment.SendToApp = true;
				}
				else if (e.PropertyName == nameof(CLMSchedule.Living2Theme) || e.PropertyName == nameof(CLMSchedule.Living2Length) || e.PropertyName == nameof(CLMSchedule.Living2Description))
				{
					var cLMAssignment = CLMAssignmentsList.FirstOrDefault(x => x.Date.Date == cLMSchedule.Date.Date && x.PartType == PartTypes.Living2 && x.PersonID != 0 && x.LanguageGroupID == cLMSchedule.LanguageGroupID);
					if (cLMAssignment != null) cLMAssignment.SendToApp = true;
				}
				else if (e.PropertyName == nameof(CLMSchedule.Living3Theme) || e.PropertyName == nameof(CLMSchedule.Living3Length) || e.PropertyName == nameof(CLMSchedule.Living3Description))
				{
					var cLMAssignment = CLMAssignmentsList.FirstOrDefault(x => x.Date.Date == cLMSchedule.Date.Date && x.PartType == PartTypes.Living3 && x.PersonID != 0 && x.LanguageGroupID == cLMSchedule.LanguageGroupID);
					if (cLMAssignment != null) cLMAssignment.SendToApp = true;
				}
			}

			FlagState21 = true;
			StartResetSaveTimer();
		}

		/// <summary>
		/// Does nothing when no schedule has the given ID. One timestamp is captured and used for
		/// both the collection and Delete, so they match. The log entry is written as a delete
		/// before the record is changed.
		/// </summary>
		public void DeleteCLMSchedule(string id)
		{
			var cLMSchedule = CLMSchedules.FirstOrDefault(x => x.ID == id);
			if (cLMSchedule != null)
			{
				var timestamp = HelperMethods.GetTimestampUtcNow;

				DataTimestamps.CLMSchedulesTimestamp = timestamp;

				if (Congregation.CongregationSharingEnabled) StartSendSharedDataTimer();

				LogWriter.WriteAddUpdateDeleteDataLog(this, cLMSchedule, true);

				cLMSchedule.Delete(timestamp);

				FlagState21 = true;

				StartResetSaveTimer();

				// Both the collection and its list view are announced, so anything bound to either
				// one refreshes.
				RaisePropertyChanged(nameof(CLMSchedules));
				RaisePropertyChanged(nameof(CLMSchedulesList));
			}
		}

		public void UpdateAllCLMSchedulesTimestamp()
		{
			DataTimestamps.CLMSchedulesTimestamp = HelperMethods.GetTimestampUtcNow;

			// ToList iterates a snapshot, so a change to CLMSchedules during the loop does not
			// break the enumeration. Every schedule receives the identical new timestamp.
			foreach (var cLMSchedule in CLMSchedules.ToList()) cLMSchedule.Timestamp = DataTimestamps.CLMSchedulesTimestamp;
		}

		public void ClearAllCLMSchedules(bool pullData = false)
		{
			CLMSchedules.Clear();

			// pullData selects -1 for the collection timestamp instead of 0. No other state
			// differs between the two paths.
			if (pullData) DataTimestamps.CLMSchedulesTimestamp = -1;
			else DataTimestamps.CLMSchedulesTimestamp = 0;

			FlagState21 = true;

			StartResetSaveTimer();
		}
		#region CLM Assignments

		public void AddUpdateCLMAssignment(CLMAssignment cLMAssignment, bool fromSharing)
		{
			// The handler is attached before the item enters the collection. An existing entry
			// with the same ID is replaced in place, keeping its position; otherwise the item is
			// appended. Dispatcher.Invoke runs the update on the UI thread and waits for it to
			// finish.
			cLMAssignment.PropertyChanged += PropertyChangeHandler24;
			Application.Current.Dispatcher.Invoke(delegate 
			{
				var existingItem = CLMAssignments.FirstOrDefault(x => x.ID == cLMAssignment.ID);
				var index = existingItem != null ? CLMAssignments.IndexOf(existingItem) : -1;
				if (index != -1)
					CLMAssignments[index] = cLMAssignment;
				else
					CLMAssignments.Add(cLMAssignment);
			});
			
			// Items arriving from sharing keep their own timestamp. They do not restart sharing or
			// queue anything for the app, but they are still flagged, saved, logged and announced.
			if (!fromSharing)
			{
				DataTimestamps.CLMAssignmentsTimestamp = HelperMethods.GetTimestampUtcNow;
				cLMAssignment.Timestamp = DataTimestamps.CLMAssignmentsTimestamp;

				if (Congregation.CongregationSharingEnabled) StartSendSharedDataTimer();

				if (CongregationApp.AppEnabled && cLMAssignment.PersonID > 0)
				{
					// SendToApp is set for any non-draft assignment dated six days ago or later.
					// The date pair is queued only when the date also falls inside the months
					// window.
					if (cLMAssignment.Date >= DateTime.Now.AddDays(-6) && !cLMAssignment.Draft)
					{
						cLMAssignment.SendToApp = true;

						if (cLMAssignment.Date <= DateTime.Now.AddMonths(ProgramConstants.MONTHS_TO_SEND_CLM_SCHEDULE))
						{
							if (!MidweekMeetingScheduleAssignmentsSendToAppDates.Contains((cLMAssignment.Date, cLMAssignment.LanguageGroupID))) MidweekMeetingScheduleAssignmentsSendToAppDates.Add((cLMAssignment.Date, cLMAssignment.LanguageGroupID));
						}

						// An assistant marks its student part, found through GetPartnerCLMPartType
						// with the same day, school and group. A student part marks its assistant
						// only when the part type resolved by GetApplyPartType against the
						// schedules needs one. The partner is marked even if nobody is assigned to
						// it.
						if (cLMAssignment.PartType.IsSchoolAssistant())
						{
							var schoolAssistant = CLMAssignmentsList.FirstOrDefault(x => x.Date.Date == cLMAssignment.Date.Date && x.PartType == cLMAssignment.PartType.GetPartnerCLMPartType() && x.School == cLMAssignment.School && x.LanguageGroupID == cLMAssignment.LanguageGroupID);
							if (schoolAssistant != null) schoolAssistant.SendToApp = true;
						}
						else if (HelperMethods.GetApplyPartType(cLMAssignment.PartType, cLMAssignment.Date, CLMSchedulesList.ToList()).NeedsSchoolAssistant())
						{
							var schoolStudent = CLMAssignmentsList.FirstOrDefault(x => x.Date.Date == cLMAssignment.Date.Date && x.PartType == cLMAssignment.PartType.GetPartnerCLMPartType() && x.School == cLMAssignment.School && x.LanguageGroupID == cLMAssignment.LanguageGroupID);
							if (schoolStudent != null) schoolStudent.SendToApp = true;
						}

						DiagnosticsReport.CLMAssignments = true;
					}
				}
			}

			FlagState22 = true;
			StartResetSaveTimer();

			// The log records whether the item is deleted and whether it came from sharing.
			LogWriter.WriteAddUpdateDeleteDataLog(this, cLMAssignment, cLMAssignment.Deleted, fromSharing);

			RaisePropertyChanged(nameof(CLMAssignments));
			RaisePropertyChanged(nameof(CLMAssignmentsList));
		}

		/// <summary>
		/// This mirrors the app block of AddUpdateCLMAssignment, with a requirement of PersonID !=
		/// 0. Changes to SendToApp itself are ignored. So if setting SendToApp here or on a partner
		/// raises PropertyChanged, that event does not trigger another round of marking.
		/// </summary>
		private void CLMAssignmentChanged(object sender, PropertyChangedEventArgs e)
		{
			var cLMAssignment = (CLMAssignment)sender;

			DataTimestamps.CLMAssignmentsTimestamp = HelperMethods.GetTimestampUtcNow;
			cLMAssignment.Timestamp = DataTimestamps.CLMAssignmentsTimestamp;

			if (Congregation.CongregationSharingEnabled) StartSendSharedDataTimer();

			if (CongregationApp.AppEnabled && cLMAssignment.PersonID != 0)
            {
				if (cLMAssignment.Date >= DateTime.Now.AddDays(-6) && !cLMAssignment.Draft && e.PropertyName != nameof(CLMAssignment.SendToApp))
				{
					cLMAssignment.SendToApp = true;

					if (cLMAssignment.Date <= DateTime.Now.AddMonths(ProgramConstants.MONTHS_TO_SEND_CLM_SCHEDULE))
					{
						if (!MidweekMeetingScheduleAssignmentsSendToAppDates.Contains((cLMAssignment.Date, cLMAssignment.LanguageGroupID))) MidweekMeetingScheduleAssignmentsSendToAppDates.Add((cLMAssignment.Date, cLMAssignment.LanguageGroupID));
					}

					if (cLMAssignment.PartType.IsSchoolAssistant())
					{
						var schoolAssistant = CLMAssignmentsList.FirstOrDefault(x => x.Date.Date == cLMAssignment.Date.Date && x.PartType == cLMAssignment.PartType.GetPartnerCLMPartType() && x.School == cLMAssignment.School && x.LanguageGroupID == cLMAssignment.LanguageGroupID);
						if (schoolAssistant != null) schoolAssistant.SendToApp = true;
					}
					else if (HelperMethods.GetApplyPartType(cLMAssignment.PartType, cLMAssignment.Date, CLMSchedulesList.ToList()).NeedsSchoolAssistant())
					{
						var schoolStudent = CLMAssignmentsList.FirstOrDefault(x => x.Date.Date == cLMAssignment.Date.Date && x.PartType == cLMAssignment.PartType.GetPartnerCLMPartType() && x.School == cLMAssignment.School && x.LanguageGroupID == cLMAssignment.LanguageGroupID);
						if (schoolStudent != null) schoolStudent.SendToApp = true;
					}
				}
			}

			FlagState22 = true;
			StartResetSaveTimer();

			// The diagnostics flag is set for every assignment change, whether or not the app is
			// enabled.
			DiagnosticsReport.CLMAssignments = true;
		}

		public void CleanCLMAssignments()
		{
			// Sorting by ExpiryDate ascending means the earliest-expiring assignment in a slot is
			// visited first. It deletes the others that share its day, part type, school and
			// language group. For example, with expiries 1, 2 and 3 in one slot, the first removes
			// the other two. If DeleteCLMAssignment sets Deleted, the later two are then skipped.
			var duplicateAssignments = CLMAssignmentsList.OrderBy(x => x.ExpiryDate).ToList();

			foreach (var a1 in duplicateAssignments)
			{
				if (a1.Deleted) continue;

				var items = duplicateAssignments.Where(x => x.ID != a1.ID && x.Date.Date == a1.Date.Date && x.PartType == a1.PartType && x.School == a1.School && x.LanguageGroupID == a1.LanguageGroupID);

				foreach (var a2 in items)
				{
					DeleteCLMAssignment(a2.ID);

					// The message uses a1's details, which match a2's slot except for ID.
					LogWriter.WriteErrorLog($"CleanCLMAssignments() - Removing duplicate CLM Assignment: {a1.Date.ToString(Settings.ShortDateFormat)}, Part Type: {a1.PartType}, School: {a1.School}");
				}
			}
		}

		public void UpdateAllCLMAssignmentsTimestamp()
		{
			DataTimestamps.CLMAssignmentsTimestamp = HelperMethods.GetTimestampUtcNow;

			// Iterates over a snapshot, as UpdateAllCLMSchedulesTimestamp does, and gives every
			// assignment one shared timestamp.
			foreach (var cLMAssignment in CLMAssignments.ToList()) cLMAssignment.Timestamp = DataTimestamps.CLMAssignmentsTimestamp;
		}

		public void ClearAllCLMAssignments(bool pullData = false)
		{
            // The clear runs on the UI dispatcher, as inserts do in AddUpdateCLMAssignment.
            Application.Current.Dispatcher.Invoke(delegate 
			{
				CLMAssignments.Clear();
			});
			
			if (pullData) DataTimestamps.CLMAssignmentsTimestamp = -1;
			else DataTimestamps.CLMAssignmentsTimestamp = 0;

			FlagState22 = true;

			StartResetSaveTimer();
		}

		#endregion CLM Assignments

		public int CLMAssignmentNextID()
		{
			// Random.Next excludes its upper bound, so IDs fall in 5000000 to 9999998. After 10000
			// colliding draws, a final draw is returned without checking for a collision.
			for (int i = 0; i < 10000; i++)
			{
				var id = Random.Next(5000000, 9999999);
				var exists = CLMAssignments.Any(x => x.ID == id);
				if (!exists) return id;
			}

			return Random.Next(5000000, 9999999);
		}

		public string GetCLMPartTitle(DateTime date, PartTypes partType, int languageGroupID)
		{
			// Returns an empty string when no schedule exists for that day and group, or when the
			// part type matches no branch.
			var titleText = "";

			ProgramUI programUI;
			// Text comes from the congregation language UI if set, otherwise ProgramUI. For
			// languageGroupID > 0, it comes from the group's UI when that group and its UI exist.
			if (CongregationLanguageUI != null) programUI = CongregationLanguageUI;
			else programUI = ProgramUI;
			
			if (languageGroupID > 0)
            {
				var otherGroup = OtherGroupsList.FirstOrDefault(x => x.ID == languageGroupID);
				if (otherGroup != null && otherGroup.LanguageUI != null) programUI = otherGroup.LanguageUI;
			}

			var cLMSchedule = CLMSchedulesList.FirstOrDefault(x => x.Date.Date == date.Date && x.LanguageGroupID == languageGroupID);
			if (cLMSchedule != null)
			{
				// SpiritualGems and BibleReading get fixed numbers 2 and 3. CBS takes its number
				// from the schedule: with CBSPartNumber 7 the title is "7. " followed by the
				// CongregationBibleStudy text.
				if (partType == PartTypes.Chairman) titleText = programUI.Chairman;
				else if (partType == PartTypes.OpeningPrayer) titleText = programUI.OpeningPrayer;
				else if (partType == PartTypes.ClosingPrayer) titleText = programUI.ClosingPrayer;
				else if (partType == PartTypes.TreasuresTalk) titleText = cLMSchedule.TreasuresTalkTheme;
				else if (partType == PartTypes.SpiritualGems) titleText = "2. " + programUI.SpiritualGems;
				else if (partType == PartTypes.AuxiliaryClassroomCounselor) titleText = programUI.AuxiliaryClassroomCounselor;
				else if (partType == PartTypes.BibleReading) titleText = "3. " + programUI.BibleReading;
				else if (partType == PartTypes.Living1)
				{
					// A LocalNeeds living part shows the matching local need's title. When
					// LocalNeedsList has no entry with that ID, the generic LocalNeeds text is
					// shown instead. Living2 and Living3 follow the same rule.
					if (cLMSchedule.Living1Type == (int)Enums.CLMLivingType.LocalNeeds)
					{
						var localNeed = LocalNeedsList.FirstOrDefault(x => x.ID == cLMSchedule.Living1LocalNeedsID);
						titleText = localNeed != null ? localNeed.Title : programUI.LocalNeeds;
					}
					else titleText = cLMSchedule.Living1Theme;
				}
				else if (partType == PartTypes.Living2)
				{
					if (cLMSchedule.Living2Type == (int)Enums.CLMLivingType.LocalNeeds)
					{
						var localNeed = LocalNeedsList.FirstOrDefault(x => x.ID == cLMSchedule.Living2LocalNeedsID);
						titleText = localNeed != null ? localNeed.Title : programUI.LocalNeeds;
					}
					else titleText = cLMSchedule.Living2Theme;
				}
				else if (partType == PartTypes.Living3)
				{
					if (cLMSchedule.Living3Type == (int)Enums.CLMLivingType.LocalNeeds)
					{
						var localNeed = LocalNeedsList.FirstOrDefault(x => x.ID == cLMSchedule.Living3LocalNeedsID);
						titleText = localNeed != null ? localNeed.Title : programUI.LocalNeeds;
					}
					else titleText = cLMSchedule.Living3Theme;
				}
				else if (partType == PartTypes.CBS) titleText = cLMSchedule.CBSPartNumber.ToString() + ". " + programUI.CongregationBibleStudy;
				else if (partType == PartTypes.CBSReader) titleText = cLMSchedule.CBSPartNumber.ToString() + ". " + programUI.CongregationBibleStudyAbbreviation + programUI.SPACECHAR + programUI.Reader;
				else if (partType.IsSchoolAssistant())
                {
					// Assistant titles put the AssistantCLM text and ": " in front of the matching
					// Apply title. This check comes before the Apply branches.
					if (partType == PartTypes.Apply1Assistant) titleText = programUI.AssistantCLM + ": " + cLMSchedule.Apply1Title;
					else if (partType == PartTypes.Apply2Assistant) titleText = programUI.AssistantCLM + ": " + cLMSchedule.Apply2Title;
					else if (partType == PartTypes.Apply3Assistant) titleText = programUI.AssistantCLM + ": " + cLMSchedule.Apply3Title;
					else if (partType == PartTypes.Apply4Assistant) titleText = programUI.AssistantCLM + ": " + cLMSchedule.Apply4Title;
				}
				else if (partType == PartTypes.Apply1) titleText = cLMSchedule.Apply1Title;
				else if (partType == PartTypes.Apply2) titleText = cLMSchedule.Apply2Title;
				else if (partType == PartTypes.Apply3) titleText = cLMSchedule.Apply3Title;
				else if (partType == PartTypes.Apply4) titleText = cLMSchedule.Apply4Title;
			}

			return titleText;
		}

		public string GetCLMPartDescription(DateTime date, PartTypes partType, int languageGroupID)
		{
			// Each assistant shares its student part's description, and the CBS reader shares the
			// CBS description. A LocalNeeds living part whose ID matches no local need falls
			// through and returns an empty string.
			var cLMSchedule = CLMSchedulesList.FirstOrDefault(x => x.Date.Date == date.Date && x.LanguageGroupID == languageGroupID);
			if (cLMSchedule != null)
			{
				if (partType == PartTypes.SpiritualGems) return cLMSchedule.SpiritualGemsDescription;
				else if (partType == PartTypes.BibleReading) return cLMSchedule.BibleReadingDescription;
				else if (partType == PartTypes.Apply1 || partType == PartTypes.Apply1Assistant) return cLMSchedule.Apply1Description;
				else if (partType == PartTypes.Apply2 || partType == PartTypes.Apply2Assistant) return cLMSchedule.Apply2Description;
				else if (partType == PartTypes.Apply3 || partType == PartTypes.Apply3Assistant) return cLMSchedule.Apply3Description;
				else if (partType == PartTypes.Apply4 || partType == PartTypes.Apply4Assistant) return cLMSchedule.Apply4Description;
				else if (partType == PartTypes.Living1)
				{
					if (cLMSchedule.Living1Type == (int)Enums.CLMLivingType.LocalNeeds)
					{
						var localNeed = LocalNeedsList.FirstOrDefault(x => x.ID == cLMSchedule.Living1LocalNeedsID);
						if (localNeed != null) return localNeed.Description;
					}
					else return cLMSchedule.Living1Description;
				}
				else if (partType == PartTypes.Living2)
				{
					if (cLMSchedule.Living2Type == (int)Enums.CLMLivingType.LocalNeeds)
					{
						var localNeed = LocalNeedsList.FirstOrDefault(x => x.ID == cLMSchedule.Living2LocalNeedsID);
						if (localNeed != null) return localNeed.Description;
					}
					else return cLMSchedule.Living2Description;
				}
				else if (partType == PartTypes.Living3)
				{
					if (cLMSchedule.Living3Type == (int)Enums.CLMLivingType.LocalNeeds)
					{
						var localNeed = LocalNeedsList.FirstOrDefault(x => x.ID == cLMSchedule.Living3LocalNeedsID);
						if (localNeed != null) return localNeed.Description;
					}
					else return cLMSchedule.Living3Description;
				}
				else if (partType == PartTypes.CBS || partType == PartTypes.CBSReader) return cLMSchedule.CBSDescription;
			}

			return "";
		}

		public string GetCLMAssignmentPersonName(DateTime date, PartTypes partType, int school, int languageGroupID, NameFormats nameFormat, bool showContactInformation = false)
		{
			var personName = "";

			// The school must match exactly, and only the first matching assignment is used. With
			// no match the result is an empty string.
			var cLMAssignment = CLMAssignmentsList.FirstOrDefault(x => x.Date.Date == date.Date && x.PartType == partType && x.School == school && x.LanguageGroupID == languageGroupID);
			if (cLMAssignment != null)
			{
				personName = GetPersonName(cLMAssignment.PersonID, nameFormat, showContactInformation: showContactInformation);
				// The Online suffix always comes from ProgramUI, not from the group's language UI.
				// A result looks like "Name (" plus the Online text plus ")".
				if (cLMAssignment.Online) personName = personName +  " (" + ProgramUI.Online + ")";
			}

			return personName;
		}
	}
