/*
 * Page view model that exposes the IsRestricted application setting and its negation for binding.
 */
using System;
using Valmebex.MVVM;

using Valmebex.MicroPhocus.MicroPhocusDatabase;
using Valmebex.MicroPhocus.Foundation;

namespace Valmebex.MicroPhocus.Application.ViewModels
{
    public class WorkspaceViewModel : Page
    {
        #region Public properties

        /// <summary>
        /// Both properties read the setting again on every get. Neither raises a change
        /// notification when the setting changes.
        /// </summary>
        public Boolean IsNotRestricted
        {
            get
            {
                return !Convert.ToBoolean(Properties.Settings.Default.IsRestricted);
            }
        }

        public Boolean IsRestricted
        {
            get
            {
                return Convert.ToBoolean(Properties.Settings.Default.IsRestricted);
            }
        }
        #endregion Public properties

        #region Contructors
        public WorkspaceViewModel()
            :base()
        {
                
        }
        #endregion Contructors
    }
}
