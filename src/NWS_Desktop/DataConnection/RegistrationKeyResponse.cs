namespace NWS_Desktop.DataConnection
{
    /// <summary>
    /// Represents response of cloud server contacted for registration. 
    /// </summary>
    class RegistrationKeyResponse
    {
        /// <summary>
        /// Explicit parameterless constructor leaves both properties null; callers must check each
        /// for null before use.
        /// </summary>
        public RegistrationKeyResponse()
        {
        }
        /// <summary>
        /// String key for registration or error.
        /// </summary>
        public string keyString { set; get; }

        /// <summary>
        /// Error message about failed registration.
        /// </summary>
        public string errorMessage { get; set; }


    }
}
