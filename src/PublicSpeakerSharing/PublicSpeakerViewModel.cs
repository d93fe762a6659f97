/*
 * Backs the views that manage circuits, visiting congregations and their speakers. Its own fields
 * hold only the selected circuit, selected speaker, next-year flag and availability text. Setters
 * compare before writing and then raise change notifications under names fetched from
 * ResourceStrings, often several at once so dependent properties refresh too. When the selected
 * congregation is the home one, circuit and notes edits are copied into CongregationSchedule as
 * well. The create and delete commands are enabled only while the program status is not Expired
 * and public-talk scheduling access is Edit. They refuse to delete a congregation or speaker with
 * upcoming local public talks.
 */
using MicroMvvm;
using NWS_Desktop.Helpers;
using NWS_Desktop.Models;
using NWS_Desktop.UI_Objects.Enums;
using System;
using System.Linq;
using System.Text;
using System.Windows.Input;

namespace PublicSpeakerSharing
{
    /// <summary>
    /// View model for circuits, visiting congregations and their speakers. Most state lives in the
    /// shared CongregationDataViewModel, so edits here write straight through to it.
    /// </summary>
    internal sealed class PublicSpeakerViewModel : ObservableObject
    {
        /// <summary>
        /// Shared program state, set once by the constructor. Nearly every property and command
        /// dereferences it, so it must not be null.
        /// </summary>
        private readonly CongregationDataViewModel _ProgramContext;
        private NWS_Desktop.Models.Circuit _SelectedCircuit;
        private NWS_Desktop.Models.Person _SelectedPublicSpeaker;
        /// <summary>
        /// Nothing else in this class reads this flag; its setter's notifications make bound
        /// weekend meeting fields re-read their values.
        /// </summary>
        private bool _NextYearSelected;
        /// <summary>
        /// Held only here and written only through the property setter; nothing in this class
        /// computes it.
        /// </summary>
        private string _SelectedPublicSpeakerAvailabilityText;

        public PublicSpeakerViewModel(CongregationDataViewModel programContext)
        {
            _ProgramContext = programContext;
        }

        public NWS_Desktop.Models.Circuit SelectedCircuit
        {
            get
            {
                return _SelectedCircuit;
            }
            set
            {
                // Assigning the value already held raises no notifications; otherwise three
                // notifications named by resource strings follow the change.
                if (_SelectedCircuit != value)
                {
                    _SelectedCircuit = value;
                    RaisePropertyChanged(ResourceStrings.GetString(-280625951));
                    RaisePropertyChanged(ResourceStrings.GetString(-280625921));
                    RaisePropertyChanged(ResourceStrings.GetString(-280625961));
                }
            }
        }

        public bool IsCircuitSelected
        {
            get
            {
                return SelectedCircuit != null;
            }
        }

        public bool IsNotMyCircuitSelected
        {
            get
            {
                // False when no circuit is selected. Otherwise it compares the selected circuit's
                // ID with the home schedule's CircuitID, which DeleteCircuit and the home
                // congregation's circuit setter can change.
                return SelectedCircuit != null && SelectedCircuit.ID != _ProgramContext.CongregationSchedule.CircuitID;
            }
        }

        public NWS_Desktop.Models.PublicSpeakerCongregation SelectedPublicSpeakerPublicSpeakerCongregationID
        {
            // Finds the entry of PublicSpeakerCongregationsWithSelf whose ID equals the selected
            // speaker's CongregationID. It returns null when no speaker is selected or no entry
            // matches.
            get
            {
                if (SelectedPublicSpeaker == null)
                {
                    return null;
                }

                return _ProgramContext.PublicSpeakerCongregationsWithSelf.FirstOrDefault(a => a.ID == SelectedPublicSpeaker.CongregationID);
            }

            // Assigning a different congregation moves the selected speaker there and re-points
            // that speaker's public talk assignments. Assigning the current one, or assigning with
            // no speaker selected, does nothing. This setter raises no notification of its own.
            set
            {
                if (SelectedPublicSpeaker != null && SelectedPublicSpeaker.CongregationID != value.ID)
                {
                    // Captured before the overwrite because the query below must find assignments
                    // that still carry the old congregation ID.
                    string strOldCongregationId = SelectedPublicSpeaker.CongregationID;

                    SelectedPublicSpeaker.CongregationID = value.ID;

                    // Matches public talk assignments that still name the old congregation and
                    // whose UserID the speaker matches through MatchesPersonIDOrID. For a move
                    // from A to B, each such talk with A becomes B, while other speakers' talks
                    // with A stay on A.
                    var assignments = _ProgramContext.AssignmentsList.Where(a => HelperMethods.IsPublicTalkAssignment(a.Type) && a.PublicSpeakerCongregationID == strOldCongregationId && SelectedPublicSpeaker.MatchesPersonIDOrID(a.UserID)).ToList();

                    foreach (var assignment in assignments)
                    {
                        assignment.PublicSpeakerCongregationID = value.ID;
                    }

                    // Both selections are cleared after a move, and clearing SelectedPublicSpeaker
                    // raises its five notifications. The user must pick the speaker again.
                    SelectedPublicSpeaker = null;
                    _ProgramContext.SelectedPublicSpeakerCongregation = null;
                }
            }
        }

