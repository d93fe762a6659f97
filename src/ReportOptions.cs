/*
 * Holds 122 numbered report settings as public fields, with no methods, properties or logic, so
 * callers read and write each value directly. The types are mixed: strings, ints, bools, one
 * nullable int, nullable bools and one nullable date. A field's declared type has to be checked
 * before it is used, since the numbering gives no hint of it.
 */
using System;

public sealed class ReportOptions
{
    /// <summary>
    /// Fields 01 to 06 are strings. With no initializers, strings and all nullable fields start as
    /// null, ints start as 0 and bools start as false.
    /// </summary>
    public string ReportOption01;
    public string ReportOption02;
    public string ReportOption03;
    public string ReportOption04;
    public string ReportOption05;
    public string ReportOption06;
    /// <summary>
    /// 07 is the first int field; 28, 30 and 31 are the other plain ints.
    /// </summary>
    public int ReportOption07;
    public string ReportOption08;
    public string ReportOption09;
    public string ReportOption10;
    /// <summary>
    /// 11 and 13 to 26 are plain bools, so an unset value cannot be told apart from false.
    /// </summary>
    public bool ReportOption11;
    public string ReportOption12;
    public bool ReportOption13;
    public bool ReportOption14;
    public bool ReportOption15;
    public bool ReportOption16;
    public bool ReportOption17;
    public bool ReportOption18;
    public bool ReportOption19;
    public bool ReportOption20;
    public bool ReportOption21;
    public bool ReportOption22;
    public bool ReportOption23;
    public bool ReportOption24;
    public bool ReportOption25;
    public bool ReportOption26;
    /// <summary>
    /// 27 is the last string field before the numeric and nullable block.
    /// </summary>
    public string ReportOption27;
    public int ReportOption28;
    /// <summary>
    /// 29 is the only nullable int, so null can stand apart from 0 here.
    /// </summary>
    public int? ReportOption29;
    public int ReportOption30;
    public int ReportOption31;
    /// <summary>
    /// From 32 onward, nearly all fields are nullable bools, which hold null as a third state
    /// besides true and false.
    /// </summary>
    public bool? ReportOption32;
    public bool? ReportOption33;
    public bool? ReportOption34;
    public bool? ReportOption35;
    /// <summary>
    /// 36 is the only date field, and it is nullable.
    /// </summary>
    public DateTime? ReportOption36;
    public bool? ReportOption37;
    public bool? ReportOption38;
    public bool? ReportOption39;
    public bool? ReportOption40;
    public bool? ReportOption41;
    public bool? ReportOption42;
    public bool? ReportOption43;
    public bool? ReportOption44;
    public bool? ReportOption45;
    public bool? ReportOption46;
    public bool? ReportOption47;
    public bool? ReportOption48;
    public bool? ReportOption49;
    public bool? ReportOption50;
    public bool? ReportOption51;
    public bool? ReportOption52;
    public bool? ReportOption53;
    public bool? ReportOption54;
    public bool? ReportOption55;
    public bool? ReportOption56;
    public bool? ReportOption57;
    public bool? ReportOption58;
    public bool? ReportOption59;
    public bool? ReportOption60;
    public bool? ReportOption61;
    public bool? ReportOption62;
    public bool? ReportOption63;
    public bool? ReportOption64;
    public bool? ReportOption65;
    public bool? ReportOption66;
    public bool? ReportOption67;
    public bool? ReportOption68;
    public bool? ReportOption69;
    public bool? ReportOption70;
    public bool? ReportOption71;
    public bool? ReportOption72;
    public bool? ReportOption73;
    /// <summary>
    /// 74 is the only string in the nullable bool run, so it cannot be handled like its neighbours.
    /// </summary>
    public string ReportOption74;
    public bool? ReportOption75;
    public bool? ReportOption76;
    public bool? ReportOption77;
    public bool? ReportOption78;
    public bool? ReportOption79;
    public bool? ReportOption80;
    public bool? ReportOption81;
    public bool? ReportOption82;
    public bool? ReportOption83;
    public bool? ReportOption84;
    public bool? ReportOption85;
    public bool? ReportOption86;
    public bool? ReportOption87;
    public bool? ReportOption88;
    public bool? ReportOption89;
    public bool? ReportOption90;
    public bool? ReportOption91;
    public bool? ReportOption92;
    public bool? ReportOption93;
    public bool? ReportOption94;
    public bool? ReportOption95;
    public bool? ReportOption96;
    public bool? ReportOption97;
    public bool? ReportOption98;
    public bool? ReportOption99;
    public bool? ReportOption100;
    public bool? ReportOption101;
    public bool? ReportOption102;
    public bool? ReportOption103;
    public bool? ReportOption104;
    public bool? ReportOption105;
    public bool? ReportOption106;
    public bool? ReportOption107;
    public bool? ReportOption108;
    public bool? ReportOption109;
    public bool? ReportOption110;
    public bool? ReportOption111;
    public bool? ReportOption112;
    public bool? ReportOption113;
    public bool? ReportOption114;
    public bool? ReportOption115;
    public bool? ReportOption116;
    public bool? ReportOption117;
    public bool? ReportOption118;
    public bool? ReportOption119;
    public bool? ReportOption120;
    public bool? ReportOption121;
    public bool? ReportOption122;
}
