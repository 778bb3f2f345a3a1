/*
 * Builds the About workspace: the constructor reads the running assembly's version and the
 * database version once, and wires three commands that open fixed web and mail targets. A label
 * for restricted builds is computed from application settings on each read. Each settable property
 * raises change notification so bound views refresh. IsBusy is raised before this setup and
 * cleared once the commands are in place.
 */
using System;
using Valmebex.MVVM;
using System.ComponentModel;
using System.Windows.Threading;
using System.Windows;
using WpfApplication1.Communication_Uart;
using System.Threading;
using Valmebex.MicroPhocus.MicroPhocusDatabase;
using System.Reflection;
using Valmebex.MicroPhocus.Application.ViewModels;
using Valmebex.MicroPhocus.Objects;
using System.Linq.Expressions;
using System.Diagnostics;
using Valmebex.MicroPhocus.Application.Views;
using Valmebex.MVVM.Messaging;

namespace Valmebex.MicroPhocus.Application.ViewModels
{
    public class AboutViewModel : WorkspaceViewModel
    {
        private string m_VersionNumber;
        public string VersionNumber
        {
            get { return this.m_VersionNumber; }
            set
            {
                this.m_VersionNumber = value;
                OnPropertyChanged(() => VersionNumber);
            }
        }

        private string m_DatabaseVersion;
        public string DatabaseVersion
        {
            get { return this.m_DatabaseVersion; }
            set
            {
                this.m_DatabaseVersion = value;
                OnPropertyChanged(() => DatabaseVersion);
            }
        }

        /// <summary>
        /// Recomputed on every read but never announced through OnPropertyChanged, so a binding
        /// keeps the value it read first even if the setting later changes.
        /// </summary>
        public string Restricted
        {
            get
            {
                if (Convert.ToBoolean(Properties.Settings.Default.IsRestricted) == true)
                    return "Restricted Phocus 3 Application";
                else
                    return "";
            }
        }

        private RelayCommand m_MailNav;
        public RelayCommand MailNav
        {
            get { return this.m_MailNav; }
            set
            {
                this.m_MailNav = value;
                OnPropertyChanged(() => MailNav);
            }
        }

        private RelayCommand m_WebNav;
        public RelayCommand WebNav
        {
            get { return this.m_WebNav; }
            set
            {
                this.m_WebNav = value;
                OnPropertyChanged(() => WebNav);
            }
        }

        private RelayCommand m_WebSite;
        public RelayCommand WebSite
        {
            get { return this.m_WebSite; }
            set
            {
                this.m_WebSite = value;
                OnPropertyChanged(() => WebSite);
            }
        }

        public AboutViewModel(SynchronizationContext context)
        {
            this.IsBusy = true;
            this.DisplayName = Properties.Resources.sAboutUs_Label;

            // Set About Information Text
            Version v = Assembly.GetExecutingAssembly().GetName().Version;
            // Version.ToString gives all four parts, such as major, minor, build and revision
            // joined by dots.
            VersionNumber = v.ToString();
            // DbAdapter's static lookup runs during construction, so any exception it throws
            // surfaces from this constructor.
            DatabaseVersion = DbAdapter.GetDatabaseVersion().ToString();

            // Process.Start with a URL or a mailto target lets the shell open the default browser
            // or mail client; the command parameter p is ignored.
            this.WebNav = new RelayCommand(p => Process.Start("http://www.vendor.example"));

            this.WebSite = new RelayCommand(p => Process.Start("http://cloud.vendor.example"));

            this.MailNav = new RelayCommand(p => Process.Start("mailto:support@vendor.example?subject=Help/Support"));

            this.IsBusy = false;

        }

    }

}
