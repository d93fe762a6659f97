/// <summary>
/// A mutable pair of a name and an integer count, with plain get/set properties and no validation.
/// </summary>
public sealed class NamedCount
{
	private string name;

	private int count;

	public string Name
	{
		get
		{
			return name;
		}
		set
		{
			name = value;
		}
	}

	public int Count
	{
		get
		{
			return count;
		}
		set
		{
			count = value;
		}
	}
}
