using MicroMvvm;
using Newtonsoft.Json;
using System.Collections.ObjectModel;
using System.Linq;

/// <summary>
/// A speaker together with the outlines the speaker can give.
/// </summary>
public sealed class SpeakerOutlines : ObservableObject
{
    /// <summary>
    /// This represents the id of a speaker
    /// </summary>
    private int _speakerId;

    /// <summary>
    /// This represents the outline numbers of a speaker
    /// </summary>
    private ObservableCollection<int> _outlines = new ObservableCollection<int>();

    /// <summary>
    /// Initializes a new instance of the <see cref="SpeakerOutlines"/> class.
    /// </summary>
    public SpeakerOutlines()
    {
    }

    /// <summary>
    /// Gets or sets the speaker identifier.
    /// </summary>
    /// <value>The speaker identifier.</value>
    [JsonProperty(PropertyName = "a")]
    public int SpeakerID // a -> speaker-id
    {
        get
        {
            return _speakerId;
        }
        set
        {
            // Equal values are skipped, so assigning the same id again raises no change
            // notification.
            if (_speakerId != value)
            {
                _speakerId = value;
                this.RaisePropertyChanged("SpeakerID");
            }
        }
    }

    /// <summary>
    /// Gets or sets the outlines.
    /// </summary>
    /// <value>The outlines.</value>
    [JsonProperty(PropertyName = "b")]
    public ObservableCollection<int> Outlines // b -> outlines
    {
        get
        {
            return _outlines;
        }
        set
        {
            if (_outlines != value)
            {
                // A reference check: a different collection with the same numbers still counts as
                // a change. The new collection must not be null, because AddOutline and
                // OutlinesDisplay use it without a check.
                _outlines = value;
                this.RaisePropertyChanged("Outlines");
                // OutlinesDisplay has no setter and is computed from Outlines, so bindings to it
                // only refresh through this extra notification.
                this.RaisePropertyChanged("OutlinesDisplay");
            }
        }
    }

    /// <summary>
    /// Adds the specified outline if it is not yet present.
    /// </summary>
    /// <param name="outline">The outline number.</param>
    public void AddOutline(int outline)
    {
        // Duplicates are ignored, so each outline number appears at most once when added through
        // this method.
        if (!Outlines.Contains(outline))
        {
            Outlines.Add(outline);
            // Add already notifies collection observers, but not bindings on Outlines or
            // OutlinesDisplay, so both are raised here.
            base.RaisePropertyChanged("Outlines");
            this.RaisePropertyChanged("OutlinesDisplay");
        }
    }

    /// <summary>
    /// Gets the outlines display.
    /// </summary>
    /// <value>The outlines display.</value>
    public string OutlinesDisplay
    {
        get
        {
            // Numbers are joined in stored order with no spaces, e.g. outlines 12, 3 and 45 give
            // "12,3,45"; an empty list gives an empty string.
            return string.Join(",", Outlines.Select(a => a.ToString()).ToArray());
        }
    }
}