        public string SelectedPublicSpeakerCongregationCircuitID
        {
            get
            {
                if (_ProgramContext.SelectedPublicSpeakerCongregation != null)
                {
                    return _ProgramContext.SelectedPublicSpeakerCongregation.CircuitID;
                }

                // With no congregation selected this returns a resource value. DeleteCircuit and
                // AddPublicSpeakerCongregation store that same value as a congregation's
                // replacement or default CircuitID.
                return ResourceStrings.GetString(-280927928);
            }

            set
            {
                // Nothing changes without a selected congregation or when the value equals the
                // current CircuitID.
                if (_ProgramContext.SelectedPublicSpeakerCongregation != null && _ProgramContext.SelectedPublicSpeakerCongregation.CircuitID != value)
                {
                    _ProgramContext.SelectedPublicSpeakerCongregation.CircuitID = value;
                    RaisePropertyChanged(ResourceStrings.GetString(-280626134));

                    // The home congregation's circuit is also kept in CongregationSchedule, which
                    // IsNotMyCircuitSelected, OpenCircuitsView and DeleteCircuit read. Without
                    // this copy they would keep comparing against the old circuit.
                    if (_ProgramContext.SelectedPublicSpeakerCongregation.ID == _ProgramContext.Congregation.ID)
                    {
                        _ProgramContext.CongregationSchedule.CircuitID = value;
                    }
                }
            }
        }

        public string SelectedPublicSpeakerCongregationNotes
        {
            get
            {
                if (_ProgramContext.SelectedPublicSpeakerCongregation == null)
                {
                    // Empty text rather than null when no congregation is selected.
                    return string.Empty;
                }

                return _ProgramContext.SelectedPublicSpeakerCongregation.Notes;
            }

            set
            {
                if (_ProgramContext.SelectedPublicSpeakerCongregation != null && _ProgramContext.SelectedPublicSpeakerCongregation.Notes != value)
                {
                    _ProgramContext.SelectedPublicSpeakerCongregation.Notes = value;
                    RaisePropertyChanged(ResourceStrings.GetString(-280626075));

                    // As with the circuit, notes of the home congregation are mirrored into
                    // CongregationSchedule.PublicTalkNotes.
                    if (_ProgramContext.SelectedPublicSpeakerCongregation.ID == _ProgramContext.Congregation.ID)
                    {
                        _ProgramContext.CongregationSchedule.PublicTalkNotes = value;
                    }
                }
            }
        }

        public NWS_Desktop.Models.Person SelectedPublicSpeaker
        {
            get
            {
                return _SelectedPublicSpeaker;
            }
            set
            {
                // Five notifications follow each change, among them one that RefreshDisplay also
                // raises.
                if (_SelectedPublicSpeaker != value)
                {
                    _SelectedPublicSpeaker = value;
                    RaisePropertyChanged(ResourceStrings.GetString(-280626104));
                    RaisePropertyChanged(ResourceStrings.GetString(-280625236));
                    RaisePropertyChanged(ResourceStrings.GetString(-280625278));
                    RaisePropertyChanged(ResourceStrings.GetString(-280625184));
                    RaisePropertyChanged(ResourceStrings.GetString(-280625207));
                }
            }
        }

