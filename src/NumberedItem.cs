/*
 * Holds a number and a name for data binding; each setter stores the new value and raises a change
 * notification, skipping both when the value is unchanged.
 */
using MicroMvvm;

internal sealed class NumberedItem : ObservableObject
{
	private int number;
	private string name;

	public NumberedItem(int number, string name)
	{
		this.number = number;
		this.name = name;
	}

	/// <summary>
	/// Leaves the number at 0 and the name at null until they are set.
	/// </summary>
	public NumberedItem()
	{
	}

	public int Number
	{
		get
		{
			return number;
		}
		set
		{
			if (number != value)
			{
				number = value;
				RaisePropertyChanged(StringResolver.GetString(-280943660));
			}
		}
	}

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
}
