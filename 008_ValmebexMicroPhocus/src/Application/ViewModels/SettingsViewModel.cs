using System.Threading;
using GeneralSettings;
using Valmebex.MicroPhocus.MicroPhocusDatabase;
using Valmebex.MVVM;
using Valmebex.MVVM.Messaging;
using Resources = Valmebex.MicroPhocus.Properties.Resources;
using Settings = Valmebex.MicroPhocus.Properties.Settings;

namespace Valmebex.MicroPhocus.Application.ViewModels
{
    /// <summary>
    /// The settings page: the data path (002's stored database folder), the proxy settings and
    /// the name of the DMA list the remote page looks up.
    /// The data path cannot change while a readback or an upload holds it
    /// (CannotUpdateDataPath until CanUpdateDataPath).
    /// </summary>
    public class SettingsViewModel : WorkspaceViewModel
    {
        #region Fields

        private string m_DataPath;
        private bool m_ProxyAuto;
        private string m_ProxyDomain;
        private string m_ProxyPort;
        private string m_DMA;
        private bool m_CanUpdateDataPath = true;

        #endregion Fields

        #region Properties

        public string DataPath
        {
            get { return m_DataPath; }
            set { m_DataPath = value; OnPropertyChanged(() => DataPath); }
        }

        public bool ProxyAuto
        {
            get { return m_ProxyAuto; }
            set { m_ProxyAuto = value; OnPropertyChanged(() => ProxyAuto); }
        }

        public string ProxyDomain
        {
            get { return m_ProxyDomain; }
            set { m_ProxyDomain = value; OnPropertyChanged(() => ProxyDomain); }
        }

        public string ProxyPort
        {
            get { return m_ProxyPort; }
            set { m_ProxyPort = value; OnPropertyChanged(() => ProxyPort); }
        }

        public string DMA
        {
            get { return m_DMA; }
            set { m_DMA = value; OnPropertyChanged(() => DMA); }
        }

        public bool CanUpdateDataPath
        {
            get { return m_CanUpdateDataPath; }
            private set { m_CanUpdateDataPath = value; OnPropertyChanged(() => CanUpdateDataPath); }
        }

        public CommandViewModel SaveCommand { get; private set; }

        #endregion Properties

        #region Constructor

        public SettingsViewModel(SynchronizationContext context)
        {
            DisplayName = Resources.sSettings;
            DataPath = LocationSettings.GetCurrentPhocusDBPath();
            ProxyAuto = Settings.Default.ProxyAuto;
            ProxyDomain = Settings.Default.ProxyDomain;
            ProxyPort = Settings.Default.ProxyPort;
            DMA = Settings.Default.DMA;
            SaveCommand = new CommandViewModel { DisplayName = Resources.sSaveSettings, Command = new RelayCommand(p => Save()) };
        }

        #endregion Constructor

        #region Methods

        /// <summary>
        /// Stores the settings. A changed data path is stored and the database opened there (made
        /// or upgraded as needed) only while the path may change; otherwise it is put back, and
        /// "Settings saved" is said only when a proxy setting or the DMA changed.
        /// </summary>
        public void Save()
        {
            string current = LocationSettings.GetCurrentPhocusDBPath();
            bool saved = true;
            if (!string.IsNullOrWhiteSpace(DataPath) && DataPath != current)
            {
                if (CanUpdateDataPath)
                {
                    LocationSettings.SetDBPath(DataPath);
                    DbAdapter.IsDatabaseUpdateRequired(DataPath);
                }
                else
                {
                    DataPath = current;
                    saved = ProxyAuto != Settings.Default.ProxyAuto || ProxyDomain != Settings.Default.ProxyDomain || ProxyPort != Settings.Default.ProxyPort || DMA != Settings.Default.DMA;
                }
            }
            Settings.Default.ProxyAuto = ProxyAuto;
            Settings.Default.ProxyDomain = ProxyDomain;
            Settings.Default.ProxyPort = ProxyPort;
            Settings.Default.DMA = DMA;
            Settings.Default.Save();
            if (saved)
                Mediator.PostMessage(MessageKeys.ShowToast, new Toast { DisplayName = Resources.sSettingsSaved });
        }

        #endregion Methods

        #region MediatorCallbacks

        [MediatorMessageSink(MessageKeys.CanUpdateDataPath)]
        public void DataPathUnlocked()
        {
            CanUpdateDataPath = true;
        }

        [MediatorMessageSink(MessageKeys.CannotUpdateDataPath)]
        public void DataPathLocked()
        {
            CanUpdateDataPath = false;
        }

        #endregion MediatorCallbacks
    }
}