        public int SelectedPublicSpeakerID
        {
            get
            {
                // Returns 0 when no speaker is selected, which cannot be told apart from a speaker
                // whose ID is 0.
                if (SelectedPublicSpeaker == null)
                {
                    return 0;
                }

                return SelectedPublicSpeaker.ID;
            }
        }

        public bool NextYearSelected
        {
            get
            {
                return _NextYearSelected;
            }
            set
            {
                if (_NextYearSelected != value)
                {
                    _NextYearSelected = value;
                    // Besides its own name, this raises the four names that the four weekend
                    // meeting setters below raise one at a time. Switching between this year and
                    // next therefore refreshes every meeting day and time binding at once.
                    RaisePropertyChanged(ResourceStrings.GetString(-280625402));
                    RaisePropertyChanged(ResourceStrings.GetString(-280931761));
                    RaisePropertyChanged(ResourceStrings.GetString(-280928775));
                    RaisePropertyChanged(ResourceStrings.GetString(-280928857));
                    RaisePropertyChanged(ResourceStrings.GetString(-280928816));
                }
            }
        }

        public int WeekendMeetingDay
        {
            get
            {
                // Returns 0 when no congregation is selected, which is also the value of
                // DayOfWeek.Sunday.
                if (_ProgramContext.SelectedPublicSpeakerCongregation == null)
                {
                    return 0;
                }

                // The day travels as the integer value of DayOfWeek, Sunday 0 through Saturday 6,
                // so a congregation meeting on Saturday yields 6.
                return (int)_ProgramContext.SelectedPublicSpeakerCongregation.WeekendMeetingDay;
            }

            set
            {
                if (_ProgramContext.SelectedPublicSpeakerCongregation != null && (int)_ProgramContext.SelectedPublicSpeakerCongregation.WeekendMeetingDay != value)
                {
                    // The cast back to DayOfWeek has no range check, so callers must pass 0 to 6.
                    _ProgramContext.SelectedPublicSpeakerCongregation.WeekendMeetingDay = (DayOfWeek)value;
                    RaisePropertyChanged(ResourceStrings.GetString(-280931761));
                }
            }
        }

        public int WeekendMeetingDayNextYear
        {
            get
            {
                if (_ProgramContext.SelectedPublicSpeakerCongregation == null)
                {
                    return 0;
                }

                return (int)_ProgramContext.SelectedPublicSpeakerCongregation.WeekendMeetingDayNextYear;
            }

            set
            {
                // Same integer conversion and 0 to 6 rule as WeekendMeetingDay, applied to the
                // next-year day.
                if (_ProgramContext.SelectedPublicSpeakerCongregation != null && (int)_ProgramContext.SelectedPublicSpeakerCongregation.WeekendMeetingDayNextYear != value)
                {
                    _ProgramContext.SelectedPublicSpeakerCongregation.WeekendMeetingDayNextYear = (DayOfWeek)value;
                    RaisePropertyChanged(ResourceStrings.GetString(-280928857));
                }
            }
        }

        public DateTime WeekendMeetingTime
        {
            get
            {
                if (_ProgramContext.SelectedPublicSpeakerCongregation == null)
                {
                    // new DateTime() equals DateTime.MinValue, returned when no congregation is
                    // selected.
                    return new DateTime();
                }

                return _ProgramContext.SelectedPublicSpeakerCongregation.WeekendMeetingTime;
            }

            set
            {
                // DateTime equality compares ticks, so even a change of seconds counts as a change
                // and raises the notification.
                if (_ProgramContext.SelectedPublicSpeakerCongregation != null && _ProgramContext.SelectedPublicSpeakerCongregation.WeekendMeetingTime != value)
                {
                    _ProgramContext.SelectedPublicSpeakerCongregation.WeekendMeetingTime = value;
                    RaisePropertyChanged(ResourceStrings.GetString(-280928775));
                }
            }
        }

        public DateTime WeekendMeetingTimeNextYear
        {
            get
            {
                if (_ProgramContext.SelectedPublicSpeakerCongregation == null)
                {
                    return new DateTime();
                }

                return _ProgramContext.SelectedPublicSpeakerCongregation.WeekendMeetingTimeNextYear;
            }

            set
            {
                if (_ProgramContext.SelectedPublicSpeakerCongregation != null && _ProgramContext.SelectedPublicSpeakerCongregation.WeekendMeetingTimeNextYear != value)
                {
                    _ProgramContext.SelectedPublicSpeakerCongregation.WeekendMeetingTimeNextYear = value;
                    RaisePropertyChanged(ResourceStrings.GetString(-280928816));
                }
            }
        }

