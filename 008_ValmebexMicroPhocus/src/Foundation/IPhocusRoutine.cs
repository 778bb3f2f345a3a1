/*
 * Declares what a logger-type routine offers: programming loggers by serial number, with or
 * without a given configuration; downloading and uploading their data over a date range; and two
 * capability queries. Each operation returns success and fills a RoutineResult passed by
 * reference.
 */
using System;
using System.Collections.Generic;
using Valmebex.Data;
using Valmebex.MicroPhocus.MicroPhocusDatabase;

namespace Valmebex.MicroPhocus.Foundation
{


    /// <summary>
    /// A common interface used for objects that represent logger types.
    /// </summary>
    public interface IPhocusRoutine
    {
        Boolean Program(List<int> LoggerSerials, Configuration config, ref RoutineResult result);

        Boolean ProgramLoggers(List<int> LoggerSerials, ref RoutineResult result);

        Boolean DownloadLoggers(String Username, String Password, List<int> LoggerSerials, DateTime From, DateTime To, ref RoutineResult result);

        Boolean UploadLoggers(String Username, String Password, List<int> LoggerSerials, ref RoutineResult result, String DMA, DateTime From, DateTime To);

        Boolean CanAuto();

        Boolean DisplayModem();
    }
}
