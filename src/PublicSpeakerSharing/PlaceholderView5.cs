/*
 * A view with no behaviour of its own beyond loading its markup-defined content.
 */
using System.Windows.Controls;

namespace PublicSpeakerSharing;

#region PlaceholderView5

public partial class PlaceholderView5
{
	#region Constructors

	public PlaceholderView5()
	{
		InitializeComponent();
	}

	#endregion
}

#endregion
