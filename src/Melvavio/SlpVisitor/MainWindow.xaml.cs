using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using Melvavio.Printer;

namespace Melvavio.SlpVisitor
{
    /// <summary>
    /// MainWindow is the code behind for the main view
    /// </summary>
    public partial class MainWindow : Window
    {
        ConfigClass Config; // this is the class that holds all informations that can be set by means of commandline parse or WPF-directly

        /// <summary>
        /// constructor of the mainwindw
        /// </summary>
        public MainWindow()
        {
            InitializeComponent();
            Config = new ConfigClass();
            // Settings is collapsed before the configuration is handed over.
            Formular.Settings.IsExpanded = false;
            Formular.SetConf(Config, true);
        }

        /// <summary>
        /// handles the load event
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // this basic version takes no command-line parameters: any parameter shows the usage once
            if (System.Environment.GetCommandLineArgs().Length > 1)
                Config.ShowUsage();
        }

        /// <summary>
        /// handles size changes of the window
        /// </summary>
        private void Window_SizeChanged(object sender, SizeChangedEventArgs e)
        {
        }

        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Closing also runs when App's error handler closes the window, so the configuration
            // is saved there too.
            if (Config != null)
                Config.saveConfig();
        }

    }
}
