using System.Windows.Controls;

namespace VolumeProfile.ViewElements
{
	/// <summary>
	/// Interaction logic for VolumeProfileSettingsControl.xaml
	/// </summary>
	public partial class VolumeProfileSettingsControl : UserControl
	{
		/// <summary>
		/// Named XAML elements are null until InitializeComponent runs.
		/// </summary>
		public VolumeProfileSettingsControl()
		{
			InitializeComponent();
		}
	}
}
