using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Xml.Linq;
using NWS_Desktop.Models;
using NWS_Desktop.UI_Objects.Enums;
using Xunit;

// The program keeps one data folder, which several tests write: they run one after another.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace NWS_Desktop.Tests
{
    internal static class TestSetup
    {
        /// <summary>A view's XAML as the source tree holds it, for what its controls bind.</summary>
        internal static XElement Xaml(string view)
        {
            string dir = AppContext.BaseDirectory;
            while (!File.Exists(Path.Combine(dir, "NWS_Desktop.sln")))
                dir = Path.GetDirectoryName(dir);
            return XDocument.Load(Path.Combine(dir, "src", "PublicSpeakerSharing", view + ".xaml")).Root;
        }

        /// <summary>A binding's path in a control's attribute ("{Binding A.B, Converter=...}").</summary>
        internal static string BindingPath(XElement control, string attribute) =>
            ((string)control.Attribute(attribute)).Replace("{Binding ", "").Split(',', '}')[0];

        /// <summary>
        /// What a control's attribute binds, as WPF reads the path: on the control's data context or, for a binding to
        /// the window (its DataContext) or to the application (the data object MainWindow hands it), on the main view model.
        /// </summary>
        internal static (object Source, PropertyInfo Property) Bound(object main, object dataContext, XElement control, string attribute)
        {
            string binding = (string)control.Attribute(attribute) ?? "";
            Assert.StartsWith("{Binding ", binding);
            bool window = binding.Contains("AncestorType=Window");
            object source = window || binding.Contains("Source={x:Static Application.Current}") ? main : dataContext;
            string[] path = BindingPath(control, attribute).Split('.').Skip(window ? 1 : 0).ToArray();
            foreach (string name in path[..^1])
                source = source.GetType().GetProperty(name).GetValue(source);
            var property = source.GetType().GetProperty(path[^1]);
            Assert.True(property != null, $"{binding} names no property");
            return (source, property);
        }

        /// <summary>
        /// The program keeps its data under the user's local application data folder; the tests
        /// point that folder at a fresh temporary one before any program class reads it.
        /// </summary>
        [ModuleInitializer]
        internal static void UseTemporaryDataFolder()
        {
            string folder = Path.Combine(Path.GetTempPath(), "nws-tests", Guid.NewGuid().ToString("N"), "data");
            Directory.CreateDirectory(folder);
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", folder);
        }
    
        /// <summary>
        /// The program runs Expired here. A job behind the licence gate is tried on a data object the test itself
        /// registers (Gold, a month ahead), in place of the licence state the start would load; its user may edit
        /// what the secretary may.
        /// </summary>
        internal static CongregationDataViewModel Registered(CongregationDataViewModel data)
        {
            typeof(CongregationDataViewModel).GetField("ViewState", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(data, new LicenseState(data));
            data.RegistrationProcessor.RegistrationType = RegistrationKind.Congregation_Gold_YearlyFee;
            data.RegistrationProcessor.RegistrationExpiryDate = DateTime.Now.AddDays(30);
            var access = new UserAccess { IsCongregationAdministrator = true };
            access.LoadRecommendedUserAccess(Roles.Secretary);
            data.UserAccess = access;
            return data;
        }
    }
}
