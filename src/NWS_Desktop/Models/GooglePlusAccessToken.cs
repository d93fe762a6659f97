using Newtonsoft.Json;
using System;
using System.Runtime.CompilerServices;

namespace NWS_Desktop.Models
{
    /// <summary>
    /// Token reply from Google's OAuth endpoint; the JSON names below match that reply.
    /// </summary>
    public class GooglePlusAccessToken
    {
        //JsonProperty is specified because the Properties in this class are the outside api expected format 
        //a prime example is the "access_token" given to us by Google, where we would want it to be set
        //on the property AccessToken without any further conversion or prep

        [JsonProperty(PropertyName = "access_token")]
        public string AccessToken { get; set; }
         
        [JsonProperty(PropertyName = "token_type")]
        public string TokenType { get; set; }

        [JsonProperty(PropertyName = "expires_in")]
        public int ExpiresIn { get; set; }

        [JsonProperty(PropertyName = "refresh_token")]
        public string RefreshToken { get; set; }
         
        /// <summary>
        /// Has no JsonProperty, so it is stored under its own name and is not part of Google's
        /// reply.
        /// </summary>
        public DateTime TokenExpiry { get; set; }
    }
}
