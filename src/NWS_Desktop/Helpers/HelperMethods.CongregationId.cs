using System.Threading.Tasks;

namespace NWS_Desktop.Helpers;

public static partial class HelperMethods
{
	/// <summary>
	/// The import/export screen's name for CreateCongregationIdAsync.
	/// </summary>
	public static Task<string> GenerateUniqueCongregationID(CongregationDataViewModel viewModel, bool useExtendedId = false) => CreateCongregationIdAsync(useExtendedId, viewModel);
}
