/*
 * Holds one event's date and text fields for serialization. Each text field is paired with an
 * optional second part, and the read-only Full properties join each pair.
 */
using System;

public sealed class EventInfo
{
	public EventInfo()
	{

	}

	#region  Serializable Properties

	public DateTime Date { get; set; }
	public string DisplayDate { get; set; } = string.Empty;

	public string Title { get; set; } = string.Empty;
	public string TitleSuffix { get; set; } = string.Empty;

	/// <summary>
	/// The suffix is added after a comma only when it is not exactly the empty string. A whitespace
	/// suffix still produces the comma, and so would null.
	/// </summary>
	public string FullTitle => TitleSuffix == string.Empty ? Title : $"{Title}, {TitleSuffix}";

	public string Location { get; set; } = string.Empty;
	public string LocationDetail { get; set; } = string.Empty;

	public string FullLocation => LocationDetail == string.Empty ? Location : $"{Location}, {LocationDetail}";

	public string Description { get; set; } = string.Empty;
	public string DescriptionDetail { get; set; } = string.Empty;

	public string FullDescription => DescriptionDetail == string.Empty ? Description : $"{Description}, {DescriptionDetail}";

	public string Summary { get; set; } = string.Empty;
	public string SummaryExtra { get; set; } = string.Empty;

	public string FullSummary => SummaryExtra == string.Empty ? Summary : $"{Summary}, {SummaryExtra}";

	/// <summary>
	/// Defaults to false, so a newly constructed instance reports no event until this is set.
	/// </summary>
	public bool HasEvent { get; set; } = false;

	#endregion
}
