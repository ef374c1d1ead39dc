/*
 * Collects one line of text in a dialog. Pressing save stores the box's text in UserInput and sets
 * DialogResult to true; for a dialog shown modally, that closes it and lets the caller read the
 * value.
 */
using VRLauncher.ViewModels;
using Wpf.Ui.Common.Interfaces;
using System.Windows;
using Wpf.Ui.Controls;

namespace VRLauncher.Views.Pages
{
    public partial class InputDialog : Wpf.Ui.Controls.MessageBox, INavigableView<DashboardViewModel>
    {
        public DashboardViewModel ViewModel { get; }

        public string UserInput { get; private set; }
        
        public InputDialog()
        {
            InitializeComponent();
        }

        private void Save_Click(object sender, RoutedEventArgs e)
        {
            UserInput = txtInput.Text;
            DialogResult = true;
        }
    }
}
