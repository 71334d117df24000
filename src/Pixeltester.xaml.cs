using System.Windows;
using System.Windows.Input;
using System.Windows.Media;

namespace cLauncher {
	public partial class Pixeltester : Window {
		// Lime is pure green (#FF00FF00); Colors.Green is only half bright.
		private readonly Color[] colors = { Colors.Black, Colors.White, Colors.Red, Colors.Lime, Colors.Blue };
		private int index = 0;

		public Pixeltester() { InitializeComponent(); }

		// Next colour, and black again after blue.
		private void nextColor() {
			index = (index + 1) % colors.Length;
			Background = new SolidColorBrush(colors[index]);
		}

		protected override void OnMouseDown(MouseButtonEventArgs e) { nextColor(); }

		protected override void OnKeyDown(KeyEventArgs e) {
			if (e.Key == Key.Escape) { Close(); }
			else { nextColor(); }
		}
	}
}
