using System.Windows;

namespace cLauncher {
	// The Debug, Asset and Update windows only hide while a main window exists, so the program
	// ends when MainWindow closes (ShutdownMode in App.xaml).
	public partial class App : Application { }
}
