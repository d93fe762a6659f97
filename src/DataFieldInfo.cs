/// <summary>
/// Holds a data change type, a name and a count as bindable properties; each setter stores a new
/// value and raises PropertyChanged through the base ObservableObject, with the property name
/// supplied by StringResolver.
/// </summary>
internal sealed class DataFieldInfo : MicroMvvm.ObservableObject
{
    public NWS_Desktop.UI_Objects.Enums.DataChangeTypes DataType
    {
        get
        {
            return dataType;
        }
        set
        {
            // Comparing first means that assigning the current value stores nothing and raises no
            // notification, so bound listeners react only to real changes.
            var flag = this.dataType != value;
            if (flag)
            {
                this.dataType = value;
                base.RaisePropertyChanged(StringResolver.GetString(-280841765));
            }
        }
    }

    public string DataName
    {
        get
        {
            return dataName;
        }
        set
        {
            var flag = dataName != value;
            if (flag)
            {
                this.dataName = value;
                base.RaisePropertyChanged(StringResolver.GetString(-280641285));
            }
        }
    }

    public int Count
    {
        get
        {
            return this.count;
        }
        set
        {
            var flag = this.count != value;
            if (flag)
            {
                this.count = value;
                base.RaisePropertyChanged(StringResolver.GetString(-280802729));
            }
        }
    }

    private NWS_Desktop.UI_Objects.Enums.DataChangeTypes dataType;

    private int count;

    /// <summary>
    /// Starts empty rather than null, so DataName reads non-null until null is assigned.
    /// </summary>
    private string dataName = string.Empty;
}

public sealed class EmptyContext
{
}
