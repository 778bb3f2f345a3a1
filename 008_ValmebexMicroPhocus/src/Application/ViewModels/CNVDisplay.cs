/*
 * Holds one CNV reading with its LCF value and comment for display. The setters for these three
 * store the value, then announce the change. The constructor creates the three command holders and
 * a four-slot flag array, so bindings never see them null.
 */
#region 

#region Using Directives

using ValmebexCore;
using Valmebex.MicroPhocus.MicroPhocusDatabase;
using Valmebex.MicroPhocus.Properties;
using Valmebex.MVVM;
using System;
using System.Windows;


#endregion

#endregion

namespace Valmebex.MicroPhocus.Application.ViewModels
{
    public class CNVDisplay : ViewModelBase
    {

        #region

        private long m_CNV;
        private long m_LCF;
        private string m_CommentText;
        #endregion

        #region Properties

        public long CNV
        {
            get { return m_CNV; }
            set { m_CNV = value;
            
            OnPropertyChanged(() => CNV);
            }
        }

        public long LCF
        {
            get { return m_LCF; }
            set { m_LCF = value;
            OnPropertyChanged(() => LCF);
            }
        }

        /// <summary>
        /// These are plain auto-properties, so unlike CNV, LCF and CommentText, changing them
        /// raises no change notification.
        /// </summary>
        public Boolean HasMoved { get; set; }
        public Boolean HasSound { get; set; }

        public bool[] Display { get; set; }
        #endregion

        public CommandViewModel HistogramButton { get; set; }
        public CommandViewModel NoteButton { get; set; }
        public CommandViewModel SoundButton { get; set; }

        public string CommentText
        {
            get { return m_CommentText; }
            set
            {
                m_CommentText = value;
                OnPropertyChanged(() => CommentText);
            }
        }



        public CNVDisplay()
        {



            HistogramButton = new CommandViewModel();
            NoteButton = new CommandViewModel();
            SoundButton = new CommandViewModel();

            Display = new bool[4];


        }


        /// <summary>
        /// Returns the CNV number alone, so anything that shows this object as text displays just
        /// that value.
        /// </summary>
        public override string ToString()
        {
            return CNV.ToString();
        }
    }
}
