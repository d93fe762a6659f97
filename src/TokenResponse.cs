/*
 * Holds an OAuth-style token reply read from JSON by Json.NET, with JsonProperty mapping each
 * snake_case key onto one of the four properties. The issue time has no JSON mapping and is
 * reached only through its get and set methods. Callers must set it after deserializing.
 */
using System;
using Newtonsoft.Json;

public sealed class TokenResponse
{
    private string accessToken;

    private string tokenType;

    /// <summary>
    /// Taken as given by the expires_in key, with no unit conversion here.
    /// </summary>
    private int expiresIn;

    private string refreshToken;

    /// <summary>
    /// Holds default(DateTime) until SetIssuedAt is called.
    /// </summary>
    private DateTime issuedAt;

    [JsonProperty(PropertyName = "access_token")]
    public string AccessToken
    {
        get
        {
            return accessToken;
        }
        set
        {
            accessToken = value;
        }
    }

    [JsonProperty(PropertyName = "token_type")]
    public string TokenType
    {
        get
        {
            return tokenType;
        }
        set
        {
            tokenType = value;
        }
    }

    [JsonProperty(PropertyName = "expires_in")]
    public int ExpiresIn
    {
        get
        {
            return expiresIn;
        }
        set
        {
            expiresIn = value;
        }
    }

    [JsonProperty(PropertyName = "refresh_token")]
    public string RefreshToken
    {
        get
        {
            return refreshToken;
        }
        set
        {
            refreshToken = value;
        }
    }

    /// <summary>
    /// A method rather than a property, so the serializer neither reads nor writes this value.
    /// </summary>
    public DateTime GetIssuedAt()
    {
        return issuedAt;
    }

    public void SetIssuedAt(DateTime value)
    {
        issuedAt = value;
    }
}
