/*
 * Plain data holder for a request to remove a person's data: the person's ID, a data string, a
 * remote-deletion flag, an optional expiry date and the shared devices involved.
 */
using NWS_Desktop.Models;
using System;
using System.Collections.Generic;

public sealed class PersonDataRemoval
{
    string _personID = string.Empty;
    public string personID
    {
        get { return _personID; }
        set { _personID = value; }
    }

    string _data = string.Empty;
    public string data
    {
        get { return _data; }
        set { _data = value; }
    }

    bool _remotelyDeleteData = false;
    public bool remotelyDeleteData
    {
        get { return _remotelyDeleteData; }
        set { _remotelyDeleteData = value; }
    }

    DateTime? _expiryDate = null;
    public DateTime? expiryDate
    {
        get { return _expiryDate; }
        set { _expiryDate = value; }
    }

    /// <summary>
    /// Starts as an empty list rather than null, so callers can add devices to it directly.
    /// </summary>
    List<SharedPersonDevice> _devices = new List<SharedPersonDevice>();
    public List<SharedPersonDevice> devices
    {
        get { return _devices; }
        set { _devices = value; }
    }
}
