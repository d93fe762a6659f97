using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using NWS_Desktop.DataConnection;
using NWS_Desktop.Helpers;
using NWS_Desktop.Models;
using NWS_Desktop.UI_Objects;
using Xunit;

namespace NWS_Desktop.Tests
{
    public class StartTests
    {
        /// <summary>
        /// The program names its shipped ProgramData files by Windows paths, which on Linux are
        /// file names holding a backslash; the shipped files are laid where those names point.
        /// </summary>
        internal static void LayShippedProgramData()
        {
            string shipped = Path.Combine(AppContext.BaseDirectory, "ProgramData");
            foreach (string file in Directory.GetFiles(shipped, "*", SearchOption.AllDirectories))
            {
                string relative = Path.GetRelativePath(shipped, file);
                foreach (string target in new[] { ProgramConstants.PROGRAM_DATA_FOLDER + relative.Replace('/', '\\'), Path.Combine(ProgramConstants.PROGRAM_DATA_FOLDER, relative) })
                {
                    Directory.CreateDirectory(Path.GetDirectoryName(target));
                    File.Copy(file, target, true);
                }
            }
        }

        /// <summary>
        /// The shipped files laid, and an empty data folder: the program's folder names (with their
        /// backslashes) begin the names of the files other tests left.
        /// </summary>
        internal static void EmptyDataFolder()
        {
            LayShippedProgramData();
            foreach (string file in Directory.GetFiles(Path.GetDirectoryName(ProgramConstants.NW_SCHEDULER_FOLDER), "*", SearchOption.AllDirectories))
            {
                if (file.StartsWith(ProgramConstants.NW_SCHEDULER_FOLDER)) File.Delete(file);
            }
        }

        private static CongregationDataViewModel Start()
        {
            var data = new CongregationDataViewModel();
            var stopwatch = Stopwatch.StartNew();
            var (loaded, _, error) = data.LoadProgramData(stopwatch);
            Assert.True(loaded, error);
            (loaded, _, error) = data.LoadMyData(stopwatch, false);
            Assert.True(loaded, error);
            return data;
        }

        [Fact]
        public async Task A_congregation_created_on_an_empty_data_folder_is_opened_at_the_next_start()
        {
            EmptyDataFolder();
            var data = Start();
            // Every country of the shipped sharing list is one the program can name: none logs an error.
            Assert.Equal(File.ReadLines(ProgramConstants.PROGRAM_DATA_FOLDER + ProgramConstants.COUNTRIES_PSS_FILENAME).Count(), data.UI.CountriesPSS.Count);
            // No congregation yet: DetermineStartupView shows GettingStarted.
            Assert.False(HelperMethods.IsValidCongregationId(data.Congregation?.ID));

            // GettingStarted's Create (MainViewModel.CreateNewCongregation), after the ID check that
            // the cloud-functions stand-in answers: an ID of the form CreateCongregationIdAsync makes.
            string separator = StringResolver.GetString(-280913405);
            string id = "123" + separator + "456" + separator + "789";
            data.DataTimestamps.ResetAll();
            await data.ClearCurrentDataAsync(false);
            AutomaticDataMaintenance.PerformAutomaticDataMaintenance(data);
            Assert.True(data.LoadMyData(new Stopwatch(), false).Item1);
            data.SetCongregation(new Congregation { ID = id, Sample = false, LanguageCode = CultureInfo.InvariantCulture.TwoLetterISOLanguageName }, false);
            var userAccess = new UserAccess();
            userAccess.UnlockAll();
            data.SetUserAccess(userAccess);
            // The autosave timer's tick.
            Assert.True(await data.SaveAsync(null, false));

            var next = Start();
            Assert.Equal(id, next.Congregation.ID);
            Assert.True(HelperMethods.IsValidCongregationId(next.Congregation.ID));
            Assert.Equal("en", next.CongregationLanguage.Code);
        }
    }
}
