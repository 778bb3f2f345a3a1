/*
 * Backs the application's main menu: it exposes commands that open pages through Nav.Service,
 * tracks whether a logger device is connected, and holds flags that enable parts of the menu. The
 * constructor builds eight of the nine command properties, each passing the SynchronizationContext
 * it received to the page it opens. The connection flag is read from Device.Manager at
 * construction and again whenever the mediator delivers a logger connected or disconnected
 * message. Each time that flag is set, Geometry switches between two path-data strings so the
 * bound icon follows the state. IsNotRestricted is computed from application settings on every
 * read.
 */
using System;
using System.Threading;
using System.Windows.Media;
using Valmebex.MicroPhocus.Application;
using Valmebex.MicroPhocus.Views_Dialogs;
using Valmebex.MicroPhocus.Application.Helpers;
using System.Windows.Controls;
using Valmebex.MVVM;
using Valmebex.MVVM.Messaging;

namespace Valmebex.MicroPhocus.Application.ViewModels
{
    public class MainMenu : ViewModel
    {
        /// <summary>
        /// Path-markup geometry assigned to Geometry whenever IsDeviceConnected is set to false; it
        /// is handed over as a raw string, so the bound view must turn it into a shape.
        /// </summary>
        private const string NO_DEVICE_IMG = "m 532.4375,363.65625 c -4.55545,0 -8.21875,4.10567 -8.21875,9.1875 l 0,27.6875 c 0,5.08182 3.6633,9.1875 8.21875,9.1875 l 12.25,0 c 4.55546,0 8.21875,-4.10568 8.21875,-9.1875 l 0,-27.6875 c 0,-5.08183 -3.66329,-9.1875 -8.21875,-9.1875 z m -0.4375,7.59393 13,0 0,16.96857 -13,0 z m 5e-4,25.112 12.9995,0 0,5.54407 -13,0 z";