        public bool IsPublicSpeakerCongregationSelected
        {
            get
            {
                return _ProgramContext.SelectedPublicSpeakerCongregation != null;
            }
        }

        /// <summary>
        /// True exactly when a congregation is selected, the same test as
        /// IsPublicSpeakerCongregationSelected. Unlike the commands, it checks neither program
        /// status nor access.
        /// </summary>
        public bool CanEditCongregation
        {
            get
            {
                return _ProgramContext.SelectedPublicSpeakerCongregation != null;
            }
        }

        public bool IsPublicSpeakerSelected
        {
            get
            {
                return SelectedPublicSpeaker != null;
            }
        }

        public bool IsMyCongregation
        {
            get
            {
                return _ProgramContext.SelectedPublicSpeakerCongregation != null && _ProgramContext.SelectedPublicSpeakerCongregation.ID == _ProgramContext.Congregation.ID;
            }
        }

        public bool ShowPersonLinkedMessage
        {
            get
            {
                // True only for the home congregation with a speaker selected.
                return _ProgramContext.SelectedPublicSpeakerCongregation != null && _ProgramContext.SelectedPublicSpeakerCongregation.ID == _ProgramContext.Congregation.ID && SelectedPublicSpeaker != null;
            }
        }

        public bool CanShowPublicSpeakerAvailability
        {
            get
            {
                // Needs a selected congregation whose Shared flag is set, plus a selected speaker.
                return _ProgramContext.SelectedPublicSpeakerCongregation != null && _ProgramContext.SelectedPublicSpeakerCongregation.Shared && SelectedPublicSpeaker != null;
            }
        }

        public string SelectedPublicSpeakerAvailabilityText
        {
            get
            {
                return _SelectedPublicSpeakerAvailabilityText;
            }
            set
            {
                if (_SelectedPublicSpeakerAvailabilityText != value)
                {
                    _SelectedPublicSpeakerAvailabilityText = value;
                    RaisePropertyChanged(ResourceStrings.GetString(-280625377));
                }
            }
        }

        public ICommand OpenCircuitsView
        {
            get
            {
                // Each read builds a new RelayCommand instance, and no can-execute delegate is
                // passed for this one.
                return new RelayCommand(() =>
                {
                    // ShowDialog blocks until the circuit window closes; that window binds to this
                    // view model.
                    TextInputWindow window = new()
                    {
                        Owner = System.Windows.Application.Current.MainWindow,
                        DataContext = this,
                    };

                    window.ShowDialog();

                    // After the window closes, a selected circuit that is the home schedule's
                    // circuit and is Disabled gets re-enabled. The home circuit therefore never
                    // stays disabled through this path.
                    if (SelectedCircuit != null && SelectedCircuit.ID == _ProgramContext.CongregationSchedule.CircuitID && SelectedCircuit.Disabled)
                    {
                        SelectedCircuit.Disabled = false;
                    }

                    // The shared circuit selection index is reset to 0 after every close.
                    _ProgramContext.SelectedCircuitIndex = 0;
                });
            }
        }

        public ICommand NewCircuit
        {
            get
            {
                return new RelayCommand(() =>
                {
                    // The new circuit is selected first, raising its notifications, and that same
                    // instance is then saved. Its name joins a resource prefix, ProgramUI.Name and
                    // a resource suffix.
                    SelectedCircuit = new Circuit()
                    {
                        ID = _ProgramContext.GenerateCircuitId(),
                        Name = ResourceStrings.GetString(-280926410) + _ProgramContext.ProgramUI.Name + ResourceStrings.GetString(-280926402)
                    };

                    _ProgramContext.SaveCircuit(SelectedCircuit, false);
                },
                () =>
                {
                    // Enabled when the program status is not Expired and public-talk scheduling
                    // access is Edit.
                    return _ProgramContext.RegistrationProcessor.ProgramStatus != NWS_Desktop.UI_Objects.Enums.ProgramStatusTypes.Expired && _ProgramContext.UserAccess.SchedulePublicTalksAccess == ViewAccessTypes.Edit;
                });
            }
        }

