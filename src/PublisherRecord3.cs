/// <summary>
/// Holds one record of five values: territory, publisher, a numeric publisher id, and out and in
/// dates kept as unparsed strings. Each property reads and writes its own private field, with no
/// validation.
/// </summary>
public sealed class PublisherRecord3
{
	private string _territory;

	private string _publisher;

	private int _publisherId;

	private string _dateOut;

	private string _dateIn;

	public string territory
	{
		get
		{
			return _territory;
		}
		set
		{
			_territory = value;
		}
	}

	public string publisher
	{
		get
		{
			return _publisher;
		}
		set
		{
			_publisher = value;
		}
	}

	public int publisher_id
	{
		get
		{
			return _publisherId;
		}
		set
		{
			_publisherId = value;
		}
	}

	public string date_out
	{
		get
		{
			return _dateOut;
		}
		set
		{
			_dateOut = value;
		}
	}

	public string date_in
	{
		get
		{
			return _dateIn;
		}
		set
		{
			_dateIn = value;
		}
	}
}
