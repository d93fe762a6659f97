/*
 * Writes model data out as JSON update payloads, either as files under UPDATES_FOLDER or as
 * entries in a zip archive the caller passes in. SaveRSVPUpdatesAsync flattens attendance records
 * into one JSON array. Every other saver splits its list into groups (by GroupId, or by WeekOf for
 * CLM schedules), orders the groups by key and emits one document per group, with the output name
 * built by GroupFileName. Each saver runs its work on the thread pool through Task.Run, and any
 * exception thrown while serializing or writing is passed to LogError instead of faulting the
 * returned task. The savers only add entries to the zip and never call Save on it.
 */
using Ionic.Zip;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using NWS_Desktop.Helpers;
using NWS_Desktop.Models;
using NWS_Desktop.UI_Objects;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using static NWS_Desktop.Models.Assignment;
using static NWS_Desktop.UI_Objects.ProgramConstants;
using static DiagnosticLogger;

namespace NWS_Desktop.DataConnection
{
    public partial class FileWriter
    {
        /// <summary>
        /// Unlike the grouped savers below, writes the whole list as one JSON array of flat objects
        /// to a single output named fileName. An empty list therefore still produces a file or
        /// entry containing an empty array. A null data list throws inside the try and is only
        /// logged. When inZip is true, zip must be non-null.
        /// </summary>
        private async Task SaveRSVPUpdatesAsync(List<MeetingAttendanceRecord> data, string fileName, bool inZip = false, ZipFile zip = null)
        {
            // Serialization and the write run on a thread-pool thread, and the returned task
            // completes only after the write or the logged failure.
            await Task.Run(() =>
            {
                try
                {
                    // Each record becomes an anonymous object. Date is written with the invariant
                    // culture as a four-digit year, two-digit month and two-digit day joined by
                    // hyphens, whatever the machine's locale. Language is the congregation's name
                    // when LanguageGroupID is -2, and otherwise comes from
                    // DataObject.GetLanguageType. The week, total, average and number properties
                    // keep their own names in the JSON.
                    var serializedData = JsonConvert.SerializeObject(data.Select(a => new
                    {
                        Date = a.Date.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture),
                        Language = a.LanguageGroupID == -2 ? DataObject.Congregation.Name : DataObject.GetLanguageType(a.LanguageGroupID),
                        a.Week1Midweek,
                        a.Week1Weekend,
                        a.Week2Midweek,
                        a.Week2Weekend,
                        a.Week3Midweek,
                        a.Week3Weekend,
                        a.Week4Midweek,
                        a.Week4Weekend,
                        a.Week5Midweek,
                        a.Week5Weekend,
                        a.TotalMidweekCombined,
                        a.TotalWeekendCombined,
                        a.TotalMidweek,
                        a.TotalWeekend,
                        a.TotalMidweekOnline,
                        a.TotalWeekendOnline,
                        a.AverageMidweekCombined,
                        a.AverageWeekendCombined,
                        a.AverageMidweek,
                        a.AverageWeekend,
                        a.AverageMidweekOnline,
                        a.AverageWeekendOnline,
                        a.NumberMidweek,
                        a.NumberWeekend
                    }));

                    // inZip picks the destination, and zip is read only on the zip branch.
                    if (!inZip)
                    {
                        // The path is UPDATES_FOLDER and fileName joined by plain string
                        // concatenation, with no separator inserted. File.WriteAllText creates or
                        // overwrites the file and writes UTF-8 without a byte-order mark.
                        File.WriteAllText($"{UPDATES_FOLDER}{fileName}", serializedData);
                    }
                    else
                    {
                        // The same JSON text is encoded as UTF-8 bytes and added as an entry named
                        // fileName. A null zip throws here and lands in the catch below.
                        zip.AddEntry(fileName, Encoding.UTF8.GetBytes(serializedData));
                    }
                }
                catch (Exception ex)
                {
                    // Any failure, whether from the language lookup, serialization or the write,
                    // is logged with this fixed identifier and swallowed. The caller cannot tell
                    // from the task whether the output was produced.
                    LogError(ex, "{0D9F7591-20D3-4275-BFE0-A5C74FC7FE64}");
                }
            });
        }
        /// <summary>
        /// A group's file and zip entry name: fileName with "_" and the group key before the
        /// extension.
        /// </summary>
        private static string GroupFileName(string fileName, object groupKey)
        {
            // Example: fileName "updates.json" with key 7 gives "updates_7.json", and "updates"
            // with no extension gives "updates_7". GetFileNameWithoutExtension drops any directory
            // part of fileName. A null key concatenates as an empty string, giving
            // "updates_.json". Otherwise the key's text comes from its ToString.
            return Path.GetFileNameWithoutExtension(fileName) + "_" + groupKey + Path.GetExtension(fileName);
        }