        public ICommand DeleteCircuit
        {
            get
            {
                return new RelayCommand(() =>
                {
                    MessageDialog5 window = new(_ProgramContext.ProgramUI.WarningPermanentlyDeleteData, _ProgramContext.ProgramUI.AreYouAbsolutelySure)
                    {
                        Owner = System.Windows.Application.Current.MainWindow,
                        DataContext = this,
                    };

                    // ShowDialog returns a nullable bool, and only an explicit true continues;
                    // closing the dialog any other way cancels.
                    if (window.ShowDialog() == true)
                    {
                        // The home schedule's circuit is cleared to an empty string. Member
                        // congregations below get the resource fallback ID instead.
                        if (_ProgramContext.CongregationSchedule.CircuitID == SelectedCircuit.ID)
                        {
                            _ProgramContext.CongregationSchedule.CircuitID = string.Empty;
                        }

                        // Every congregation in the deleted circuit, the home one included, is
                        // moved to the fallback circuit ID with an empty circuit name.
                        foreach (var item in _ProgramContext.PublicSpeakerCongregationsWithSelf.Where(a => a.CircuitID == SelectedCircuit.ID))
                        {
                            item.CircuitID = ResourceStrings.GetString(-280927928);
                            item.CircuitName = string.Empty;
                        }

                        _ProgramContext.DeleteCircuit(SelectedCircuit.ID);
                        // The selection is cleared only after the last read of SelectedCircuit.ID;
                        // clearing it earlier would make those reads throw.
                        SelectedCircuit = null;
                    }
                },
                () =>
                {
                    // Also requires a selected circuit.
                    return _ProgramContext.RegistrationProcessor.ProgramStatus != NWS_Desktop.UI_Objects.Enums.ProgramStatusTypes.Expired && _ProgramContext.UserAccess.SchedulePublicTalksAccess == ViewAccessTypes.Edit && SelectedCircuit != null;
                });
            }
        }

        public ICommand AddPublicSpeakerCongregation
        {
            get
            {
                return new RelayCommand(() =>
                {
                    // A new congregation gets a unique ID, a placeholder name built like a new
                    // circuit's, the fallback circuit ID, and NextYear set to the current year
                    // plus one.
                    PublicSpeakerCongregation congregation = new()
                    {
                        ID = _ProgramContext.CreateUniqueCongregationId(),
                        Name = ResourceStrings.GetString(-280926410) + _ProgramContext.ProgramUI.Name + ResourceStrings.GetString(-280926402),
                        CircuitID = ResourceStrings.GetString(-280927928),
                        NextYear = DateTime.Now.Year + 1
                    };

                    // The selected circuit replaces the fallback unless SelectedCircuitID equals
                    // another resource value, in which case the fallback stays.
                    if (_ProgramContext.SelectedCircuitID != ResourceStrings.GetString(-280824826))
                    {
                        congregation.CircuitID = _ProgramContext.SelectedCircuitID;
                    }

                    _ProgramContext.SaveCongregation(congregation, false);

                    _ProgramContext.SelectedPublicSpeakerCongregation = congregation;
                },
                () =>
                {
                    return _ProgramContext.RegistrationProcessor.ProgramStatus != NWS_Desktop.UI_Objects.Enums.ProgramStatusTypes.Expired && _ProgramContext.UserAccess.SchedulePublicTalksAccess == ViewAccessTypes.Edit;
                });
            }
        }

