/*
 * Implements the routine interface against a remote service. Program uploads a converted
 * configuration for each serial through a WCF client. DownloadLoggers fetches logger data through
 * ServiceHelper and merges it into the local database, and UploadLoggers reads local loggers and
 * sends them to the service. Each of these logs in first, and each asynchronous ServiceHelper call
 * runs on the thread pool and is blocked on through Task.Result. Outcomes are reported mostly as
 * messages added to the RoutineResult; ProgramLoggers and CanAuto always return false.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Valmebex.Data;
using Valmebex.MicroPhocus.Properties;
using Valmebex.MicroPhocus.PhocusServiceClient;
using Valmebex.MicroPhocus.MicroPhocusDatabase;
using Valmebex.Utilities;
using SyvoVia.Models;
using System.Threading.Tasks;
using System.ServiceModel;
using Valmebex.MicroPhocus.Foundation.TransferModels;

namespace Valmebex.MicroPhocus.Foundation
{
    // Valmebex.Logger (the delta-series library) would hide the database entity.
    using Logger = Valmebex.MicroPhocus.MicroPhocusDatabase.Logger;

  public class RemoteRoutine : IPhocusRoutine
  {
    /// <inheritdoc />
    bool IPhocusRoutine.Program(List<int> LoggerSerials, Configuration config, ref RoutineResult result)
    {
      var success = true;
      using (var c = new Phocus3LoggerClient())
      {
        // Proxy settings must be applied before the first call on the client, because the binding
        // is read when the channel opens.
        CheckProxySettings(c);
        using (MicroPhocusEntities entities = DbAdapter.GetNewAdapter())
        {
          Guid id = new Guid();
          // A null or empty serial list contacts nothing and returns true.
          if (LoggerSerials != null && LoggerSerials.Count > 0)
          {
            int valid = 0;
            try
            {
                id = c.GetUserID(Settings.Default.RemoteUsername, Settings.Default.RemotePassword, out valid);
            }
            catch
            {
                result.AddMessage(Resources.sService, Resources.sServiceConnectionFailed);
            }
            // A negative value from GetUserID means the service refused the credentials.
            if (valid > -1)
            {
              try
              {
                // The configuration is converted once and sent to every serial. An exception from
                // the conversion or from any UploadConfig call lands in the catch below, so the
                // remaining serials are not tried.
                var conf = ServiceHelper.Convert(config, id);

                // Each logger gets the converted configuration through the service; a refused
                // upload is reported for that serial and fails the programming.
                foreach (var Serial in LoggerSerials)
                {
                  if (!c.UploadConfig(Serial, conf))
                  {
                    result.AddMessage(Serial.ToString(), Resources.sConfigFailed);
                    success = false;
                  }
                }
              }
              catch (Exception ex)
              {
                Log.Error("CASTING CONFIG", ex);
                result.AddMessage(config.name, Resources.sConfigFailed);
                success = false;
              }
            }
            else
            {
              result.AddMessage(Resources.sLogIn, Resources.sFailedLogin);
              success = false;
            }
          }
        }
      }
      // False when the login or an upload is refused or the config conversion throws.
      return success;
    }

    /// <inheritdoc />
    bool IPhocusRoutine.ProgramLoggers(List<int> LoggerSerials, ref RoutineResult result)
    {
      return false;
    }

    /// <inheritdoc />
    bool IPhocusRoutine.DownloadLoggers(string Username, string Password, List<int> LoggerSerials, DateTime From, DateTime To, ref RoutineResult result)
    {
        AuthModel auth = new AuthModel();
        var valid = 0;
        try
        {
            // Task.Run followed by Result blocks this thread until the call completes; a failure
            // comes back wrapped in an AggregateException and is caught by the general catch.
            var task = Task.Run(async () =>
            {
                return await ServiceHelper.CheckUsername(Username, Password).ConfigureAwait(false);
            });
            auth = task.Result;
            // A response without a User means the login was refused, so valid becomes -2 and only
            // the failed-login message is added.
            if (auth.User == null)
            {
                valid = -2;
            }
        }
        catch (Exception e)
        {
            Log.Error("SERVICE", e);
            result.AddMessage(Resources.sService, Resources.sServiceConnectionFailed);
        }

        if (valid > -1)
        {
            List<Logger> loggersdata = new List<Logger>();
            // Named serials are downloaded one at a time, and a failure is reported for that
            // serial and skipped. An empty list instead fetches every logger that has data between
            // From and To.
            if (LoggerSerials.Count > 0)
            {
                foreach (var item in LoggerSerials)
                {
                    try
                    {
                        var task = Task.Run(async () =>
                        {
                            return await ServiceHelper.DownloadLogger(auth, item, From, To).ConfigureAwait(false);
                        });
                        var logger = task.Result;
                        loggersdata.Add(ServiceHelper.Convert(logger));
                    }
                    catch (Exception ex)
                    {
                        Log.Error("SERVICE", ex);
                        result.AddMessage(item.ToString(), Resources.sDownloadFailed);
                    }
                }
            }
            else
            {
                try
                {
                    var task = Task.Run(async () =>
                    {
                        return await ServiceHelper.DownloadLoggersBetweenDates(auth, From, To).ConfigureAwait(false);
                    });
                    var logger1 = task.Result;
                    if (logger1.Count() > 0)
                    {
                        foreach (var item in logger1)
                        {
                            // Loggers without a site name are labelled by their serial in
                            // hexadecimal, so serial 255 is shown as "FF".
                            if (item.SiteName == null)
                                item.SiteName = item.Serial.Value.ToString("X");
                            // Loggers that return no epochs for the dates are reported as having
                            // no data and are not stored.
                            if (item.Epochs.Count() > 0)
                            {
                                try
                                {
                                    loggersdata.Add(ServiceHelper.Convert(item));
                                }
                                catch
                                {
                                    result.AddMessage(item.SiteName, Resources.sDownloadFailed);
                                }
                            }
                            else
                            {
                                result.AddMessage(item.SiteName, Resources.sNoDataForDates);
                            }
                        }
                    }
                    else
                    {
                        result.AddMessage(Resources.sDownload, Resources.sNoDataForDates);
                    }
                }
                catch (Exception ex)
                {
                    Log.Error("SERVICE", ex);
                    result.AddMessage(Resources.sService, Resources.sDownloadFailed);
                }
            }
            // add to the local db, add all if empty, otherwise add what is missing
            foreach (var item in loggersdata)
            {
                using (MicroPhocusEntities _db = DbAdapter.GetNewAdapter())
                {
                    var localLogger = _db.Loggers.Where(l => l.serial == item.serial).FirstOrDefault();

                    // A serial unknown locally is added whole, together with the epochs and
                    // records it carries.
                    if (localLogger == null) // no logger local
                    {
                        _db.Loggers.Add(item);
                    }
                    else // local logger
                    {
                        foreach (var epoch in item.Epoches)
                        {
                            // An epoch counts as already stored when the serial and start time
                            // match. New epochs are attached whole, and existing epochs receive
                            // only those histograms whose timestamp is not stored yet.
                            var exists = _db.Epoches.Where(e => e.logger_serial == item.serial && e.start_date_time == epoch.start_date_time).FirstOrDefault();
                            if (exists == null)
                            {
                                localLogger.Epoches.Add(epoch);
                            }
                            else
                            {
                                foreach (var h in epoch.Histograms)
                                {
                                    if (_db.Histograms.Where(x => x.epoch_id == exists.id && x.timestamp == h.timestamp).FirstOrDefault() == null)
                                        exists.Histograms.Add(h);
                                }
                            }
                        }
                        foreach (var deploy in item.DeploymentRecords)
                        {
                            // Deployment records are matched by timestamp against the local
                            // logger's records, and each new one is pointed at the local serial
                            // before it is added.
                            if (localLogger.DeploymentRecords.Where(d => d.timestamp == deploy.timestamp).FirstOrDefault() == null)
                            {
                                deploy.logger = localLogger.serial;
                                _db.DeploymentRecords.Add(deploy);
                            }
                        }
                    }
                    try
                    {
                        _db.SaveChanges();
                        result.AddMessage(item.SerialTitle, Resources.sDownloadSuccess);
                    }
                    catch (Exception ex)
                    {
                        Log.Error("save", ex);
                        result.AddMessage(item.SerialTitle, Resources.sDatabaseSaveFailed);
                    }
                }
            }
        }
        else
        {
            result.AddMessage(Resources.sLogIn, Resources.sFailedLogin);
        }
        // True is returned even when the login or some downloads fail; the outcome is carried only
        // in the result messages.
        return true;
    }

    /// <inheritdoc />
    bool IPhocusRoutine.UploadLoggers(string Username, string Password, List<int> LoggerSerials, ref RoutineResult result, string DMA, DateTime From, DateTime To)
    {
        AuthModel auth = new AuthModel();
        var valid = 0;
        try
        {
            // The task from CheckUsername is returned directly, and Task.Run unwraps it, so Result
            // yields the AuthModel itself.
            var task = Task.Run(() =>
            {
                return ServiceHelper.CheckUsername(Username, Password);
            });
            auth = task.Result;
            if(auth.User == null)
            {
                valid = -2;
            }
        }
        catch (Exception e)
        {
            valid = -3;
            Log.Error("SERVICE", e);
            result.AddMessage(Resources.sService, Resources.sServiceConnectionFailed);
            // When the service cannot be reached, the method ends at once with false after
            // reporting the connection failure.
            return false;
        }
        if (valid > -1)
        {
            using (MicroPhocusEntities _db = DbAdapter.GetNewAdapter())
            {
                List<Logger> loggersdata = new List<Logger>();
                // An empty serial list leaves loggersdata empty, which leads to the no-loggers
                // message and false.
                if (LoggerSerials.Count > 0)
                {
                    foreach (var item in LoggerSerials)
                    {
                        // Entries stay aligned with LoggerSerials by index. Find returns null for
                        // a serial not stored locally, and the catch below then reports that entry
                        // by its hexadecimal serial.
                        loggersdata.Add(_db.Loggers.Find(item));
                    }
                }
                LoggerDataTransfer[] sendLoggers = new LoggerDataTransfer[loggersdata.Count()];
                if (loggersdata.Count() > 0)
                {
                    for (var i = 0; i < loggersdata.Count(); i++)
                    {
                        try
                        {
                            // This assumes the logged-in user has a Selected account, whose Id is
                            // sent with each logger.
                            sendLoggers[i] = ServiceHelper.Convert(loggersdata[i], auth.User.Selected.Id, DMA, From, To);
                        }
                        catch (Exception ex)
                        {
                            Log.Error("CASTING", ex);
                            result.AddMessage(loggersdata[i] != null ? loggersdata[i].SerialTitle : LoggerSerials[i].ToString("X"), Resources.sUploadFailed);
                        }
                    }
                    try
                    {
                        // Failed conversions are removed first, then loggers with no epochs in the
                        // range. If nothing is left, nothing is uploaded and the method returns
                        // false.
                        sendLoggers = sendLoggers.Where(l => l != null).ToArray();
                        sendLoggers = sendLoggers.Where(l => l.Epochs.Any()).ToArray();
                        if(sendLoggers.Count() == 0)
                        {
                            result.AddMessage(Resources.sUploadFailed, Resources.sNoDataForDates);
                            return false;
                        }
                        foreach (var item in sendLoggers)
                        {
                            if (item != null)
                            {
                                try
                                {
                                    var task = Task.Run(async () =>
                                    {
                                        return await ServiceHelper.Upload(auth, item).ConfigureAwait(false);
                                    });
                                    var resultMessage = task.Result;
                                    // A non-blank reply from the service counts as success and is
                                    // also shown as details; a blank reply counts as failure.
                                    // Per-logger failures never change the return value.
                                    if (!string.IsNullOrWhiteSpace(resultMessage))
                                    {
                                        result.AddMessage(item.SiteName, Resources.sUploadSuccess);
                                        result.AddMessage(Resources.sDetails, resultMessage);
                                    }
                                    else
                                    {
                                        result.AddMessage(item.SiteName, Resources.sUploadFailed);
                                    }
                                    
                                }
                                catch (Exception ex)
                                {
                                    Log.Error("SERVICE", ex);
                                    result.AddMessage(item.SiteName, Resources.sUploadFailed + "-" + Resources.sCheckLog);
                                }
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        Log.Error("SERVICE", ex);
                        result.AddMessage(Resources.sService, Resources.sUploadFailed + " - " + Resources.sCheckLog);
                        return false;
                    }
                }
                else
                {
                    result.AddMessage(Resources.sUploadFailed, Resources.sNoLoggers);
                    return false;
                }
            }
        }
        else if (valid != -3)
        {
            result.AddMessage(Resources.sLogIn, Resources.sFailedLogin);
            return false;
        }
        // True means uploading was attempted, even if every individual upload failed.
        return true;
    }

    /// <inheritdoc />
    bool IPhocusRoutine.CanAuto()
    {
        return false;
    }

    /// <inheritdoc />
    bool IPhocusRoutine.DisplayModem()
    {
        return Application.Device.CanDisplayModem();
    }

    /// <summary>
    /// When automatic proxy detection is off, replaces the binding's proxy with the configured
    /// domain and port joined by a colon. A failure here, such as a binding that is not a
    /// BasicHttpBinding or an address that cannot be parsed, is logged with the domain and port and
    /// is not rethrown, so the service call still goes ahead.
    /// </summary>
    private static void CheckProxySettings(Phocus3LoggerClient client)
    {
      try
      {
        if (!Settings.Default.ProxyAuto)
        {
          var binding = client.Endpoint.Binding as BasicHttpBinding;
          binding.UseDefaultWebProxy = false;
          binding.ProxyAddress = new Uri(string.Format("{0}:{1}", Settings.Default.ProxyDomain, Settings.Default.ProxyPort));
        }
      }
      catch (Exception ex)
      {
        Log.Message("ProxySettings - Domain ", Settings.Default.ProxyDomain);
        Log.Message("ProxySettings - Port ", Settings.Default.ProxyPort);
        Log.Error("client Settings", ex);
      }
    }
  }
}
