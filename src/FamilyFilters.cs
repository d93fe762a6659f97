/// <summary>
/// Keeps the data view model passed in, which filtering by family or service group reads from.
/// </summary>
internal sealed class FamilyFilters
{
    private readonly CongregationDataViewModel _server;

    public FamilyFilters(CongregationDataViewModel server)
    {
        _server = server;
    }
}
