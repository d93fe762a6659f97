/// <summary>
/// Holds a date string and five integer counts, one for each numbered week.
/// </summary>
public sealed class MonthSummary {
	public string Date { get; set; }

	public int Week1Count { get; set; }

	public int Week2Count { get; set; }

	public int Week3Count { get; set; }

	public int Week4Count { get; set; }

	public int Week5Count { get; set; }
}