        public ICommand DeletePublicSpeakerCongregation
        {
            get
            {
                return new RelayCommand(() =>
                {
                    MessageDialog5 window = new(_ProgramContext.ProgramUI.WarningPermanentlyDeleteData, _ProgramContext.ProgramUI.AreYouAbsolutelySure)
                    {
                        Owner = System.Windows.Application.Current.MainWindow,
                        DataContext = this,
                    };

                    if (window.ShowDialog() == true)
                    {
                        // Only local public talk assignments of this congregation dated now or
                        // later block deletion; past ones do not. The query is lazy and runs once
                        // for Count and again for the loop.
                        var assignments = _ProgramContext.AssignmentsList.Where(a => a.PublicSpeakerCongregationID == _ProgramContext.SelectedPublicSpeakerCongregation.ID && a.Date >= DateTime.Now && a.Type == AssignmentTypes.LocalPublicTalk);

                        if (assignments.Count() > 0)
                        {
                            string strMonths = string.Empty;

                            foreach (var assignment in assignments)
                            {
                                // Each date is formatted with the settings' short date format and
                                // followed by a resource separator.
                                strMonths = $"{strMonths}{assignment.Date.ToString(_ProgramContext.Settings.ShortDateFormat)}{ResourceStrings.GetString(-280914452)}";
                            }

                            // Trailing spaces are trimmed first, then trailing commas, so a string
                            // ending in a comma and a space loses both. The reverse order would
                            // leave the comma.
                            strMonths = strMonths.TrimEnd(' ').TrimEnd(',');

                            InfoDialog window2 = new(_ProgramContext.ProgramUI.PublicSpeakersInCongregationHaveUpcomingLocalPublicTalks + Environment.NewLine + Environment.NewLine + ResourceStrings.GetString(-280914441) + strMonths + ResourceStrings.GetString(-280914433), string.Empty, string.Empty)
                            {
                                Owner = System.Windows.Application.Current.MainWindow,
                                DataContext = this,
                            };

                            window2.ShowDialog();
                            // Returning here leaves the congregation and its speakers untouched,
                            // after showing the dates of the blocking talks.
                            return;
                        }

                        // ToList snapshots the congregation's speakers before the first
                        // DeleteSpeaker call, so the loop does not enumerate a live query while
                        // deletions run. Speakers go first, then the congregation, then the
                        // selection.
                        foreach (var item in _ProgramContext.PublicSpeakersList.Where(a => a.CongregationID == _ProgramContext.SelectedPublicSpeakerCongregation.ID).ToList())
                        {
                            _ProgramContext.DeleteSpeaker(item.ID);
                        }

                        _ProgramContext.DeleteCongregation(_ProgramContext.SelectedPublicSpeakerCongregation.ID);
                        _ProgramContext.SelectedPublicSpeakerCongregation = null;
                    }
                },
                () =>
                {
                    // Also disabled for the home congregation, so it cannot be deleted here.
                    return _ProgramContext.SelectedPublicSpeakerCongregation != null && _ProgramContext.SelectedPublicSpeakerCongregation.ID != _ProgramContext.Congregation.ID && _ProgramContext.RegistrationProcessor.ProgramStatus != NWS_Desktop.UI_Objects.Enums.ProgramStatusTypes.Expired && _ProgramContext.UserAccess.SchedulePublicTalksAccess == ViewAccessTypes.Edit;
                });
            }
        }

        public ICommand AddPublicSpeaker
        {
            get
            {
                return new RelayCommand(() =>
                {
                    // The home congregation's speakers cannot be added here, and a message is
                    // shown instead. When run through the command, the can-execute check
                    // guarantees a selected congregation.
                    if (_ProgramContext.SelectedPublicSpeakerCongregation.ID == _ProgramContext.Congregation.ID)
                    {
                        MessageDialog2 window = new(_ProgramContext.ProgramUI.AddOrRemoveLocalPublicSpeakers)
                        {
                            Owner = System.Windows.Application.Current.MainWindow,
                            DataContext = this,
                        };

                        window.ShowDialog();
                        return;
                    }

                    // A new speaker gets the selected congregation, a generated ID, Privilege.E
                    // and UseForPublicTalksAway true. It is selected first and then saved as that
                    // same instance.
                    SelectedPublicSpeaker = new Person()
                    {
                        CongregationID = _ProgramContext.SelectedPublicSpeakerCongregation.ID,
                        ID = _ProgramContext.GenerateSpeakerId(),
                        Privilege = Privilege.E,
                        UseForPublicTalksAway = true
                    };

                    _ProgramContext.SavePublicSpeaker(SelectedPublicSpeaker, false);
                },
                () =>
                {
                    return _ProgramContext.SelectedPublicSpeakerCongregation != null && _ProgramContext.RegistrationProcessor.ProgramStatus != NWS_Desktop.UI_Objects.Enums.ProgramStatusTypes.Expired && _ProgramContext.UserAccess.SchedulePublicTalksAccess == ViewAccessTypes.Edit;
                });
            }
        }

