/*
 * Forwards the state of two horizontal toggle switches to the ModemViewModel: the period switch
 * sets ModemEveryChecked and the HTTP switch sets HTTPChecked. The checked and unchecked handlers
 * are identical, each copying the sender's IsChecked, so the view model follows the switch both
 * ways.
 */
using Valmebex.MicroPhocus.Application.ViewModels;
using System.Windows.Controls;
using System.Windows;
using ToggleSwitch;

namespace Valmebex.MicroPhocus.Presentation.Views
{
    /// <summary>
    /// Lógica de interacción para ModemView.xaml
    /// </summary>
    public partial class ModemView : UserControl
    {
        public ModemView()
        {
            InitializeComponent();
        }

        private void Period_Checked(object sender, RoutedEventArgs e)
        {
            // A DataContext that is not a ModemViewModel, such as null before binding, makes the
            // handler do nothing.
            ModemViewModel mVM = DataContext as ModemViewModel;
            if (mVM != null)
            {
                // The sender is cast directly, so these handlers must be attached to a
                // HorizontalToggleSwitch.
                var switchHorizontal = (HorizontalToggleSwitch)sender;
                mVM.ModemEveryChecked = switchHorizontal.IsChecked;
            }
        }

        private void Period_UnChecked(object sender, RoutedEventArgs e)
        {
            ModemViewModel mVM = DataContext as ModemViewModel;
            if (mVM != null)
            {
                var switchHorizontal = (HorizontalToggleSwitch)sender;
                mVM.ModemEveryChecked = switchHorizontal.IsChecked;
            }
        }

        private void HTTP_Checked(object sender, RoutedEventArgs e)
        {
            ModemViewModel mVM = DataContext as ModemViewModel;
            if (mVM != null)
            {
                var switchHorizontal = (HorizontalToggleSwitch)sender;
                mVM.HTTPChecked = switchHorizontal.IsChecked;
            }
        }

        private void HTTP_UnChecked(object sender, RoutedEventArgs e)
        {
            ModemViewModel mVM = DataContext as ModemViewModel;
            if (mVM != null)
            {
                var switchHorizontal = (HorizontalToggleSwitch)sender;
                mVM.HTTPChecked = switchHorizontal.IsChecked;
            }
        }
    }
}
