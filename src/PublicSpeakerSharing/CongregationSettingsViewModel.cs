#pragma warning disable CS1591
#pragma warning disable CS0108
#pragma warning disable CS1998
#pragma warning disable CA1416

namespace PublicSpeakerSharing {
    internal sealed class CongregationSettingsViewModel : MicroMvvm.ObservableObject {
        
        private readonly CongregationDataViewModel congregationData;
        
        private string congregationId;
        
        private bool nextYearSelected;
        
        private int thisYear = System.DateTime.Now.Year;
        
        private int nextYear = System.DateTime.Now.Year + 1;
        
        public CongregationSettingsViewModel(CongregationDataViewModel data)
        {
            congregationData = data;
        }
        
        public string CongregationId
        {
            get
            {
                return congregationId;
            }
            set
            {
                congregationId = value;
            }
        }
        
        public int ThisYear
        {
            get
            {
                return thisYear;
            }
            set
            {
                thisYear = value;
            }
        }
        
        public int NextYear
        {
            get
            {
                return nextYear;
            }
            set
            {
                nextYear = value;
            }
        }
        
        public bool IsCongregation
        {
            get
            {
                return !string.IsNullOrWhiteSpace(congregationData.Congregation.ID);
            }
        }
        
        public bool NextYearSelected
        {
            get
            {
                return nextYearSelected;
            }
            set
            {
                if ((nextYearSelected != value))
                {
                    nextYearSelected = value;
                    base.RaisePropertyChanged(StringResolver.GetString(-280625402));
                    base.RaisePropertyChanged(StringResolver.GetString(-280626536));
                    base.RaisePropertyChanged(StringResolver.GetString(-280931761));
                    base.RaisePropertyChanged(StringResolver.GetString(-280931817));
                }
            }
        }
        
        public int SelectedYear
        {
            get
            {
                if ((NextYearSelected == false))
                {
                    return ThisYear;
                }
                else
                {
                    return NextYear;
                }
            }
        }
        
        public int MidweekMeetingDay
        {
            get
            {
                if ((NextYearSelected == false))
                {
                    return ((int)(congregationData.Congregation.MidweekMeetingDay));
                }
                else
                {
                    return ((int)(congregationData.Congregation.MidweekMeetingDayNextYear));
                }
            }
            set
            {
                if (((NextYearSelected == true) 
                            && ((int)(congregationData.Congregation.MidweekMeetingDayNextYear) != value)))
                {
                    congregationData.Congregation.MidweekMeetingDayNextYear = ((System.DayOfWeek)(value));
                    // Saved as the data object saves every congregation change.
                    congregationData.SetCongregation(congregationData.Congregation, false);
                    base.RaisePropertyChanged(StringResolver.GetString(-280931817));
                }
                else
                {
                    if (((NextYearSelected == false) 
                                && ((int)(congregationData.Congregation.MidweekMeetingDay) != value)))
                    {
                        congregationData.Congregation.MidweekMeetingDay = ((System.DayOfWeek)(value));
                        congregationData.SetCongregation(congregationData.Congregation, false);
                        base.RaisePropertyChanged(StringResolver.GetString(-280931817));
                    }
                }
            }
        }
        
        public int WeekendMeetingDay
        {
            get
            {
                if ((NextYearSelected == false))
                {
                    return ((int)(congregationData.Congregation.WeekendMeetingDay));
                }
                else
                {
                    return ((int)(congregationData.Congregation.WeekendMeetingDayNextYear));
                }
            }
            set
            {
                if (((NextYearSelected == true) 
                            && ((int)(congregationData.Congregation.WeekendMeetingDayNextYear) != value)))
                {
                    congregationData.Congregation.WeekendMeetingDayNextYear = ((System.DayOfWeek)(value));
                    congregationData.SetCongregation(congregationData.Congregation, false);
                    base.RaisePropertyChanged(StringResolver.GetString(-280931761));
                }
                else
                {
                    if (((NextYearSelected == false) 
                                && ((int)(congregationData.Congregation.WeekendMeetingDay) != value)))
                    {
                        congregationData.Congregation.WeekendMeetingDay = ((System.DayOfWeek)(value));
                        congregationData.Congregation.WeekendMeetingDayNextYear = ((System.DayOfWeek)(value));
                        congregationData.SetCongregation(congregationData.Congregation, false);
                        base.RaisePropertyChanged(StringResolver.GetString(-280931761));
                    }
                }
            }
        }
        
        public string MyCircuitName
        {
            get
            {
                NWS_Desktop.Models.Circuit circuit = System.Linq.Enumerable.FirstOrDefault(congregationData.CircuitsList, new System.Func<NWS_Desktop.Models.Circuit, bool>(IsMyCircuit));
                if ((circuit == null))
                {
                    return congregationData.ProgramUI.None;
                }
                else
                {
                    return circuit.Name;
                }
            }
        }
        
        public System.Windows.Input.ICommand CopyCongregationID
        {
            get
            {
                return new MicroMvvm.RelayCommand(new System.Action(() => {
                    try
                    {
                        System.Windows.Clipboard.SetText(congregationData.Congregation.ID);
                        MessageDialog2 reportPopup = new MessageDialog2(congregationData.ProgramUI.CopiedClipboard);
                        reportPopup.Owner = System.Windows.Application.Current.MainWindow;
                        reportPopup.DataContext = this;
                        reportPopup.ShowDialog();
                    }
                    catch
                    {
                    }
                }));
            }
        }
        
        private bool IsMyCircuit(NWS_Desktop.Models.Circuit circuit)
        {
            return (circuit.ID == congregationData.CongregationSchedule.CircuitID);
        }
    }
}

#pragma warning restore CA1416
#pragma warning restore CS1998
#pragma warning restore CS0108
#pragma warning restore CS1591
