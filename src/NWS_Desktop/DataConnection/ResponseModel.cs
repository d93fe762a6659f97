using System;

namespace NWS_Desktop.DataConnection
{
    /// <summary>
    /// Reply of a sharing or payment cloud function. Names match the JSON the functions return.
    /// A new instance has every field empty, which callers treat as a failed call.
    /// </summary>
    public class ResponseModel
    {
        public string result { get; set; }
        public string errorMessage { get; set; }
        public string serverVersion { get; set; }
        public DateTime serverUTCTime { get; set; }
        public string personID { get; set; }
        public string verificationToken { get; set; }
        public bool firstConnect { get; set; }
        public string token { get; set; }
        public string orderReference { get; set; }
    }

    /// <summary>
    /// Body posted to a cloud function: the value travels as "Token".
    /// </summary>
    public class RequestTokenHolder<T>
    {
        public RequestTokenHolder(T token)
        {
            Token = token;
        }

        public T Token { get; set; }
    }

    /// <summary>
    /// Context labels given to the encryption of what is sent to the licence server, so that each
    /// kind of value is bound to its own use.
    /// </summary>
    public static class AppSalts
    {
        public const string GCM = "GCM";
        public const string EMAIL_ADR_MAPPING = "EMAIL_ADR_MAPPING";
    }
}
