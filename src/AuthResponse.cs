using System;
using Newtonsoft.Json;
using NWS_Desktop.Models;
using System.Collections.Generic;

/// <summary>
/// Class AuthResponse.
/// </summary>
public sealed class AuthResponse
{
    /// <summary>
    /// String fields start empty, and the sharedPersons and circuits lists start out non-null, so
    /// absent JSON members leave usable defaults. appPersons and sendToDeviceResult have no
    /// initializer and stay null when absent.
    /// </summary>
    public AuthResponse()
    {
    }

    /// <summary>
    /// Gets or sets the result.
    /// </summary>
    /// <value>The result.</value>
    public string result { get; set; } = string.Empty;

    /// <summary>
    /// Gets or sets the token.
    /// </summary>
    /// <value>The token.</value>
    public string token { get; set; } = string.Empty;

    /// <summary>
    /// Gets or sets the error message.
    /// </summary>
    /// <value>The error message.</value>
    public string errorMessage { get; set; } = string.Empty;

    /// <summary>
    /// Gets or sets the encrypted admin logs.
    /// </summary>
    /// <value>The encrypted admin logs.</value>
    public string encryptedAdminLogs { get; set; } = string.Empty;

    /// <summary>
    /// Gets or sets the app persons.
    /// </summary>
    /// <value>The app persons.</value>
    public List<PersonVerificationState> appPersons { get; set; }

    public string serverVersion { get; set; } = string.Empty;

    /// <summary>
    /// Gets or sets the person identifier.
    /// </summary>
    /// <value>The person identifier.</value>
    public string personID { get; set; } = string.Empty;

    public string verificationToken { get; set; } = string.Empty;

    /// <summary>
    /// A missing value reads as false.
    /// </summary>
    public bool firstConnect { get; set; }

    /// <summary>
    /// Gets or sets the server UTC time.
    /// </summary>
    /// <value>The server UTC time.</value>
    public DateTime serverUTCTime { get; set; }

    /// <summary>
    /// Gets or sets the shared persons.
    /// </summary>
    /// <value>The shared persons.</value>
    public List<PersonDataRemoval> sharedPersons { get; set; } = new List<PersonDataRemoval>();

    public string cPK { get; set; } = string.Empty;

    /// <summary>
    /// Gets or sets the verification identifier.
    /// </summary>
    /// <value>The verification identifier.</value>
    [JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)]
    public string verificationId { get; set; }

    /// <summary>
    /// With Ignore, a zero value is left out when this reply is written as JSON.
    /// </summary>
    [JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)]
    public long expiresAt { get; set; }

    /// <summary>
    /// Null is the default for strings, so with Ignore a null key is omitted from written JSON
    /// rather than written as null.
    /// </summary>
    [JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)]
    public string authenticationKey { get; set; }

    /// <summary>
    /// Gets or sets the circuit identifier.
    /// </summary>
    /// <value>The circuit identifier.</value>
    [JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)]
    public string circuitId { get; set; }

    /// <summary>
    /// When reading, a missing requestId stays null, unlike the string fields above that default to
    /// empty.
    /// </summary>
    [JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)]
    public string requestId { get; set; }

    /// <summary>
    /// Gets or sets the contacts updated.
    /// </summary>
    /// <value>The contacts updated.</value>
    [JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)]
    public bool contactsUpdated { get; set; } = false;

    /// <summary>
    /// Gets or sets the disabled.
    /// </summary>
    /// <value>The disabled.</value>
    [JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)]
    public bool disabled { get; set; } = false;

    /// <summary>
    /// Gets or sets the order reference.
    /// </summary>
    /// <value>The order reference.</value>
    public string orderReference { get; set; } = string.Empty;

    /// <summary>
    /// Gets or sets the checkout URL.
    /// </summary>
    /// <value>The checkout URL.</value>
    public string checkoutUrl { get; set; } = string.Empty;

    /// <summary>
    /// Gets or sets the circuits.
    /// </summary>
    /// <value>The circuits.</value>
    public List<Circuit> circuits { get; set; } = new List<Circuit>();

    /// <summary>
    /// Gets or sets the send to device result.
    /// </summary>
    /// <value>The send to device result.</value>
    public IDictionary<string, object> sendToDeviceResult { get; set; }
}
