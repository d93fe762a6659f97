// Stand-in for the FontAwesome5 library: the icons the program names.
namespace FontAwesome5
{
    public enum EFontAwesomeIcon
    {
        None,
        Solid_Ban,
        Solid_Check,
        Solid_Info,
        Solid_MapMarkerAlt,
        Solid_Pen,
        Solid_Plus,
        Solid_Times,
        Solid_UserFriends,
    }
}
