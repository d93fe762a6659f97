using System;
using System.Data;
using System.Net.Mail;
using System.Net.NetworkInformation;
using System.Text;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using NWS_Desktop.Models;

namespace NWS_Desktop.Helpers;

public static partial class HelperMethods
{
	/// <summary>
	/// Creates a random congregation ID that is not yet in use
	/// </summary>
	/// <param name="useExtendedId">Whether to create the ID in the extended format.</param>
	/// <param name="viewModel">The view model that checks the ID and provides the UI texts.</param>
	public static async Task<string> CreateCongregationIdAsync(bool useExtendedId, CongregationDataViewModel viewModel)
	{
		// Random.Next's upper bound is exclusive, so each group is 100 to 999 and always exactly
		// three digits, keeping every short ID the same length.
		string congregationId = Random.Next(100, 1000).ToString() + StringResolver.GetString(-280913405) + Random.Next(100, 1000).ToString() + StringResolver.GetString(-280913405) + Random.Next(100, 1000).ToString();
		// The extended form starts with a single digit from 1 to 9 before the two three-digit
		// groups.
		if (useExtendedId)
			congregationId = StringResolver.GetString(-280816594) + Random.Next(1, 10).ToString() + StringResolver.GetString(-280913405) + Random.Next(100, 1000).ToString() + StringResolver.GetString(-280913405) + Random.Next(100, 1000).ToString();

		// At most five server checks are made, so a busy ID space cannot loop forever.
		for (int attempt = 0; attempt < 5; attempt++)
		{
			// The server decides whether the ID is taken; a duplicate here makes the loop draw a
			// fresh ID.
			bool taken = await viewModel.DiagnosticsSender.CheckCongregationIDAsync(congregationId);
			if (!taken)
				return congregationId;

			congregationId = Random.Next(100, 1000).ToString() + StringResolver.GetString(-280913405) + Random.Next(100, 1000).ToString() + StringResolver.GetString(-280913405) + Random.Next(100, 1000).ToString();
			if (useExtendedId)
				congregationId = StringResolver.GetString(-280816594) + Random.Next(1, 10).ToString() + StringResolver.GetString(-280913405) + Random.Next(100, 1000).ToString() + StringResolver.GetString(-280913405) + Random.Next(100, 1000).ToString();
		}

		// Reached only when all five checked IDs were taken.
		throw new InvalidOperationException(viewModel.ProgramUI.PleaseTryAgain + Environment.NewLine + StringResolver.GetString(-280816591));
	}
}