        /// <summary>
        /// Path-markup geometry assigned to Geometry whenever IsDeviceConnected is set to true,
        /// handled the same way as the disconnected string.
        /// </summary>
        private const string DEVICE_CONNECTED_IMG = "M 412.90625 444.71875 C 408.3508 444.71875 404.6875 448.82442 404.6875 453.90625 L 404.6875 481.59375 C 404.6875 484.00979 405.51675 486.20529 406.875 487.84375 C 406.13682 487.9032 405.39382 487.86862 404.625 487.71875 C 401.78999 487.16612 399.47546 485.21792 398.78125 482.75 C 398.57024 481.99972 398.5808 481.90489 398.5625 479.71875 L 398.53125 477.6875 L 397.25 477.6875 L 396 477.6875 L 396 479.875 C 396.01722 482.22949 396.02217 482.29519 396.25 483.1875 C 397.22661 487.01252 400.77174 489.9055 405.0625 490.375 C 405.6089 490.4348 406.68987 490.45815 407.25 490.40625 C 407.85223 490.35041 408.56108 490.20598 409.15625 490.03125 C 409.25997 489.99845 409.33883 489.96996 409.4375 489.9375 C 410.48623 490.47876 411.67112 490.78125 412.90625 490.78125 L 425.15625 490.78125 C 429.71171 490.78125 433.375 486.67557 433.375 481.59375 L 433.375 453.90625 C 433.375 448.82442 429.71171 444.71875 425.15625 444.71875 L 412.90625 444.71875 z M 397.28125 445.65625 C 393.22012 445.65625 392.7918 445.66485 392.8125 445.71875 C 392.8251 445.75137 392.84375 447.4495 392.84375 449.5 L 392.84375 453.25 L 397.28125 453.25 L 401.6875 453.25 L 401.6875 449.5 C 401.6875 447.4495 401.70625 445.75135 401.71875 445.71875 C 401.73943 445.66445 401.34238 445.65625 397.28125 445.65625 z M 395.46875 448.75 C 396.31145 448.75 396.36955 448.7439 396.40625 448.8125 C 396.42845 448.8541 396.4375 449.14534 396.4375 449.5 C 396.4375 450.0123 396.4238 450.1387 396.375 450.1875 C 396.28684 450.2757 394.6507 450.2757 394.5625 450.1875 C 394.5136 450.13849 394.5 450.00609 394.5 449.46875 C 394.5 449.01625 394.49975 448.81275 394.53125 448.78125 C 394.56373 448.74875 394.82561 448.75 395.46875 448.75 z M 399.09375 448.75 C 399.90921 448.75 399.9633 448.744 400 448.8125 C 400.0222 448.8541 400.03125 449.14534 400.03125 449.5 C 400.03125 450.0123 400.01755 450.1387 399.96875 450.1875 C 399.88059 450.2757 398.24445 450.2757 398.15625 450.1875 C 398.10735 450.13845 398.09375 450.01171 398.09375 449.46875 C 398.09375 448.86228 398.08885 448.81735 398.15625 448.78125 C 398.20023 448.75775 398.57013 448.75 399.09375 448.75 z M 412.46875 452.3125 L 425.46875 452.3125 L 425.46875 469.28125 L 412.46875 469.28125 L 412.46875 452.3125 z M 390.59375 455.1875 L 390.59375 460.53125 C 390.60585 465.78896 390.6074 465.86787 390.6875 466.375 C 390.81001 467.15043 390.98295 467.95607 391.125 468.4375 C 391.28435 468.97757 393.3376 474.77285 393.4375 474.96875 C 393.57551 475.23926 393.96006 475.55682 394.3125 475.6875 C 394.42107 475.7274 395.00137 475.72475 397.3125 475.71875 L 400.1875 475.71875 L 400.375 475.625 C 400.62615 475.50731 400.99041 475.17133 401.09375 474.96875 C 401.22865 474.70434 403.35347 468.60791 403.46875 468.15625 C 403.60811 467.61022 403.73427 467.07199 403.84375 466.375 C 403.92535 465.85531 403.9253 465.81168 403.9375 460.53125 L 403.9375 455.1875 L 397.28125 455.1875 L 390.59375 455.1875 z M 397.0625 457.8125 C 397.0856 457.8041 397.13485 457.7989 397.15625 457.8125 C 397.21703 457.85098 398.0625 459.57165 398.0625 459.65625 C 398.0625 459.72555 398.02542 459.71875 397.75 459.71875 L 397.46875 459.71875 L 397.46875 462.4375 C 397.46875 464.58941 397.4627 465.11635 397.5 465.09375 C 397.66804 464.99197 398.49231 464.23557 398.59375 464.09375 C 398.85888 463.72312 398.9994 463.32006 399 462.78125 L 399 462.53125 L 398.8125 462.53125 C 398.53314 462.53125 398.5306 462.54132 398.53125 461.71875 C 398.53155 461.32319 398.543 460.9684 398.5625 460.9375 C 398.59132 460.8919 398.7228 460.884 399.25 460.875 C 399.63762 460.868 399.9389 460.8518 400 460.875 L 400.125 460.9375 L 400.125 461.6875 C 400.125 462.5459 400.12091 462.53125 399.84375 462.53125 L 399.71875 462.53125 L 399.6875 462.9375 C 399.62476 463.94552 399.36306 464.5255 398.59375 465.1875 C 397.80044 465.87014 397.5916 466.09331 397.5 466.53125 C 397.4748 466.65178 397.46875 467.20792 397.46875 467.90625 L 397.46875 469.0625 L 397.625 469.125 C 397.83965 469.23887 398.12235 469.53197 398.21875 469.75 C 398.27065 469.86736 398.28182 470.00711 398.28125 470.1875 C 398.2795 470.74019 397.94508 471.2034 397.40625 471.34375 C 397.15056 471.41005 397.04299 471.40585 396.8125 471.34375 C 396.2681 471.19697 395.90538 470.74272 395.90625 470.1875 C 395.90689 469.77868 396.1404 469.37683 396.53125 469.15625 L 396.75 469.0625 L 396.75 468.5625 C 396.73657 468.12409 396.7171 468.04327 396.625 467.84375 C 396.47709 467.5233 396.38656 467.41068 395.875 466.96875 C 395.29847 466.47068 394.99889 466.16144 394.8125 465.78125 C 394.58481 465.31671 394.55355 465.12483 394.53125 464.3125 L 394.53125 463.59375 L 394.375 463.46875 C 393.83014 463.03089 394.02979 462.21516 394.71875 462.0625 C 395.07118 461.98441 395.46592 462.17171 395.625 462.5 C 395.7927 462.84607 395.71944 463.2107 395.40625 463.5 L 395.25 463.625 L 395.25 464.15625 C 395.25277 465.28459 395.42169 465.65392 396.21875 466.3125 C 396.42852 466.48582 396.61495 466.6586 396.65625 466.6875 C 396.73124 466.74004 396.75 466.75286 396.75 463.25 L 396.75 459.71875 L 396.46875 459.71875 C 396.24138 459.71875 396.17525 459.70585 396.15625 459.65625 C 396.13037 459.58881 396.9902 457.8402 397.0625 457.8125 z M 412.46875 477.40625 L 425.46875 477.40625 L 425.46875 482.96875 L 412.46875 482.96875 L 412.46875 477.40625 z";

