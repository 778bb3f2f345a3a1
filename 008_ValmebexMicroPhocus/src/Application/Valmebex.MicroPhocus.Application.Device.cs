/*
 * Manages the USB comms modules plugged into the PC and runs the exchanges with them: reading back
 * logger records and sound files into the database, programming module and logger configurations,
 * and setting up the modem. A single Device, reached through Manager, keeps the set of connected
 * modules, which Start and the USB attach and remove events fill and drain under a reader-writer
 * lock. The static routines walk a snapshot of that set and hold each module's DeviceLock write
 * lock while they talk to it. The static m_IsRunningReadback flag marks a routine as running and
 * also serves as its cancel signal. Readback streams records off a module, saves each on a
 * background task under m_DatabaseLock, waits for those saves, and then matches sound files to the
 * saved epochs.
 */
using Valmebex.Phocus.PhocusComms;
using CommsAdaptor = Valmebex.Phocus.PhocusComms.CommsModule;
using Valmebex.Data;
using Valmebex.MicroPhocus.MicroPhocusDatabase;
using Valmebex.MicroPhocus.Properties;
using Valmebex.MVVM.Messaging;
using Valmebex.Phocus.PhocusCore;
using Valmebex.Phocus.PhocusCore.Commands;
using Valmebex.Phocus.PhocusCore.Commands.Audio;
using Valmebex.Phocus.PhocusCore.Commands.Configuration;
using Valmebex.Phocus.PhocusCore.Data;
using Valmebex.Utilities;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace Valmebex.MicroPhocus.Application
{
    // Valmebex.Logger (the delta-series library) would hide the database entity.
    using Logger = Valmebex.MicroPhocus.MicroPhocusDatabase.Logger;

    /// <summary>
    /// Instance members hold the connected-module set and the USB event wiring. The static routines
    /// reach that set through Manager.ConnectedDevices, so they act on whichever modules are
    /// registered when they start and ignore modules attached while they run.
    /// </summary>
    public class Device
    {

        #region Constructors

        #endregion

        #region Fields

        /// <summary>
        /// A module is added only when no member has the same DeviceSerial, so the set is kept
        /// unique by serial rather than by PhocusDevice equality. It is read through
        /// ConnectedDevices and changed only while locker's write lock is held, either by the scan
        /// and event tasks or by the RemoveDevice callers.
        /// </summary>
        private HashSet<PhocusDevice> m_ConnectedDevices = new HashSet<PhocusDevice>();

        // Recursive: the connected and disconnected messages are posted under the write lock, and
        // their handlers read ConnectedDevices on the same thread.
        private ReaderWriterLockSlim locker = new ReaderWriterLockSlim(LockRecursionPolicy.SupportsRecursion);

        /// <summary>
        /// FindCommsModules and FindComPortBySerial use this vendor and product id pair to pick the
        /// comms modules out from other USB devices.
        /// </summary>
        private const uint USBVendorId = 0x16C0;
        private const uint USBProductId = 0x0433;
        #endregion

        #region Properties

        private const string TAG = "Device";
        public const string LOGGER_FAMILY = "Phocus 3";
        /// <summary>
        /// Readback and programming routines set this true when they start and false when they
        /// finish. CancelReadback clears it early, and the loops and ConfigureCommsDevices check it
        /// between steps, so it is both a running flag and a cancel signal shared by those
        /// routines. Because it is static, starting any one of them resets a pending cancel.
        /// </summary>
        private static bool m_IsRunningReadback;
        private static Device m_Manager;

        /// <summary>
        /// Created lazily with double-checked locking on padlock. The second null test inside the
        /// lock stops two threads that both saw null from each building an instance. Creating the
        /// instance does not scan for modules; Start or RegisterForDeviceChange must be called for
        /// the set to fill.
        /// </summary>
        public static Device Manager
        {
            get
            {
                if (m_Manager == null)
                {
                    lock (padlock)
                    {
                        if (m_Manager == null)
                        {
                            m_Manager = new Device();
                        }
                    }
                }

                return m_Manager;
            }
        }

        #endregion

        #region Methods

        private static object padlock = new object();
        /// <summary>
        /// Save takes this lock, so the record-save tasks that ReadBack starts write to the
        /// database one at a time and do not interleave their lookups and inserts.
        /// </summary>
        private static object m_DatabaseLock = new object();

        /// <summary>
        /// The versions are compared with the DeviceVersion that LI returns, major number first and
        /// then minor, each as an integer. A module at 1.5 passes HAS_MODEM and one at 1.4 does
        /// not. HAS_GPSLOCK has minor 60, so 1.59 fails it and 1.60 passes. GetCommsVersion falls
        /// back to a copy of HAS_AUTO_READBACK.
        /// </summary>
        private static Version HAS_AUTO_READBACK = new Version(1, 4);
        private static Version HAS_MODEM = new Version(1, 5);
        private static Version HAS_GPSLOCK = new Version(1, 60);
        private static Version MULTIPLE_CONFIGS = new Version(2, 0);

        /// <summary>
        /// Each ReadBack pass sets this to END_LOG before its read loop and changes it to NO_DATA
        /// when a RecRead reports that code. It is static and never set back to OK here, so after a
        /// multi-module readback it reflects whatever the last pass left.
        /// </summary>
        public static ResultCodes ReadBackResultsCode = ResultCodes.PHSCMD_ERR_OK;
        /// <summary>
        /// ProgramV2 sends each value to the module in a CFGProduct command and then programs a
        /// full configuration for it. The keys also pick per-product settings in the switches of
        /// ProgramV2 and ProgramModemConfigV2. A key that matches no case there takes the default
        /// branches.
        /// </summary>
        public static Dictionary<string, string> CONFIGS = new Dictionary<string, string>() { { "PRE3", "0" }, { "P3M", "0x0201" }, { "E3M FM", "0x0202" }, { "E3M AM", "0x0203" }, { "E3M FM hyQ", "0x0204" }, { "E3M AM hyQ", "0x0205" }, { "E3M Temperature", "0x0206" } };

        private static void m_Manager_Connected(object sender, ConnectionArgs e)
        {
            Messaging.Mediator.PostMessage(MessageKeys.LoggerConnected, e);
        }

        private static void m_Manager_Disconnected(object sender, ConnectionArgs e)
        {
            Messaging.Mediator.PostMessage(MessageKeys.LoggerDisconnected, e);
        }

        #region Run Commands

        /// <summary>
        /// Reads back one module and then, optionally, each listed logger through it, adding
        /// messages to the caller's shared result. The module's own stored records and sound files
        /// are read first. The logger loop runs only when both of those reads succeed. Cancellation
        /// is checked between loggers.
        /// </summary>
        public static void ReadbackDevice(PhocusDevice connectedDevice, ref RoutineResult result, List<int> loggerSerials = null, bool ReadbackSound = false)
        {
            // The write lock is held for the whole routine, including the wait on ReadBack's save
            // tasks, so no other routine can send commands to this module until the finally block
            // releases it.
            connectedDevice.DeviceLock.EnterWriteLock();
            Mode savedMode = new Mode();
            bool modeSaved = false;

            try
            {
                bool SoundReadSuccess = false;

                // Success is assigned here rather than ANDed. From this point it reflects this
                // module's own readback, and later steps only AND further outcomes into it.
                result.Success = ReadBack(connectedDevice);

                if (result.Success)
                {
                    // readback sound files
                    SoundReadSuccess = ReadSoundFiles(connectedDevice);
                    // A failed sound read adds a message but leaves Success true. It still keeps
                    // the logger loop below from running.
                    if(!SoundReadSuccess)
                        result.AddMessage(Resources.sDevice, Resources.sSoundReadbackFailed);
                }

                // CHG(0) is sent and the current mode is queried into savedMode before the mode is
                // switched. modeSaved then tells the finally block that there is a mode to put
                // back.
                if(result.Success && SoundReadSuccess )
                {
                    connectedDevice.SendCommand(new CHG(0));
                    connectedDevice.QueryCommand(savedMode);
                    modeSaved = true;
                    
                    // Active_Newtime is the mode this code uses for radio exchanges with loggers.
                    // ProgramLoggers and VisibleLoggers switch to the same mode and restore the
                    // saved one afterwards.
                    Mode drivebyMode = new Mode(ModeEnum.Active_Newtime);

                    connectedDevice.SendCommand(drivebyMode);

                    // A null serial list adds sNoDataToReadback. Success keeps whatever value the
                    // module's own readback gave it.
                    if (loggerSerials != null && result.Success)
                    {
                        foreach (var item in loggerSerials)
                        {
                            // Cancellation is seen only between loggers. A logger already in
                            // progress runs to the end of its exchange.
                            if (!m_IsRunningReadback)
                                break;

                            Target target = new Target(item);
                            RecDL REC = new RecDL();
                            CorDL cordl = new CorDL("");
                            CommsResult comRes = new CommsResult();
                            try
                            {
                                // The module's record store and file store are cleared before the
                                // logger is targeted. The ReadBack and ReadSoundFiles passes that
                                // follow then drain what this logger's exchange leaves on the
                                // module.
                                comRes = connectedDevice.SendCommand(new RecClear());

                                connectedDevice.SendCommand(new FSClear("/"));
                                connectedDevice.SendCommand(target);
                                // Automatic wake is turned off and the logger is kept awake and
                                // woken before an LI probe. A failed LI is reported as
                                // sLoggerNotInRange under the serial in hex. For example, 4660 is
                                // shown as 1234.
                                comRes = connectedDevice.SendCommand(new AutoWake(false));
                                comRes = connectedDevice.SendCommand(new StayAwake());
                                comRes = connectedDevice.SendCommand(new Wake());
                                LI li_Com = new LI("");
                                comRes = connectedDevice.SendCommand(li_Com);

                                if (comRes.Success)
                                {
                                    // The REC query must succeed before ReadBack drains the
                                    // module. When it fails, the logger is reported with
                                    // sFailedToTarget and its records are not read.
                                    comRes = connectedDevice.SendCommand(new StayAwake());

                                    comRes = connectedDevice.QueryCommand(REC);
                                    if (comRes.Success)
                                    {
                                        result.Success &= ReadBack(connectedDevice);
                                    }
                                    else
                                    {
                                        result.AddMessage(target.Serial.ToString(), Resources.sFailedToTarget);
                                        result.Success &= false;
                                    }

                                    // The REC report is logged whether or not the query succeeded.
                                    // This keeps a trace of each targeted logger in the readback
                                    // log.
                                    ReadbackLog.LogMessage("READBACK: " + target.Serial.ToString(), REC.Report);

                                    // For sound, the logger is woken and probed again with the
                                    // same LI. CorDL must then succeed before ReadSoundFiles
                                    // matches the transferred files to this logger's epochs.
                                    if (ReadbackSound)
                                    {
                                        comRes = connectedDevice.SendCommand(new Wake());

                                        comRes = connectedDevice.SendCommand(li_Com);

                                        if (comRes.Success)
                                        {
                                            comRes = connectedDevice.SendCommand(new StayAwake());
                                            if (connectedDevice.QueryCommand(cordl).Success)
                                            {
                                                result.Success &= ReadSoundFiles(connectedDevice);
                                            }
                                            else
                                            {
                                                result.AddMessage(target.Serial.ToString(), Resources.sCorDLFailed);
                                                result.Success &= false;
                                            }
                                        }
                                    }
                                }
                                else
                                {
                                    result.AddMessage(item.ToString("X"), Resources.sLoggerNotInRange);
                                    result.Success &= false;
                                }

                                // Automatic wake is turned back on after each logger. An exception
                                // jumps straight to the catch below and skips this step.
                                connectedDevice.SendCommand(new AutoWake(true));
                            }
                            catch (Exception ex)
                            {
                                // An exception affects only this logger. It is logged and
                                // reported, Success becomes false, and the loop goes on to the
                                // next serial.
                                Log.Error(TAG, ex);
                                result.AddMessage(item.ToString("X"), Resources.sLoggerNotInRange);
                                result.Success = false;
                            }
                        }
                    }
                    else
                        result.AddMessage(Resources.sDevice, Resources.sNoDataToReadback);
                }
            }
            catch (Exception ex)
            {
                Log.Error(TAG, ex);
                result.AddMessage(Resources.sDevice, ex.Message);
                result.Success = false;
            }
            finally
            {
                // The saved mode is restored only when the routine was not cancelled and the mode
                // had been saved. A cancelled readback leaves the module in Active_Newtime with
                // CHG(0).
                if (m_IsRunningReadback && modeSaved)
                {
                    connectedDevice.SendCommand(new CHG(1));
                    connectedDevice.SendCommand(savedMode);
                }
                
                connectedDevice.DeviceLock.ExitWriteLock();
            }
        }

        /// <summary>
        /// Runs ReadbackDevice on each connected module in turn. All of them share one result that
        /// starts with Success true, and the running flag stays set so that CancelReadback can stop
        /// the work.
        /// </summary>
        public static RoutineResult ReadBack(List<int> loggerSerials, bool ReadBackSound = false)
        {
            m_IsRunningReadback = true;
            RoutineResult result = new RoutineResult() { Success = true };

            foreach (var connectedDevice in Manager.ConnectedDevices)
            {
                ReadbackDevice(connectedDevice, ref result, loggerSerials, ReadBackSound);
            }

            // A cancelled readback leaves records unread on the module, so it is no success.
            if (!m_IsRunningReadback)
            {
                result.AddMessage(Resources.sDevice, Resources.sCancel);
                result.Success = false;
            }

            // With no module connected, the result carries sNotConnected but Success stays true.
            if (Manager.ConnectedDevices.Count() == 0)
            {
                result.AddMessage(Resources.sDevice, Resources.sNotConnected);
            }

            // Clearing the flag makes RunningReadBack report idle. It also disarms
            // ConfigureCommsDevices until another routine sets the flag again.
            m_IsRunningReadback = false;
            return result;
        }


        /// <summary>
        /// Matches each sound file listed on the module to the nearest stored epoch of its logger
        /// on the same day, downloads the file, saves it through AudioHelper, and records the paths
        /// on that epoch. Per-file failures are logged and skipped. The method returns false only
        /// on a ROP_RKEY result or an exception outside the per-file loop. It relies on the logger
        /// and epoch rows that ReadBack's save tasks have already written.
        /// </summary>
        private static Boolean ReadSoundFiles(PhocusDevice connectedDevice)
        {
            try
            {
                FSDir Response = new FSDir("/");
                CommsResult comms = connectedDevice.QueryCommand(Response);
                string loggerTitle = "";

                if (comms.Success)
                {
                    // Each index entry carries a logger id, the recording time and the file index.
                    // The id serves as both the Loggers key and the epochs' logger_serial.
                    foreach (var item in Response.IndexList)
                    {
                        if (!m_IsRunningReadback)
                            break;
                        try
                        {
                            // Each file gets its own context and does not take m_DatabaseLock. The
                            // callers run this only after ReadBack has waited for its save tasks,
                            // so no saves are still writing at this point.
                            using (var context = DbAdapter.GetNewAdapter())
                            {
                                // loggerTitle keeps the serial title so the catch below can log which
                                // logger's file failed. If Find returns null, this line throws and
                                // the file is skipped.
                                loggerTitle = context.Loggers.Find(item.Id.Value).SerialTitle;
                                IEnumerable<Epoch> Check;

                                // The database query keeps the epochs starting up to one day after
                                // the recording. The in-memory filter then keeps those whose start
                                // falls on the recording's calendar date. A recording at 02:10
                                // keeps epochs starting from 00:00 to 23:59 that day and drops
                                // ones from the day before or after.
                                DateTime epochCompareDate = item.RecTime.Value.AddDays(1);
                                Check = (from e in context.Epoches where e.logger_serial == item.Id.Value && e.start_date_time <= epochCompareDate select e).ToList().Where(e => e.start_date_time.Date == item.RecTime.Value.Date);

                                if (Check.Any())
                                {
                                    DateTime soundEpochTime = item.RecTime.Value;

                                    Epoch epochToUpdate = null;
                                    long smallestDiff = long.MaxValue;

                                    // Each epoch is scored by the closer of its start and its end
                                    // to the recording time. For a recording at 02:10, an epoch
                                    // from 02:00 lasting 900 s ends at 02:15 and scores 5 minutes.
                                    // One from 01:00 ends at 01:15 and scores 55 minutes, so the
                                    // first is chosen. A tie keeps the epoch met first because the
                                    // test is strict.
                                    foreach (var t in Check)
                                    {

                                        DateTime epochStartDateTime = t.start_date_time;
                                        DateTime epochEndDateTime = epochStartDateTime.AddSeconds(t.duration.Value);

                                        long startDiffTicks = Math.Abs(epochStartDateTime.Ticks - soundEpochTime.Ticks);
                                        long endDiffTicks = Math.Abs(epochEndDateTime.Ticks - soundEpochTime.Ticks);

                                        if (Math.Min(startDiffTicks, endDiffTicks) < smallestDiff)
                                        {
                                            smallestDiff = Math.Min(startDiffTicks, endDiffTicks);
                                            epochToUpdate = t;
                                        }
                                    }

                                    // Cordump asks for the file by its index, and the returned
                                    // audio ends up in cd.SoundString. CorMeta, sent next for the
                                    // same index, is passed to SaveSoundFile without its result
                                    // being checked.
                                    Cordump cd = new Cordump("/");
                                    cd.file.Value = item.Index.Value; ;

                                    comms = connectedDevice.SendCommand(cd);

                                    if (comms.Success)
                                    {
                                        var subItem = new CorMeta("/");
                                        subItem.index.Value = item.Index.Value;
                                        connectedDevice.SendCommand(subItem);
                                        if (epochToUpdate != null)
                                        {
                                            DateTime soundStartDateTime = epochToUpdate.start_date_time;
                                            // Both names use the epoch id and its start time in
                                            // dd-MM-yy HH-mm-ss form. The radio file has the same
                                            // name with a radio_ prefix.
                                            var fileTitle = string.Format("{0} {1}.wav", epochToUpdate.id, soundStartDateTime.ToString("dd-MM-yy HH-mm-ss"));
                                            var radiofile = $"radio_{fileTitle}";
                                            if (AudioHelper.SaveSoundFile(item.Id.ToString(), fileTitle, radiofile, cd.SoundString, GeneralSettings.LocationSettings.GetCurrentPhocusDBPath(), subItem))
                                            {
                                                // The paths stored on the epoch are built from the
                                                // audio folder and the logger id. They are written
                                                // only when SaveSoundFile reports success, so an
                                                // epoch's sound fields stay unchanged when saving
                                                // fails.
                                                epochToUpdate.sound_file = Path.Combine(GeneralSettings.LocationSettings.GetPhocusAudioPath(), item.Id.ToString(), fileTitle);
                                                epochToUpdate.radio_sound_file = Path.Combine(GeneralSettings.LocationSettings.GetPhocusAudioPath(), item.Id.ToString(), radiofile);
                                                context.SaveChanges();
                                            }
                                        }
                                    }
                                    else if (comms.result_code == ResultCodes.PHSCMD_ERR_ROP_RKEY)
                                        return false;
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            Log.Message("SOUND FILE", loggerTitle);
                            Log.Error(TAG, ex);
                        }
                    }
                }
                else
                {
                    Log.Message(TAG, "FSDIR Command Failed");
                    Log.Message("FSDIR Fail message", comms.ResultDescription());
                    // With FSDir failing, ROP_RKEY gives false. Any other failure is logged, and
                    // the method returns true with no files read.
                    if (comms.result_code == ResultCodes.PHSCMD_ERR_ROP_RKEY)
                        return false;
                }
            }
            catch (Exception ex)
            {
                Log.Error(TAG, ex);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Returns false only when the query throws. A failed CommsResult still gives true.
        /// </summary>
        private static bool ReadConfig(PhocusDevice connectedDevice)
        {
            try
            {
                ConfigCommand CFGread = new ConfigCommand("/");
                connectedDevice.QueryCommand(CFGread);
            }
            catch (Exception ex)
            {
                Log.Error(TAG, ex);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Drains the module's record store with repeated RecRead calls and saves each record on
        /// its own task. It then writes back the comms configuration with the current auto-download
        /// setting and waits for the saves to finish. It returns false if a read reports an
        /// unexpected code, RecReset fails, or something throws. A failed Save does not change the
        /// result.
        /// </summary>
        private static bool ReadBack(PhocusDevice connectedDevice)
        {
            bool success = true;
            try
            {
                List<Task> saves = new List<Task>();
                Stopwatch sw = new Stopwatch();
                sw.Restart();
                Log.Message(TAG, "Readback has started");


                // RecRead is issued only after RecReset succeeds.
                RecReset recReset = new RecReset();
                CommsResult cRes = connectedDevice.QueryCommand(recReset);
                if (cRes.Success)
                {
                    CommsResult readResult;
                    ReadBackResultsCode = ResultCodes.PHSCMD_ERR_END_LOG;
                    while (true)
                    {
                        RecRead readback = new RecRead();
                        readResult = connectedDevice.QueryCommand(readback);

                        // NO_DATA and the OK or END_LOG codes are accepted. Any other code is
                        // logged and marks the pass as failed.
                        switch (readResult.result_code)
                        {
                            case ResultCodes.PHSCMD_ERR_NO_DATA:
                                ReadBackResultsCode = readResult.result_code;
                                break;
                            case ResultCodes.PHSCMD_ERR_OK:
                            case ResultCodes.PHSCMD_ERR_END_LOG:
                                break;
                            default:
                                Log.Error(TAG, readResult.ResultDescription());
                                success = false;
                                break;

                        }

                        // Each record is saved on its own task so the radio link keeps reading
                        // while the database writes. Save takes m_DatabaseLock, so those tasks
                        // write one at a time. A new RecRead is made on every pass, so each task's
                        // closure holds only its own record. The readback ends when they have.
                        if (readback.LoggerData != null)
                            saves.Add(Task.Run(() => { Save(readback.LoggerData); }));

                        // The loop ends at the first read that is not a success, or at
                        // cancellation. Records already handed to save tasks are still saved,
                        // including data carried by the final unsuccessful read.
                        if (!readResult.Success)
                            break;
                        if (!m_IsRunningReadback)
                            break;
                    }
                }
                else
                {
                    Log.Message("readback log data", cRes.ResultDescription());
                    // A ROP_RKEY reset failure returns false at once and skips the comms
                    // configuration. No save tasks exist yet, since the read loop never ran.
                    if (cRes.result_code == ResultCodes.PHSCMD_ERR_ROP_RKEY)
                        return false;
                    success = false;
                }

                Log.Message(TAG, "Readback has finished");

                // This result is local, so any messages that ConfigureCommsDevices adds here never
                // reach the caller.
                RoutineResult result = new RoutineResult();

                CommsResult config = connectedDevice.QueryCommand(new CommsConfig("/"));

                bool firstReadback = false;

                try
                {
                    // A threshold of "3" matches the auto_readback value 3 that
                    // ConfigureCommsDevices writes, so the current setting is kept. A failed
                    // query, a missing key or any other value counts as off and is written back as
                    // 0.
                    firstReadback = config.ResultData["AUTO DOWNLOAD THRESH"] == "3";
                }
                catch
                {

                }

                // ConfigureCommsDevices does nothing when the running flag has been cleared, so a
                // cancelled readback leaves the module's comms configuration untouched.
                ConfigureCommsDevices(connectedDevice, firstReadback, ref result, 5);

                // The sound read next looks up the loggers and epochs these records hold.
                Task.WaitAll(saves.ToArray());
            }
            catch (Exception ex)
            {
                Log.Error(TAG, ex);
                success = false;
            }

            return success;
        }

        /// <summary>
        /// Only clears the shared flag. Running loops stop at their next check and finish any
        /// command already under way, so the cancel takes effect with a delay.
        /// </summary>
        public static void CancelReadback()
        {
            m_IsRunningReadback = false;
        }

        /// <summary>
        /// Writes one record to the database. It adds the logger if it is unknown, then for each
        /// epoch adds or updates the epoch row, links its configuration and adds missing histogram
        /// rows, and finally adds a deployment row for deploy records. Errors are logged and give
        /// false, and m_DatabaseLock is held throughout.
        /// </summary>
        public static Boolean Save(PhocusLogger item)
        {
            try
            {
                // The lock is entered inside the try and released in finally, so a thrown
                // exception still frees it for the next save task.
                Monitor.Enter(m_DatabaseLock);
                using (var context = DbAdapter.GetNewAdapter())
                {
                    var existingLogger = (from l in context.Loggers
                                          where l.serial == item.Serial
                                          select l).FirstOrDefault();

                    if (existingLogger == null && item.Serial != 0)
                    {
                        try
                        {
                            existingLogger = context.Loggers.Add(new Logger() { serial = item.Serial });
                            if (item.Location != null && item.Location.isConfident)
                            {
                                existingLogger.latitude = item.Location.Latitude;
                                existingLogger.longitude = item.Location.Longitude;
                            }
                            existingLogger.logger_type = (int)item.Type;
                            context.SaveChanges();

                        }
                        catch(Exception e)
                        {
                            Log.Error(TAG, e);
                            throw;
                        }

                    }
                    // Fills in the stored type when it is still 0 and the record names one. A
                    // logger saved earlier with type 0 gets its type from the first later record
                    // that carries one.
                    if (item.Type != LoggerType.None && existingLogger.logger_type == 0)
                    {
                        existingLogger.logger_type = (int)item.Type;
                        context.SaveChanges();
                    }

                    // Epochs with CNV 127 are skipped, and the others are saved in start-time
                    // order.
                    foreach (LogEpoch epoch in (from e in item.Epochs.Values where e.CNV != 127 select e).OrderBy(e => e.StartDateTime))
                    {
                        Log.Message(TAG, string.Format("Saving {0:X} log nr {1}", item.Serial, epoch.LogId));

                        var existingEpoch = (from e in context.Epoches
                                             where e.logger_serial == existingLogger.serial && e.start_date_time == epoch.StartDateTime
                                             select e).FirstOrDefault();

                        // An epoch is identified by logger serial and start time, so a repeated
                        // readback updates the existing row instead of adding a duplicate. The
                        // SaveChanges after Add gives existingEpoch the id that the histogram rows
                        // below use as epoch_id.
                        if (existingEpoch == null)
                        {
                            existingEpoch = context.Epoches.Add(new Epoch() { start_date_time = epoch.StartDateTime, logger_serial = existingLogger.serial });
                            context.SaveChanges();
                        }

                        // Only Epoch-type entries copy their measurements. Histogram-type entries
                        // leave the row as it is and add only their bins below.
                        switch (epoch.Type)
                        {
                            case EpochLogType.Epoch:
                                existingEpoch.battery_percent_remaining = epoch.BatteryRemain;
                                existingEpoch.battery_voltage = epoch.BatteryVoltage;
                                existingEpoch.cnv = epoch.CNV;
                                existingEpoch.coulomb_count = epoch.CoulombCount;
                                existingEpoch.lcf = epoch.LCF;
                                existingEpoch.temperature = epoch.Temperature;
                                existingEpoch.latitude = epoch.Location.Latitude;
                                existingEpoch.longitude = epoch.Location.Longitude;

                                // A position of exactly 0,0 is stored as null on both fields.
                                if (existingEpoch.latitude == 0f && existingEpoch.longitude == 0f)
                                    existingEpoch.longitude = existingEpoch.latitude = null;

                                existingEpoch.outlier_thresh = epoch.OutlierThresh;
                                existingEpoch.TH4 = epoch.TH4;
                                existingEpoch.TH3 = epoch.TH3;
                                existingEpoch.TH2 = epoch.TH2;
                                existingEpoch.CNT4 = epoch.CNT4;
                                existingEpoch.CNT3 = epoch.CNT3;
                                existingEpoch.CNT2 = epoch.CNT2;
                                existingEpoch.duration = (int)epoch.Duration;
                                existingEpoch.epoch_result_code = (int)epoch.Status;

                                // The configuration link is set only once. An existing
                                // configuration is found by guid. Otherwise one is created whose
                                // duration and max_seconds_histogram both take the epoch's
                                // Duration.
                                if (existingEpoch.Configuration == null)
                                {
                                    var config = (from c in context.Configurations
                                                  where c.guid == epoch.ConfigGuid
                                                  select c).FirstOrDefault();

                                    if (config == null)
                                    {
                                        config = context.Configurations.Add(new Configuration() { guid = epoch.ConfigGuid, duration = epoch.Duration, max_seconds_histogram = epoch.Duration });
                                        context.SaveChanges();
                                    }

                                    existingEpoch.config_guid = config.guid;
                                }
                                break;
                            case EpochLogType.Histogram:
                                break;
                        }

                        if (epoch.Type == EpochLogType.Epoch || epoch.Type == EpochLogType.Histogram)
                        {
                            foreach (var bins in epoch.Histograms)
                            {
                                var existingHistogram = (from h in context.Histograms
                                                         where h.epoch_id == existingEpoch.id && h.timestamp == bins.Key
                                                         select h).FirstOrDefault();

                                // Bins are keyed by epoch id and timestamp. A bin already stored
                                // keeps its old values; only new timestamps are inserted.
                                if (existingHistogram == null)
                                {
                                    context.Histograms.Add(new Histogram()
                                    {
                                        epoch_id = existingEpoch.id,
                                        timestamp = bins.Key,
                                        ListOfBins = bins.Value
                                    });

                                    context.SaveChanges();
                                }
                            }
                        }
                        Log.Message(TAG, string.Format("{0:X} Log nr {1} saved!", item.Serial, epoch.LogId));

                    }

                    // Deploy records add one DeploymentRecord per logger serial and record
                    // timestamp. A repeat of the same pair is ignored.
                    if (item.RecType == RecContent.LOGDEPLOY)
                    {
                        var existingDeployment = (from l in context.DeploymentRecords
                                                  where l.logger == item.Serial && l.timestamp == item.RecTimestamp
                                                  select l).FirstOrDefault();

                        if (existingDeployment == null)
                        {
                            var deployment = new DeploymentRecord()
                            {
                                logger = item.Serial,
                                timestamp = item.RecTimestamp,
                                latitude = item.Location.Latitude,
                                longitude = item.Location.Longitude,
                                battery_voltage = item.BatteryVoltage,
                                battery_remain = item.BatteryRemain,
                                temperature = item.Temperature
                            };

                            context.DeploymentRecords.Add(deployment);
                        }
                    }
                    // This save persists the epoch field updates made above and any new deployment
                    // row.
                    context.SaveChanges();
                    Log.Message(TAG, string.Format("{0:X} saved!", item.Serial));
                }

                return true;
            }
            catch (Exception ex)
            {
                Log.Error(TAG, ex);
                return false;
            }
            finally
            {
                Monitor.Exit(m_DatabaseLock);
            }
        }

        /// <summary>
        /// Each module in the snapshot gets RecClear and then FSClear under its own write lock. An
        /// exception is logged and affects only that module.
        /// </summary>
        public static void ClearComms()
        {
            foreach (PhocusDevice connectedDevice in Device.Manager.ConnectedDevices)
            {
                connectedDevice.DeviceLock.EnterWriteLock();
                try
                {
                    Log.Message(TAG, "Clearing Comms");
                    FSClear fsClear = new FSClear("/");
                    RecClear recClear = new RecClear();
                    connectedDevice.SendCommand(recClear);
                    connectedDevice.SendCommand(fsClear);
                    Log.Message(TAG, "Comms Cleared");
                }
                catch (Exception ex)
                {
                    Log.Error(TAG, ex);
                }
                finally
                {
                    connectedDevice.DeviceLock.ExitWriteLock();
                }
            }
        }

        /// <summary>
        /// Writes the comms settings to the module: display language, UTC offset, commissioning
        /// delay, auto readback, ROP and GPS lock. It then corrects the module clock if the RTC
        /// query says that is needed. It does nothing unless the running flag is set. It returns
        /// false and marks the result failed only when something throws. A rejected CommsConfig
        /// only adds a message.
        /// </summary>
        public static bool ConfigureCommsDevices(PhocusDevice connectedDevice, bool AutoReadback, ref RoutineResult result, int CommissionDelay = 5)
        {
            Log.Message(TAG, "Configuring Comms Device");

            try
            {
                if (m_IsRunningReadback)//If cancelled, move on to the next device.
                {

                    // GetCommsVersion queries the first module in the snapshot, which need not be
                    // connectedDevice, and both CommsConfig commands here are built for that
                    // version.
                    CommsResult cRes = connectedDevice.QueryCommand(new CommsConfig(GetCommsVersion(), "/"));

                    int oldTime = 0;
                    if (cRes.Success)
                    {
                        try
                        {
                            // The first space-separated token of the current commissioning delay
                            // is parsed. A value such as "10 …" gives 10, and a missing key or bad
                            // number leaves 0.
                            oldTime = int.Parse(cRes.ResultData["COMMISSIONING DELAY"].Split(' ')[0]);
                        }
                        catch (Exception)
                        {
                            Log.Message(TAG, "NO COMMISSION");
                        }
                    }

                    CommsConfig cConfig = new CommsConfig(GetCommsVersion(), "/");

                    string defaultCult = CultureInfo.CurrentCulture.EnglishName;

                    // An English UI culture gives language 0 and a German one gives 5. Any other
                    // culture falls back to 0.
                    if (defaultCult.StartsWith("English"))
                        cConfig.lcd_language.Value = 0;
                    else if (defaultCult.StartsWith("German"))
                        cConfig.lcd_language.Value = 5;
                    else
                        cConfig.lcd_language.Value = 0;

                    // The offset is taken at the current moment. UTC+05:30 sends 5 hours and 30
                    // minutes, and UTC-03:30 sends -3 and -30, because both TimeSpan parts carry
                    // the sign.
                    TimeSpan span = TimeZone.CurrentTimeZone.GetUtcOffset(DateTime.Now);


                    cConfig.timezone_hrs.Value = span.Hours;
                    cConfig.timezone_mins.Value = span.Minutes;
                    cConfig.commissioning.Value = CommissionDelay;

                    if (CanAutoReadback()) //if not is previous versions this field does not show
                    {
                        // 3 turns auto readback on and 0 turns it off. ReadBack reads 3 back from
                        // AUTO DOWNLOAD THRESH to decide what to write.
                        if (AutoReadback) //AutoReadbackOn
                        {
                            cConfig.auto_readback.Value = 3;
                        }
                        else
                        {
                            cConfig.auto_readback.Value = 0;
                        }
                    }
                    else
                    {
                        cConfig.Fields.RemoveAt(5);
                    }

                    // The module's own delay wins only when the caller passes the default of 5.
                    // Called with 5 while the module holds 10, the module keeps 10. Called with 7,
                    // the module gets 7. A module delay of 0 or an unreadable one lets the 5
                    // through.
                    if (CommissionDelay == 5 && oldTime != 0)
                        cConfig.commissioning.Value = oldTime;

                    cConfig.rop.Value = false;
                    cConfig.gps_lock.Value = true;
                    if (!CanGPSLock())
                    {
                        // The second RemoveAt(8) acts on the shifted list, so the two calls remove
                        // the fields that were at positions 8 and 9.
                        cConfig.Fields.RemoveAt(8); //gps_lock
                        cConfig.Fields.RemoveAt(8); //gps_sats
                    }

                    if (!connectedDevice.SendCommand(cConfig).Success)
                    {
                        result.AddMessage(Resources.sCommsDevice_Label, Resources.sCommsConfigFailed);
                    }

                    RTC rtc = new RTC("/");

                    connectedDevice.QueryCommand(rtc);
                    // The clock is written only when the module's RTC reports that an update is
                    // required, and it is set to the PC's local time.
                    if (rtc.UpdateRequired)
                    {
                        rtc.DeviceDateTime.Value = DateTime.Now;
                        connectedDevice.SendCommand(rtc);
                    }
                }

                Log.Message(TAG, "Comms Device configuration finished");
                return true;
            }
            catch (Exception ex)
            {
                result.AddMessage(Resources.sCommsDevice_Label, Resources.sCommsConfigFailed);
                result.Success = false;
                Log.Error(TAG, ex);
                return false;
            }
        }

        public static bool CanAutoReadback()
        {
            return true;
        }

        /// <summary>
        /// Sends LI to the modules in snapshot order and returns the version of the first one that
        /// answers without throwing. With no modules, or when every attempt throws, it returns a
        /// copy of 1.4.
        /// </summary>
        public static Version GetCommsVersion()
        {
            foreach (PhocusDevice connectedDevice in Device.Manager.ConnectedDevices)
            {
                try
                {
                    LI li = new LI("/");
                    connectedDevice.SendCommand(li);

                    return li.DeviceVersion;
                }
                catch (Exception ex)
                {
                    Log.Message(TAG, "Getting device version");
                    Log.Error(TAG, ex);
                }
            }
            return (Version)HAS_AUTO_READBACK.Clone();
        }

        /// <summary>
        /// Each module is queried in turn, but each pass overwrites the answer, so the last
        /// module's version decides. With no module connected the answer is true. CanGPSLock and
        /// CanProgramMultipleConfigs follow the same rule.
        /// </summary>
        public static bool CanDisplayModem()
        {
            bool can = true;

            foreach (PhocusDevice connectedDevice in Device.Manager.ConnectedDevices)
            {
                LI li = new LI("/");
                connectedDevice.SendCommand(li);

                can = li.DeviceVersion >= HAS_MODEM;
            }

            return can;

        }

        public static bool CanGPSLock()
        {
            bool can = true;

            foreach (PhocusDevice connectedDevice in Device.Manager.ConnectedDevices)
            {
                LI li = new LI("/");
                connectedDevice.SendCommand(li);

                can = li.DeviceVersion >= HAS_GPSLOCK;
            }

            return can;
        }

        public static bool CanProgramMultipleConfigs()
        {
            bool can = true;

            foreach (PhocusDevice connectedDevice in Device.Manager.ConnectedDevices)
            {
                LI li = new LI("/");
                connectedDevice.SendCommand(li);

                can = li.DeviceVersion >= MULTIPLE_CONFIGS;
            }

            return can;
        }

        /// <summary>
        /// Programs the version 1 configuration into each connected module. It corrects the clock,
        /// resets the configuration, sends epoch, schedule, misc, COR, drive-by and week settings,
        /// and then the comms settings. Rejected commands add messages and the rest go on. It
        /// returns false for a null Config or on the first exception, which skips the remaining
        /// modules.
        /// </summary>
        public static bool ProgramV1(Configuration Config, DrivebyConfiguration DBConfig, bool SurveyMode, ref RoutineResult result, int CommissionDelay = 5)
        {
            foreach (PhocusDevice connectedDevice in Device.Manager.ConnectedDevices)
            {
                // The flag is set so that ConfigureCommsDevices at the end will run. The finally
                // block clears it after each module.
                m_IsRunningReadback = true;
                connectedDevice.DeviceLock.EnterWriteLock();
                CommsResult cRes = new CommsResult();
                try
                {
                    // The early return still passes through finally, which releases the lock and
                    // clears the flag. DBConfig is not checked here, and a null DBConfig surfaces
                    // as an exception caught below.
                    if (Config == null)
                    {
                        result.AddMessage(Resources.sConfig, Resources.sNullConfig);
                        return false;
                    }

                    // Reading these values before any command is sent means a missing value throws
                    // before the module has been reset.
                    var driveByEnabled = DBConfig.enabled.Value;
                    var autodownload = Config.auto_readback.Value;

                    Log.Message(TAG, "Program has started");

                    RTC currentRTC = new RTC("/");
                    connectedDevice.QueryCommand(currentRTC);

                    if (currentRTC.UpdateRequired)
                    {
                        currentRTC.DeviceDateTime.Value = DateTime.Now;
                        connectedDevice.SendCommand(currentRTC);
                    }

                    ConfigReset cReset = new ConfigReset("/");
                    if (!connectedDevice.QueryCommand(cReset).Success)
                    {
                        result.AddMessage(Resources.sReset, Resources.sResetFailed);
                    }


                    // Outside survey mode, the epochs per day equal the number of configured
                    // epochs and the outlier threshold is 17. Survey mode overrides this with one
                    // 2700-second epoch per day and a threshold of 53.
                    ConfigEpoch cEpoch = new ConfigEpoch("/");
                    cEpoch.EpochLength.Value = (int)Config.duration;
                    cEpoch.MaxEpochPerDay.Value = Config.EpochConfigurations.Count;
                    cEpoch.OutlierThreshold.Value = 17;

                    if (SurveyMode)
                    {
                        cEpoch.MaxEpochPerDay.Value = 1;
                        cEpoch.EpochLength.Value = 2700;
                        cEpoch.OutlierThreshold.Value = 53;
                    }



                    ConfigSchedule cs = new ConfigSchedule("/");
                    // Slots are filled in order of start hour, and minutes are ignored for
                    // ordering. Epochs at 14:00, 02:30 and 08:15 land in slots 1, 2 and 3 as
                    // 02:30, 08:15 and 14:00. Slots with no epoch are left unset, and a fourth
                    // epoch is not sent.
                    var epochs = Config.EpochConfigurations.OrderBy(p => p.start_time.Value.Hour);

                    var epoch1 = epochs.ElementAtOrDefault(0);
                    if (epoch1 != null)
                    {
                        cs.Epoch1Hours.Value = epoch1.start_time.Value.Hour;
                        cs.Epoch1Minutes.Value = epoch1.start_time.Value.Minute;
                    }

                    EpochConfiguration epoch2 = null;
                    try
                    {
                        epoch2 = epochs.ElementAtOrDefault(1);
                    }
                    catch
                    {
                        epoch2 = null;
                    }
                    if (epoch2 != null)
                    {
                        cs.Epoch2Hours.Value = epoch2.start_time.Value.Hour;
                        cs.Epoch2Minutes.Value = epoch2.start_time.Value.Minute;
                    }

                    EpochConfiguration epoch3 = null;
                    try
                    {

                        epoch3 = epochs.ElementAtOrDefault(2);
                    }
                    catch
                    {
                        epoch3 = null;
                    }

                    if (epoch3 != null)
                    {
                        cs.Epoch3Hours.Value = epoch3.start_time.Value.Hour;
                        cs.Epoch3Minutes.Value = epoch3.start_time.Value.Minute;
                    }
                    cs.RecordAll.Value = SurveyMode;

                    // The epoch, schedule, misc and COR commands go in the extended command
                    // format. Drive-by and week use the default format.
                    if (!connectedDevice.SendCommand(cEpoch, PhocusCommand.CommandFormat.Extended).Success)
                    {
                        result.AddMessage(Resources.sEpochLabel, Resources.sEpochFailed);
                    }
                    if (!connectedDevice.SendCommand(cs, PhocusCommand.CommandFormat.Extended).Success)
                    {
                        result.AddMessage(Resources.sSchedule, Resources.sScheduleFailed);
                    }

                    CFGMisc misc = new CFGMisc("/");

                    misc.guid.Value = (int)Config.guid;
                    // Colons in the name become H, so "Zone:1" is sent as "ZoneH1".
                    misc.name.Value = Config.name.Replace(':', 'H');
                    misc.enable_recording_after_ep1.Value = true;
                    misc.rol_threshold.Value = 3;
                    if (!connectedDevice.SendCommand(misc, PhocusCommand.CommandFormat.Extended).Success)
                    {
                        result.AddMessage(Resources.sMiscInfo, Resources.sMiscFailed);
                    }



                    CFGCor cor = new CFGCor("/");
                    cor.noise_secs.Value = 10;
                    // The FM frequency is sent only when a broadcast configuration exists.
                    // Otherwise the COR command keeps its defaults apart from the 10-second noise
                    // setting.
                    if (Config.BroadcastConfiguration != null)
                    {
                        cor.fm_freq.Value = (int)Config.BroadcastConfiguration.frequency.Value;
                    }
                    if (!connectedDevice.SendCommand(cor, PhocusCommand.CommandFormat.Extended).Success)
                    {
                        result.AddMessage(Resources.sCfgCor, Resources.sCfgCorFailed);
                    }


                    CFGDriveBy driveBy = new CFGDriveBy("/");
                    driveBy.enable.Value = driveByEnabled;
                    driveBy.start_hour.Value = DBConfig.start_time.Hour;
                    driveBy.start_minute.Value = DBConfig.start_time.Minute;
                    driveBy.end_hour.Value = DBConfig.end_time.Hour;
                    driveBy.end_minute.Value = DBConfig.end_time.Minute;
                    driveBy.tx_interval_secs.Value = (int)DBConfig.interval;

                    if (!connectedDevice.SendCommand(driveBy).Success)
                    {
                        result.AddMessage(Resources.sDriveByLabel, Resources.sDriveByFailed);
                    }

                    CFGWeek week = new CFGWeek("/");
                    week.Day.Value = (int)DBConfig.days;

                    if (!connectedDevice.SendCommand(week).Success)
                    {
                        result.AddMessage(Resources.sDays, Resources.sDaysFailed);
                    }

                    Log.Message(TAG, "Program has finished");

                    // The comms settings come last and use the configuration's auto readback
                    // choice and the caller's commissioning delay.
                    ConfigureCommsDevices(connectedDevice, autodownload, ref result, CommissionDelay);

                  
                }
                catch (Exception ex)
                {
                    // The first exception returns false straight away. After finally has released
                    // this module, the remaining modules are not programmed.
                    Log.Error(TAG, ex);
                    result.AddMessage(Resources.sDevice, ex.Message);
                    return false;
                }
                finally
                {
                    connectedDevice.DeviceLock.ExitWriteLock();
                    m_IsRunningReadback = false;
                }
            }
            return true;
        }

        /// <summary>
        /// Runs ProgramLogger for each listed serial through each connected module in
        /// Active_Newtime mode. Automatic wake is turned off around the batch, and the saved mode
        /// is put back afterwards unless the run was cancelled.
        /// </summary>
        public static bool ProgramLoggers(List<int> Serials, ref RoutineResult result)
        {
            // The flag doubles as the cancel signal here, set again for each module as in
            // ProgramV1. CancelReadback stops the loop between loggers.
            foreach (PhocusDevice connectedDevice in Device.Manager.ConnectedDevices)
            {
                m_IsRunningReadback = true;
                connectedDevice.DeviceLock.EnterWriteLock();

                Mode savedMode = new Mode();
                try
                {
                    // These steps are done once per module rather than per logger: CHG(0), saving
                    // the mode, switching to Active_Newtime and disabling automatic wake.
                    connectedDevice.SendCommand(new CHG(0));
                    connectedDevice.QueryCommand(savedMode);

                    Mode drivebyMode = new Mode(ModeEnum.Active_Newtime);

                    connectedDevice.SendCommand(drivebyMode);

                    connectedDevice.SendCommand(new AutoWake(false));

                    foreach (var item in Serials)
                    {
                        if (!m_IsRunningReadback)
                            break;

                        ProgramLogger(ref result, connectedDevice, item);

                    }
                    connectedDevice.SendCommand(new AutoWake(true));
                }
                catch (Exception ex)
                {
                    Log.Error(TAG, ex);
                    result.AddMessage(Resources.sDevice, ex.Message);
                    result.Success = false;
                }
                finally
                {
                    // A cancelled run leaves the module in Active_Newtime with CHG(0), as
                    // ReadbackDevice does.
                    if (m_IsRunningReadback)
                    {
                        connectedDevice.SendCommand(new CHG(1));
                        connectedDevice.SendCommand(savedMode);
                    }
                    connectedDevice.DeviceLock.ExitWriteLock();
                    m_IsRunningReadback = false;
                }
            }
            // Any message, from any logger on any module, makes the result false, once every
            // module has programmed its loggers.
            return !result.HasMessages;
        }

        /// <summary>
        /// Targets one logger and, if it wakes, sends it the UTC time and the module's
        /// configuration, then keeps it awake. Each failed step adds a message under the serial in
        /// hex. No message means the logger was programmed.
        /// </summary>
        private static void ProgramLogger(ref RoutineResult result, PhocusDevice connectedDevice, int item)
        {
            CommsResult comRes = new CommsResult();
            try
            {
                Target target = new Target(item);
                comRes = connectedDevice.SendCommand(target);


                // The wake result decides whether the logger counts as in range. A failed Target
                // is reported only when the wake succeeds.
                if (connectedDevice.SendCommand(new Wake()).Success)
                {
                    // The RTC and CFGWrite commands are sent even when targeting failed. Their
                    // results are checked afterwards alongside the Target result.
                    RTC rtc = new RTC(RTC.RTCEnum.UTC);
                    CommsResult rtcRes = connectedDevice.SendCommand(rtc);
                    CFGWrite configuationToWrite = new CFGWrite();
                    CommsResult Com = connectedDevice.SendCommand(configuationToWrite);

                    connectedDevice.SendCommand(new StayAwake());

                    if (!comRes.Success)
                        result.AddMessage(item.ToString("X"), Resources.sFailedToTarget);

                    if (!rtcRes.Success)
                        result.AddMessage(item.ToString("X"), Resources.sRTCFailed);

                    if (!Com.Success)
                        result.AddMessage(item.ToString("X"), Resources.sCFGFailed);

                }
                else
                    result.AddMessage(item.ToString("X"), Resources.sLoggerNotInRange);
            }
            catch (Exception ex)
            {
                Log.Error(TAG, ex);
                result.AddMessage(item.ToString("X"), Resources.sLoggerNotInRange);
            }
        }

        /// <summary>
        /// Resets the modem configuration on each connected module and, if that succeeds, sends the
        /// sync, modem, schedule, retry, report and HTTP settings and the four scripts. Failures
        /// are collected as messages. It returns false only on an exception, which skips the
        /// remaining modules.
        /// </summary>
        public static bool ProgramModemConfigV1(BroadcastConfiguration ModemConfig, ref RoutineResult result)
        {
            foreach (PhocusDevice connectedDevice in Device.Manager.ConnectedDevices)
            {
                connectedDevice.DeviceLock.EnterWriteLock();

                var resetCommand = new CFGMDMReset();
                // If the modem reset fails, nothing else is sent to this module. The lock is
                // released in the else branch, or here if the reset throws, since the finally
                // only covers the try.
                bool resetDone;
                try
                {
                    resetDone = connectedDevice.SendCommand(resetCommand).Success;
                }
                catch
                {
                    connectedDevice.DeviceLock.ExitWriteLock();
                    throw;
                }
                if (resetDone)
                {
                    try
                    {
                        // A missing DST value throws here, before anything else is sent. The catch
                        // reports it and returns false.
                        Int32 dst_adjust = ModemConfig.dst_adjust.Value;
                        DateTime dst_date = ModemConfig.dst_date.Value;

                        var syncCommand = new CFGSync();
                        using (var context = DbAdapter.GetNewAdapter())
                        {
                            string domain = "";
                            try
                            {
                                domain = "telemetry.example";
                            }
                            catch
                            {
                                domain = "";
                            }

                            syncCommand.domain.Value = domain;
                            syncCommand.dst_adjust.Value = dst_adjust;
                            // Only the whole hours of the offset are sent, so UTC+05:30 sends 5.
                            syncCommand.offset.Value = TimeZone.CurrentTimeZone.GetUtcOffset(DateTime.Now).Hours;
                            syncCommand.day.Value = dst_date.Day;
                            syncCommand.month.Value = dst_date.Month;
                            // The year is sent as its last two digits: a year ending in 07 gives
                            // 7.
                            syncCommand.year.Value = int.Parse(dst_date.ToString("yy"));

                            var syncResult = connectedDevice.SendCommand(syncCommand);

                            if (!syncResult.Success)
                            {
                                result.AddMessage(Resources.sCFGSync, syncResult.result_line);
                            }
                        }
                        var configCommand = new CFGMDM();
                        configCommand.host_no.Value = ModemConfig.host_phone;
                        configCommand.alarm_no.Value = ModemConfig.alarm_phone;
                        configCommand.roaming_reg_timeout.Value = 60;
                        configCommand.home_reg_timeout.Value = 300;
                        configCommand.comm_no.Value = ModemConfig.commission_number;

                        var scheduleCommand = new CFGMDMSCH();
                        // The stored type number is sent as the single character with that code.
                        scheduleCommand.report_type.Value = ((Char)ModemConfig.type.Value).ToString();
                        scheduleCommand.period.Value = (int)ModemConfig.day_of_broadcast.Value;
                        scheduleCommand.day.Value = ModemConfig.first_transmission.Value.Day;
                        scheduleCommand.month.Value = ModemConfig.first_transmission.Value.Month;
                        scheduleCommand.year.Value = int.Parse(ModemConfig.first_transmission.Value.ToString("yy"));

                        // HTTP and SMS reporting are mutually exclusive: one is on and the other
                        // is off.
                        if (ModemConfig.http_checked.Value)
                        {
                            scheduleCommand.http.Value = true;
                            scheduleCommand.sms.Value = false;
                        }
                        else
                        {
                            scheduleCommand.http.Value = false;
                            scheduleCommand.sms.Value = true;
                        }

                        var retryCommand = new CFGMDMRetry();
                        retryCommand.retries.Value = ModemConfig.retry_attempts.Value;
                        retryCommand.delay_mins.Value = ModemConfig.retry_delay.Value;

                        var reportCommand = new CFGReport();
                        reportCommand.enable.Value = true;
                        reportCommand.hour.Value = ModemConfig.report_time.Hour;
                        reportCommand.minute.Value = ModemConfig.report_time.Minute;
                        reportCommand.period_min.Value = 60;

                        var httpCommand = new CFGHTTP(true, "/");
                        httpCommand.ip_timeout.Value = 60;
                        httpCommand.transaction.Value = 60;
                        httpCommand.response.Value = 60;
                        httpCommand.port.Value = ModemConfig.port.Value;
                        httpCommand.domain.Value = ModemConfig.domain;
                        httpCommand.noise_rate.Value = 1;
                        httpCommand.noise_depth.Value = 12;
                        // An empty or null path is sent as a single space rather than an empty
                        // string.
                        var path = " ";
                        if (ModemConfig.path != null && ModemConfig.path != "")
                        {
                            path = ModemConfig.path;
                        }
                        httpCommand.path.Value = path;

                            
                        // Script slots 1 to 3 take text from the application resources, and slot 4
                        // takes a fixed string.
                        var preRegistorationScript = new ScriptLoad(1, Properties.Resources.Pre_reg);
                        var postRegistrationScript = new ScriptLoad(2, Properties.Resources.Post_reg);
                        var shudownScript = new ScriptLoad(3, Properties.Resources.Shutdown);
                        var temperatureScript = new ScriptLoad(4, "\r\r");

                        // All commands are sent before any result is checked, so one rejection
                        // does not stop the rest. The HTTP reset and HTTP commands have no result
                        // check.
                        var configResult = connectedDevice.SendCommand(configCommand);
                        var scheduleResult = connectedDevice.SendCommand(scheduleCommand);
                        var retryResult = connectedDevice.SendCommand(retryCommand);
                        var reportResult = connectedDevice.SendCommand(reportCommand);
                        connectedDevice.SendCommand(new CFGHTTPReset());
                        connectedDevice.SendCommand(httpCommand);
                        var preResult = connectedDevice.SendCommand(preRegistorationScript);
                        var postResult = connectedDevice.SendCommand(postRegistrationScript);
                        var shudownResult = connectedDevice.SendCommand(shudownScript);
                        var temperatureResult = connectedDevice.SendCommand(temperatureScript);

                        if (!configResult.Success)
                        {
                            result.AddMessage(Resources.sModemConfigFailed, Resources.sConfig + " - " + configResult.result_line);
                        }
                        if (!scheduleResult.Success)
                        {
                            result.AddMessage(Resources.sModemConfigFailed, Resources.sModemSchedule);
                        }
                        if (!retryResult.Success)
                        {
                            result.AddMessage(Resources.sModemConfigFailed, Resources.sRetryConfig);
                        }
                        if (!reportResult.Success)
                        {
                            result.AddMessage(Resources.sModemConfigFailed, Resources.sReport);
                        }
                        if (!preResult.Success)
                        {
                            result.AddMessage(Resources.sModemScriptsFailed, "pre" + preResult.result_line);
                        }
                        if (!postResult.Success)
                        {
                            result.AddMessage(Resources.sModemScriptsFailed, "post" + postResult.result_line);
                        }
                        if (!shudownResult.Success)
                        {
                            result.AddMessage(Resources.sModemScriptsFailed, "shutdown" + shudownResult.result_line);
                        }
                        if (!temperatureResult.Success)
                        {
                            result.AddMessage(Resources.sModemScriptsFailed, "temp" + temperatureResult.result_line);
                        }

                    }
                    catch (Exception ex)
                    {
                        // The catch returns false after finally has released the lock. The
                        // remaining modules are not configured.
                        Log.Message("ModemCFG", ex.Message);
                        result.AddMessage("ModemCFG", ex.Message);
                        result.Success = false;
                        return false;

                    }
                    finally
                    {
                        connectedDevice.DeviceLock.ExitWriteLock();
                    }
                }
                else
                {
                    connectedDevice.DeviceLock.ExitWriteLock();
                }
            }
            return true;
        }

        private static void ResetTime()
        {
        }

        /// <summary>
        /// Asks each module which loggers are in radio range, switching to Active_Newtime for the
        /// Find and restoring the queried mode afterwards. Each successful Find replaces the answer
        /// rather than adding to it, so the last module that succeeds decides the result. The
        /// result is an empty set when none succeed.
        /// </summary>
        public static IEnumerable<int> VisibleLoggers()
        {
            IEnumerable<int> loggers = new HashSet<int>();
            foreach (PhocusDevice connectedDevice in Device.Manager.ConnectedDevices)
            {
                connectedDevice.DeviceLock.EnterWriteLock();
                try
                {
                    Mode savedMode = new Mode();
                    connectedDevice.QueryCommand(savedMode);

                    Mode drivebyMode = new Mode(ModeEnum.Active_Newtime);

                    connectedDevice.SendCommand(drivebyMode);
                    Find find = new Find();
                    if (connectedDevice.QueryCommand(find).Success)
                    {
                        loggers = find.LoggersInRange;
                    }

                    connectedDevice.SendCommand(savedMode);
                }
                catch (Exception ex)
                {
                    Log.Error(TAG, ex);
                }
                finally
                {

                    connectedDevice.DeviceLock.ExitWriteLock();
                }
            }

            return loggers;
        }

        #endregion

        #region Boolean States

        /// <summary>
        /// The flag is also set during ProgramV1, ProgramV2 and ProgramLoggers, so this reads true
        /// while those run as well.
        /// </summary>
        public static bool RunningReadBack
        {
            get
            {
                return m_IsRunningReadback;
            }
        }

        public bool isDeviceConnected
        {
            get
            {
                if (m_ConnectedDevices.Count() > 0)
                    return true;

                return false;
            }
        }

        #endregion

        #region Device Methods

        /// <summary>
        /// Gets all connected devices
        /// </summary>
        public IEnumerable<PhocusDevice> ConnectedDevices
        {
            // A copy is taken under the read lock, so callers iterate an array that does not
            // change when modules attach or detach during a routine.
            get
            {
                locker.EnterReadLock();
                var x = m_ConnectedDevices.ToArray();
                locker.ExitReadLock();
                return x;
            }
        }


        /// <summary>
        /// Start listening for new devices
        /// </summary>
        public void Start()
        {
            // Registers the modules that are already plugged in. Later attach and remove events
            // reach the set only after RegisterForDeviceChange.
            ScanForConnectedDevices();
        }

        private void ScanForConnectedDevices()
        {
            // Each module found by vendor and product id is wrapped in a PhocusDevice and added on
            // its own task. LoggerConnected is posted after the lock is released, even when the
            // serial was already present and the add was skipped.
            IEnumerable<DeviceEventArgs> connectedDevices = CommsAdaptor.FindCommsModules(USBVendorId, USBProductId);
            foreach (var commsModule in connectedDevices)
            {
                CommsModule m = new CommsModule(commsModule.CommsPort, commsModule.DeviceSerial);
                PhocusDevice device = new PhocusDevice(m);

                new Task(() =>
               {
                   locker.EnterWriteLock();

                   if (m_ConnectedDevices.All(l => l.DeviceSerial != device.DeviceSerial))
                       m_ConnectedDevices.Add(device);

                   locker.ExitWriteLock();
                   Messaging.Mediator.PostMessage<ConnectionArgs>(MessageKeys.LoggerConnected, new ConnectionArgs(device));
               }).Start();
            }
        }


        /// <summary>
        /// Adds device finding call back
        /// </summary>
        public bool RegisterForDeviceChange(IntPtr hRecipent)
        {

            // The handlers are attached before the adaptor registration, so no event arriving once
            // registration completes is missed. Each call adds another subscription, and
            // ClearDeviceHandlers removes one.
            CommsAdaptor.USBDeviceAttached += m_ConnectedDevice_Connected;
            CommsAdaptor.USBDeviceRemoved += m_ConnectedDevice_Disconnected;
            return CommsAdaptor.RegisterForDeviceChange(hRecipent);
        }

        public void ClearDeviceHandlers()
        {
            CommsAdaptor.USBDeviceAttached -= m_ConnectedDevice_Connected;
            CommsAdaptor.USBDeviceRemoved -= m_ConnectedDevice_Disconnected;
            CommsAdaptor.ClearUSBHandlers();
        }

        /// <summary>
        /// Stop comms observer
        /// </summary>
        /// <param name="stopDevices">device state</param>
        public void Stop(bool stopDevices)
        {
            // With false this does nothing. With true a background task closes and removes every
            // registered module under the write lock and posts LoggerDisconnected for each. The
            // method returns before that work is done.
            if (stopDevices)
            {
                new Task(() =>
               {
                   locker.EnterWriteLock();
                   foreach (var device in m_ConnectedDevices.ToArray())
                   {
                       RemoveDevice(device);
                   }
                   locker.ExitWriteLock();
               }).Start();
            }
        }

        public void RegisterWindowsMessagesHandler(IntPtr hwnd, Int32 msg, IntPtr wParam, IntPtr lParam)
        {
            CommsAdaptor.RegisterWindowsMessagesHandler(hwnd, msg, wParam, lParam);
        }

        /// <summary>
        /// The COM port is looked up from the event's serial. A module with no port found is
        /// ignored. LoggerConnected is posted while the write lock is still held, which is why
        /// locker allows recursion.
        /// </summary>
        private void m_ConnectedDevice_Connected(object sender, DeviceEventArgs e)
        {
            new Task(() =>
           {
               var comPort = CommsAdaptor.FindComPortBySerial(USBVendorId, USBProductId, e.DeviceSerial);

               if (!string.IsNullOrWhiteSpace(comPort))
               {
                   CommsModule m = new CommsModule(comPort, e.DeviceSerial);
                   PhocusDevice device = new PhocusDevice(m);
                   locker.EnterWriteLock();

                   if (m_ConnectedDevices.All(l => l.DeviceSerial != device.DeviceSerial))
                       m_ConnectedDevices.Add(device);

                   Messaging.Mediator.PostMessage<ConnectionArgs>(MessageKeys.LoggerConnected, new ConnectionArgs(device));
                   locker.ExitWriteLock();
               }

           }).Start();
        }

        private void m_ConnectedDevice_Disconnected(object sender, DeviceEventArgs e)
        {
            new Task(() =>
           {
               locker.EnterWriteLock();

               // The module with the event's serial is removed.
               var deviceToRemove = m_ConnectedDevices.FirstOrDefault(d => d.DeviceSerial == e.DeviceSerial);

               RemoveDevice(deviceToRemove);

               locker.ExitWriteLock();
           }).Start();
        }


        /// <summary>
        /// The caller must hold locker's write lock. A null module is ignored, so a remove event
        /// for an unknown serial changes nothing.
        /// </summary>
        private void RemoveDevice(PhocusDevice deviceToRemove)
        {
            if (deviceToRemove != null)
            {

                deviceToRemove.CloseConnection();
                m_ConnectedDevices.Remove(deviceToRemove);
                Messaging.Mediator.PostMessage<ConnectionArgs>(MessageKeys.LoggerDisconnected, new ConnectionArgs(deviceToRemove));
            }
        }

        #endregion

        /// <summary>
        /// Builds a Configuration from the first connected module's configuration queries, or
        /// returns null with none connected. Duration and threshold come from survey mode rather
        /// than from the module: survey mode gives 2700 s and 26, otherwise 900 s and 8. The
        /// drive-by interval is fixed at 5. Only the frequency parse has its own fallback.
        /// </summary>
        public static Configuration ReadDeviceConfig()
        {
            foreach (PhocusDevice connectedDevice in Device.Manager.ConnectedDevices)
            {
                Configuration config = new Configuration();

                CommsResult generalConfig = connectedDevice.QueryCommand(new ConfigCommand("/"));
                CommsResult modemConfig = connectedDevice.QueryCommand(new CFGMDM("/"));
                CommsResult commsConfig = connectedDevice.QueryCommand(new CommsConfig("/"));
                CommsResult scheduleConfig = connectedDevice.QueryCommand(new ConfigSchedule("/"));
                CommsResult corConfig = connectedDevice.QueryCommand(new CFGCor("/"));

                config.name = generalConfig.ResultData["NAME"];
                config.auto_readback = commsConfig.ResultData["AUTO DOWNLOAD THRESH"] == "3";
                config.survey_mode = scheduleConfig.ResultData["FLAGS"].Contains("RUN_ALL");
                config.duration = config.survey_mode.Value ? 2700L : 900L;
                config.max_seconds_histogram = long.Parse(generalConfig.ResultData["MAX SECS/HIST"]);
                config.threshold = config.survey_mode.Value ? 26 : 8;

                // The three epochs take their thresholds from TH2, TH3 and TH4 in that order.
                config.EpochConfigurations.Add(new EpochConfiguration() { start_time = DateTime.Parse(generalConfig.ResultData["EPOCH 1"]), Threshold = int.Parse(generalConfig.ResultData["TH2"]) });
                config.EpochConfigurations.Add(new EpochConfiguration() { start_time = DateTime.Parse(generalConfig.ResultData["EPOCH 2"]), Threshold = int.Parse(generalConfig.ResultData["TH3"]) });
                config.EpochConfigurations.Add(new EpochConfiguration() { start_time = DateTime.Parse(generalConfig.ResultData["EPOCH 3"]), Threshold = int.Parse(generalConfig.ResultData["TH4"]) });

                config.TH2 = int.Parse(generalConfig.ResultData["TH2"]);
                config.TH3 = int.Parse(generalConfig.ResultData["TH3"]);
                config.TH4 = int.Parse(generalConfig.ResultData["TH4"]);

                config.DrivebyConfiguration = new DrivebyConfiguration();
                config.DrivebyConfiguration.enabled = scheduleConfig.ResultData["FLAGS"].Contains("DRIVEBY");
                if (config.DrivebyConfiguration.enabled.Value)
                {
                    config.DrivebyConfiguration.start_time = DateTime.Parse(generalConfig.ResultData["DRIVE-BY START"]);
                    config.DrivebyConfiguration.end_time = DateTime.Parse(generalConfig.ResultData["DRIVE-BY END"]);
                    config.DrivebyConfiguration.interval = 5;

                    // The first token is read as hex, turned into a binary string and read back as
                    // binary. "7F" gives 127, then "1111111", then 127 again, so the stored mask
                    // equals the hex value.
                    string weekDay = Convert.ToString(Convert.ToInt32(generalConfig.ResultData["DRIVE-BY DAYS"].Split(' ').First(), 16), 2);
                    config.DrivebyConfiguration.days = Convert.ToInt32(weekDay, 2);
                }
                else
                {
                    config.DrivebyConfiguration = null;
                }

                config.BroadcastConfiguration = new BroadcastConfiguration();
                config.BroadcastConfiguration.host_phone = modemConfig.ResultData["HOST NUMBER"];
                config.BroadcastConfiguration.commission_number = modemConfig.ResultData["COMM NUMBER"];
                // The first space-separated token is taken, so a value such as "10 …" gives 10.
                config.BroadcastConfiguration.commission_delay = int.Parse(commsConfig.ResultData["COMMISSIONING DELAY"].Split(' ').First());
                // The module sends the start date as dd/MM/yy with slashes, whatever the PC's culture.
                config.BroadcastConfiguration.first_transmission = DateTime.ParseExact(modemConfig.ResultData["TX START DATE"], "dd/MM/yy", CultureInfo.InvariantCulture);
                config.BroadcastConfiguration.http_checked = modemConfig.ResultData["TX FLAGS"].Contains("HTTP");

                try
                {
                    // The text before the first 'x' is trimmed and parsed, so "1020 x…" gives
                    // 1020. Any parse failure stores 0.
                    config.BroadcastConfiguration.frequency = short.Parse(generalConfig.ResultData["FM FREQUENCY"].Split('x').First().Trim());
                }
                catch { config.BroadcastConfiguration.frequency = 0; }

                return config;
            }

            return null;
        }

        /// <summary>
        /// Clears the module configuration once, then programs one full configuration for each
        /// CONFIGS entry in turn. For each entry it selects the product, corrects the clock,
        /// resets, sends epoch, schedule, misc, COR, drive-by and week settings, and then the
        /// comms, modem and script settings. Messages collect in the result. It returns false for a
        /// null Config or on the first exception, which skips the remaining modules.
        /// </summary>
        public static bool ProgramV2(Configuration Config, DrivebyConfiguration DBConfig, bool SurveyMode, ref RoutineResult result, int CommissionDelay = 5)
        {
            foreach (PhocusDevice connectedDevice in Device.Manager.ConnectedDevices)
            {
                m_IsRunningReadback = true;
                connectedDevice.DeviceLock.EnterWriteLock();
                var cRes = new CommsResult();
                try
                {
                    if (Config == null)
                    {
                        result.AddMessage(Resources.sConfig, Resources.sNullConfig);
                        return false;
                    }

                    var driveByEnabled = DBConfig.enabled.Value;
                    var autodownload = Config.auto_readback.Value;

                    Log.Message(TAG, "Program has started");

                    CommsResult Clear = connectedDevice.SendCommand(new CFGClear("/"));
                    if (!Clear.Success)
                    {
                        result.AddMessage("CFG Clear", Clear.result_line);
                    }

                    foreach (KeyValuePair<string, string> item in CONFIGS)
                    {
                        CFGProduct product = new CFGProduct("/");
                        product.Product.Value = item.Value;
                        Clear = connectedDevice.SendCommand(product);
                        if (!Clear.Success)
                        {
                            result.AddMessage("CFG Product", Clear.result_line);
                        }

                        RTC currentRTC = new RTC("/");
                        connectedDevice.QueryCommand(currentRTC);

                        if (currentRTC.UpdateRequired)
                        {
                            currentRTC.DeviceDateTime.Value = DateTime.Now;
                            connectedDevice.SendCommand(currentRTC);
                        }

                        ConfigReset cReset = new ConfigReset("/");
                        Clear = connectedDevice.QueryCommand(cReset);
                        if (!Clear.Success)
                        {
                            result.AddMessage(Resources.sReset, Resources.sResetFailed);
                        }

                        ConfigEpoch cEpoch = new ConfigEpoch("/");
                        cEpoch.EpochLength.Value = (int)Config.duration;
                        // PRE3 and P3M get 3 epochs per day. E3M FM, E3M AM and E3M Temperature
                        // get 1. The hyQ products fall to the default of 0. Survey mode sets the
                        // length to 2700 and the threshold to 53 but keeps 1 or 0 epochs per
                        // product.
                        switch (item.Key)
                        {
                            case "PRE3":
                                cEpoch.MaxEpochPerDay.Value = 3;
                                cEpoch.OutlierThreshold.Value = 17;
                                if (SurveyMode)
                                {
                                    cEpoch.MaxEpochPerDay.Value = 1;
                                    cEpoch.EpochLength.Value = 2700;
                                    cEpoch.OutlierThreshold.Value = 53;
                                }
                                break;
                            case "P3M":
                                cEpoch.MaxEpochPerDay.Value = 3;
                                cEpoch.OutlierThreshold.Value = 17;
                                if (SurveyMode)
                                {
                                    cEpoch.MaxEpochPerDay.Value = 1;
                                    cEpoch.EpochLength.Value = 2700;
                                    cEpoch.OutlierThreshold.Value = 53;
                                }
                                break;
                            case "E3M FM":
                                cEpoch.MaxEpochPerDay.Value = 1;
                                cEpoch.OutlierThreshold.Value = 17;
                                if (SurveyMode)
                                {
                                    cEpoch.MaxEpochPerDay.Value = 1;
                                    cEpoch.EpochLength.Value = 2700;
                                    cEpoch.OutlierThreshold.Value = 53;
                                }
                                break;
                            case "E3M AM":
                                cEpoch.MaxEpochPerDay.Value = 1;
                                cEpoch.OutlierThreshold.Value = 17;
                                if (SurveyMode)
                                {
                                    cEpoch.MaxEpochPerDay.Value = 1;
                                    cEpoch.EpochLength.Value = 2700;
                                    cEpoch.OutlierThreshold.Value = 53;
                                }
                                break;

                            case "E3M Temperature":
                                cEpoch.MaxEpochPerDay.Value = 1;
                                cEpoch.OutlierThreshold.Value = 17;
                                if (SurveyMode)
                                {
                                    cEpoch.MaxEpochPerDay.Value = 1;
                                    cEpoch.EpochLength.Value = 2700;
                                    cEpoch.OutlierThreshold.Value = 53;
                                }
                                break;
                            default:
                                cEpoch.MaxEpochPerDay.Value = 0;
                                cEpoch.OutlierThreshold.Value = 17;
                                if (SurveyMode)
                                {
                                    cEpoch.MaxEpochPerDay.Value = 0;
                                    cEpoch.EpochLength.Value = 2700;
                                    cEpoch.OutlierThreshold.Value = 53;
                                }
                                break;
                        }
                        // Unlike ProgramV1, the thresholds are sent to the module from the
                        // configuration.
                        cEpoch.TH2.Value = Config.TH2;
                        cEpoch.TH3.Value = Config.TH3;
                        cEpoch.TH4.Value = Config.TH4;

                        ConfigSchedule cs = new ConfigSchedule("/");
                        var epochs = Config.EpochConfigurations.OrderBy(p => p.start_time.Value.Hour);

                        var epoch1 = epochs.ElementAtOrDefault(0);
                        if (epoch1 != null)
                        {
                            cs.Epoch1Hours.Value = epoch1.start_time.Value.Hour;
                            cs.Epoch1Minutes.Value = epoch1.start_time.Value.Minute;
                        }

                        EpochConfiguration epoch2 = null;
                        try
                        {
                            epoch2 = epochs.ElementAtOrDefault(1);
                        }
                        catch
                        {
                            epoch2 = null;
                        }
                        if (epoch2 != null)
                        {
                            cs.Epoch2Hours.Value = epoch2.start_time.Value.Hour;
                            cs.Epoch2Minutes.Value = epoch2.start_time.Value.Minute;
                        }

                        EpochConfiguration epoch3 = null;
                        try
                        {

                            epoch3 = epochs.ElementAtOrDefault(2);
                        }
                        catch
                        {
                            epoch3 = null;
                        }

                        if (epoch3 != null)
                        {
                            cs.Epoch3Hours.Value = epoch3.start_time.Value.Hour;
                            cs.Epoch3Minutes.Value = epoch3.start_time.Value.Minute;
                        }
                        cs.RecordAll.Value = SurveyMode;

                        // Here the epoch command goes in the default format, while the schedule,
                        // misc and COR commands use the extended one.
                        Clear = connectedDevice.SendCommand(cEpoch);
                        if (!Clear.Success)
                        {
                            result.AddMessage(Resources.sEpochLabel, Resources.sEpochFailed);
                        }
                        Clear = connectedDevice.SendCommand(cs, PhocusCommand.CommandFormat.Extended);
                        if (!Clear.Success)
                        {
                            result.AddMessage(Resources.sSchedule, Resources.sScheduleFailed);
                        }

                        CFGMisc misc = new CFGMisc("/");
                        misc.guid.Value = (int)Config.guid;
                        misc.name.Value = Config.name.Replace(':', 'H');
                        misc.enable_recording_after_ep1.Value = true;
                        misc.rol_threshold.Value = 3;
                        Clear = connectedDevice.SendCommand(misc, PhocusCommand.CommandFormat.Extended);
                        if (!Clear.Success)
                        {
                            result.AddMessage(Resources.sMiscInfo, Resources.sMiscFailed);
                        }



                        CFGCor cor = new CFGCor("/");
                        // The E3M products use 15 seconds of noise and 10 of radio. PRE3 and P3M
                        // fall to the default of 10 and 10.
                        switch (item.Key)
                        {
                            case "E3M FM":
                                cor.noise_secs.Value = 15;
                                cor.radio_secs.Value = 10;
                                break;
                            case "E3M AM":
                                cor.noise_secs.Value = 15;
                                cor.radio_secs.Value = 10;
                                break;
                            case "E3M FM hyQ":
                                cor.noise_secs.Value = 15;
                                cor.radio_secs.Value = 10;
                                break;
                            case "E3M AM hyQ":
                                cor.noise_secs.Value = 15;
                                cor.radio_secs.Value = 10;
                                break;
                            case "E3M Temperature":
                                cor.noise_secs.Value = 15;
                                cor.radio_secs.Value = 10;
                                break;
                            default:
                                cor.noise_secs.Value = 10;
                                cor.radio_secs.Value = 10;
                                break;
                        }
                        if (Config.BroadcastConfiguration != null)
                        {
                            // P3M always gets frequency 0. Other products get the configured
                            // frequency when a broadcast configuration exists.
                            cor.fm_freq.Value = (int)(item.Key == "P3M" ? 0 : (int)Config.BroadcastConfiguration.frequency.Value);
                        }
                        Clear = connectedDevice.SendCommand(cor, PhocusCommand.CommandFormat.Extended);
                        if (!Clear.Success)
                        {
                            result.AddMessage(Resources.sCfgCor, Resources.sCfgCorFailed);
                        }


                        CFGDriveBy driveBy = new CFGDriveBy("/");
                        driveBy.enable.Value = driveByEnabled;
                        driveBy.start_hour.Value = DBConfig.start_time.Hour;
                        driveBy.start_minute.Value = DBConfig.start_time.Minute;
                        driveBy.end_hour.Value = DBConfig.end_time.Hour;
                        driveBy.end_minute.Value = DBConfig.end_time.Minute;
                        driveBy.tx_interval_secs.Value = (int)DBConfig.interval;

                        Clear = connectedDevice.SendCommand(driveBy);
                        if (!Clear.Success)
                        {
                            result.AddMessage(Resources.sDriveByLabel, Resources.sDriveByFailed);
                        }

                        CFGWeek week = new CFGWeek("/");
                        week.Day.Value = (int)DBConfig.days;

                        Clear = connectedDevice.SendCommand(week);
                        if (!Clear.Success)
                        {
                            result.AddMessage(Resources.sDays, Resources.sDaysFailed);
                        }

                        Log.Message(TAG, "Program has finished");

                        // Comms, modem and script settings are sent again for each product, so
                        // each product's configuration is complete on its own.
                        ConfigureCommsDevices(connectedDevice, autodownload, ref result, CommissionDelay);

                        ProgramModemConfigV2(connectedDevice, Config.BroadcastConfiguration, ref result, item.Key);
                        ProgramScripts(connectedDevice, ref result);
                    }
                }
                catch (Exception ex)
                {
                    Log.Error(TAG, ex);
                    result.AddMessage(Resources.sDevice, ex.Message);
                    return false;
                }
                finally
                {
                    connectedDevice.DeviceLock.ExitWriteLock();
                    m_IsRunningReadback = false;
                }
            }

            return true;
        }
        /// <summary>
        /// Loads the four scripts into slots 1 to 4 and adds a message for each one rejected. An
        /// exception marks the result failed.
        /// </summary>
        private static void ProgramScripts(PhocusDevice connectedDevice, ref RoutineResult result)
        {
            try
            {
                var preRegistorationScript = new ScriptLoad(1, Resources.Pre_reg);
                var postRegistrationScript = new ScriptLoad(2, Resources.Post_reg);
                var shudownScript = new ScriptLoad(3, Resources.Shutdown);
                var temperatureScript = new ScriptLoad(4, "\r\r");

                var preResult = connectedDevice.SendCommand(preRegistorationScript);
                var postResult = connectedDevice.SendCommand(postRegistrationScript);
                var shudownResult = connectedDevice.SendCommand(shudownScript);
                var temperatureResult = connectedDevice.SendCommand(temperatureScript);

                if (!preResult.Success)
                {
                    result.AddMessage(Resources.sModemScriptsFailed, "pre" + preResult.result_line);
                }
                if (!postResult.Success)
                {
                    result.AddMessage(Resources.sModemScriptsFailed, "post" + postResult.result_line);
                }
                if (!shudownResult.Success)
                {
                    result.AddMessage(Resources.sModemScriptsFailed, "shutdown" + shudownResult.result_line);
                }
                if (!temperatureResult.Success)
                {
                    result.AddMessage(Resources.sModemScriptsFailed, "temp" + temperatureResult.result_line);
                }
            }
            catch (Exception ex)
            {
                Log.Message("Scripts", ex.Message);
                result.AddMessage("Scripts", ex.Message);
                result.Success = false;
            }
        }

        /// <summary>
        /// Version 2 counterpart of ProgramModemConfigV1 for one module and one product. It takes
        /// no lock; ProgramV2 holds the module's write lock around it. The scripts are sent
        /// separately by ProgramScripts.
        /// </summary>
        public static bool ProgramModemConfigV2(PhocusDevice connectedDevice, BroadcastConfiguration ModemConfig, ref RoutineResult result, string config)
        {
                var resetCommand = new CFGMDMReset();
                // A failed modem reset sends nothing further and still returns true, without
                // adding a message.
                if (connectedDevice.SendCommand(resetCommand).Success)
                {
                    try
                    {
                        Int32 dst_adjust = ModemConfig.dst_adjust.Value;
                        DateTime dst_date = ModemConfig.dst_date.Value;

                        var syncCommand = new CFGSync();
                        using (var context = DbAdapter.GetNewAdapter())
                        {
                            string domain = "";
                            try
                            {
                                domain = "telemetry.example";
                            }
                            catch
                            {
                                domain = "";
                            }

                            syncCommand.domain.Value = domain;
                            syncCommand.dst_adjust.Value = dst_adjust;
                            syncCommand.offset.Value = TimeZone.CurrentTimeZone.GetUtcOffset(DateTime.Now).Hours;
                            syncCommand.day.Value = dst_date.Day;
                            syncCommand.month.Value = dst_date.Month;
                            syncCommand.year.Value = int.Parse(dst_date.ToString("yy"));

                            var syncResult = connectedDevice.SendCommand(syncCommand);
                            if (!syncResult.Success)
                            {
                                result.AddMessage(Resources.sCFGSync, syncResult.result_line);
                            }
                        }

                        var configCommand = new CFGMDM();
                        configCommand.host_no.Value = ModemConfig.host_phone;
                        configCommand.alarm_no.Value = ModemConfig.alarm_phone;
                        configCommand.roaming_reg_timeout.Value = 60;
                        configCommand.home_reg_timeout.Value = 300;
                        configCommand.comm_no.Value = ModemConfig.commission_number;

                        var scheduleCommand = new CFGMDMSCH();
                        scheduleCommand.report_type.Value = ((Char)ModemConfig.type.Value).ToString();
                        scheduleCommand.period.Value = (int)ModemConfig.day_of_broadcast.Value;
                        scheduleCommand.day.Value = ModemConfig.first_transmission.Value.Day;
                        scheduleCommand.month.Value = ModemConfig.first_transmission.Value.Month;
                        scheduleCommand.year.Value = int.Parse(ModemConfig.first_transmission.Value.ToString("yy"));

                        if (ModemConfig.http_checked.Value)
                        {
                            scheduleCommand.http.Value = true;
                            scheduleCommand.sms.Value = false;
                        }
                        else
                        {
                            scheduleCommand.http.Value = false;
                            scheduleCommand.sms.Value = true;
                        }


                        var retryCommand = new CFGMDMRetry();
                        retryCommand.retries.Value = ModemConfig.retry_attempts.Value;
                        retryCommand.delay_mins.Value = ModemConfig.retry_delay.Value;

                        var reportCommand = new CFGReport();
                        reportCommand.enable.Value = true;
                        // E3M Temperature reports one hour after the configured time, every 120
                        // minutes, so 06:30 becomes 07:30. PRE3 and P3M report at the configured
                        // time every 60 minutes. The other products report at the configured time
                        // every 120 minutes.
                        switch (config)
                        {
                            case "PRE3":
                                reportCommand.hour.Value = ModemConfig.report_time.Hour;
                                reportCommand.minute.Value = ModemConfig.report_time.Minute;
                                reportCommand.period_min.Value = 60;
                                break;
                            case "P3M":
                                reportCommand.hour.Value = ModemConfig.report_time.Hour;
                                reportCommand.minute.Value = ModemConfig.report_time.Minute;
                                reportCommand.period_min.Value = 60;
                                break;
                            case "E3M Temperature":
                                reportCommand.hour.Value = ModemConfig.report_time.Hour + 1;
                                reportCommand.minute.Value = ModemConfig.report_time.Minute;
                                reportCommand.period_min.Value = 120;
                                break;
                            default:
                                reportCommand.hour.Value = ModemConfig.report_time.Hour;
                                reportCommand.minute.Value = ModemConfig.report_time.Minute;
                                reportCommand.period_min.Value = 120;
                                break;
                        }

                        var httpCommand = new CFGHTTP();
                        httpCommand.ip_timeout.Value = 60;
                        httpCommand.transaction.Value = 60;
                        httpCommand.response.Value = 60;
                        httpCommand.port.Value = ModemConfig.port.Value;
                        httpCommand.domain.Value = "telemetry.example";
                        var path = " ";
                        if (ModemConfig.path != null && ModemConfig.path != "")
                        {
                            path = ModemConfig.path;
                        }
                        httpCommand.path.Value = path;
                        // The E3M radio products use rate 2 with noise depth 8 and radio depth 4.
                        // E3M Temperature uses noise rate 1 and depth 12. The default case,
                        // reached by PRE3 and P3M, uses rate 1 and depth 12 for both and replaces
                        // the fixed domain with the configured one.
                        switch (config)
                        {
                            case "E3M FM":
                                httpCommand.noise_rate.Value = 2;
                                httpCommand.noise_depth.Value = 8;
                                httpCommand.radio_rate.Value = 2;
                                httpCommand.radio_depth.Value = 4;
                                break;
                        case "E3M AM":
                            httpCommand.noise_rate.Value = 2;
                            httpCommand.noise_depth.Value = 8;
                            httpCommand.radio_rate.Value = 2;
                            httpCommand.radio_depth.Value = 4;
                            break;
                        case "E3M FM hyQ":
                            httpCommand.noise_rate.Value = 2;
                            httpCommand.noise_depth.Value = 8;
                            httpCommand.radio_rate.Value = 2;
                            httpCommand.radio_depth.Value = 4;
                            break;
                        case "E3M AM hyQ":
                            httpCommand.noise_rate.Value = 2;
                            httpCommand.noise_depth.Value = 8;
                            httpCommand.radio_rate.Value = 2;
                            httpCommand.radio_depth.Value = 4;
                            break;
                        case "E3M Temperature":
                                httpCommand.noise_rate.Value = 1;
                                httpCommand.noise_depth.Value = 12;
                                httpCommand.radio_rate.Value = 2;
                                httpCommand.radio_depth.Value = 4;
                                break;
                            default:
                                httpCommand.noise_rate.Value = 1;
                                httpCommand.noise_depth.Value = 12;
                                httpCommand.radio_rate.Value = 1;
                                httpCommand.radio_depth.Value = 12;
                                httpCommand.domain.Value = ModemConfig.domain;
                                break;
                        }


                        // All modem commands are sent before any result is checked. The HTTP reset
                        // and HTTP commands are not checked.
                        var configResult = connectedDevice.SendCommand(configCommand);
                        var scheduleResult = connectedDevice.SendCommand(scheduleCommand);
                        var retryResult = connectedDevice.SendCommand(retryCommand);
                        var reportResult = connectedDevice.SendCommand(reportCommand);
                        connectedDevice.SendCommand(new CFGHTTPReset());
                        connectedDevice.SendCommand(httpCommand);

                        if (!configResult.Success)
                        {
                            result.AddMessage(Resources.sModemConfigFailed, Resources.sConfig + " - " + configResult.result_line);
                        }
                        if (!scheduleResult.Success)
                        {
                            result.AddMessage(Resources.sModemConfigFailed, Resources.sModemSchedule);
                        }
                        if (!retryResult.Success)
                        {
                            result.AddMessage(Resources.sModemConfigFailed, Resources.sRetryConfig);
                        }
                        if (!reportResult.Success)
                        {
                            result.AddMessage(Resources.sModemConfigFailed, Resources.sReport);
                        }

                    }
                    catch (Exception ex)
                    {
                        Log.Message("ModemCFG", ex.Message);
                        result.AddMessage("ModemCFG", ex.Message);
                        result.Success = false;
                        return false;
                        
                    }
            }
            return true;
        }
        #endregion
    }
}
