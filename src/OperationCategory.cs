/// <summary>Names the kind of a logged operation (DiagnosticLogHelper's component).</summary>
internal static class OperationCategory
{
    // Adding, editing or deleting one record.
    public const string Crud = "Crud";

    // Clearing or rewriting a whole list.
    public const string Bulk = "Bulk";

    // Talking to the sharing service.
    public const string Cloud = "Cloud";
}
