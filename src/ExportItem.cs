/*
 * Holds the name, file path and two display flags of one export entry for data binding. Each
 * setter stores a changed value and then raises a change notification with a name taken from
 * StringResolver; assigning an equal value raises nothing.
 */
using MicroMvvm;

public sealed class ExportItem : ObservableObject
{
	private bool multiplePersons;

	private bool showGroupName;

	/// <summary>
	/// Name and path start as empty strings, not null.
	/// </summary>
	private string name = string.Empty;

	private string filePath = string.Empty;

	public string Name
	{
		get
		{
			return name;
		}
		set
		{
			if (name != value)
			{
				name = value;
				RaisePropertyChanged(StringResolver.GetString(-280931618));
			}
		}
	}

	public string FilePath
	{
		get
		{
			return filePath;
		}
		set
		{
			if (filePath != value)
			{
				filePath = value;
				RaisePropertyChanged(StringResolver.GetString(-280813301));
			}
		}
	}

	public bool MultiplePersons
	{
		get
		{
			return multiplePersons;
		}
		set
		{
			if (multiplePersons != value)
			{
				multiplePersons = value;
				RaisePropertyChanged(StringResolver.GetString(-280813288));
			}
		}
	}

	public bool ShowGroupName
	{
		get
		{
			return showGroupName;
		}
		set
		{
			if (showGroupName != value)
			{
				showGroupName = value;
				RaisePropertyChanged(StringResolver.GetString(-280813194));
			}
		}
	}
}
