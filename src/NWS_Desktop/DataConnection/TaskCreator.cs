/*
 * Builds a catalogue of recurring, role-targeted task definitions and turns the enabled
 * definitions into concrete user tasks for the person identified by Settings.SharedPersonID.
 * CreateSystemAutomaticTasks returns the definitions. CreateAutomaticTasksForUser walks the data
 * object's TasksAutomatic and, for each one, checks whether the current month is due, whether the
 * user holds a target role, and whether a matching user task already exists. It then saves any new
 * UserTask through the data object. RoleMatch and GetRoleIDs translate a definition's roles into a
 * yes/no for the current user and into recipient person IDs. The class keeps no state of its own;
 * everything is read from and written to the NWSDataObject passed in.
 */
using NWS_Desktop.Models;
using NWS_Desktop.UI_Objects;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace NWS_Desktop.DataConnection
{
    /// <summary>
    /// File where system and role based task are created.
    /// </summary>
    internal static class TaskCreator
    {
        /// <summary>
        /// Every generated task is due one month from now and is marked as assigned by the
        /// automatic-task person ID. Disabled definitions are never looked at.
        /// </summary>
        public static void CreateAutomaticTasksForUser(NWSDataObject _nwsDataObject)
        {
            // Check for tasks per month and create new ones if dates match.
            foreach (TaskAutomatic automaticTask in _nwsDataObject.TasksAutomatic.Where(x => x.Enabled == true))
            {
                // User-created definitions skip the role check and are always assigned to the
                // current user alone.
                if (automaticTask.UserCreated)
                {
                    // In the start month the task is due regardless of RepeatMonths; in any other
                    // month it needs a positive repeat interval that lands on this month.
                    if (DateTime.Now.Month != automaticTask.StartMonth)
                    {
                        if (automaticTask.RepeatMonths > 0)
                        {
                            // The remainder is zero when the month gap is a multiple of the
                            // interval, whichever sign the gap has. With StartMonth 3 and
                            // RepeatMonths 3, September gives (3-9)%3 = 0, which is due, while
                            // October gives -7%3 = -1, which is skipped.
                            if ((automaticTask.StartMonth - DateTime.Now.Month) % automaticTask.RepeatMonths != 0)
                                continue;
                        }
                        else
                        {
                            // With no repeat interval, a user-created task fires only in its start
                            // month.
                            continue;
                        }
                    }
                    // Only one user task per definition is created while TasksUserList holds any
                    // task carrying this definition's ID, so re-running in the same month adds
                    // nothing.
                    if (_nwsDataObject.TasksUserList.Any(x => x.AutomaticTaskID == automaticTask.ID) == false)
                    {
                        UserTask newUserTask = new UserTask
                        {
                            ID = _nwsDataObject.GenerateUniqueAutomaticTaskId(),
                            AutomaticTaskID = automaticTask.ID,
                            UserCreated = false,
                            PersonIDs = new List<int>() { _nwsDataObject.Settings.SharedPersonID },
                            DueDate = DateTime.Now.AddMonths(1),
                            Name = automaticTask.Name,
                            Description = automaticTask.Description,
                            AssignedByPersonID = ProgramConstants.PERSON_ID_AUTOMATIC_TASK
                        };
                        // The false argument is passed through to SaveUserTask unchanged for every
                        // automatic task created here.
                        _nwsDataObject.SaveUserTask(newUserTask, false);
                    }
                }
                else
                {
                    // System definitions are acted on only when the current user holds at least
                    // one of their target roles; otherwise the definition is ignored entirely.
                    if (RoleMatch(_nwsDataObject, automaticTask.TargetRoles))
                    {
                        // This is the same month test as the user-created branch, written as one
                        // expression. StartMonth 4 with RepeatMonths 6 is due in April and
                        // October, and RepeatMonths 12 is due only in the start month.
                        if (DateTime.Now.Month == automaticTask.StartMonth || (automaticTask.RepeatMonths > 0 && (automaticTask.StartMonth - DateTime.Now.Month) % automaticTask.RepeatMonths == 0))
                        {
                            if (_nwsDataObject.TasksUserList.Any(x => x.AutomaticTaskID == automaticTask.ID) == false)
                            {
                                // Recipients are every holder of the target roles, not just the
                                // current user, so one shared task covers the whole group.
                                UserTask newUserTask = new UserTask
                                {
                                    ID = _nwsDataObject.GenerateUniqueAutomaticTaskId(),
                                    AutomaticTaskID = automaticTask.ID,
                                    UserCreated = false,
                                    PersonIDs = GetRoleIDs(_nwsDataObject, automaticTask.TargetRoles),
                                    DueDate = DateTime.Now.AddMonths(1),
                                    Name = automaticTask.Name,
                                    Description = automaticTask.Description,
                                    AssignedByPersonID = ProgramConstants.PERSON_ID_AUTOMATIC_TASK
                                };
                                _nwsDataObject.SaveUserTask(newUserTask, false);
                            }
                        }
                        else // Per person tasks
                        {
                            // Both one-year definitions share the same person filter, but each
                            // keeps its own recipients and duplicate check through its own ID.
                            if (automaticTask.ID == 100001 || automaticTask.ID == 100002) // 1 Year after Baptized
                            {
                                // The window runs from 392 to 336 days before today, both ends
                                // inclusive and compared by date only. A baptism 365 days ago
                                // qualifies; one 300 or 400 days ago does not.
                                foreach (Person person in _nwsDataObject.PersonsListHere.Where(x => x.DateOfBaptism != null && x.DateOfBaptism.GetValueOrDefault().Date >= DateTime.Now.AddDays(-392).Date && x.DateOfBaptism.GetValueOrDefault().Date <= DateTime.Now.AddDays(-336).Date))
                                {
                                    // Duplicates are detected per definition and target person, so
                                    // each baptized person gets at most one task from each
                                    // definition.
                                    if (_nwsDataObject.TasksUserList.Any(x => x.AutomaticTaskID == automaticTask.ID && person.PersonID == x.TargetPersonID) == false)
                                    {
                                        UserTask newUserTask = new UserTask
                                        {
                                            ID = _nwsDataObject.GenerateUniqueAutomaticTaskId(),
                                            AutomaticTaskID = automaticTask.ID,
                                            UserCreated = false,
                                            PersonIDs = GetRoleIDs(_nwsDataObject, automaticTask.TargetRoles),
                                            TargetPersonID = person.PersonID,
                                            DueDate = DateTime.Now.AddMonths(1),
                                            Name = person.DisplayName + ": " + automaticTask.Name,
                                            Description = automaticTask.Description + Environment.NewLine + person.DisplayName + " " + _nwsDataObject.ProgramUI.Baptized + ": " + person.DateOfBaptism.GetValueOrDefault().ToString(_nwsDataObject.Settings.ShortDateFormat),
                                            AssignedByPersonID = ProgramConstants.PERSON_ID_AUTOMATIC_TASK
                                        };
                                        _nwsDataObject.SaveUserTask(newUserTask, false);
                                    }
                                }
                            }

                            // This is not an else-if, so its filter is evaluated for any
                            // definition ID; only 100003 gets past it.
                            if (automaticTask.ID == 100003) // 2 months after Baptized
                            {
                                // The filter accepts any baptism date on or after 56 days before
                                // today, with no upper bound.
                                foreach (Person person in _nwsDataObject.PersonsListHere.Where(x => x.DateOfBaptism != null && x.DateOfBaptism.GetValueOrDefault().Date >= DateTime.Now.AddDays(-56).Date))
                                {
                                    // The same person-and-definition duplicate rule as the
                                    // one-year tasks applies here.
                                    if (_nwsDataObject.TasksUserList.Any(x => x.AutomaticTaskID == automaticTask.ID && person.PersonID == x.TargetPersonID) == false)
                                    {
                                        UserTask newUserTask = new UserTask
                                        {
                                            ID = _nwsDataObject.GenerateUniqueAutomaticTaskId(),
                                            AutomaticTaskID = automaticTask.ID,
                                            UserCreated = false,
                                            PersonIDs = GetRoleIDs(_nwsDataObject, automaticTask.TargetRoles),
                                            TargetPersonID = person.PersonID,
                                            DueDate = DateTime.Now.AddMonths(1),
                                            Name = person.DisplayName + ": " + automaticTask.Name,
                                            Description = automaticTask.Description + Environment.NewLine + person.DisplayName + " " + _nwsDataObject.ProgramUI.Baptized + ": " + person.DateOfBaptism.GetValueOrDefault().ToString(_nwsDataObject.Settings.ShortDateFormat),
                                            AssignedByPersonID = ProgramConstants.PERSON_ID_AUTOMATIC_TASK
                                        };
                                        _nwsDataObject.SaveUserTask(newUserTask, false);
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Names and descriptions come from the localized ProgramUI strings, so the returned
        /// definitions carry text in the current UI language.
        /// </summary>
        public static List<TaskAutomatic> CreateSystemAutomaticTasks(NWSDataObject _nwsDataObject)
        {
            List<TaskAutomatic> newList = new List<TaskAutomatic>();
            // No StartMonth or RepeatMonths is set here, so whether this definition is month-due
            // depends on those properties' defaults.
            TaskAutomatic taskAutomatic = new TaskAutomatic
            {
                ID = 100001,
                Name = _nwsDataObject.ProgramUI.TaskOneYearAfterBaptismName,
                Description = _nwsDataObject.ProgramUI.TaskOneYearAfterBaptismDescription,
                TargetRoles = new List<UI_Objects.Enums.Roles>() { UI_Objects.Enums.Roles.COBE },
                Enabled = true
            };
            // The one-year COBE definition is returned to the caller rather than stored here.
            newList.Add(taskAutomatic);

            taskAutomatic = new TaskAutomatic
            {
                ID = 100002,
                Name = _nwsDataObject.ProgramUI.TaskSecretaryOneYearAfterBaptismName1,
                Description = _nwsDataObject.ProgramUI.TaskSecretaryOneYearAfterBaptismDescription1,
                TargetRoles = new List<UI_Objects.Enums.Roles>() { UI_Objects.Enums.Roles.Secretary },
                Enabled = true
            };
            // Unlike its neighbours, this definition is added straight to the data object's
            // automatic tasks, and only when no definition with ID 100002 exists yet. It is never
            // placed in the returned list.
            if (_nwsDataObject.TasksAutomatic.Any(x => x.ID == taskAutomatic.ID) == false)
                _nwsDataObject.AddAutomaticTask(taskAutomatic);

            taskAutomatic = new TaskAutomatic
            {
                ID = 100003,
                Name = _nwsDataObject.ProgramUI.TaskSecretaryDPANewlyBaptizedName,
                Description = _nwsDataObject.ProgramUI.TaskSecretaryDPANewlyBaptizedDescription,
                TargetRoles = new List<UI_Objects.Enums.Roles>() { UI_Objects.Enums.Roles.Secretary },
                Enabled = true
            };
            newList.Add(taskAutomatic);

            // StartMonth 3 with RepeatMonths 3 makes this due in March, June, September and
            // December.
            taskAutomatic = new TaskAutomatic
            {
                ID = 100004,
                Name = _nwsDataObject.ProgramUI.TaskCOBEArrangeAuditName,
                Description = _nwsDataObject.ProgramUI.TaskCOBEArrangeAuditDescription,
                StartMonth = 3,
                RepeatMonths = 3,
                TargetRoles = new List<UI_Objects.Enums.Roles>() { UI_Objects.Enums.Roles.COBE },
                Enabled = true
            };
            newList.Add(taskAutomatic);

            // With RepeatMonths 12, this is due only in March each year. Either the Secretary or
            // the Service Overseer role triggers it.
            taskAutomatic = new TaskAutomatic
            {
                ID = 100005,
                Name = _nwsDataObject.ProgramUI.TaskSecretaryServiceOverseerReviewRPActivityName,
                Description = _nwsDataObject.ProgramUI.TaskSecretaryServiceOverseerReviewRPActivityDescription,
                StartMonth = 3,
                RepeatMonths = 12,
                TargetRoles = new List<UI_Objects.Enums.Roles>() { UI_Objects.Enums.Roles.Secretary, UI_Objects.Enums.Roles.ServiceOverseer },
                Enabled = true
            };
            newList.Add(taskAutomatic);

            // Due each September for any of the three committee roles.
            taskAutomatic = new TaskAutomatic
            {
                ID = 100006,
                Name = _nwsDataObject.ProgramUI.TaskServiceCommitteeReviewRPActivityName,
                Description = _nwsDataObject.ProgramUI.TaskServiceCommitteeReviewRPActivityDescription,
                StartMonth = 9,
                RepeatMonths = 12,
                TargetRoles = new List<UI_Objects.Enums.Roles>() { UI_Objects.Enums.Roles.COBE, UI_Objects.Enums.Roles.Secretary, UI_Objects.Enums.Roles.ServiceOverseer },
                Enabled = true
            };
            newList.Add(taskAutomatic);

            // RepeatMonths 1 makes every month's remainder zero, so this definition is due every
            // month.
            taskAutomatic = new TaskAutomatic
            {
                ID = 100007,
                Name = _nwsDataObject.ProgramUI.TaskServiceOverseerVisitFieldServiceGroupName,
                Description = _nwsDataObject.ProgramUI.TaskServiceOverseerVisitFieldServiceGroupDescription,
                StartMonth = 1,
                RepeatMonths = 1,
                TargetRoles = new List<UI_Objects.Enums.Roles>() { UI_Objects.Enums.Roles.ServiceOverseer },
                Enabled = true
            };
            newList.Add(taskAutomatic);

            // Same schedule and roles as the committee activity review, under its own ID, so both
            // tasks are created in September.
            taskAutomatic = new TaskAutomatic
            {
                ID = 100008,
                Name = _nwsDataObject.ProgramUI.TaskServiceCommitteeReviewDisasterPreparationsPlanName,
                Description = _nwsDataObject.ProgramUI.TaskServiceCommitteeReviewDisasterPreparationsPlanDescription,
                StartMonth = 9,
                RepeatMonths = 12,
                TargetRoles = new List<UI_Objects.Enums.Roles>() { UI_Objects.Enums.Roles.COBE, UI_Objects.Enums.Roles.Secretary, UI_Objects.Enums.Roles.ServiceOverseer },
                Enabled = true
            };
            newList.Add(taskAutomatic);

            // StartMonth 4 with RepeatMonths 6 makes this due in April and October. It targets
            // group overseers, whose recipient is the current user alone.
            taskAutomatic = new TaskAutomatic
            {
                ID = 100009,
                Name = _nwsDataObject.ProgramUI.TaskGroupOverseerReviewGroupActivityName,
                Description = _nwsDataObject.ProgramUI.TaskGroupOverseerReviewGroupActivityDescription,
                StartMonth = 4,
                RepeatMonths = 6,
                TargetRoles = new List<UI_Objects.Enums.Roles>() { UI_Objects.Enums.Roles.GO },
                Enabled = true
            };
            newList.Add(taskAutomatic);
            // The returned list holds every definition built here except 100002.
            return newList;
        }

        /// <summary>
        /// Returns true as soon as the current user matches any listed role, checked in list order;
        /// an empty role list returns false.
        /// </summary>
        private static bool RoleMatch(NWSDataObject _nwsDataObject, List<UI_Objects.Enums.Roles> roles)
        {
            // The current user is identified by SharedPersonID throughout; the same ID is compared
            // against every role slot.
            int myPersonID = _nwsDataObject.Settings.SharedPersonID;
            foreach (UI_Objects.Enums.Roles role in roles)
            {
                // A role counts as held when the user is the main holder or either of the two
                // assistants.
                if (role == UI_Objects.Enums.Roles.COBE)
                {
                    if (_nwsDataObject.Congregation.COBEPersonID == myPersonID ||
                        _nwsDataObject.Congregation.COBEAssistant1PersonID == myPersonID ||
                        _nwsDataObject.Congregation.COBEAssistant2PersonID == myPersonID)
                    {
                        return true;
                    }
                }
                if (role == UI_Objects.Enums.Roles.Secretary)
                {
                    if (_nwsDataObject.Congregation.SecretaryPersonID == myPersonID ||
                        _nwsDataObject.Congregation.SecretaryAssistant1PersonID == myPersonID ||
                        _nwsDataObject.Congregation.SecretaryAssistant2PersonID == myPersonID)
                    {
                        return true;
                    }
                }
                if (role == UI_Objects.Enums.Roles.ServiceOverseer)
                {
                    if (_nwsDataObject.Congregation.ServiceOverseerPersonID == myPersonID ||
                        _nwsDataObject.Congregation.ServiceOverseerAssistant1PersonID == myPersonID ||
                        _nwsDataObject.Congregation.ServiceOverseerAssistant2PersonID == myPersonID)
                    {
                        return true;
                    }
                }
                // Group-overseer status comes from the person record's GroupResponsibility, looked
                // up in PersonsList rather than in the congregation's role slots. A missing person
                // record simply does not match.
                if (role == UI_Objects.Enums.Roles.GO)
                {
                    Person person = _nwsDataObject.PersonsList.FirstOrDefault(x => x.PersonID == myPersonID);
                    if (person != null && person.GroupResponsibility == UI_Objects.Enums.GroupResponsibilities.Overseer)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Builds the recipient list for a set of roles by collecting the main and assistant person
        /// IDs of each role, in role order.
        /// </summary>
        private static List<int> GetRoleIDs(NWSDataObject _nwsDataObject, List<UI_Objects.Enums.Roles> roles)
        {
            // IDs are not de-duplicated, so a person holding two of the listed roles appears once
            // per role.
            List<int> returnIDs = new List<int>();
            foreach (UI_Objects.Enums.Roles role in roles)
            {
                if (role == UI_Objects.Enums.Roles.COBE)
                {
                    // Only positive IDs are added, so empty role slots contribute nothing to the
                    // list.
                    if (_nwsDataObject.Congregation.COBEPersonID > 0)
                        returnIDs.Add(_nwsDataObject.Congregation.COBEPersonID);
                    if (_nwsDataObject.Congregation.COBEAssistant1PersonID > 0)
                        returnIDs.Add(_nwsDataObject.Congregation.COBEAssistant1PersonID);
                    if (_nwsDataObject.Congregation.COBEAssistant2PersonID > 0)
                        returnIDs.Add(_nwsDataObject.Congregation.COBEAssistant2PersonID);
                }
                else if (role == UI_Objects.Enums.Roles.Secretary)
                {
                    if (_nwsDataObject.Congregation.SecretaryPersonID > 0)
                        returnIDs.Add(_nwsDataObject.Congregation.SecretaryPersonID);
                    if (_nwsDataObject.Congregation.SecretaryAssistant1PersonID > 0)
                        returnIDs.Add(_nwsDataObject.Congregation.SecretaryAssistant1PersonID);
                    if (_nwsDataObject.Congregation.SecretaryAssistant2PersonID > 0)
                        returnIDs.Add(_nwsDataObject.Congregation.SecretaryAssistant2PersonID);
                }
                else if (role == UI_Objects.Enums.Roles.ServiceOverseer)
                {
                    if (_nwsDataObject.Congregation.ServiceOverseerPersonID > 0)
                        returnIDs.Add(_nwsDataObject.Congregation.ServiceOverseerPersonID);
                    if (_nwsDataObject.Congregation.ServiceOverseerAssistant1PersonID > 0)
                        returnIDs.Add(_nwsDataObject.Congregation.ServiceOverseerAssistant1PersonID);
                    if (_nwsDataObject.Congregation.ServiceOverseerAssistant2PersonID > 0)
                        returnIDs.Add(_nwsDataObject.Congregation.ServiceOverseerAssistant2PersonID);
                }
                else if (role == UI_Objects.Enums.Roles.GO)
                {
                    // For group overseers the recipient is always the current user, whom RoleMatch
                    // has already confirmed as an overseer when this is reached from task
                    // creation.
                    returnIDs.Add(_nwsDataObject.Settings.SharedPersonID);
                }
            }
            // An empty list is returned when no listed role has a positive holder ID.
            return returnIDs;
        }
    }
}
