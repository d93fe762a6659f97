// Stand-in for Syncfusion.Licensing (not the vendor's library).
namespace Syncfusion.Licensing
{
    public static class SyncfusionLicenseProvider
    {
        /// <summary>
        /// The program's licence call. The stand-in checks nothing, keeps nothing and unlocks
        /// nothing: no key is valid or needed here.
        /// </summary>
        public static void RegisterLicense(string licenseKey)
        {
        }
    }
}
