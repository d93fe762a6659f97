/// <summary>Message texts the program puts into the exceptions it throws.</summary>
internal static class ProgramMessages
{
    // {0} is the enum value no case handles.
    public const string EXC_UNHANDLED_ENUM = "Unhandled enum value: {0}";
}