        private bool m_DeviceConnected;

        /// <summary>
        /// Stored once by the constructor and passed unchanged to every page the commands open.
        /// </summary>
        private SynchronizationContext m_context;

        private RelayCommand m_CommsDevice;

        private RelayCommand m_CreateDataViewCommand;

        private RelayCommand m_CreateGroupViewCommand;

        private RelayCommand m_ViewMap;

        private RelayCommand m_SettingCommand;

        private RelayCommand m_SoundCommand;

        private RelayCommand m_About;

        private RelayCommand m_RemoteSettings;

        private RelayCommand m_Settings;

        /// <summary>
        /// Null until the constructor sets IsDeviceConnected, after which it holds one of the two
        /// path strings unless Geometry is set from outside.
        /// </summary>
        private string m_Geometry;

        /// <summary>
        /// Starts false; the constructor turns SettingsEnabled and MapEnabled on but leaves this
        /// flag at its default.
        /// </summary>
        private bool m_ButtonsEnabled;

        private bool m_SettingsEnabled;

        private bool m_MapEnabled;

        public bool IsDeviceConnected
        {
            get
            {
                return m_DeviceConnected;
            }
            set
            {
                // The flag is stored before Geometry changes, so a listener reacting to the
                // Geometry notification already reads the new connection state.
                m_DeviceConnected = value;
                // There is no equality check: assigning the current value again still resets
                // Geometry and raises both notifications, so each repeated read from the message
                // sinks re-raises them.
                if (value)
                {
                    Geometry = DEVICE_CONNECTED_IMG;
                }
                else
                {
                    Geometry = NO_DEVICE_IMG;
                }
                OnPropertyChanged(() => IsDeviceConnected);
            }
        }

        /// <summary>
        /// The command properties raise a change notification when assigned, so a view bound before
        /// a command is replaced picks up the new one.
        /// </summary>
        public RelayCommand CommsDevice
        {
            get
            {
                return m_CommsDevice;
            }
            set
            {
                m_CommsDevice = value;
                OnPropertyChanged(() => CommsDevice);
            }
        }

        public RelayCommand CreateDataViewCommand
        {
            get
            {
                return m_CreateDataViewCommand;
            }
            set
            {
                m_CreateDataViewCommand = value;
                OnPropertyChanged(() => CreateDataViewCommand);
            }
        }

        public RelayCommand CreateGroupViewCommand
        {
            get
            {
                return m_CreateGroupViewCommand;
            }
            set
            {
                m_CreateGroupViewCommand = value;
                OnPropertyChanged(() => CreateGroupViewCommand);
            }
        }

        public RelayCommand ViewMap
        {
            get
            {
                return m_ViewMap;
            }
            set
            {
                m_ViewMap = value;
                OnPropertyChanged(() => ViewMap);
            }
        }

        /// <summary>
        /// Not assigned by the constructor, unlike Settings below, so it stays null unless
        /// something outside sets it.
        /// </summary>
        public RelayCommand SettingCommand
        {
            get
            {
                return m_SettingCommand;
            }
            set
            {
                m_SettingCommand = value;
                OnPropertyChanged(() => SettingCommand);
            }
        }

        public RelayCommand SoundCommand
        {
            get
            {
                return m_SoundCommand;
            }
            set
            {
                m_SoundCommand = value;
                OnPropertyChanged(() => SoundCommand);
            }
        }

        public RelayCommand About
        {
            get
            {
                return m_About;
            }
            set
            {
                m_About = value;
                OnPropertyChanged(() => About);
            }
        }

        public RelayCommand RemoteSettings
        {
            get
            {
                return m_RemoteSettings;
            }
            set
            {
                m_RemoteSettings = value;
                OnPropertyChanged(() => RemoteSettings);
            }
        }

