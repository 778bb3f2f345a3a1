/*
 * Saves the comment text to the database as the user types. On each change it opens a new database
 * context and finds the comment row whose logger serial and timestamp match the bound
 * CommentViewModel's Serial and Date. It writes the box's text to that row and saves.
 */
using Valmebex.MicroPhocus.Application.ViewModels;
using Valmebex.MicroPhocus.MicroPhocusDatabase;
using System.Linq;
using System.Windows.Controls;

namespace Valmebex.MicroPhocus.Presentation.Views
{
    /// <summary>
    /// Interaction logic for CommentView.xaml
    /// </summary>
    public partial class CommentView : UserControl
    {
        public CommentView()
        {
            InitializeComponent();
        }

        private void TextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            var textBox = (TextBox)sender;
            // Empty text is skipped, so clearing the box leaves the stored comment unchanged.
            if (textBox.Text != null && textBox.Text != "")
            {
                CommentViewModel vm = this.DataContext as CommentViewModel;
                using (var context = DbAdapter.GetNewAdapter())
                {
                    // Use FirstOrDefault() to get a single Comment entity.
                    var comment = context.Comments.Where(c => c.logger_serial == vm.Serial && c.timestamp == vm.Date).FirstOrDefault();
                    // When no row matches, nothing is inserted, and the save has no modified
                    // entity to write.
                    if (comment != null)
                    {
                        comment.comment_text = textBox.Text;
                    }
                    context.SaveChanges();
                }



            }
        }

    }
}
