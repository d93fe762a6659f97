namespace NWS_Desktop.UI_Objects.Enums
{
    /// <summary>
    /// Template kinds by the folder name LoadTemplates gives TemplateFile.Type.
    /// </summary>
    public static class TemplateType
    {
        public const string PrintUIPublicTalkWitnessing = "PublicSpeakersList";
    }
}
