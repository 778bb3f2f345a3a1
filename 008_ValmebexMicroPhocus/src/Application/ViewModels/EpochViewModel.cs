/*
 * Holds one epoch's id, start date, optional CNV and LCF values and sound file path as bindable
 * properties. It also builds a display name that carries the start date after the base name.
 */
using System;
using Valmebex.MVVM;
using System.Data.Entity.Validation;
using Valmebex.MicroPhocus.Properties;
using Valmebex.MicroPhocus.MicroPhocusDatabase;
using System.Globalization;
using ValmebexCore.MicroPhocus;
using Valmebex.MicroPhocus.Application;

namespace Valmebex.MicroPhocus.Application.ViewModels
{
    public class EpochViewModel : ViewModel
    {
        private long m_EpochID;

        public long EpochID
        {
            get { return m_EpochID; }
            set
            {
                m_EpochID = value;
                OnPropertyChanged(() => EpochID);
            }
        }

        private DateTime m_StartDate;

        public DateTime StartDate
        {
            get { return m_StartDate; }
            set
            {
                m_StartDate = value;
                OnPropertyChanged(() => StartDate);
            }
        }

        public string DisplayStartDate
        {
            // Formatting with the current culture's date info gives its general pattern, a short
            // date plus long time. A StartDate change notifies only StartDate, not this property.
            get { return StartDate.ToString(CultureInfo.CurrentCulture.DateTimeFormat); }
        }

        private long? m_CNV;

        /// <summary>
        /// Nullable, so an epoch may have no CNV value; LCF below works the same way.
        /// </summary>
        public long? CNV
        {
            get { return m_CNV; }
            set
            {
                m_CNV = value;
                OnPropertyChanged(() => CNV);
            }
        }

        private long? m_LCF;

        public long? LCF
        {
            get { return m_LCF; }
            set
            {
                m_LCF = value;
                OnPropertyChanged(() => LCF);
            }
        }


        private string m_SoundFilePath;
        public string SoundFilePath
        {
            get { return m_SoundFilePath; }
            set
            {
                m_SoundFilePath = value;
                OnPropertyChanged(() => SoundFilePath);
            }
        }
        public override string DisplayName
        {
            // The base name is stored unchanged and the date is appended on each read. Setting a
            // name therefore never stacks the date twice, and the shown name follows StartDate.
            get { return base.DisplayName + " " + DisplayStartDate; }
            set { base.DisplayName = value; }
        }


    }

}
