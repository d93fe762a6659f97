using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Runtime.CompilerServices;
using NWS_Desktop.Models;
using NWS_Desktop.UI_Objects;

namespace NWS_Desktop.Tests
{
    /// <summary>
    /// The congregation data the jobs run on. CongregationDataViewModel's constructor starts WPF
    /// dispatcher timers, which need a Windows desktop, so the object is made without it and only
    /// what the job under test reads is set.
    /// </summary>
    internal static class TestCongregation
    {
        internal static CongregationDataViewModel Create(string name = "Riverside")
        {
            var data = (CongregationDataViewModel)RuntimeHelpers.GetUninitializedObject(typeof(CongregationDataViewModel));
            data.Congregation = new Congregation { ID = "123-456-789", Name = name };
            data.Settings = new Settings { DateFormat = "yyyy-MM-dd", ShortDateFormat = "yyyy-MM-dd" };
            data.ProgramUI = new ProgramUI();
            data.CongregationLanguageUI = new ProgramUI();
            return data;
        }

        /// <summary>A fresh folder for the files one test writes.</summary>
        internal static string NewFolder()
        {
            string folder = Path.Combine(Path.GetTempPath(), "nws-tests", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            return folder;
        }

        /// <summary>The report template the program ships for a report type.</summary>
        internal static string Template(string reportType) =>
            Path.Combine(AppContext.BaseDirectory, "Templates", "en", reportType, "Default.docx");
    }
}
