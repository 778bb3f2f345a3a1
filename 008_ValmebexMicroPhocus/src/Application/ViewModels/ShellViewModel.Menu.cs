using Valmebex.MVVM.Messaging;

namespace Valmebex.MicroPhocus.Application.ViewModels
{
    /// <summary>
    /// The shell's main menu and the readback page, and the messages that act on the menu.
    /// </summary>
    public partial class ShellViewModel
    {
        private MainMenu m_MainMenu;

        public MainMenu MainMenu
        {
            get { return m_MainMenu; }
            private set { m_MainMenu = value; OnPropertyChanged(() => MainMenu); }
        }

        partial void CreateMenuAndPages()
        {
            MainMenu = new MainMenu(m_context);
            // Nothing else enables the menu's buttons at the start; CannotNavigate disables them
            // and CanNavigate enables them again.
            MainMenu.ButtonsEnabled = true;
            // Created now so its automatic readback hears LoggerConnected before any page opens.
            ReadbackCommsViewModel.GetPage(m_context);
        }

        [MediatorMessageSink(MessageKeys.CanNavigate)]
        public void EnableMenu()
        {
            MainMenu.ButtonsEnabled = true;
        }

        [MediatorMessageSink(MessageKeys.CannotNavigate)]
        public void DisableMenu()
        {
            MainMenu.ButtonsEnabled = false;
        }

        [MediatorMessageSink(MessageKeys.CanUpdateDataPath)]
        public void EnableSettings()
        {
            MainMenu.SettingsEnabled = true;
        }

        [MediatorMessageSink(MessageKeys.CannotUpdateDataPath)]
        public void DisableSettings()
        {
            MainMenu.SettingsEnabled = false;
        }

        [MediatorMessageSink(MessageKeys.EnableMap)]
        public void EnableMap()
        {
            MainMenu.MapEnabled = true;
        }

        [MediatorMessageSink(MessageKeys.DisableMap)]
        public void DisableMap()
        {
            MainMenu.MapEnabled = false;
        }
    }
}
