/*
 * Holds the content of one midweek meeting program as a flat JSON record: its date and language,
 * three song numbers, theme and description texts, four apply parts that each have a type, title,
 * description and length, two living parts with a local-needs flag, a CBS part, an EPUB file name
 * and five integer line values. Each property maps to its own camelCase JSON key and simply reads
 * or writes its backing field, with no logic between them.
 */
using MicroMvvm;
using Newtonsoft.Json;
using NWS_Desktop.UI_Objects;
using NWS_Desktop.UI_Objects.Enums;
using System;
using System.ComponentModel;

namespace NWS_Desktop.Models
{

  /// <summary>
  /// Although it derives from ObservableObject, none of these setters calls RaisePropertyChanged,
  /// so a bound view sees a changed value only when it reads the property again or the whole object
  /// is replaced.
  /// </summary>
  public class MidweekMeetingData : ObservableObject
  {

    #region Default
    /// <summary>
    /// The constructor leaves every field at its initializer, so strings start empty and numbers at
    /// 0 before Json.NET or other code fills them in.
    /// </summary>
    public MidweekMeetingData() { }
    #endregion

    #region Base Properties   
    /// <summary>
    /// Json.NET consults [DefaultValue] only when the serializer's DefaultValueHandling is set to
    /// ignore or populate defaults; the attribute never sets the field, and the field initializers
    /// below give a new object its starting values.
    /// </summary>
    [JsonProperty(PropertyName = "languageCode")]
    [DefaultValue("")]
    public string LanguageCode { get => languageCode; set => languageCode = value; }

    /// <summary>
    /// Date has no [DefaultValue] and no initializer, so it stays DateTime.MinValue until it is set
    /// or read from the "date" key.
    /// </summary>
    [JsonProperty(PropertyName = "date")]
    public DateTime Date { get => date; set => date = value; }

    /// <summary>
    /// Song numbers are plain ints with 0 as the unset value; nothing in this class checks their
    /// range.
    /// </summary>
    [JsonProperty(PropertyName = "song1")]
    [DefaultValue(0)]
    public int Song1 { get => song1; set => song1 = value; }

    [JsonProperty(PropertyName = "song2")]
    [DefaultValue(0)]
    public int Song2 { get => song2; set => song2 = value; }

    [JsonProperty(PropertyName = "song3")]
    [DefaultValue(0)]
    public int Song3 { get => song3; set => song3 = value; }

    [JsonProperty(PropertyName = "treasuresTalkTheme")]
    [DefaultValue("")]
    public string TreasuresTalkTheme { get => treasuresTalkTheme; set => treasuresTalkTheme = value; }

    [JsonProperty(PropertyName = "spiritualGemsDescription")]
    [DefaultValue("")]
    public string SpiritualGemsDescription { get => spiritualGemsDescription; set => spiritualGemsDescription = value; }

    [JsonProperty(PropertyName = "bibleReadingDescription")]
    [DefaultValue("")]
    public string BibleReadingDescription { get => bibleReadingDescription; set => bibleReadingDescription = value; }

    /// <summary>
    /// The backing field has no initializer, so a new object holds the enum's zero value; the None
    /// given here affects only how Json.NET treats the value when defaults are handled.
    /// </summary>
    [JsonProperty(PropertyName = "apply1Type")]
    [DefaultValue(ApplyPartTypes.None)]
    public ApplyPartTypes Apply1Type { get => apply1Type; set => apply1Type = value; }

    [JsonProperty(PropertyName = "apply1Title")]
    [DefaultValue("")]
    public string Apply1Title { get => apply1Title; set => apply1Title = value; }

    [JsonProperty(PropertyName = "apply1Description")]
    [DefaultValue("")]
    public string Apply1Description { get => apply1Description; set => apply1Description = value; }

    /// <summary>
    /// Part lengths are stored as given, with 0 as the unset value and no unit or range check in
    /// this class.
    /// </summary>
    [JsonProperty(PropertyName = "apply1Length")]
    [DefaultValue(0)]
    public int Apply1Length { get => apply1Length; set => apply1Length = value; }

    [JsonProperty(PropertyName = "apply2Type")]
    [DefaultValue(ApplyPartTypes.None)]
    public ApplyPartTypes Apply2Type { get => apply2Type; set => apply2Type = value; }

    [JsonProperty(PropertyName = "apply2Title")]
    [DefaultValue("")]
    public string Apply2Title { get => apply2Title; set => apply2Title = value; }

    [JsonProperty(PropertyName = "apply2Description")]
    [DefaultValue("")]
    public string Apply2Description { get => apply2Description; set => apply2Description = value; }

    [JsonProperty(PropertyName = "apply2Length")]
    [DefaultValue(0)]
    public int Apply2Length { get => apply2Length; set => apply2Length = value; }

    [JsonProperty(PropertyName = "apply3Type")]
    [DefaultValue(ApplyPartTypes.None)]
    public ApplyPartTypes Apply3Type { get => apply3Type; set => apply3Type = value; }

    [JsonProperty(PropertyName = "apply3Title")]
    [DefaultValue("")]
    public string Apply3Title { get => apply3Title; set => apply3Title = value; }

    [JsonProperty(PropertyName = "apply3Description")]
    [DefaultValue("")]
    public string Apply3Description { get => apply3Description; set => apply3Description = value; }

    [JsonProperty(PropertyName = "apply3Length")]
    [DefaultValue(0)]
    public int Apply3Length { get => apply3Length; set => apply3Length = value; }

    [JsonProperty(PropertyName = "apply4Type")]
    [DefaultValue(ApplyPartTypes.None)]
    public ApplyPartTypes Apply4Type { get => apply4Type; set => apply4Type = value; }

