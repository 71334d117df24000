/*
 * Pins the window to the primary screen's top-right corner and, while a main window exists, hides
 * it instead of closing it.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;

namespace cLauncher {
	public partial class AssetWindow : Window {
		public AssetWindow() {
			InitializeComponent();

			Top = 0;
			Left = SystemParameters.PrimaryScreenWidth - Width;
		}

		protected override void OnClosing(CancelEventArgs e) {
			if (Application.Current.MainWindow != null) {
				e.Cancel = true;
				Hide();
			}
		}
	}
}
