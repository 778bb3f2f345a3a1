/*
 * Copies the text box's text into the RemoteViewModel's DMAName after each key release.
 */
using Valmebex.MicroPhocus.Application.ViewModels;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Valmebex.MicroPhocus.Presentation.Views
{
    /// <summary>
    /// Lógica de interacción para RemoteView.xaml
    /// </summary>
    public partial class RemoteView : UserControl
    {
        public RemoteView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The view model is read from the text box's own DataContext, not from this control's.
        /// </summary>
        private void ContentControl_KeyUp(object sender, KeyEventArgs e)
        {
            TextBox textBox = (TextBox)sender;
            ((RemoteViewModel)textBox.DataContext).DMAName = textBox.Text;
        }
    }
}
