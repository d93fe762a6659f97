/*
 * Holds a host type string plus lists of incoming MeetingSchedule2 and outgoing PublicTalkEntry
 * items, both starting empty.
 */
using System.Collections.Generic;

public sealed class HostTraffic
{
    public string host_type { get; set; }

    public List<MeetingSchedule2> incoming { get; set; } = new List<MeetingSchedule2>();

    public List<PublicTalkEntry> outgoing { get; set; } = new List<PublicTalkEntry>();
}
