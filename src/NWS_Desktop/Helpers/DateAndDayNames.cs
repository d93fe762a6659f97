namespace NWS_Desktop.Helpers
{
    /// <summary>
    /// Upper-case day names HelperMethods.ParseDayOfWeek accepts: English, Portuguese and German.
    /// </summary>
    internal static class Core
    {
        internal const string _proSun = "SUNDAY", _proMon = "MONDAY", _proTue = "TUESDAY", _proWed = "WEDNESDAY", _proThur = "THURSDAY", _proFri = "FRIDAY", _proSat = "SATURDAY", _iSun = "SUN",
            _ptSun = "DOMINGO", _ptMon = "SEGUNDA-FEIRA", _ptTue = "TERÇA-FEIRA", _ptWed = "QUARTA-FEIRA", _ptThur = "QUINTA-FEIRA", _ptFri = "SEXTA-FEIRA", _ptSat = "SÁBADO",
            _deSun = "SONNTAG", _deMon = "MONTAG", _deTue = "DIENSTAG", _deWed = "MITTWOCH", _deThur = "DONNERSTAG", _deFri = "FREITAG", _deSat = "SAMSTAG";
    }
}
