namespace NWS_Desktop.Models
{
    /// <summary>
    /// A tip with heading, body and link.
    /// </summary>
    public class Tip
    {
        public string Heading { get; set; }
        public string Text { get; set; }
        public string URL { get; set; }
    }
}
