/*
 * Holds one schedule record as a flat set of settable properties that Newtonsoft.Json reads from
 * and writes to JSON, each under the short key given in its JsonProperty attribute. The class has
 * no methods or logic. Every string starts as an empty string and every int and bool starts at its
 * type default, so a key absent from the input leaves that starting value in place. Most strings
 * also carry DefaultValue(""), which only matters when the serializer's DefaultValueHandling is
 * something other than the default Include. Properties come in parallel groups: area slots 1 to 4,
 * level slots 1 to 3, branch slots, and name fields matched by id fields near the end.
 */
using System.ComponentModel;
using Newtonsoft.Json;

/// <summary>
/// Only the implicit parameterless constructor exists, so Json.NET creates the instance first and
/// then assigns each property whose key appears in the JSON; properties with absent keys are never
/// touched.
/// </summary>
internal sealed class MeetingScheduleData
{
    /// <summary>
    /// The PropertyName string, not the C# name, is what appears in the JSON. Renaming a property
    /// leaves the format unchanged, but editing a key stops older data from loading into that
    /// property. WorkDay and Title have no DefaultValue attribute, so under
    /// DefaultValueHandling.Ignore their default is taken as null, and an empty string is still
    /// written.
    /// </summary>
    [JsonProperty(PropertyName = "wd")]
    public string WorkDay { get; set; } = string.Empty;
    [JsonProperty(PropertyName = "t")]
    public string Title { get; set; } = string.Empty;

    /// <summary>
    /// Under DefaultValueHandling.Ignore an empty LanguageGroupId is left out of the output; under
    /// Populate a missing key becomes "", the same as the initializer. An explicit JSON null is
    /// still assigned as null, because the initializer only covers keys that are absent.
    /// </summary>
    [DefaultValue("")]
    [JsonProperty(PropertyName = "lGID")]
    public string LanguageGroupId { get; set; } = string.Empty;
    /// <summary>
    /// Reads as false when the key is missing; under DefaultValueHandling.Ignore a false value is
    /// omitted from the output, since it equals default(bool).
    /// </summary>
    [JsonProperty(PropertyName = "nM")]
    public bool NoMeeting { get; set; }
    /// <summary>
    /// Session is a number while Session1 to Session3 below are strings; nothing in this class
    /// checks or links their values.
    /// </summary>
    [JsonProperty(PropertyName = "s")]
    public int Session { get; set; }

