/*
 * A bindable day slot for a view: a null Day marks a disabled slot, and DayText holds the text
 * shown for it.
 */
using MicroMvvm;

public sealed class DayViewModel : ObservableObject
{
    private int? day;
    private string dayText;

    public DayViewModel()
    {
    }

    public int? Day
    {
        get { return this.day; }
        set
        {
            if (this.day != value)
            {
                this.day = value;
                this.RaisePropertyChanged("Day");
                // IsEnabled is computed from Day and has no setter, so a binding to it refreshes
                // only when the Day setter raises this notification.
                this.RaisePropertyChanged("IsEnabled");
            }
        }
    }
    public bool IsEnabled
    {
        get { return Day.HasValue; }
    }
    public string DayText
    {
        get { return this.dayText; }
        set
        {
            if (this.dayText != value)
            {
                this.dayText = value;
                this.RaisePropertyChanged("DayText");
            }
        }
    }
}
