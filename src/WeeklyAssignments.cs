/*
 * Holds two lists of month summaries, midweek and weekend, each created empty.
 */
using System.Collections.Generic;

public sealed class WeeklyAssignments
{
    public List<MonthSummary> midweek { get; set; } = new();
    public List<MonthSummary> weekend { get; set; } = new();
}
