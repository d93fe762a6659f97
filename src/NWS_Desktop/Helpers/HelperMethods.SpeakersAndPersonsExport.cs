using ClosedXML.Excel;
using Microsoft.Win32;
using Microsoft.WindowsAPICodePack.Dialogs;
using NWS_Desktop.Models;
using NWS_Desktop.UI_Objects;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace NWS_Desktop.Helpers
{
    public static partial class HelperMethods
    {
        /// <summary>
        /// Writes the persons as a workbook at the file chosen in the dialog, one row each. Returns an
        /// empty log on success.
        /// </summary>
        public static string ExportPersonsXLSX(CongregationDataViewModel data, List<Person> persons, SaveFileDialog saveFileDialog, string sheetName) => WriteWorkbook(data, saveFileDialog.FileName, sheetName, persons, false);

        public static string ExportPersonReportsXLSX(CongregationDataViewModel data, List<PublisherReport> reports, string filePath) => WriteWorkbook(data, filePath, data.ProgramUI.PublisherReports, reports, false);

        public static string ExportEmergencyContactsXLSX(CongregationDataViewModel data, List<EmergencyContact> emergencyContacts, string filePath) => WriteWorkbook(data, filePath, data.ProgramUI.EmergencyContacts, emergencyContacts, false);

        /// <summary>
        /// Writes the territory addresses; a languageID of -1 takes the addresses of every language.
        /// </summary>
        public static string ExportAddressesXLSX(CongregationDataViewModel data, SaveFileDialog saveFileDialog, string sheetName, int languageID) =>
            WriteWorkbook(data, saveFileDialog.FileName, sheetName, data.TerritoryAddressesList.Where(a => languageID == -1 || a.LanguageID == languageID), false);

        public static string ExportTerritoriesXLSX(CongregationDataViewModel data, SaveFileDialog saveFileDialog) => WriteWorkbook(data, saveFileDialog.FileName, data.CongregationLanguageUI.Territories, data.TerritoriesList, false);

        public static string ExportNeighborCongregationsXLSX(CongregationDataViewModel data, SaveFileDialog saveFileDialog) => WriteWorkbook(data, saveFileDialog.FileName, data.ProgramUI.NeighborCongregations, data.PublicSpeakerCongregationsList, false);

        /// <summary>
        /// Writes the CLM students and the parts they may take into a sheet of the chosen workbook,
        /// in place of a sheet of that name. The log names the file and the number of students.
        /// </summary>
        public static string ExportStudents(CongregationDataViewModel data, OpenFileDialog openFileDialog)
        {
            var students = data.PersonsListHere.Where(p => p.CLMStudent).OrderBy(p => p.LastName).ThenBy(p => p.FirstName).Select(p => new
            {
                p.ID,
                p.FirstName,
                p.LastName,
                p.Gender,
                p.UseForTreasuresBR,
                p.UseForApplyIC,
                p.UseForApplyRV,
                p.UseForApplyBS,
                p.UseForApplyExplaining,
                p.UseForApplyStudentTalk,
                p.UseForApplyAssistant,
            }).ToList();
            string error = WriteWorkbook(data, openFileDialog.FileName, data.ProgramUI.Students, students, true);
            return string.IsNullOrEmpty(error) ? $"{openFileDialog.FileName}: {students.Count}" : error;
        }

        /// <summary>
        /// The JPGs in the chosen folder named after a CLM student are saved as that student's photo,
        /// where PersonPhotoImportHelper keeps person photos. The log has a line for each photo.
        /// </summary>
        public static string ImportStudentsPhotos(CongregationDataViewModel data, CommonOpenFileDialog openFileDialog)
        {
            try
            {
                return PersonPhotoImportHelper.SavePhotos(data, data.PersonsList.Where(p => p.CLMStudent), Directory.GetFiles(openFileDialog.FileName).Select(f => (Path.GetFileName(f), (Action<string>)(path => File.Copy(f, path, true)))));
            }
            catch (Exception ex)
            {
                return ex.ToString();
            }
        }

        /// <summary>
        /// Writes one row per item under a header of the names of its plain properties (text,
        /// numbers, dates, yes/no and enums). With addToExisting the sheet is put into the workbook
        /// at fileName, replacing a sheet of the same name.
        /// </summary>
        private static string WriteWorkbook<T>(CongregationDataViewModel data, string fileName, string sheetName, IEnumerable<T> rows, bool addToExisting)
        {
            try
            {
                using XLWorkbook workbook = addToExisting ? new XLWorkbook(fileName) : new XLWorkbook();
                // Excel allows sheet names of at most 31 characters.
                sheetName = sheetName.Length > 31 ? sheetName.Substring(0, 31) : sheetName;
                if (workbook.Worksheets.Contains(sheetName))
                    workbook.Worksheets.Delete(sheetName);
                IXLWorksheet sheet = workbook.Worksheets.Add(sheetName);
                PropertyInfo[] columns = typeof(T).GetProperties().Where(p => p.GetIndexParameters().Length == 0 && IsCellType(Nullable.GetUnderlyingType(p.PropertyType) ?? p.PropertyType)).ToArray();
                for (int column = 0; column < columns.Length; column++)
                    sheet.Cell(1, column + 1).Value = columns[column].Name;
                int row = 2;
                foreach (T item in rows)
                {
                    for (int column = 0; column < columns.Length; column++)
                    {
                        object value = columns[column].GetValue(item);
                        sheet.Cell(row, column + 1).Value = value is Enum ? value.ToString() : XLCellValue.FromObject(value);
                    }
                    row++;
                }
                if (addToExisting)
                    workbook.Save();
                else
                    workbook.SaveAs(fileName);
                return string.Empty;
            }
            catch (IOException)
            {
                return data.ProgramUI.FileCurrentlyOpenPleaseClose;
            }
            catch (Exception ex)
            {
                return ex.ToString();
            }
        }

        private static bool IsCellType(Type type) => type.IsPrimitive || type.IsEnum || type == typeof(string) || type == typeof(decimal) || type == typeof(DateTime) || type == typeof(TimeSpan);
    }
}