        public RelayCommand Settings
        {
            get
            {
                return m_Settings;
            }
            set
            {
                m_Settings = value;
                OnPropertyChanged(() => Settings);
            }
        }

        /// <summary>
        /// Path data for the connection icon; normally written through IsDeviceConnected, but the
        /// public setter lets any caller replace it without touching the flag.
        /// </summary>
        public string Geometry
        {
            get
            {
                return m_Geometry;
            }
            set
            {
                m_Geometry = value;
                OnPropertyChanged(() => Geometry);
            }
        }

        public bool IsNotRestricted
        {
            get
            {
                // Re-read from the settings store on every get and never announced as changed, so
                // bindings see a new value only when they read again; Convert.ToBoolean accepts a
                // bool or the text "True"/"False" in any case, and the result is negated, so a
                // restricted setting yields false.
                return !Convert.ToBoolean(Properties.Settings.Default.IsRestricted);
            }
        }

        /// <summary>
        /// The three enable flags are plain stored values with change notification; nothing in this
        /// class ties them to the connection state.
        /// </summary>
        public bool ButtonsEnabled
        {
            get
            {
                return m_ButtonsEnabled;
            }
            set
            {
                m_ButtonsEnabled = value;
                OnPropertyChanged(() => ButtonsEnabled);
            }
        }

        public bool SettingsEnabled
        {
            get
            {
                return m_SettingsEnabled;
            }
            set
            {
                m_SettingsEnabled = value;
                OnPropertyChanged(() => SettingsEnabled);
            }
        }

        public bool MapEnabled
        {
            get
            {
                return m_MapEnabled;
            }
            set
            {
                m_MapEnabled = value;
                OnPropertyChanged(() => MapEnabled);
            }
        }

        public MainMenu(SynchronizationContext context)
        {
            // Stored first; the delegates below read m_context each time they execute, not when
            // they are created.
            m_context = context;
            // Each delegate ignores its parameter and builds a new view model on every execution,
            // so a page opened twice starts fresh; every call passes true as NavigateTo's second
            // argument.
            CommsDevice = new RelayCommand(delegate (object p)
            {
                // Unlike the others, the comms page comes from ReadbackCommsViewModel.GetPage, so
                // whether it is new each time depends on that method.
                Nav.Service.NavigateTo(ReadbackCommsViewModel.GetPage(m_context), true);
            });
            CreateDataViewCommand = new RelayCommand(delegate (object p)
            {
                Nav.Service.NavigateTo(new DataViewModel(m_context, ""), true);
            });
            About = new RelayCommand(delegate (object p)
            {
                Nav.Service.NavigateTo(new AboutViewModel(m_context), true);
            });
            ViewMap = new RelayCommand(delegate (object p)
            {
                Nav.Service.NavigateTo(new MapViewModel(m_context), true);
            });
            SoundCommand = new RelayCommand(delegate (object p)
            {
                Nav.Service.NavigateTo(new SoundViewModel(m_context), true);
            });
            CreateGroupViewCommand = new RelayCommand(delegate (object p)
            {
                Nav.Service.NavigateTo(new GroupViewModel(m_context), true);
            });
            RemoteSettings = new RelayCommand(delegate (object p)
            {
                Nav.Service.NavigateTo(new RemoteViewModel(m_context), true);
            });
            Settings = new RelayCommand(delegate (object p)
            {
                Nav.Service.NavigateTo(new SettingsViewModel(m_context), true);
            });
            // Seeds the state from Device.Manager so the icon is right before any connection
            // message arrives; this also gives Geometry its first value.
            IsDeviceConnected = Device.Manager.isDeviceConnected;
            // Settings and map start enabled; other code may switch them off through the public
            // setters.
            SettingsEnabled = true;
            MapEnabled = true;
        }

        /// <summary>
        /// Called by the mediator for a LoggerConnected message; the arguments are ignored and the
        /// state is re-read from Device.Manager, so the flag follows the manager even if the
        /// message and the manager disagree.
        /// </summary>
        [MediatorMessageSink(MessageKeys.LoggerConnected)]
        public void DeviceConnected(ConnectionArgs e)
        {
            IsDeviceConnected = Device.Manager.isDeviceConnected;
        }

        [MediatorMessageSink(MessageKeys.LoggerDisconnected)]
        public void DeviceDisConnected(ConnectionArgs e)
        {
            IsDeviceConnected = Device.Manager.isDeviceConnected;
        }
    }
}
