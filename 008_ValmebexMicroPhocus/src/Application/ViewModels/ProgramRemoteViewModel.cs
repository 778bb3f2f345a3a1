/*
 * Sets up the programming view for the remote path with a RemoteRoutine, and programs the listed
 * loggers on a background task while showing progress through Mediator messages and
 * ProgramStatusMessage.
 */
using Valmebex.MicroPhocus.Foundation;
using Valmebex.MicroPhocus.MicroPhocusDatabase;
using Valmebex.MicroPhocus.Properties;
using Valmebex.MVVM.Messaging;
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Threading;
using System.Threading.Tasks;

using Valmebex.Data;

namespace Valmebex.MicroPhocus.Application.ViewModels
{
    public class ProgramRemoteViewModel : ProgramViewModel
    {
        public ProgramRemoteViewModel(SynchronizationContext context, Configuration SavedConfig = null, List<LoggerViewModel> LoggerList = null) : base(context, SavedConfig, LoggerList)
        {
            ModemVM = new ModemViewModel(SelectedConfig);
            Routine = new RemoteRoutine();
            CanAuto = Routine.CanAuto();
            DisplayModem = Routine.DisplayModem();
        }

        /// <summary>
        /// Saving happens first on the calling thread, and a FormatException there ends the method
        /// before any task starts. The device work runs on a started Task, so this method returns
        /// before programming finishes.
        /// </summary>
        public override void Program()
        {
            Configuration config;
            try
            {
                config = SaveConfig();
            }
            catch (FormatException ex)
            {
                // The failure message ends with the exception text after " -" and is shown through
                // DisplayCommsStatus.
                ProgramStatusMessage = Resources.sConfigProgrammingFailed + " -" + ex.Message;
                DisplayCommsStatus = true;
                return;
            }
            new Task(new Action(() =>
            {
                Toast t = new Toast();
                t.DisplayName = Resources.sProgramming;
                Mediator.PostMessage(MessageKeys.ShowToast,t);
                // The data path is blocked here and released again by CanUpdateDataPath after the
                // result is shown.
                Mediator.PostMessage(MessageKeys.CannotUpdateDataPath);

                RoutineResult errorLogs = new RoutineResult();
                List<int> SerialList = new List<int>();
                // With a null or empty logger list, an empty serial list is passed to
                // Routine.Program.
                if (LoggerVMList != null && LoggerVMList.Count != 0)
                    foreach (LoggerViewModel Logger in LoggerVMList)
                        SerialList.Add((int)Logger.Serial);

                // Call the routine Program which will make
                // all the necessary calls to the phocus device
                CommsProgramSuccess = Routine.Program(SerialList, config, ref errorLogs);

                if (CommsProgramSuccess)
                {
                    ProgramStatusMessage = Resources.sConfigProgrammingSuccess + "\r\n";
                }
                else
                {
                    ProgramStatusMessage = Resources.sConfigProgrammingFailed + "\r\n";
                }
                // Each routine message is appended on its own line as key, "-", then the value
                // text, with an empty value when it is null.
                if (errorLogs.HasMessages)
                    foreach (var pair in errorLogs.Messages)
                        ProgramStatusMessage += (pair.Key + "-" + pair.Value?.ToString()) + "\r\n";
                
                DisplayCommsStatus = true;
                Mediator.PostMessage(MessageKeys.CanUpdateDataPath);
            })).Start();

        }
    }
}
