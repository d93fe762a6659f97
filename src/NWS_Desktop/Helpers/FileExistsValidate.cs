namespace NWS_Desktop.Helpers
{
    /// <summary>
    /// Whether the files a picker returns must already exist (to be read) or must not (to be
    /// written).
    /// </summary>
    public enum FileExistsValidate
    {
        YesMustExist,
        NoFileCanExist
    }
}