    [JsonProperty(PropertyName = "apply4Title")]
    [DefaultValue("")]
    public string Apply4Title { get => apply4Title; set => apply4Title = value; }

    [JsonProperty(PropertyName = "apply4Description")]
    [DefaultValue("")]
    public string Apply4Description { get => apply4Description; set => apply4Description = value; }

    [JsonProperty(PropertyName = "apply4Length")]
    [DefaultValue(0)]
    public int Apply4Length { get => apply4Length; set => apply4Length = value; }

    [JsonProperty(PropertyName = "living1Theme")]
    [DefaultValue("")]
    public string Living1Theme { get => living1Theme; set => living1Theme = value; }

    [JsonProperty(PropertyName = "living1Description")]
    [DefaultValue("")]
    public string Living1Description { get => living1Description; set => living1Description = value; }

    [JsonProperty(PropertyName = "living1Length")]
    [DefaultValue(0)]
    public int Living1Length { get => living1Length; set => living1Length = value; }

    /// <summary>
    /// False unless the "living1LocalNeeds" key or a setter changes it; the flag is stored
    /// independently of the theme, description and length of the same part.
    /// </summary>
    [JsonProperty(PropertyName = "living1LocalNeeds")]
    [DefaultValue(false)]
    public bool Living1LocalNeeds { get => living1LocalNeeds; set => living1LocalNeeds = value; }

    [JsonProperty(PropertyName = "living2Theme")]
    [DefaultValue("")]
    public string Living2Theme { get => living2Theme; set => living2Theme = value; }

    [JsonProperty(PropertyName = "living2Description")]
    [DefaultValue("")]
    public string Living2Description { get => living2Description; set => living2Description = value; }

    [JsonProperty(PropertyName = "living2Length")]
    [DefaultValue(0)]
    public int Living2Length { get => living2Length; set => living2Length = value; }

    [JsonProperty(PropertyName = "living2LocalNeeds")]
    [DefaultValue(false)]
    public bool Living2LocalNeeds { get => living2LocalNeeds; set => living2LocalNeeds = value; }

    /// <summary>
    /// The part number and the description of this part are separate fields, defaulting to 0 and an
    /// empty string.
    /// </summary>
    [JsonProperty(PropertyName = "cbsPartNumber")]
    [DefaultValue(0)]
    public int CBSPartNumber { get => cbsPartNumber; set => cbsPartNumber = value; }

    [JsonProperty(PropertyName = "cbsDescription")]
    [DefaultValue("")]
    public string CBSDescription { get => cbsDescription; set => cbsDescription = value; }

    /// <summary>
    /// Stored as a plain string; no path or extension check is made here.
    /// </summary>
    [JsonProperty(PropertyName = "epubFileName")]
    [DefaultValue("")]
    public string EPUBFileName { get => epubFileName; set => epubFileName = value; }

    /// <summary>
    /// The five line values are plain ints that default to 0; this class neither computes nor
    /// validates them, so the code that fills them decides what they hold.
    /// </summary>
    [JsonProperty(PropertyName = "bibleReadingLine")]
    [DefaultValue(0)]
    public int BibleReadingLine { get => bibleReadingLine; set => bibleReadingLine = value; }

    [JsonProperty(PropertyName = "applyLine")]
    [DefaultValue(0)]
    public int ApplyLine { get => applyLine; set => applyLine = value; }

    [JsonProperty(PropertyName = "livingAsChristiansLine")]
    [DefaultValue(0)]
    public int LivingAsChristiansLine { get => livingAsChristiansLine; set => livingAsChristiansLine = value; }

    [JsonProperty(PropertyName = "living2Line")]
    [DefaultValue(0)]
    public int Living2Line { get => living2Line; set => living2Line = value; }

    [JsonProperty(PropertyName = "cbsLine")]
    [DefaultValue(0)]
    public int CBSLine { get => cbsLine; set => cbsLine = value; }
    #endregion

    #region Private Fields
    /// <summary>
    /// Strings start as string.Empty rather than null, so a fresh object can be read without null
    /// checks; a JSON null or a setter call can still store null.
    /// </summary>
    private string languageCode = string.Empty;
    private DateTime date;
    private int song1;
    private int song2;
    private int song3;
    private string treasuresTalkTheme = string.Empty;
    private string spiritualGemsDescription = string.Empty;
    private string bibleReadingDescription = string.Empty;
    /// <summary>
    /// Enum, int and bool fields take their type defaults because they have no initializer.
    /// </summary>
    private ApplyPartTypes apply1Type;
    private string apply1Title = string.Empty;
    private string apply1Description = string.Empty;
    private int apply1Length;
    private ApplyPartTypes apply2Type;
    private string apply2Title = string.Empty;
    private string apply2Description = string.Empty;
    private int apply2Length;
    private ApplyPartTypes apply3Type;
    private string apply3Title = string.Empty;
    private string apply3Description = string.Empty;
    private int apply3Length;
    private ApplyPartTypes apply4Type;
    private string apply4Title = string.Empty;
    private string apply4Description = string.Empty;
    private int apply4Length;
    private string living1Theme = string.Empty;
    private string living1Description = string.Empty;
    private int living1Length;
    private bool living1LocalNeeds;
    private string living2Theme = string.Empty;
    private string living2Description = string.Empty;
    private int living2Length;
    private bool living2LocalNeeds;
    private int cbsPartNumber;
    private string cbsDescription = string.Empty;
    private string epubFileName = string.Empty;
    private int bibleReadingLine;
    private int applyLine;
    private int livingAsChristiansLine;
    private int living2Line;
    private int cbsLine;
    #endregion

  }

}
