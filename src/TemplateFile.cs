/*
 * Holds one template file entry for the UI, with Type, LanguageCode, Name, Size and Multiple
 * raising change notifications only when the value really changes. TemplateType parses Type into
 * the template enum, while Thumbnail, FilePath and Custom are plain properties with no
 * notification. ColorOption is a plain name, value and brush holder.
 */
using MicroMvvm;
using System.Windows.Media;

// MARK: ⚪️ TemplateFile
public sealed class TemplateFile : ObservableObject
{
    string type = string.Empty;
    string languageCode = string.Empty;
    string name = string.Empty;
    string size = string.Empty;
    /// <summary>
    /// Starts at one instead of zero.
    /// </summary>
    int multiple = 1;

    public string Type
    {
        get => type;
        set
        {
            // The equality check skips both the write and the notification when the same value is
            // assigned.
            if (type != value)
            {
                type = value;
                RaisePropertyChanged(nameof(Type));
            }
        }
    }

    // Type as a template kind; null when Type names none.
    public Enums.TemplateTypes? TemplateType => System.Enum.TryParse(Type, out Enums.TemplateTypes t) ? t : null;

    public string LanguageCode
    {
        get => languageCode;
        set
        {
            if (languageCode != value)
            {
                languageCode = value;
                RaisePropertyChanged(nameof(LanguageCode));
            }
        }
    }

    public string Name
    {
        get => name;
        set
        {
            if (name != value)
            {
                name = value;
                RaisePropertyChanged(nameof(Name));
            }
        }
    }

    public string Size
    {
        get => size;
        set
        {
            if (size != value)
            {
                size = value;
                RaisePropertyChanged(nameof(Size));
            }
        }
    }

    public int Multiple
    {
        get => multiple;
        set
        {
            if (multiple != value)
            {
                multiple = value;
                RaisePropertyChanged(nameof(Multiple));
            }
        }
    }

    public System.Drawing.Image? Thumbnail { get; set; }

    public string FilePath { get; set; } = string.Empty;

    public bool Custom { get; set; }
}

// MARK: ⚪️ ColorOption
public sealed class ColorOption
{
    public string? Name { get; set; }
    public int Value { get; set; }
    public Brush? Color { get; set; }
}
