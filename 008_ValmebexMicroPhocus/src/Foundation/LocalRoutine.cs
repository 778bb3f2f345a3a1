/*
 * Implements the routine interface for a locally attached device by forwarding programming and
 * capability queries to Application.Device; download and upload are not supported here and return
 * false. Program first settles the broadcast block, using either the configured one or a filler.
 * It then takes the V1 path, which programs the configuration and the modem in separate calls, or
 * the V2 path, which sends everything in one call. Program never reads LoggerSerials.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Valmebex.Data;
using Valmebex.MicroPhocus.MicroPhocusDatabase;

namespace Valmebex.MicroPhocus.Foundation
{
  public class LocalRoutine : IPhocusRoutine
  {
    /// <inheritdoc />
    bool IPhocusRoutine.Program(List<int> LoggerSerials, Configuration config, ref RoutineResult result)
    {
      var driveby = config.DrivebyConfiguration;
      var broadcast = config.BroadcastConfiguration;

      bool programModem = false;
      // Five is the commission delay when no broadcast is configured; the filler's own
      // commission_delay of 2 is never copied into this variable, so the device still receives 5.
      int commissionDelay = 5;

      //modem stuff 
      if (broadcast != null)
      {
        programModem = true;
        // With a real broadcast block, its commission_delay is passed to the device instead of the
        // default 5.
        commissionDelay = broadcast.commission_delay.Value;
      }
      else
      {
        // Gives the config a filler broadcast block so it is never null, but programModem stays false so
        // it is never programmed into a modem.
        broadcast = new BroadcastConfiguration()
        {
          host_phone = "0",
          alarm_phone = "0",
          commission_delay = 2,
          commission_number = "0",
          day_of_broadcast = 1,
          dst_adjust = 0,
          dst_date = DateTime.Now.AddYears(1),
          first_transmission = DateTime.Now,
          transmission_length = 1,
          type = 80,//16*5 = 80 win 7004 pp,
          frequency = 0,
          retry_attempts = 2,
          retry_delay = 60,
          onleak_event = true,
          on_diagnostic_failure_event = true,
          domain = Properties.Settings.Default.TelemetryUrl,
          path = "api/phocus3",
          port = 80,
          http_checked = true,
          report_time = DateTime.Now.Date.Add(new TimeSpan(5,0,0))
        };
        // The filler is written back into config, so the caller's configuration carries a
        // broadcast block afterwards and the V2 path receives it inside config.
        config.BroadcastConfiguration = broadcast;

      }

      if (!Application.Device.CanProgramMultipleConfigs())
      {
        // The third argument is true only when config.name contains an upper-case "E", since
        // Contains is case-sensitive; a null name would throw here.
        var success = Application.Device.ProgramV1(config, driveby, config.name.Contains("E"), ref result, commissionDelay);
        // The modem result is combined with the programming result, so both steps must succeed.
        if (programModem)
          success = Application.Device.ProgramModemConfigV1(broadcast, ref result) && success;
        return success;
      }
      else
      {
        // V2 makes no separate modem call, so whatever broadcast block sits in config, real or
        // filler, reaches the device only through this call.
        return Application.Device.ProgramV2(config, driveby, config.name.Contains("E"), ref result, commissionDelay);
      }
    }

    /// <inheritdoc />
    bool IPhocusRoutine.ProgramLoggers(List<int> LoggerSerials, ref RoutineResult result)
    {
      return Application.Device.ProgramLoggers(LoggerSerials, ref result);
    }

    /// <inheritdoc />
    bool IPhocusRoutine.DownloadLoggers(string Username, string Password, List<int> LoggerSerials, DateTime From, DateTime To, ref RoutineResult result)
    {
      return false;
    }

    /// <inheritdoc />
    bool IPhocusRoutine.UploadLoggers(string Username, string Password, List<int> LoggerSerials, ref RoutineResult result, string DMA, DateTime From, DateTime To)
    {
      return false;
    }

    /// <inheritdoc />
    bool IPhocusRoutine.CanAuto()
    {
      return Application.Device.CanAutoReadback();
    }
    /// <inheritdoc />
    bool IPhocusRoutine.DisplayModem()
    {
      return Application.Device.CanDisplayModem();
    }
  }
}
