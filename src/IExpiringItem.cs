/*
 * Contract for items with a settable long timestamp and a read-only, nullable expiry date.
 */
using System;

public interface IExpiringItem
{
    long Timestamp { get; set; }

    DateTime? ExpiryDate { get; }
}
