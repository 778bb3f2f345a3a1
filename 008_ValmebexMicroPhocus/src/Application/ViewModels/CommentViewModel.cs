/*
 * Carries one comment record into a workspace: the constructor copies title, text, serial, date
 * and id into properties and also uses the title as the workspace's DisplayName. Only CommentTitle
 * and CommentText raise change notification; the rest are plain auto-properties, so changing them
 * later will not refresh bindings.
 */
using System;
using Valmebex.MVVM;
using Valmebex.MicroPhocus.Objects;
using Valmebex.MicroPhocus.MicroPhocusDatabase;
using Valmebex.MicroPhocus.Application.Commands;
using Valmebex.MicroPhocus.Application.ViewModels;
using System.Data.SqlClient;
using System.Threading;
namespace Valmebex.MicroPhocus.Application.ViewModels
{
    class CommentViewModel : WorkspaceViewModel
    {
        #region Fields...

        private string m_CommentText;
        private string m_CommentTitle;
      
        #endregion

        #region Properties...
        public string CommentText 
        {
            get { return this.m_CommentText; }
            set
            {
                this.m_CommentText = value;
                OnPropertyChanged(() => CommentText);
            } 
        }

        public string CommentTitle
        {
            get { return this.m_CommentTitle; }
            set
            {
                this.m_CommentTitle = value;
                OnPropertyChanged(() => CommentTitle);
            }
        }

        public string LabelText { get; set; }

        public long Serial { get; set; }

        public DateTime Date { get; set; }

        public int ID { get; set; }
        #endregion

        #region Constructors...
        public CommentViewModel(SynchronizationContext synContext, string Title, string Comment, long serial, DateTime date, int id)
        {
            LabelText = Properties.Resources.sComments;
            CommentTitle = Title;
            // DisplayName is copied once here, so editing CommentTitle afterwards leaves the
            // workspace caption unchanged.
            DisplayName = Title;
            CommentText = Comment;
            Serial = serial;
            Date = date;
            ID = id;
        }
        #endregion
    }
}