        public ICommand DeletePublicSpeaker
        {
            get
            {
                return new RelayCommand(() =>
                {
                    // The home-congregation check comes before the confirmation, so no delete
                    // prompt appears for local speakers.
                    if (_ProgramContext.SelectedPublicSpeakerCongregation.ID == _ProgramContext.Congregation.ID)
                    {
                        MessageDialog2 window = new(_ProgramContext.ProgramUI.AddOrRemoveLocalPublicSpeakers)
                        {
                            Owner = System.Windows.Application.Current.MainWindow,
                            DataContext = this,
                        };

                        window.ShowDialog();
                        return;
                    }

                    MessageDialog5 window2 = new(_ProgramContext.ProgramUI.WarningPermanentlyDeleteData, _ProgramContext.ProgramUI.AreYouAbsolutelySure)
                    {
                        Owner = System.Windows.Application.Current.MainWindow,
                        DataContext = this,
                    };

                    if (window2.ShowDialog() == true)
                    {
                        // Blocks deletion when the selected speaker, matched by
                        // MatchesPersonIDOrID on UserID, has local public talks for its
                        // congregation dated now or later.
                        var assignments = _ProgramContext.AssignmentsList.Where(a => a.PublicSpeakerCongregationID == SelectedPublicSpeaker.CongregationID && SelectedPublicSpeaker.MatchesPersonIDOrID(a.UserID) && a.Date >= DateTime.Now && a.Type == AssignmentTypes.LocalPublicTalk);

                        if (assignments.Count() > 0)
                        {
                            string strMonths = string.Empty;

                            foreach (var assignment in assignments)
                            {
                                strMonths = $"{strMonths}{assignment.Date.ToString(_ProgramContext.Settings.ShortDateFormat)}{ResourceStrings.GetString(-280914452)}";
                            }

                            strMonths = strMonths.TrimEnd(' ').TrimEnd(',');

                            MessageDialog2 window3 = new(_ProgramContext.ProgramUI.PublicSpeakerHasUpcomingLocalPublicTalks + Environment.NewLine + Environment.NewLine + ResourceStrings.GetString(-280914441) + strMonths + ResourceStrings.GetString(-280914433))
                            {
                                Owner = System.Windows.Application.Current.MainWindow,
                                DataContext = this,
                            };

                            window3.ShowDialog();
                            return;
                        }
                        else
                        {
                            // The selection is left as it is after the delete.
                            _ProgramContext.DeleteSpeaker(SelectedPublicSpeaker.ID);
                        }
                    }
                },
                () =>
                {
                    // Needs both a selected speaker and a selected congregation, plus the usual
                    // status and access checks.
                    return SelectedPublicSpeaker != null && _ProgramContext.SelectedPublicSpeakerCongregation != null && _ProgramContext.RegistrationProcessor.ProgramStatus != NWS_Desktop.UI_Objects.Enums.ProgramStatusTypes.Expired && _ProgramContext.UserAccess.SchedulePublicTalksAccess == ViewAccessTypes.Edit;
                });
            }
        }

        public ICommand RefreshDisplay
        {
            get
            {
                // Ten names in all. They include those raised by the circuit, notes and four
                // weekend setters, and one that the speaker setter also raises.
                return new RelayCommand(() =>
                {
                    // Re-raises the bound properties after external changes to CongregationDataViewModel,
                    // which this class is not notified about.
                    RaisePropertyChanged(ResourceStrings.GetString(-280625341));
                    RaisePropertyChanged(ResourceStrings.GetString(-280625499));
                    RaisePropertyChanged(ResourceStrings.GetString(-280625521));
                    RaisePropertyChanged(ResourceStrings.GetString(-280626134));
                    RaisePropertyChanged(ResourceStrings.GetString(-280626075));
                    RaisePropertyChanged(ResourceStrings.GetString(-280931761));
                    RaisePropertyChanged(ResourceStrings.GetString(-280928775));
                    RaisePropertyChanged(ResourceStrings.GetString(-280928857));
                    RaisePropertyChanged(ResourceStrings.GetString(-280928816));
                    RaisePropertyChanged(ResourceStrings.GetString(-280625184));
                });
            }
        }
    }
}