    /// <summary>
    /// Three fixed slots rather than a collection: each one is independently empty by default, so
    /// any subset may be unset, and a fourth value would need a new property and key.
    /// </summary>
    [DefaultValue("")]
    [JsonProperty(PropertyName = "s1")]
    public string Session1 { get; set; } = string.Empty;
    [DefaultValue("")]
    [JsonProperty(PropertyName = "s2")]
    public string Session2 { get; set; } = string.Empty;
    [DefaultValue("")]
    [JsonProperty(PropertyName = "s3")]
    public string Session3 { get; set; } = string.Empty;
    /// <summary>
    /// These three course names have no matching id properties; the course ids further down use
    /// different keys (cID, acID, ac2ID).
    /// </summary>
    [DefaultValue("")]
    [JsonProperty(PropertyName = "cCN")]
    public string CurrentCourseName { get; set; } = string.Empty;
    [DefaultValue("")]
    [JsonProperty(PropertyName = "a1CN")]
    public string Area1CourseName { get; set; } = string.Empty;
    [DefaultValue("")]
    [JsonProperty(PropertyName = "a2CN")]
    public string Area2CourseName { get; set; } = string.Empty;
    [DefaultValue("")]
    [JsonProperty(PropertyName = "a1SA")]
    public string Area1SupportAddress { get; set; } = string.Empty;
    [DefaultValue("")]
    [JsonProperty(PropertyName = "a2SA")]
    public string Area2SupportAddress { get; set; } = string.Empty;
    [DefaultValue("")]
    [JsonProperty(PropertyName = "oPN")]
    public string OtherPersonName { get; set; } = string.Empty;
    [DefaultValue("")]
    [JsonProperty(PropertyName = "cPN")]
    public string CurrentPersonName { get; set; } = string.Empty;
    [DefaultValue("")]
    [JsonProperty(PropertyName = "tT")]
    public string TeacherTitle { get; set; } = string.Empty;
    [DefaultValue("")]
    [JsonProperty(PropertyName = "tN")]
    public string TeacherName { get; set; } = string.Empty;
    /// <summary>
    /// Integer fields such as this one carry no DefaultValue attribute, so under Ignore a 0 is
    /// dropped from the output. A JSON null for an int key makes deserialization throw, because int
    /// cannot hold null.
    /// </summary>
    [JsonProperty(PropertyName = "tTL")]
    public int TeacherTitleLevel { get; set; }
    [DefaultValue("")]
    [JsonProperty(PropertyName = "gN")]
    public string GroupName { get; set; } = string.Empty;
    [JsonProperty(PropertyName = "sGL")]
    public int SessionGroupLevel { get; set; }
    [DefaultValue("")]
    [JsonProperty(PropertyName = "bRN")]
    public string BranchName { get; set; } = string.Empty;
    [DefaultValue("")]
    [JsonProperty(PropertyName = "bR1N")]
    public string Branch1Name { get; set; } = string.Empty;
    [DefaultValue("")]
    [JsonProperty(PropertyName = "bR2N")]
    public string Branch2Name { get; set; } = string.Empty;
    /// <summary>
    /// Area locations are strings, while the level locations further down are ints.
    /// </summary>
    [DefaultValue("")]
    [JsonProperty(PropertyName = "a1L")]
    public string Area1Location { get; set; } = string.Empty;
    [DefaultValue("")]
    [JsonProperty(PropertyName = "a2L")]
    public string Area2Location { get; set; } = string.Empty;
    [DefaultValue("")]
    [JsonProperty(PropertyName = "a3L")]
    public string Area3Location { get; set; } = string.Empty;
    [DefaultValue("")]
    [JsonProperty(PropertyName = "a4L")]
    public string Area4Location { get; set; } = string.Empty;
    /// <summary>
    /// Line numbers share slot digits with Area1Location to Area4Location above. A missing key
    /// reads as 0, so an explicit 0 cannot be told apart from an absent value.
    /// </summary>
    [JsonProperty(PropertyName = "a1Ln")]
    public int Area1LineNumber { get; set; }
    [JsonProperty(PropertyName = "a2Ln")]
    public int Area2LineNumber { get; set; }
    [JsonProperty(PropertyName = "a3Ln")]
    public int Area3LineNumber { get; set; }
    [JsonProperty(PropertyName = "a4Ln")]
    public int Area4LineNumber { get; set; }
    /// <summary>
    /// Member names use keys a&lt;slot&gt;MN and correspond by stem to the a&lt;slot&gt;MID id keys
    /// near the end of the class.
    /// </summary>
    [DefaultValue("")]
    [JsonProperty(PropertyName = "a1MN")]
    public string Area1MemberName { get; set; } = string.Empty;
    [DefaultValue("")]
    [JsonProperty(PropertyName = "a2MN")]
    public string Area2MemberName { get; set; } = string.Empty;
    [DefaultValue("")]
    [JsonProperty(PropertyName = "a3MN")]
    public string Area3MemberName { get; set; } = string.Empty;
    [DefaultValue("")]
    [JsonProperty(PropertyName = "a4MN")]
    public string Area4MemberName { get; set; } = string.Empty;
    /// <summary>
    /// Account names use a&lt;slot&gt;AN with no account digit, while the matching ids use
    /// a&lt;slot&gt;A1ID, so the name and id keys do not share a stem.
    /// </summary>
    [DefaultValue("")]
    [JsonProperty(PropertyName = "a1AN")]
    public string Area1AccountName { get; set; } = string.Empty;
    [DefaultValue("")]
    [JsonProperty(PropertyName = "a2AN")]
    public string Area2AccountName { get; set; } = string.Empty;
    [DefaultValue("")]
    [JsonProperty(PropertyName = "a3AN")]
    public string Area3AccountName { get; set; } = string.Empty;
    [DefaultValue("")]
    [JsonProperty(PropertyName = "a4AN")]
    public string Area4AccountName { get; set; } = string.Empty;
    /// <summary>
    /// Second-account names use a&lt;slot&gt;A2N; their ids use a&lt;slot&gt;A2ID, which differs
    /// only in the suffix.
    /// </summary>
    [DefaultValue("")]
    [JsonProperty(PropertyName = "a1A2N")]
    public string Area1Account2Name { get; set; } = string.Empty;
    [DefaultValue("")]
    [JsonProperty(PropertyName = "a2A2N")]
    public string Area2Account2Name { get; set; } = string.Empty;
    [DefaultValue("")]
    [JsonProperty(PropertyName = "a3A2N")]
    public string Area3Account2Name { get; set; } = string.Empty;
    [DefaultValue("")]
    [JsonProperty(PropertyName = "a4A2N")]
    public string Area4Account2Name { get; set; } = string.Empty;
    /// <summary>
    /// Main account names a&lt;slot&gt;MAN correspond to ids a&lt;slot&gt;MAID near the end.
    /// </summary>
    [DefaultValue("")]
    [JsonProperty(PropertyName = "a1MAN")]
    public string Area1MainAccountName { get; set; } = string.Empty;
    [DefaultValue("")]
    [JsonProperty(PropertyName = "a2MAN")]
    public string Area2MainAccountName { get; set; } = string.Empty;
    [DefaultValue("")]
    [JsonProperty(PropertyName = "a3MAN")]
    public string Area3MainAccountName { get; set; } = string.Empty;
    [DefaultValue("")]
    [JsonProperty(PropertyName = "a4MAN")]
    public string Area4MainAccountName { get; set; } = string.Empty;
    /// <summary>
    /// The first alt name key carries no digit (for example a1AAN), while its id key does
    /// (a1A1AID). Search by key stem, not by property name, when pairing these.
    /// </summary>
    [DefaultValue("")]
    [JsonProperty(PropertyName = "a1AAN")]
    public string Area1AltAccountName { get; set; } = string.Empty;
    [DefaultValue("")]
    [JsonProperty(PropertyName = "a2AAN")]
    public string Area2AltAccountName { get; set; } = string.Empty;
    [DefaultValue("")]
    [JsonProperty(PropertyName = "a3AAN")]
    public string Area3AltAccountName { get; set; } = string.Empty;
    [DefaultValue("")]
    [JsonProperty(PropertyName = "a4AAN")]
    public string Area4AltAccountName { get; set; } = string.Empty;
    /// <summary>
    /// Second alt names use a&lt;slot&gt;A2AN, and their ids use a&lt;slot&gt;A2AID.
    /// </summary>
    [DefaultValue("")]
    [JsonProperty(PropertyName = "a1A2AN")]
    public string Area1Alt2AccountName { get; set; } = string.Empty;
    [DefaultValue("")]
    [JsonProperty(PropertyName = "a2A2AN")]
    public string Area2Alt2AccountName { get; set; } = string.Empty;
    [DefaultValue("")]
    [JsonProperty(PropertyName = "a3A2AN")]
    public string Area3Alt2AccountName { get; set; } = string.Empty;
    [DefaultValue("")]
    [JsonProperty(PropertyName = "a4A2AN")]
    public string Area4Alt2AccountName { get; set; } = string.Empty;
    /// <summary>
    /// Three level slots, each described by a name, a title and an int location, with ids l1ID to
    /// l3ID further down.
    /// </summary>
    [DefaultValue("")]
    [JsonProperty(PropertyName = "l1N")]
    public string Level1Name { get; set; } = string.Empty;
    [DefaultValue("")]
    [JsonProperty(PropertyName = "l2N")]
    public string Level2Name { get; set; } = string.Empty;
    [DefaultValue("")]
    [JsonProperty(PropertyName = "l3N")]
    public string Level3Name { get; set; } = string.Empty;
    [DefaultValue("")]
    [JsonProperty(PropertyName = "l1T")]
    public string Level1Title { get; set; } = string.Empty;
    [DefaultValue("")]
    [JsonProperty(PropertyName = "l2T")]
    public string Level2Title { get; set; } = string.Empty;
    [DefaultValue("")]
    [JsonProperty(PropertyName = "l3T")]
    public string Level3Title { get; set; } = string.Empty;
    /// <summary>
    /// A JSON number or numeric string such as "3" loads here. A value Json.NET cannot read as a
    /// whole number makes deserialization fail instead of leaving 0.
    /// </summary>
    [JsonProperty(PropertyName = "l1L")]
    public int Level1Location { get; set; }
    [JsonProperty(PropertyName = "l2L")]
    public int Level2Location { get; set; }
    [JsonProperty(PropertyName = "l3L")]
    public int Level3Location { get; set; }
    /// <summary>
    /// The course-branch group shares the cBS key prefix. Only cBSN and cBSRN have id counterparts
    /// (cBSID, cBSRID); the person name here and the owner fields below have none.
    /// </summary>
    [DefaultValue("")]
    [JsonProperty(PropertyName = "cBSPN")]
    public string CourseBranchPersonName { get; set; } = string.Empty;
    [DefaultValue("")]
    [JsonProperty(PropertyName = "cBSN")]
    public string CourseBranchName { get; set; } = string.Empty;
    [DefaultValue("")]
    [JsonProperty(PropertyName = "cBSRN")]
    public string CourseBranchRootName { get; set; } = string.Empty;
    /// <summary>
    /// Int like the level locations, so a missing key reads as 0.
    /// </summary>
    [JsonProperty(PropertyName = "cBSL")]
    public int CourseBranchLocation { get; set; }
    [DefaultValue("")]
    [JsonProperty(PropertyName = "cON")]
    public string CourseOwnerName { get; set; } = string.Empty;
    [DefaultValue("")]
    [JsonProperty(PropertyName = "cOT")]
    public string CourseOwnerTitle { get; set; } = string.Empty;
    /// <summary>
    /// Course identifiers are carried as text, and an empty string stands for an unset id, as with
    /// every id property below.
    /// </summary>
    [DefaultValue("")]
    [JsonProperty(PropertyName = "cID")]
    public string CourseId { get; set; } = string.Empty;
    [DefaultValue("")]
    [JsonProperty(PropertyName = "acID")]
    public string AltCourseId { get; set; } = string.Empty;
    [DefaultValue("")]
    [JsonProperty(PropertyName = "ac2ID")]
    public string AltCourse2Id { get; set; } = string.Empty;
    /// <summary>
    /// Ids from here on match name fields above by key stem, for example oPN with oPID and tN with
    /// tID. Nothing in the class keeps a name and its id in step, so setting one leaves the other
    /// unchanged.
    /// </summary>
    [DefaultValue("")]
    [JsonProperty(PropertyName = "oPID")]
    public string OtherPersonId { get; set; } = string.Empty;
    [DefaultValue("")]
    [JsonProperty(PropertyName = "cPID")]
    public string CurrentPersonId { get; set; } = string.Empty;
    [DefaultValue("")]
    [JsonProperty(PropertyName = "tID")]
    public string TeacherId { get; set; } = string.Empty;
    [DefaultValue("")]
    [JsonProperty(PropertyName = "gID")]
    public string GroupId { get; set; } = string.Empty;
    /// <summary>
    /// Branch ids bRID, bR1ID and bR2ID match the bRN, bR1N and bR2N name keys.
    /// </summary>
    [DefaultValue("")]
    [JsonProperty(PropertyName = "bRID")]
    public string BranchId { get; set; } = string.Empty;
    [DefaultValue("")]
    [JsonProperty(PropertyName = "bR1ID")]
    public string Branch1Id { get; set; } = string.Empty;
    [DefaultValue("")]
    [JsonProperty(PropertyName = "bR2ID")]
    public string Branch2Id { get; set; } = string.Empty;
    [DefaultValue("")]
    [JsonProperty(PropertyName = "a1MID")]
    public string Area1MemberId { get; set; } = string.Empty;
    [DefaultValue("")]
    [JsonProperty(PropertyName = "a2MID")]
    public string Area2MemberId { get; set; } = string.Empty;
    [DefaultValue("")]
    [JsonProperty(PropertyName = "a3MID")]
    public string Area3MemberId { get; set; } = string.Empty;
    [DefaultValue("")]
    [JsonProperty(PropertyName = "a4MID")]
    public string Area4MemberId { get; set; } = string.Empty;
    /// <summary>
    /// First-account ids for the four area slots, matched with the a&lt;slot&gt;AN name keys.
    /// </summary>
    [DefaultValue("")]
    [JsonProperty(PropertyName = "a1A1ID")]
    public string Area1Account1Id { get; set; } = string.Empty;
    [DefaultValue("")]
    [JsonProperty(PropertyName = "a2A1ID")]
    public string Area2Account1Id { get; set; } = string.Empty;
    [DefaultValue("")]
    [JsonProperty(PropertyName = "a3A1ID")]
    public string Area3Account1Id { get; set; } = string.Empty;
    [DefaultValue("")]
    [JsonProperty(PropertyName = "a4A1ID")]
    public string Area4Account1Id { get; set; } = string.Empty;
    [DefaultValue("")]
    [JsonProperty(PropertyName = "a1A2ID")]
    public string Area1Account2Id { get; set; } = string.Empty;
    [DefaultValue("")]
    [JsonProperty(PropertyName = "a2A2ID")]
    public string Area2Account2Id { get; set; } = string.Empty;
    [DefaultValue("")]
    [JsonProperty(PropertyName = "a3A2ID")]
    public string Area3Account2Id { get; set; } = string.Empty;
    [DefaultValue("")]
    [JsonProperty(PropertyName = "a4A2ID")]
    public string Area4Account2Id { get; set; } = string.Empty;
    /// <summary>
    /// Main account ids, matched with the a&lt;slot&gt;MAN name keys.
    /// </summary>
    [DefaultValue("")]
    [JsonProperty(PropertyName = "a1MAID")]
    public string Area1MainAccountId { get; set; } = string.Empty;
    [DefaultValue("")]
    [JsonProperty(PropertyName = "a2MAID")]
    public string Area2MainAccountId { get; set; } = string.Empty;
    [DefaultValue("")]
    [JsonProperty(PropertyName = "a3MAID")]
    public string Area3MainAccountId { get; set; } = string.Empty;
    [DefaultValue("")]
    [JsonProperty(PropertyName = "a4MAID")]
    public string Area4MainAccountId { get; set; } = string.Empty;
    /// <summary>
    /// First alt account ids; the matching name keys are a&lt;slot&gt;AAN, without the 1.
    /// </summary>
    [DefaultValue("")]
    [JsonProperty(PropertyName = "a1A1AID")]
    public string Area1Alt1AccountId { get; set; } = string.Empty;
    [DefaultValue("")]
    [JsonProperty(PropertyName = "a2A1AID")]
    public string Area2Alt1AccountId { get; set; } = string.Empty;
    [DefaultValue("")]
    [JsonProperty(PropertyName = "a3A1AID")]
    public string Area3Alt1AccountId { get; set; } = string.Empty;
    [DefaultValue("")]
    [JsonProperty(PropertyName = "a4A1AID")]
    public string Area4Alt1AccountId { get; set; } = string.Empty;
    [DefaultValue("")]
    [JsonProperty(PropertyName = "a1A2AID")]
    public string Area1Alt2AccountId { get; set; } = string.Empty;
    [DefaultValue("")]
    [JsonProperty(PropertyName = "a2A2AID")]
    public string Area2Alt2AccountId { get; set; } = string.Empty;
    [DefaultValue("")]
    [JsonProperty(PropertyName = "a3A2AID")]
    public string Area3Alt2AccountId { get; set; } = string.Empty;
    [DefaultValue("")]
    [JsonProperty(PropertyName = "a4A2AID")]
    public string Area4Alt2AccountId { get; set; } = string.Empty;
    /// <summary>
    /// Level ids for slots 1 to 3, matched with the l&lt;slot&gt;N names and l&lt;slot&gt;T titles.
    /// </summary>
    [DefaultValue("")]
    [JsonProperty(PropertyName = "l1ID")]
    public string Level1Id { get; set; } = string.Empty;
    [DefaultValue("")]
    [JsonProperty(PropertyName = "l2ID")]
    public string Level2Id { get; set; } = string.Empty;
    [DefaultValue("")]
    [JsonProperty(PropertyName = "l3ID")]
    public string Level3Id { get; set; } = string.Empty;
    [DefaultValue("")]
    [JsonProperty(PropertyName = "cBSID")]
    public string CourseBranchId { get; set; } = string.Empty;
    /// <summary>
    /// Any property added after this one needs a key unused elsewhere in the class. Two properties
    /// sharing a PropertyName make Json.NET throw when it builds the contract for this type.
    /// </summary>
    [DefaultValue("")]
    [JsonProperty(PropertyName = "cBSRID")]
    public string CourseBranchRootId { get; set; } = string.Empty;
}
