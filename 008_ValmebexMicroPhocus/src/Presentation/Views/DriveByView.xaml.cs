/*
 * Passes each day checkbox toggle to the DriveByViewModel as the checkbox's content text plus its
 * checked state as an integer.
 */
using Valmebex.MicroPhocus.Application.ViewModels;
using System.Windows;
using System.Windows.Controls;

namespace Valmebex.MicroPhocus.Presentation.Views
{
    public partial class DriveByView : UserControl
    {
        public DriveByView()
        {
            InitializeComponent();
        }


        private void SetDayHandler(object sender, RoutedEventArgs e)
        {
            var box = (CheckBox)sender;

            var _vm = this.DataContext as DriveByViewModel;
            // IsChecked is a nullable bool, so Convert.ToInt32 gives true → 1, false → 0, and an
            // indeterminate (null) state → 0.
            _vm.SetDay(box.Content.ToString(), System.Convert.ToInt32(box.IsChecked));

        }
    }
}
