using NWS_Desktop.Models;
using Newtonsoft.Json.Linq;
using System.Linq;

namespace NWS_Desktop.DataConnection
{
    public static class DataImporterHourglass
    {
        #region Private Methods

        /// <summary>
        /// Sets AppUser's assignment flags from every privilege list whose array contains
        /// ApplyUserPersonID.
        /// </summary>
        private static void SetPrivileges(JObject privileges, Person AppUser, int ApplyUserPersonID)
        {

            // A missing privileges object leaves AppUser unchanged.
            if (privileges == null) return;

            var Keys = 
                privileges.Properties();

            // Only array-valued properties take part. A property whose value is not a JArray is
            // skipped because the 'as' cast yields null.
            var ColsWrapper = Keys
                .Select(p => new { p.Name, ValueList = p.Value as JArray })
                .Where(x => x.ValueList != null && x.ValueList.Any(v => (int)v == ApplyUserPersonID));

            var cols = ColsWrapper
                .Select(x => x.Name);
            // Flags are only ever set to true and never cleared, so a member keeps flags from
            // earlier assignments and a repeated key just sets the same flag again. Names matching
            // no case are ignored.
            foreach (var privilegeName in cols)
            {
                switch (privilegeName)
                {
                    // Chained assignment: both CLMStudent and the privilege flag become true. Any
                    // student-part privilege marks the member as a student.
                    case string _ when privilegeName == StringResolver.GetString(-280978712):
                        AppUser.CLMStudent = AppUser.UseForTreasuresBR = true;
                        break;
                    case string _ when privilegeName == StringResolver.GetString(-280978740):
                        AppUser.CLMStudent = AppUser.UseForApplyAssistant = true;
                        break;
                    case string _ when privilegeName == StringResolver.GetString(-280978911):
                        AppUser.CLMStudent = AppUser.UseForApplyIC = true;
                        break;
                    case string _ when privilegeName == StringResolver.GetString(-280978729):
                        AppUser.CLMStudent = AppUser.UseForApplyRV = true;
                        break;
                    case string _ when privilegeName == StringResolver.GetString(-280978890):
                        AppUser.CLMStudent = AppUser.UseForApplyBS = true;
                        break;
                    case string _ when privilegeName == StringResolver.GetString(-280978690):
                        AppUser.CLMStudent = AppUser.UseForApplyStudentTalk = true;
                        break;
                    case string _ when privilegeName == StringResolver.GetString(-280978886):
                        AppUser.UseForTreasuresTalk = true;
                        break;
                    case string _ when privilegeName == StringResolver.GetString(-280978838):
                        AppUser.UseForTreasuresGems = true;
                        break;
                    // Stacked cases let several imported list names grant the same privilege.
                    case string _ when privilegeName == StringResolver.GetString(-280965155):
                    case string _ when privilegeName == StringResolver.GetString(-280978872):
                        AppUser.UseForChairman = true;
                        break;
                    case string _ when privilegeName == StringResolver.GetString(-280978854):
                    case string _ when privilegeName == StringResolver.GetString(-280984186):
                    case string _ when privilegeName == StringResolver.GetString(-280984168):
                        AppUser.UseForPrayers = true;
                        break;
                    case string _ when privilegeName == StringResolver.GetString(-280978820):
                    case string _ when privilegeName == StringResolver.GetString(-280984085):
                        AppUser.UseForLivingParts = true;
                        break;
                    case string _ when privilegeName == StringResolver.GetString(-280978874):
                        AppUser.UseForCBS = true;
                        break;
                    case string _ when privilegeName == StringResolver.GetString(-280984070):
                        AppUser.UseForCBSReader = true;
                        break;
                    case string _ when privilegeName == StringResolver.GetString(-280978722):
                        AppUser.UseForPublicTalksLocal = true;
                        break;
                    case string _ when privilegeName == StringResolver.GetString(-280984171):
                        AppUser.UseForPublicTalksAway = true;
                        break;
                    case string _ when privilegeName == StringResolver.GetString(-280984140):
                        AppUser.UseForWeekendChairman = true;
                        break;
                    case string _ when privilegeName == StringResolver.GetString(-280978934):
                        AppUser.UseForWatchtowerReader = true;
                        break;
                    case string _ when privilegeName == StringResolver.GetString(-280978918):
                        AppUser.UseForConductFSGroups = true;
                        break;
                    case string _ when privilegeName == StringResolver.GetString(-280984107):
                        AppUser.UseForPublicWitnessing = true;
                        break;
                    case string _ when privilegeName == StringResolver.GetString(-280984288):
                        AppUser.UseForHospitality = true;
                        break;
                }
            }

        }

        #endregion

    }
}
