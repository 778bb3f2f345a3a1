using System;
using Valmebex.MVVM.Messaging;

namespace Valmebex.MVVM
{
    /// <summary>
    /// A view model with a name, a description and a busy flag. Each one registers its
    /// [MediatorMessageSink] methods with the mediator when it is created.
    /// </summary>
    public abstract class ViewModel : ViewModelBase
    {
        #region Fields
        private string m_DisplayName;
        private string m_Description;
        private bool m_IsBusy;
        #endregion Fields

        #region Properties
        public virtual string DisplayName
        {
            get { return m_DisplayName; }
            set { m_DisplayName = value; OnPropertyChanged(() => DisplayName); }
        }

        public string Description
        {
            get { return m_Description; }
            set { m_Description = value; OnPropertyChanged(() => Description); }
        }

        public bool IsBusy
        {
            get { return m_IsBusy; }
            set { m_IsBusy = value; OnPropertyChanged(() => IsBusy); }
        }
        #endregion Properties

        /// <summary>
        /// Raised by Close; whoever shows this view model removes it.
        /// </summary>
        public event EventHandler RequestClose;

        #region Constructor
        protected ViewModel()
        {
            Mediator.Register(this);
        }
        #endregion Constructor

        #region Methods
        public void Close()
        {
            var handler = RequestClose;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }
        #endregion Methods
    }
}