        /// <summary>
        /// The grouped savers below share one layout: records are grouped by GroupId, and each
        /// group is serialized as its first record (headers) plus the rest (content). The group key
        /// goes out as categoryId and the embedded fileName constant names the category. Each group
        /// is written under its own name (GroupFileName), so one group does not overwrite another.
        /// </summary>
        private async Task SaveCongregationModelUpdatesAsync(List<Assignment> data, string fileName, bool inZip = false, ZipFile zip = null)
        {
            // The Assignment overload embeds ASSIGNMENTS_FILENAME as the category name. Its work
            // runs on the thread pool and is awaited before the method returns.
            await Task.Run(() =>
            {
                try
                {
                    // GroupBy never yields an empty group, so group.First() below needs no guard.
                    // An empty data list yields no groups and writes nothing at all, not even an
                    // empty file. OrderBy makes the output order ascending by key.
                    var congregationModelGroups = data.GroupBy(p => p.GroupId).OrderBy(g => g.Key);

                    foreach (var group in congregationModelGroups)
                    {
                        // Worked example: a group of three records puts the first in headers and
                        // the other two in content. A single-record group gets that record as
                        // headers and an empty sequence as content. Both parts go through
                        // DiagnosticLogHelper.Capture before JsonConvert serializes the wrapper.
                        var serializedData = JsonConvert.SerializeObject(new
                        {
                            fileName = ASSIGNMENTS_FILENAME,
                            categoryId = group.Key,
                            headers = DiagnosticLogHelper.Capture(group.First()),
                            content = DiagnosticLogHelper.Capture(group.Skip(1))
                        });

                        // Groups with keys 1 and 2 from fileName "x.json" land in "x_1.json" and
                        // "x_2.json", so neither replaces the other.
                        string groupFileName = GroupFileName(fileName, group.Key);
                        // On disk the group name is appended to UPDATES_FOLDER by plain
                        // concatenation. File.WriteAllText replaces any earlier file with that
                        // name.
                        if (!inZip)
                        {
                            File.WriteAllText(UPDATES_FOLDER + groupFileName, serializedData);
                        }
                        else
                        {
                            zip.AddEntry(groupFileName, Encoding.UTF8.GetBytes(serializedData));
                        }
                    }
                }
                catch (Exception ex)
                {
                    // One try covers the whole loop. An exception in one group stops the remaining
                    // groups, while files or entries already written for earlier groups stay in
                    // place, and only this one error is logged.
                    LogError(ex, "{773E1B27-CB5C-45E0-A853-E3A217ACD8E5}");
                }
            });
        }
        /// <summary>
        /// Same grouping and layout as the Assignment overload, applied to CLMAssignment records,
        /// with CLM_ASSIGNMENTS_FILENAME as the embedded category name.
        /// </summary>
        private async Task SaveCongregationModelUpdatesAsync(List<CLMAssignment> data, string fileName, bool inZip = false, ZipFile zip = null)
        {
            await Task.Run(() =>
            {
                try
                {
                    // OrderBy uses the default comparer of the GroupId type. A key type with no
                    // ordering would throw once the loop starts enumerating, and that exception
                    // lands in the catch.
                    var congregationModelGroups = data.GroupBy(p => p.GroupId).OrderBy(g => g.Key);

                    foreach (var group in congregationModelGroups)
                    {
                        var serializedData = JsonConvert.SerializeObject(new
                        {
                            fileName = CLM_ASSIGNMENTS_FILENAME,
                            categoryId = group.Key,
                            headers = DiagnosticLogHelper.Capture(group.First()),
                            content = DiagnosticLogHelper.Capture(group.Skip(1))
                        });

                        string groupFileName = GroupFileName(fileName, group.Key);
                        if (!inZip)
                        {
                            File.WriteAllText(UPDATES_FOLDER + groupFileName, serializedData);
                        }
                        else
                        {
                            zip.AddEntry(groupFileName, Encoding.UTF8.GetBytes(serializedData));
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Each saver logs under its own identifier, so its failures can be told apart
                    // from the other savers' in the log.
                    LogError(ex, "{0AB12356-1B8F-4B34-9F5F-2796990622F8}");
                }
            });
        }
        /// <summary>
        /// Writes COVisitActivity records grouped by GroupId, with CO_VISIT_ACTIVITIES_FILENAME as
        /// the embedded category name.
        /// </summary>
        private async Task SaveCongregationModelUpdatesAsync(List<COVisitActivity> data, string fileName, bool inZip = false, ZipFile zip = null)
        {
            await Task.Run(() =>
            {
                try
                {
                    // The query is deferred. Grouping and sorting happen when the foreach starts,
                    // inside the try, so a null record (whose GroupId read throws) is caught too.
                    var congregationModelGroups = data.GroupBy(p => p.GroupId).OrderBy(g => g.Key);

                    foreach (var group in congregationModelGroups)
                    {
                        var serializedData = JsonConvert.SerializeObject(new
                        {
                            fileName = CO_VISIT_ACTIVITIES_FILENAME,
                            categoryId = group.Key,
                            headers = DiagnosticLogHelper.Capture(group.First()),
                            content = DiagnosticLogHelper.Capture(group.Skip(1))
                        });

                        string groupFileName = GroupFileName(fileName, group.Key);
                        if (!inZip)
                        {
                            File.WriteAllText(UPDATES_FOLDER + groupFileName, serializedData);
                        }
                        else
                        {
                            zip.AddEntry(groupFileName, Encoding.UTF8.GetBytes(serializedData));
                        }
                    }
                }
                catch (Exception ex)
                {
                    LogError(ex, "{AA273F15-77E4-482A-86C6-D6A20E776AF4}");
                }
            });
        }

        /// <summary>
        /// Overloads of this name are chosen at compile time by the list's element type. A
        /// List&lt;MaintenanceTaskCategory&gt; reaches this one, and because List&lt;T&gt; is
        /// invariant, a list typed with a derived or base element type would not bind to it. This
        /// overload embeds MAINTENANCE_TASK_CATEGORIES_FILENAME.
        /// </summary>
        private async Task SaveServiceCoordinatorCongregationModelUpdatesAsync(List<MaintenanceTaskCategory> data, string fileName, bool inZip = false, ZipFile zip = null)
        {
            await Task.Run(() =>
            {
                try
                {
                    // Ascending key order means files are written, and zip entries added, group by
                    // group from the smallest key up.
                    var congregationModelGroups = data.GroupBy(p => p.GroupId).OrderBy(g => g.Key);

                    foreach (var group in congregationModelGroups)
                    {
                        var serializedData = JsonConvert.SerializeObject(new
                        {
                            fileName = MAINTENANCE_TASK_CATEGORIES_FILENAME,
                            categoryId = group.Key,
                            headers = DiagnosticLogHelper.Capture(group.First()),
                            content = DiagnosticLogHelper.Capture(group.Skip(1))
                        });

                        // The name is derived from fileName per group, so the caller's fileName
                        // itself is never written under its bare name here.
                        string groupFileName = GroupFileName(fileName, group.Key);
                        if (!inZip)
                        {
                            File.WriteAllText(UPDATES_FOLDER + groupFileName, serializedData);
                        }
                        else
                        {
                            zip.AddEntry(groupFileName, Encoding.UTF8.GetBytes(serializedData));
                        }
                    }
                }
                catch (Exception ex)
                {
                    LogError(ex, "{7F943FC3-51F6-4138-99C4-2A7881C6624D}");
                }
            });
        }
        /// <summary>
        /// Writes UserTask records per GroupId with TASKS_USER_FILENAME as the category name, using
        /// the same headers-plus-content layout.
        /// </summary>
        private async Task SaveServiceCoordinatorCongregationModelUpdatesAsync(List<UserTask> data, string fileName, bool inZip = false, ZipFile zip = null)
        {
            await Task.Run(() =>
            {
                try
                {
                    // An empty list produces no groups, so no file is created or replaced. Output
                    // from an earlier call with the same names stays on disk untouched.
                    var congregationModelGroups = data.GroupBy(p => p.GroupId).OrderBy(g => g.Key);

                    foreach (var group in congregationModelGroups)
                    {
                        var serializedData = JsonConvert.SerializeObject(new
                        {
                            fileName = TASKS_USER_FILENAME,
                            categoryId = group.Key,
                            headers = DiagnosticLogHelper.Capture(group.First()),
                            content = DiagnosticLogHelper.Capture(group.Skip(1))
                        });

                        string groupFileName = GroupFileName(fileName, group.Key);
                        if (!inZip)
                        {
                            File.WriteAllText(UPDATES_FOLDER + groupFileName, serializedData);
                        }
                        else
                        {
                            zip.AddEntry(groupFileName, Encoding.UTF8.GetBytes(serializedData));
                        }
                    }
                }
                catch (Exception ex)
                {
                    LogError(ex, "{A6F87AF9-F485-4CDE-8FC9-E4B3F0C79743}");
                }
            });
        }
        /// <summary>
        /// Takes the same attendance records as SaveRSVPUpdatesAsync, but emits grouped Capture
        /// output per GroupId instead of the flat projected array, with
        /// MEETING_ATTENDANCE_RECORDS_FILENAME as the category name.
        /// </summary>
        private async Task SaveServiceCoordinatorCongregationModelUpdatesAsync(List<Models.MeetingAttendanceRecord> data, string fileName, bool inZip = false, ZipFile zip = null)
        {
            await Task.Run(() =>
            {
                try
                {
                    // The sort key maps "Unknown" to the empty string, so that group sorts as if
                    // its key were empty and comes ahead of every non-empty key. Keys "B",
                    // "Unknown" and "A" are written in the order Unknown, A, B. Only the sort is
                    // affected.
                    var congregationModelGroups = data.GroupBy(p => p.GroupId).OrderBy(g => g.Key == "Unknown" ? "" : g.Key);

                    foreach (var group in congregationModelGroups)
                    {
                        var serializedData = JsonConvert.SerializeObject(new
                        {
                            fileName = MEETING_ATTENDANCE_RECORDS_FILENAME,
                            categoryId = group.Key,
                            headers = DiagnosticLogHelper.Capture(group.First()),
                            content = DiagnosticLogHelper.Capture(group.Skip(1))
                        });

                        // The group keeps "Unknown" in its name, so "att.json" gives
                        // "att_Unknown.json" for it. categoryId above also holds the unmapped key.
                        string groupFileName = GroupFileName(fileName, group.Key);
                        if (!inZip)
                        {
                            File.WriteAllText(UPDATES_FOLDER + groupFileName, serializedData);
                        }
                        else
                        {
                            zip.AddEntry(groupFileName, Encoding.UTF8.GetBytes(serializedData));
                        }
                    }
                }
                catch (Exception ex)
                {
                    LogError(ex, "{A3C1034D-6ABB-43C8-91DD-62DCD35B9C05}");
                }
            });
        }
        /// <summary>
        /// Writes MidweekMeetingData grouped by GroupId, embedding ASSIGNMENTS_FILENAME as the
        /// category name. Only records from the current service year onward are included.
        /// </summary>
        private async Task SaveServiceCoordinatorCongregationModelUpdatesAsync(List<MidweekMeetingData> data, string fileName, bool inZip = false, ZipFile zip = null)
        {
            await Task.Run(() =>
            {
                try
                {
                    // Records dated before CurrentServiceYear.SYStartWeek are dropped before
                    // grouping. Both sides are compared on their Date part, so the time of day
                    // never decides inclusion. If every record is older, nothing is written.
                    var congregationModelGroups = data.Where(a => a.Date.Date >= CurrentServiceYear.SYStartWeek.Date).GroupBy(p => p.GroupId).OrderBy(g => g.Key);

                    foreach (var group in congregationModelGroups)
                    {
                        var serializedData = JsonConvert.SerializeObject(new
                        {
                            fileName = ASSIGNMENTS_FILENAME,
                            categoryId = group.Key,
                            headers = DiagnosticLogHelper.Capture(group.First()),
                            content = DiagnosticLogHelper.Capture(group.Skip(1))
                        });

                        // A group appears here only if at least one of its records passed the date
                        // filter, so its headers record is the first kept record in list order.
                        string groupFileName = GroupFileName(fileName, group.Key);
                        if (!inZip)
                        {
                            File.WriteAllText(UPDATES_FOLDER + groupFileName, serializedData);
                        }
                        else
                        {
                            zip.AddEntry(groupFileName, Encoding.UTF8.GetBytes(serializedData));
                        }
                    }
                }
                catch (Exception ex)
                {
                    LogError(ex, "{99811E8F-7857-4482-941A-981C27F99A75}");
                }
            });
        }

        /// <summary>
        /// Writes Person records per GroupId with PERSONS_FILENAME as the category name.
        /// </summary>
        private async Task SaveServiceCoordinatorCongregationModelUpdatesAsync(List<Models.Person> data, string fileName, bool inZip = false, ZipFile zip = null)
        {
            await Task.Run(() =>
            {
                try
                {
                    // A null entry in data throws when its GroupId is read during enumeration. The
                    // whole save is then logged and stops before any group is written.
                    var congregationModelGroups = data.GroupBy(p => p.GroupId).OrderBy(g => g.Key);

                    foreach (var group in congregationModelGroups)
                    {
                        var serializedData = JsonConvert.SerializeObject(new
                        {
                            fileName = PERSONS_FILENAME,
                            categoryId = group.Key,
                            headers = DiagnosticLogHelper.Capture(group.First()),
                            content = DiagnosticLogHelper.Capture(group.Skip(1))
                        });

                        string groupFileName = GroupFileName(fileName, group.Key);
                        if (!inZip)
                        {
                            File.WriteAllText(UPDATES_FOLDER + groupFileName, serializedData);
                        }
                        else
                        {
                            zip.AddEntry(groupFileName, Encoding.UTF8.GetBytes(serializedData));
                        }
                    }
                }
                catch (Exception ex)
                {
                    LogError(ex, "{F424843B-21D0-489E-9C99-271A9A46A939}");
                }
            });
        }
        /// <summary>
        /// Takes the same parameter list as the Person overload above, so it cannot share that
        /// overload's name. It differs only in embedding PUBLIC_SPEAKERS_FILENAME. If both are
        /// given the same fileName, each group's output from the later call overwrites the earlier
        /// one on disk.
        /// </summary>
        private async Task SaveServiceCoordinatorPublicSpeakerModelUpdatesAsync(List<Models.Person> data, string fileName, bool inZip = false, ZipFile zip = null)
        {
            await Task.Run(() =>
            {
                try
                {
                    // Grouping, ordering and the first-record-as-headers split match the Person
                    // overload exactly.
                    var congregationModelGroups = data.GroupBy(p => p.GroupId).OrderBy(g => g.Key);

                    foreach (var group in congregationModelGroups)
                    {
                        var serializedData = JsonConvert.SerializeObject(new
                        {
                            fileName = PUBLIC_SPEAKERS_FILENAME,
                            categoryId = group.Key,
                            headers = DiagnosticLogHelper.Capture(group.First()),
                            content = DiagnosticLogHelper.Capture(group.Skip(1))
                        });

                        string groupFileName = GroupFileName(fileName, group.Key);
                        if (!inZip)
                        {
                            File.WriteAllText(UPDATES_FOLDER + groupFileName, serializedData);
                        }
                        else
                        {
                            zip.AddEntry(groupFileName, Encoding.UTF8.GetBytes(serializedData));
                        }
                    }
                }
                catch (Exception ex)
                {
                    LogError(ex, "{BCC5198E-BD92-4DA4-B965-CA36FC4EC138}");
                }
            });
        }
        /// <summary>
        /// Writes PublicSpeakerRequest records per GroupId with PUBLIC_SPEAKER_REQUESTS_FILENAME as
        /// the category name.
        /// </summary>
        private async Task SaveServiceCoordinatorCongregationModelUpdatesAsync(List<PublicSpeakerRequest> data, string fileName, bool inZip = false, ZipFile zip = null)
        {
            await Task.Run(() =>
            {
                try
                {
                    var congregationModelGroups = data.GroupBy(p => p.GroupId).OrderBy(g => g.Key);

                    foreach (var group in congregationModelGroups)
                    {
                        var serializedData = JsonConvert.SerializeObject(new
                        {
                            fileName = PUBLIC_SPEAKER_REQUESTS_FILENAME,
                            categoryId = group.Key,
                            headers = DiagnosticLogHelper.Capture(group.First()),
                            content = DiagnosticLogHelper.Capture(group.Skip(1))
                        });

                        // The key is appended through its ToString, so the key type's text form
                        // decides the file and entry name.
                        string groupFileName = GroupFileName(fileName, group.Key);
                        if (!inZip)
                        {
                            File.WriteAllText(UPDATES_FOLDER + groupFileName, serializedData);
                        }
                        else
                        {
                            zip.AddEntry(groupFileName, Encoding.UTF8.GetBytes(serializedData));
                        }
                    }
                }
                catch (Exception ex)
                {
                    LogError(ex, "{D08C6C78-8B3D-43AA-BDC6-8715E9AB113C}");
                }
            });
        }
        /// <summary>
        /// Writes Role records per GroupId with ROLES_FILENAME as the category name.
        /// </summary>
        private async Task SaveServiceCoordinatorCongregationModelUpdatesAsync(List<Role> data, string fileName, bool inZip = false, ZipFile zip = null)
        {
            await Task.Run(() =>
            {
                try
                {
                    // Records within a group keep their order from data, since GroupBy preserves
                    // source order inside each group. That order decides which record becomes
                    // headers.
                    var congregationModelGroups = data.GroupBy(p => p.GroupId).OrderBy(g => g.Key);

                    foreach (var group in congregationModelGroups)
                    {
                        var serializedData = JsonConvert.SerializeObject(new
                        {
                            fileName = ROLES_FILENAME,
                            categoryId = group.Key,
                            headers = DiagnosticLogHelper.Capture(group.First()),
                            content = DiagnosticLogHelper.Capture(group.Skip(1))
                        });

                        string groupFileName = GroupFileName(fileName, group.Key);
                        if (!inZip)
                        {
                            File.WriteAllText(UPDATES_FOLDER + groupFileName, serializedData);
                        }
                        else
                        {
                            zip.AddEntry(groupFileName, Encoding.UTF8.GetBytes(serializedData));
                        }
                    }
                }
                catch (Exception ex)
                {
                    LogError(ex, "{0FE1D2C6-4F07-42A2-9230-A08D19C776E5}");
                }
            });
        }
        /// <summary>
        /// Writes AwayPeriod records per GroupId, embedding UNAVAILABLE_PERIODS_FILENAME as the
        /// category name.
        /// </summary>
        private async Task SaveServiceCoordinatorCongregationModelUpdatesAsync(List<AwayPeriod> data, string fileName, bool inZip = false, ZipFile zip = null)
        {
            await Task.Run(() =>
            {
                try
                {
                    var congregationModelGroups = data.GroupBy(p => p.GroupId).OrderBy(g => g.Key);

                    foreach (var group in congregationModelGroups)
                    {
                        var serializedData = JsonConvert.SerializeObject(new
                        {
                            fileName = UNAVAILABLE_PERIODS_FILENAME,
                            categoryId = group.Key,
                            headers = DiagnosticLogHelper.Capture(group.First()),
                            content = DiagnosticLogHelper.Capture(group.Skip(1))
                        });

                        // The JSON on disk and in the zip is identical text, because both paths
                        // write the same serializedData string as UTF-8.
                        string groupFileName = GroupFileName(fileName, group.Key);
                        if (!inZip)
                        {
                            File.WriteAllText(UPDATES_FOLDER + groupFileName, serializedData);
                        }
                        else
                        {
                            zip.AddEntry(groupFileName, Encoding.UTF8.GetBytes(serializedData));
                        }
                    }
                }
                catch (Exception ex)
                {
                    LogError(ex, "{29A12E32-ABE7-43E6-B3BA-0B82FD6994A5}");
                }
            });
        }
        /// <summary>
        /// Writes EmergencyContact records per GroupId with EMERGENCY_CONTACTS_FILENAME as the
        /// category name.
        /// </summary>
        private async Task SaveServiceCoordinatorCongregationModelUpdatesAsync(List<EmergencyContact> data, string fileName, bool inZip = false, ZipFile zip = null)
        {
            await Task.Run(() =>
            {
                try
                {
                    var congregationModelGroups = data.GroupBy(p => p.GroupId).OrderBy(g => g.Key);

                    foreach (var group in congregationModelGroups)
                    {
                        var serializedData = JsonConvert.SerializeObject(new
                        {
                            fileName = EMERGENCY_CONTACTS_FILENAME,
                            categoryId = group.Key,
                            headers = DiagnosticLogHelper.Capture(group.First()),
                            content = DiagnosticLogHelper.Capture(group.Skip(1))
                        });

                        // Only the part of fileName after any directory survives into the group
                        // name, and the path prefix always comes from UPDATES_FOLDER.
                        string groupFileName = GroupFileName(fileName, group.Key);
                        if (!inZip)
                        {
                            File.WriteAllText(UPDATES_FOLDER + groupFileName, serializedData);
                        }
                        else
                        {
                            zip.AddEntry(groupFileName, Encoding.UTF8.GetBytes(serializedData));
                        }
                    }
                }
                catch (Exception ex)
                {
                    LogError(ex, "{E51F5DFE-095C-40A6-89C7-02F4EE5C7DD8}");
                }
            });
        }
        /// <summary>
        /// Writes TerritoryAssignment records per GroupId with TERRITORY_ASSIGNMENTS_FILENAME as
        /// the category name.
        /// </summary>
        private async Task SaveServiceCoordinatorCongregationModelUpdatesAsync(List<TerritoryAssignment> data, string fileName, bool inZip = false, ZipFile zip = null)
        {
            await Task.Run(() =>
            {
                try
                {
                    // A list with one distinct GroupId produces exactly one output, still suffixed
                    // with that key.
                    var congregationModelGroups = data.GroupBy(p => p.GroupId).OrderBy(g => g.Key);

                    foreach (var group in congregationModelGroups)
                    {
                        var serializedData = JsonConvert.SerializeObject(new
                        {
                            fileName = TERRITORY_ASSIGNMENTS_FILENAME,
                            categoryId = group.Key,
                            headers = DiagnosticLogHelper.Capture(group.First()),
                            content = DiagnosticLogHelper.Capture(group.Skip(1))
                        });

                        string groupFileName = GroupFileName(fileName, group.Key);
                        if (!inZip)
                        {
                            File.WriteAllText(UPDATES_FOLDER + groupFileName, serializedData);
                        }
                        else
                        {
                            zip.AddEntry(groupFileName, Encoding.UTF8.GetBytes(serializedData));
                        }
                    }
                }
                catch (Exception ex)
                {
                    LogError(ex, "{0EFF3042-7040-497C-840F-A4B0C31B3B8B}");
                }
            });
        }
        /// <summary>
        /// Writes OtherGroup records per GroupId with OTHER_GROUPS_FILENAME as the category name.
        /// </summary>
        private async Task SaveServiceCoordinatorCongregationModelUpdatesAsync(List<OtherGroup> data, string fileName, bool inZip = false, ZipFile zip = null)
        {
            await Task.Run(() =>
            {
                try
                {
                    var congregationModelGroups = data.GroupBy(p => p.GroupId).OrderBy(g => g.Key);

                    foreach (var group in congregationModelGroups)
                    {
                        var serializedData = JsonConvert.SerializeObject(new
                        {
                            fileName = OTHER_GROUPS_FILENAME,
                            categoryId = group.Key,
                            headers = DiagnosticLogHelper.Capture(group.First()),
                            content = DiagnosticLogHelper.Capture(group.Skip(1))
                        });

                        // Each group's output name is unique within one call because GroupBy
                        // yields each distinct key once.
                        string groupFileName = GroupFileName(fileName, group.Key);
                        if (!inZip)
                        {
                            File.WriteAllText(UPDATES_FOLDER + groupFileName, serializedData);
                        }
                        else
                        {
                            zip.AddEntry(groupFileName, Encoding.UTF8.GetBytes(serializedData));
                        }
                    }
                }
                catch (Exception ex)
                {
                    LogError(ex, "{B4250B73-ACE3-4730-9136-3120579D4BA6}");
                }
            });
        }
        /// <summary>
        /// Writes Device records per GroupId with DEVICES_FILENAME as the category name.
        /// </summary>
        private async Task SaveServiceCoordinatorCongregationModelUpdatesAsync(List<Device> data, string fileName, bool inZip = false, ZipFile zip = null)
        {
            await Task.Run(() =>
            {
                try
                {
                    var congregationModelGroups = data.GroupBy(p => p.GroupId).OrderBy(g => g.Key);

                    foreach (var group in congregationModelGroups)
                    {
                        var serializedData = JsonConvert.SerializeObject(new
                        {
                            fileName = DEVICES_FILENAME,
                            categoryId = group.Key,
                            headers = DiagnosticLogHelper.Capture(group.First()),
                            content = DiagnosticLogHelper.Capture(group.Skip(1))
                        });

                        string groupFileName = GroupFileName(fileName, group.Key);
                        if (!inZip)
                        {
                            File.WriteAllText(UPDATES_FOLDER + groupFileName, serializedData);
                        }
                        else
                        {
                            // Each group adds its own entry. A zip passed in with inZip true
                            // collects all groups' entries from this call under the group names.
                            zip.AddEntry(groupFileName, Encoding.UTF8.GetBytes(serializedData));
                        }
                    }
                }
                catch (Exception ex)
                {
                    LogError(ex, "{970ED61F-3FCA-4848-ABE6-3541A565E481}");
                }
            });
        }
        /// <summary>
        /// Writes LocalNeed records per GroupId with LOCAL_NEEDS_FILENAME as the category name.
        /// </summary>
        private async Task SaveServiceCoordinatorCongregationModelUpdatesAsync(List<LocalNeed> data, string fileName, bool inZip = false, ZipFile zip = null)
        {
            await Task.Run(() =>
            {
                try
                {
                    var congregationModelGroups = data.GroupBy(p => p.GroupId).OrderBy(g => g.Key);

                    foreach (var group in congregationModelGroups)
                    {
                        var serializedData = JsonConvert.SerializeObject(new
                        {
                            fileName = LOCAL_NEEDS_FILENAME,
                            categoryId = group.Key,
                            headers = DiagnosticLogHelper.Capture(group.First()),
                            content = DiagnosticLogHelper.Capture(group.Skip(1))
                        });

                        string groupFileName = GroupFileName(fileName, group.Key);
                        if (!inZip)
                        {
                            File.WriteAllText(UPDATES_FOLDER + groupFileName, serializedData);
                        }
                        else
                        {
                            zip.AddEntry(groupFileName, Encoding.UTF8.GetBytes(serializedData));
                        }
                    }
                }
                catch (Exception ex)
                {
                    LogError(ex, "{B74D6778-1DCC-42E4-8A8C-CDB154B09F0C}");
                }
            });
        }
        /// <summary>
        /// Writes FieldServiceMeeting records per GroupId with FIELD_SERVICE_MEETINGS_FILENAME as
        /// the category name.
        /// </summary>
        private async Task SaveServiceCoordinatorCongregationModelUpdatesAsync(List<FieldServiceMeeting> data, string fileName, bool inZip = false, ZipFile zip = null)
        {
            await Task.Run(() =>
            {
                try
                {
                    // Same GroupId grouping and ascending key order as the other overloads.
                    var fieldServicesMeetingsGroups = data.GroupBy(p => p.GroupId).OrderBy(g => g.Key);

                    foreach (var group in fieldServicesMeetingsGroups)
                    {
                        var serializedData = JsonConvert.SerializeObject(new
                        {
                            fileName = FIELD_SERVICE_MEETINGS_FILENAME,
                            categoryId = group.Key,
                            headers = DiagnosticLogHelper.Capture(group.First()),
                            content = DiagnosticLogHelper.Capture(group.Skip(1))
                        });

                        string groupFileName = GroupFileName(fileName, group.Key);
                        if (!inZip)
                        {
                            File.WriteAllText(UPDATES_FOLDER + groupFileName, serializedData);
                        }
                        else
                        {
                            zip.AddEntry(groupFileName, Encoding.UTF8.GetBytes(serializedData));
                        }
                    }

                }
                catch (Exception ex)
                {
                    LogError(ex, "{667273AC-88EF-4934-A24F-49885A240C6B}");
                }
            });
        }
        /// <summary>
        /// Groups by WeekOf rather than GroupId, so each week's schedules go into their own
        /// document, with CLM_SCHEDULES_FILENAME as the category name.
        /// </summary>
        private async Task SaveServiceCoordinatorCongregationModelUpdatesAsync(List<CLMSchedule> data, string fileName, bool inZip = false, ZipFile zip = null)
        {
            await Task.Run(() =>
            {
                try
                {
                    // The week value becomes both categoryId and the file-name suffix. Records
                    // sharing a WeekOf value end up in the same document, with the first of them
                    // as headers.
                    var congregationModelGroups = data.GroupBy(p => p.WeekOf).OrderBy(g => g.Key);

                    foreach (var group in congregationModelGroups)
                    {
                        var serializedData = JsonConvert.SerializeObject(new
                        {
                            fileName = CLM_SCHEDULES_FILENAME,
                            categoryId = group.Key,
                            headers = DiagnosticLogHelper.Capture(group.First()),
                            content = DiagnosticLogHelper.Capture(group.Skip(1))
                        });

                        // The suffix is WeekOf's ToString text, so the week's string form appears
                        // in the file and entry name.
                        string groupFileName = GroupFileName(fileName, group.Key);
                        if (!inZip)
                        {
                            File.WriteAllText(UPDATES_FOLDER + groupFileName, serializedData);
                        }
                        else
                        {
                            zip.AddEntry(groupFileName, Encoding.UTF8.GetBytes(serializedData));
                        }
                    }
                }
                catch (Exception ex)
                {
                    LogError(ex, "{A8B93501-9A3B-4976-8877-A40F21EE79B0}");
                }
            });
        }


        /// <summary>
        /// Writes LiteratureItem records per GroupId with LITERATURE_ITEMS_FILENAME as the category
        /// name.
        /// </summary>
        private async Task SaveServiceCoordinatorCongregationModelUpdatesAsync(List<LiteratureItem> data, string fileName, bool inZip = false, ZipFile zip = null)
        {
            await Task.Run(() =>
            {
                try
                {
                    var congregationModelGroups = data.GroupBy(p => p.GroupId).OrderBy(g => g.Key);

                    foreach (var group in congregationModelGroups)
                    {
                        var serializedData = JsonConvert.SerializeObject(new
                        {
                            fileName = LITERATURE_ITEMS_FILENAME,
                            categoryId = group.Key,
                            headers = DiagnosticLogHelper.Capture(group.First()),
                            content = DiagnosticLogHelper.Capture(group.Skip(1))
                        });

                        string groupFileName = GroupFileName(fileName, group.Key);
                        if (!inZip)
                        {
                            File.WriteAllText(UPDATES_FOLDER + groupFileName, serializedData);
                        }
                        else
                        {
                            zip.AddEntry(groupFileName, Encoding.UTF8.GetBytes(serializedData));
                        }
                    }
                }
                catch (Exception ex)
                {
                    // As with the other savers, a failure anywhere in the loop is logged once
                    // under this identifier, and groups already written are left in place.
                    LogError(ex, "{E4E29501-42C1-48FB-9613-6506E0F02DAC}");
                }
            });
        }
    }
}
