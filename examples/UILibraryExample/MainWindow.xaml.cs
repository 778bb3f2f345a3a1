using System;
using System.Threading.Tasks;
using System.Windows;
using Valmebex.UILibrary.Wpf;

namespace UILibraryExample
{
    public partial class MainWindow : Window
    {
        public MainWindow()
        {
            InitializeComponent();
            Picker.Time = DateTime.Now;
        }

        /// <summary>
        /// DialogHost.Show blocks until a button closes the dialog, so it is called off the user
        /// interface thread; its result is the key of the pressed button.
        /// </summary>
        private async void Ask_Click(object sender, RoutedEventArgs e)
        {
            DialogResult result = await Task.Run(() => Host.Show("Question", "Keep the picked time?", null, DialogButtonCollections.YesNo));
            Answer.Text = "Answer: " + result.Key;
        }
    }
}
