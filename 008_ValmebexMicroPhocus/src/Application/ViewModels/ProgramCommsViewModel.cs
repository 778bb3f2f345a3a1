/*
 * Sets up the programming view for the local comms path by adding drive-by and modem
 * sub-view-models and a LocalRoutine on top of ProgramViewModel.
 */
using Valmebex.MicroPhocus.Foundation;
using Valmebex.MicroPhocus.MicroPhocusDatabase;
using Valmebex.MicroPhocus.Properties;
using Valmebex.MVVM.Messaging;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Threading;

using Valmebex.Data;

namespace Valmebex.MicroPhocus.Application.ViewModels
{
    public class ProgramCommsViewModel : ProgramViewModel
    {
        public ProgramCommsViewModel(SynchronizationContext context, Configuration SavedConfig = null,List<LoggerViewModel> LoggerList = null) : base(context, SavedConfig, LoggerList)
        {
            // These are built after the base constructor has run, from the SelectedConfig it
            // exposes.
            DriveByVM = new DriveByViewModel(SelectedConfig);
            ModemVM = new ModemViewModel(SelectedConfig);
            Routine = new LocalRoutine();
            CanAuto = Routine.CanAuto();
            DisplayModem = Routine.DisplayModem();
            ModemMode = true;
        }

        /// <summary>
        /// Navigation into this view is allowed only while Device.Manager reports a connected
        /// device.
        /// </summary>
        public override bool PreNavigate()
        {
            return Device.Manager.isDeviceConnected;
        }
    }
}
