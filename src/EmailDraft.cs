/*
 * Holds the name, subject and message of an email draft as bindable properties, each starting as
 * an empty string. A setter raises a change notification only when the assigned value differs,
 * with the property name resolved through StringResolver.
 */
using MicroMvvm;

public sealed class EmailDraft : ObservableObject
{
    private string name = string.Empty;
    private string subject = string.Empty;
    private string message = string.Empty;

    public string Name
    {
        get { return name; }
        set
        {
            // The comparison is ordinal, so assigning the same text again raises nothing.
            if (name != value)
            {
                name = value;
                RaisePropertyChanged(StringResolver.GetString(-280931618));
            }
        }
    }

    public string Subject
    {
        get { return subject; }
        set
        {
            if (subject != value)
            {
                subject = value;
                RaisePropertyChanged(StringResolver.GetString(-280787385));
            }
        }
    }

    public string Message
    {
        get { return message; }
        set
        {
            if (message != value)
            {
                message = value;
                RaisePropertyChanged(StringResolver.GetString(-280787371));
            }
        }
    }
}
