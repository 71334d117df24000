using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;

namespace KeyboardTester {
	public partial class KeyboardWindow : Window {
		// Tested keys, each once, in the order they were first pressed.
		private readonly List<Key> keys = new List<Key>();

		public KeyboardWindow() { InitializeComponent(); }

		protected override void OnPreviewKeyDown(KeyEventArgs e) {
			// Alt combinations and F10 arrive as Key.System; the real key is in SystemKey.
			Key key = e.Key == Key.System ? e.SystemKey : e.Key;
			if (!keys.Contains(key)) {
				keys.Add(key);
				tbKeys.Text = string.Join(" ", keys);
			}
			// Handled, so the key triggers nothing else in the window.
			e.Handled = true;
		}
	}
}
