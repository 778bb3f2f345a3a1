/*
 * Converts logger data between the transfer models exchanged with the remote host service and the
 * local database entities, and wraps the HTTP and Firebase calls that authenticate, upload and
 * download that data. Downloaded data passes through the transfer-to-entity Convert overloads,
 * which nest logger, epochs, histograms and deployments, and write each epoch's sound bytes to a
 * .wav file under the audio path. Uploads go the other way: a logger's epochs and deployments are
 * filtered by date and its sound files are read back into bytes. Private async methods post JSON
 * to service URLs read from application settings on each access. Public wrappers add retries,
 * logging and toast messages posted through the mediator, and turn failures into null, empty or
 * default results.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Security;
using System.Security.Authentication;
using System.Text;
using System.Threading.Tasks;
using GeneralSettings;
using Newtonsoft.Json;
using Valmebex.MicroPhocus.Application;
using Valmebex.MicroPhocus.Foundation.TransferModels;
using Valmebex.MicroPhocus.MicroPhocusDatabase;
using Valmebex.MicroPhocus.Properties;
using Valmebex.MVVM.Messaging;
using Valmebex.Utilities;
using SyvoVia.Models;

namespace Valmebex.MicroPhocus.Foundation
{
    /// <summary>
    ///     Download actions
    /// </summary>
    public static class ServiceHelper
    {
        #region Fields

        /// <summary>
        ///     URL used to get admin data
        /// </summary>
        private static string URL { get { return Settings.Default.DataServiceUrl; } }

        /// <summary>
        ///     URL for getting users for login
        /// </summary>
        private static string AuthURL { get { return Settings.Default.AuthServiceUrl; } }

        /// <summary>
        ///     Url for downloading and uploading
        /// </summary>
        private static string HostUrl { get { return Settings.Default.HostServiceUrl; } }

        /// <summary>
        ///     The date in readable form
        /// </summary>
        private const string DATE_FORMAT = "yyyy-MM-dd HH:mm:ss";

        /// <summary>
        /// Number of attempts, not extra retries: the loops run with i = 0, 1, 2. They pause one
        /// second only after a thrown failure on the first two attempts, so a call that fails every
        /// time sleeps about two seconds in total before the error is logged and shown.
        /// </summary>
        private const int RETRIES = 3;

        #endregion Fields

        #region Methods

        /// <summary>
        ///     Convert the logger download into saveable locally.
        /// </summary>
        /// <param name="LoggerToConvert">LoggerDataTransfer</param>
        public static MicroPhocusDatabase.Logger Convert(LoggerDataTransfer LoggerToConvert)
        {
            // Builds the database logger and fills its child collections through the epoch and
            // deployment overloads, so one call converts the whole downloaded tree. A null Epochs
            // or Deployments list just leaves that collection as the new entity holds it.
            MicroPhocusDatabase.Logger logger = new MicroPhocusDatabase.Logger();
            // Serial must hold a value; .Value on an empty nullable throws
            // InvalidOperationException, and that escapes to the caller before any child data is
            // converted.
            logger.serial = LoggerToConvert.Serial.Value;
            logger.phone = LoggerToConvert.PhoneNumber;
            logger.logger_type = LoggerToConvert.LoggerType;
            
            // Add epochs
            if (LoggerToConvert.Epochs != null)
                foreach (var epoch in LoggerToConvert.Epochs)
                    logger.Epoches.Add(Convert(epoch, logger.SerialTitle));

            // Add deployments
            if (LoggerToConvert.Deployments != null)
                foreach (var deployment in LoggerToConvert.Deployments)
                    logger.DeploymentRecords.Add(Convert(deployment));

            return logger;
        }

        /// <summary>
        /// Convert the epoch download into savable locally
        /// Add the sound file independently so we can manage files in separate directories
        /// </summary>
        /// <param name="EpochToConvert">EpochDataTransfer</param>
        /// <param name="serial">Logger Serial Number</param>
        /// <returns></returns>
        public static Epoch Convert(EpochDataTransfer EpochToConvert, string serial)
        {
            // Maps one downloaded epoch onto a local Epoch. The audio is written to disk during
            // conversion, named after the start time in dd-MM-yy HH-mm-ss form inside the serial's
            // folder. An epoch starting at 14:05:09 gets a name ending 14-05-09.wav, and two
            // epochs with the same start second share one file name.
            Epoch epoch = new Epoch();
            // Text in the form yyyy-MM-ddTHH:mm:ss has its T swapped for a space to match
            // DATE_FORMAT. Anything else, such as fractional seconds or a zone suffix, makes
            // ParseExact throw FormatException, which is outside the try below and reaches the
            // caller.
            epoch.start_date_time = DateTime.ParseExact(EpochToConvert.StartDate.Replace('T', ' '), DATE_FORMAT, null);
            epoch.cnv = EpochToConvert.CNV;
            epoch.lcf = EpochToConvert.LCF;

            // Any exception from here to the end of the block is swallowed. Fields after the
            // failing line keep their defaults and no sound file is saved, yet the histograms
            // below are still converted and the epoch is returned.
            try
            {
                // Coordinates are copied only as a pair, and only when both are present and
                // non-zero. A position at exactly 0 latitude or 0 longitude is therefore treated
                // as no position. The double values are narrowed to float.
                if (    EpochToConvert.Latitude.HasValue &&
                        EpochToConvert.Longitude.HasValue &&
                        EpochToConvert.Latitude != 0 &&
                        EpochToConvert.Longitude != 0)
                {
                    epoch.latitude = (float)EpochToConvert.Latitude.Value;
                    epoch.longitude = (float)EpochToConvert.Longitude.Value;
                }
                
                // A missing battery reading leaves battery_percent_remaining at whatever the new
                // Epoch starts with.
                if (EpochToConvert.RemainingBattery.HasValue)
                    epoch.battery_percent_remaining = (float)EpochToConvert.RemainingBattery.Value;
                epoch.duration = EpochToConvert.Duration;
                epoch.outlier_thresh = EpochToConvert.OutlierThresh;
                epoch.CNT2 = EpochToConvert.CNT2;
                epoch.CNT3 = EpochToConvert.CNT3;
                epoch.CNT4 = EpochToConvert.CNT4;
                epoch.TH2 = EpochToConvert.TH2;
                epoch.TH3 = EpochToConvert.TH3;
                epoch.TH4 = EpochToConvert.TH4;

                // Dump the sound message into the correct directory
                if (EpochToConvert.SoundData != null)
                    epoch.sound_file = SaveAudioFile(EpochToConvert.SoundData, epoch.start_date_time.ToString("dd-MM-yy HH-mm-ss"), serial);
            }
            catch { }
                

            // Add histograms - bandage to fix a bug where the histogram timestamps do not add up
            if (EpochToConvert.Histograms != null)
                foreach (var histogram in EpochToConvert.Histograms)
                {
                    // Only the calendar day is compared. A histogram stamped on a different day
                    // than the epoch start has its timestamp replaced by the full epoch start
                    // time. For example, an epoch starting at 23:50 on day D with a histogram at
                    // 00:10 on day D+1 gets the histogram re-stamped to 23:50 on day D, while
                    // same-day histograms keep their own time. The incoming transfer object is
                    // modified in place.
                    DateTime date = DateTime.ParseExact(histogram.Timestamp.Replace('T', ' '), DATE_FORMAT, null).Date;
                    if (date != epoch.start_date_time.Date)
                        histogram.Timestamp = epoch.start_date_time.ToString(DATE_FORMAT);

                    // Converted after the timestamp adjustment, so the re-stamped value is the one
                    // parsed and stored.
                    epoch.Histograms.Add(Convert(histogram));
                }


            return epoch;
        }

        /// <summary>
        ///     Convert the histogram into something savable locally
        /// </summary>
        /// <param name="HistoToConvert">HistogramDataTransfer</param>
        public static Histogram Convert(HistogramDataTransfer HistoToConvert)
        {
            // Parses the timestamp the same way as the epoch conversion, so the same exact-format
            // rule applies and a mismatch throws to the caller.
            Histogram h = new Histogram();
            h.timestamp = DateTime.ParseExact(HistoToConvert.Timestamp.Replace('T', ' '), DATE_FORMAT, null);

            // Bins are taken only when present; otherwise bins_array keeps the value the new
            // Histogram starts with.
            if (HistoToConvert.Bins != null)
                h.bins_array = HistoToConvert.Bins;

            return h;
        }

        /// <summary>
        ///     Convert the deployment into something savable locally
        /// </summary>
        /// <param name="DeployToConvert">DeploymentDataTransfer</param>
        public static DeploymentRecord Convert(DeploymentDataTransfer DeployToConvert)
        {
            // Copies the deployment fields directly. Only the timestamp is parsed, with the same
            // exact-format requirement as the other download conversions.
            DeploymentRecord deployment = new DeploymentRecord();
            deployment.timestamp= DateTime.ParseExact(DeployToConvert.Timestamp.Replace('T', ' '), DATE_FORMAT, null);
            deployment.battery_remain = DeployToConvert.BatteryRemain;
            deployment.battery_voltage = DeployToConvert.BatteryVoltage;
            deployment.latitude = DeployToConvert.Latitude;
            deployment.longitude = DeployToConvert.Longitude;
            deployment.temperature = DeployToConvert.Temperature;
            return deployment;
        }
        
        /// <summary>
        ///     Convert the phocus logger to a transferable logger
        /// </summary>
        /// <param name="LoggerToConvert">Logger</param>
        /// <param name="UserID">Unique ID</param>
        /// <param name="DMA">DMA for logger</param>
        /// <returns></returns>
        public static LoggerDataTransfer Convert(MicroPhocusDatabase.Logger LoggerToConvert, Guid UserID, string DMA, DateTime from, DateTime to)
        {
            // Builds the upload model for one logger, stamping the user and DMA on it. It keeps
            // only epochs whose start lies between from and to inclusive, and deployments from one
            // day before from up to to.
            LoggerDataTransfer transferLogger = new LoggerDataTransfer();
            transferLogger.Serial= LoggerToConvert.serial;
            transferLogger.Latitude = LoggerToConvert.latitude;
            transferLogger.Longitude = LoggerToConvert.longitude;
            transferLogger.PhoneNumber = LoggerToConvert.phone;
            transferLogger.SiteName = LoggerToConvert.SerialTitle;
            transferLogger.UserID = UserID;
            transferLogger.Dma = DMA;
            transferLogger.LoggerType = LoggerToConvert.logger_type;

            transferLogger.Epochs = new List<EpochDataTransfer>();
            if (LoggerToConvert.Epoches != null && LoggerToConvert.Epoches.Count() > 0)
            {
                // The filtered list is assigned back onto the passed logger, so the caller's
                // entity has lost its out-of-range epochs once this returns. Both bounds are
                // inclusive.
                LoggerToConvert.Epoches = LoggerToConvert.Epoches.Where(l => (l.start_date_time >= from) && (l.start_date_time <= to)).ToList();

                foreach (Epoch epoch in LoggerToConvert.Epoches)
                {
                    // An epoch that fails to convert, for example through an error reading its
                    // sound file, is logged under CASTING and skipped. The upload still carries
                    // the remaining epochs.
                    try
                    {
                        EpochDataTransfer converted = Convert(epoch);
                        // Only Latitude is tested. When it is null, both coordinates are taken
                        // from the logger, replacing any longitude the epoch had.
                        if(converted.Latitude == null)
                        {
                            // Apply logger location if not set
                            converted.Latitude = transferLogger.Latitude;
                            converted.Longitude = transferLogger.Longitude;
                        }

                        transferLogger.Epochs.Add(converted);
                    }
                    catch (Exception e)
                    {
                        Log.Error("CASTING", e);
                    }
                    
                }
            }

            transferLogger.Deployments = new List<DeploymentDataTransfer>();
            // Deployments get one extra day before the window. With from at 00:00 on day D,
            // records from 00:00 on day D-1 onward are included, up to and including to.
            DateTime deploymentfrom = from.AddDays(-1);
            if (LoggerToConvert.DeploymentRecords != null && LoggerToConvert.DeploymentRecords.Count() > 0)
            {
                // As with the epochs, the filtered list replaces the logger's own collection.
                LoggerToConvert.DeploymentRecords = LoggerToConvert.DeploymentRecords.Where(l => (l.timestamp >= deploymentfrom) && (l.timestamp <= to)).ToList();

                foreach (DeploymentRecord record in LoggerToConvert.DeploymentRecords)
                {
                    transferLogger.Deployments.Add(Convert(record));
                }
            }

            return transferLogger;
        }

        /// <summary>
        ///     Convert the epoch into something transferable
        /// </summary>
        /// <param name="EpochToConvert">Epoch</param>
        /// <returns></returns>
        public static EpochDataTransfer Convert(Epoch EpochToConvert)
        {
            // Converts an epoch back to transfer form. Dates are formatted with DATE_FORMAT, which
            // uses a space rather than T, and cnv and lcf are cast to int.
            EpochDataTransfer epochTransfer = new EpochDataTransfer();
            epochTransfer.StartDate = EpochToConvert.start_date_time.ToString(DATE_FORMAT);
            epochTransfer.CNV = (int)EpochToConvert.cnv;
            epochTransfer.LCF = (int)EpochToConvert.lcf;
            epochTransfer.Latitude = EpochToConvert.latitude;
            epochTransfer.Longitude = EpochToConvert.longitude;
            epochTransfer.OutlierThresh = EpochToConvert.outlier_thresh;
            epochTransfer.RemainingBattery = EpochToConvert.battery_percent_remaining;
            epochTransfer.Duration = EpochToConvert.duration;
            epochTransfer.CNT2 = EpochToConvert.CNT2;
            epochTransfer.CNT3 = EpochToConvert.CNT3;
            epochTransfer.CNT4 = EpochToConvert.CNT4;
            epochTransfer.TH2 = EpochToConvert.TH2;
            epochTransfer.TH3 = EpochToConvert.TH3;
            epochTransfer.TH4 = EpochToConvert.TH4;

            // Sound and radio files are read whole into memory only when a path is set and the
            // file exists. A missing file leaves the byte field unset rather than failing the
            // conversion.
            if (EpochToConvert.sound_file != null && File.Exists(EpochToConvert.sound_file))
                epochTransfer.SoundData = File.ReadAllBytes(EpochToConvert.sound_file);



            if (EpochToConvert.radio_sound_file != null && File.Exists(EpochToConvert.radio_sound_file))
                epochTransfer.RadioData = File.ReadAllBytes(EpochToConvert.radio_sound_file);

            // The histogram list is created only when there is at least one histogram. An epoch
            // without histograms sends whatever Histograms value the new transfer object starts
            // with.
            if (EpochToConvert.Histograms != null && EpochToConvert.Histograms.Count() > 0)
            {
                epochTransfer.Histograms = new List<HistogramDataTransfer>();
                foreach (Histogram histogram in EpochToConvert.Histograms)
                {
                    epochTransfer.Histograms.Add(Convert(histogram));
                }
            }

            return epochTransfer;
        }

        /// <summary>
        ///     Convert the histogram into a transferable histogram
        /// </summary>
        /// <param name="HistogramToConvert">Histogram</param>
        /// <returns></returns>
        public static HistogramDataTransfer Convert(Histogram HistogramToConvert)
        {
            HistogramDataTransfer histogram = new HistogramDataTransfer();
            // Formatted with DATE_FORMAT, the same layout the download side parses after replacing
            // the T.
            histogram.Timestamp = HistogramToConvert.timestamp.ToString(DATE_FORMAT);

            if (HistogramToConvert.bins_array != null)
                histogram.Bins = HistogramToConvert.bins_array ;

            return histogram;
        }

        /// <summary>
        ///     Convert the deployment into a transferable deployment
        /// </summary>
        /// <param name="DeployToConvert"></param>
        /// <returns></returns>
        public static DeploymentDataTransfer Convert(DeploymentRecord DeployToConvert)
        {
            DeploymentDataTransfer depTransfer = new DeploymentDataTransfer();
            // Each nullable measurement is copied only when present and is cast to float. Absent
            // values leave the transfer field at its default.
            depTransfer.Timestamp = DeployToConvert.timestamp.ToString(DATE_FORMAT);

            if (DeployToConvert.battery_remain != null)
                depTransfer.BatteryRemain = (float)DeployToConvert.battery_remain;

            if (DeployToConvert.battery_voltage != null)
                depTransfer.BatteryVoltage = (float)DeployToConvert.battery_voltage;

            if (DeployToConvert.latitude != null)
                depTransfer.Latitude = (float)DeployToConvert.latitude;

            if (DeployToConvert.longitude != null)
                depTransfer.Longitude = (float)DeployToConvert.longitude;

            if (DeployToConvert.temperature != null)
                depTransfer.Temperature = (float)DeployToConvert.temperature;

            return depTransfer;
        }


        /// <summary>
        ///     Convert the config into a transferable config
        /// </summary>
        /// <param name="ConfigToConvert"></param>
        /// <returns></returns>
        public static ConfigDataTransfer Convert(Configuration ConfigToConvert, Guid UserID)
        {
            // Flattens a configuration into the transfer form, copying epoch start times and, when
            // present, the broadcast settings.
            ConfigDataTransfer conf = new ConfigDataTransfer();
            conf.Duration = ConfigToConvert.duration;
            conf.Name = ConfigToConvert.name;
            // The byte cast keeps only the low eight bits in the default unchecked context, so a
            // max_seconds_histogram of 300 is sent as 44.
            conf.NoiseSeconds = (byte)ConfigToConvert.max_seconds_histogram;
            // Only true becomes 1; false and null both become 0.
            conf.SurveyMode = (short)(ConfigToConvert.survey_mode == true ? 1 : 0);
            conf.Threshold = (int)ConfigToConvert.threshold;
            conf.UserId = UserID;

            if(ConfigToConvert.EpochConfigurations != null)
            {
                conf.EpochConfigs = new List<EpochConfigDataTransfer>();
                // Each epoch configuration is converted in sequence order. Every start_time must
                // hold a value, or the inner conversion throws out of this method.
                for(int i = 0; i < ConfigToConvert.EpochConfigurations.Count(); i++)
                {
                    conf.EpochConfigs.Add(Convert(ConfigToConvert.EpochConfigurations.ElementAt(i)));
                }
            }

            // With no broadcast configuration, ModemConfig is left unset. The null defaults in the
            // broadcast overload are not reached from this path.
            if (ConfigToConvert.BroadcastConfiguration != null)
                conf.ModemConfig = Convert(ConfigToConvert.BroadcastConfiguration);

            return conf;
        }

        /// <summary>
        ///     Convert the epoch configurations into transferable epoch configurations
        /// </summary>
        /// <param name="EpochConfigToConvert"></param>
        /// <returns></returns>
        public static EpochConfigDataTransfer Convert(EpochConfiguration EpochConfigToConvert)
        {
            EpochConfigDataTransfer epConf = new EpochConfigDataTransfer();
            // .Value throws InvalidOperationException when start_time is null.
            epConf.StartTime = EpochConfigToConvert.start_time.Value;
            return epConf;
        }

        /// <summary>
        ///     Convert the broadcast configuration into a transferable broadcast configuration
        /// </summary>
        /// <param name="BroadcastConfigToConvert"></param>
        /// <returns></returns>
        public static BroadcastConfigDataTransfer Convert(BroadcastConfiguration BroadcastConfigToConvert)
        {
            BroadcastConfigDataTransfer bConfig = new BroadcastConfigDataTransfer();
            // A non-null configuration must have day_of_broadcast, retry_attempts, retry_delay,
            // onleak_event and on_diagnostic_failure_event set, since each is read through .Value.
            // type is cast straight to the enum, so any stored number passes through as is.
            if(BroadcastConfigToConvert != null)
            {
                bConfig.AlarmPhone = BroadcastConfigToConvert.alarm_phone;
                bConfig.FirstTransmission = BroadcastConfigToConvert.first_transmission;
                bConfig.HostPhone = BroadcastConfigToConvert.host_phone;
                bConfig.Period = BroadcastConfigToConvert.day_of_broadcast.Value;
                bConfig.Type = (TransmissionReportEnum)BroadcastConfigToConvert.type;
                bConfig.RetryAttempts = BroadcastConfigToConvert.retry_attempts.Value;
                bConfig.RetryDelay = BroadcastConfigToConvert.retry_delay.Value;
                bConfig.IsLeak = BroadcastConfigToConvert.onleak_event.Value;
                bConfig.DiagnosticFailure = BroadcastConfigToConvert.on_diagnostic_failure_event.Value;
            }
            else
            {
                // A null input yields placeholder settings: single-space phone numbers, a first
                // transmission 24 hours after the local time of the call, no report type, 5 retry
                // attempts with a delay of 60, and both event flags off.
                bConfig.AlarmPhone = " ";
                bConfig.FirstTransmission = DateTime.Now.AddDays(1);
                bConfig.HostPhone = " ";
                bConfig.Period = 0;
                bConfig.Type = TransmissionReportEnum.None;
                bConfig.RetryAttempts = 5;
                bConfig.RetryDelay = 60;
                bConfig.IsLeak = false;
                bConfig.DiagnosticFailure = false;
            }

            return bConfig;
        }

        /// <summary>
        ///     Helper method to save the audio file into a sound directory based on the install location
        /// </summary>
        /// <param name="data"></param>
        /// <param name="filename"></param>
        /// <param name="folderName"></param>
        /// <returns></returns>
        public static string SaveAudioFile(byte[] data, string filename, string folderName)
        {
            // Check for the directory, then create if it doesn't
            string path = Path.Combine(LocationSettings.GetPhocusAudioPath(), folderName);
            // CreateDirectory also creates any missing parent folders. The audio root comes from
            // LocationSettings, and the serial becomes the subfolder.
            if (!Directory.Exists(path))
                Directory.CreateDirectory(path);

            // .wav for backup of an epoch
            string filepath = path + "/" + filename + ".wav";

            // WriteAllBytes replaces an existing file of the same name, so downloading an epoch
            // again overwrites its audio. The returned path is what the epoch stores as
            // sound_file.
            File.WriteAllBytes(filepath, data);
            return filepath;
        }

        #endregion Methods

        #region Services

        /// <summary>
        ///     Authorisation method. Posts the credentials and returns the login details, or null on failure
        /// </summary>
        /// <param name="username">string</param>
        /// <param name="password">string</param>
        /// <returns></returns>
        async static Task<AuthModel> AuthUserAsync(string username, string password)
        {
            // Any exception, from a network error to unparseable JSON, ends in a null result
            // rather than propagating.
            try
            {
                var model = new
                {
                    Username = username,
                    Password = password
                };

                using (HttpClient client = new HttpClient())
                {
                    // ServicePointManager is static, so this changes a setting shared by the whole
                    // process rather than by this client alone. It is set before the post is sent.
                    ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;


                    var json = JsonConvert.SerializeObject(model);
                    var content = new StringContent(json, Encoding.UTF8, "application/json");

                    // The body is deserialized whatever the HTTP status. An error reply yields an
                    // AuthModel filled from whatever fields match, possibly with no User, and
                    // CheckUsername treats a missing User as a failed attempt.
                    var response = await client.PostAsync(AuthURL + "/login", content);
                    var answer = response.Content.ReadAsStringAsync().Result;
                    return JsonConvert.DeserializeObject<AuthModel>(answer);
                }
            }
            catch
            {
                return null;
            }              
        }


        /// <summary>
        ///     Download the logger using the users id, between the dates specified.
        /// </summary>
        /// <param name="auth">Login details</param>
        /// <param name="serial">Logger serial</param>
        /// <param name="begin">Begin date of download</param>
        /// <param name="end">End date for download</param>
        /// <returns></returns>
        async static Task<LoggerDataTransfer> DownloadLoggerBySerialAsync(AuthModel auth, int serial, string begin, string end)
        {

            // auth.User.Selected must be present. A null anywhere on that path throws inside the
            // try and becomes a null result, like any network or parse failure.
            try
            {
                var model = new
                {
                    UserID = auth.User.Selected.Id,
                    Serial = serial,
                    DateFrom = begin,
                    DateTo = end
                };

                using (HttpClient client = new HttpClient())
                {
                    var json = JsonConvert.SerializeObject(model);
                    var content = new StringContent(json, Encoding.UTF8, "application/json");

                    // Posts the serial, user id and preformatted date strings to downloadBySerial,
                    // and parses the body as a single logger regardless of status code.
                    var response = await client.PostAsync(HostUrl+ "/host/downloadBySerial", content);
                    var answer = response.Content.ReadAsStringAsync().Result;

                    return JsonConvert.DeserializeObject<LoggerDataTransfer>(answer);
                }
            }
            catch
            {
                return null;
            }

        }

        /// <summary>
        ///     Download the logger using the users id, between the dates specified.
        /// </summary>
        /// <param name="auth"></param>
        /// <param name="begin"></param>
        /// <param name="end"></param>
        /// <returns></returns>
        async static Task<List<LoggerDataTransfer>> DownloadLoggerAsync(AuthModel auth, string begin, string end)
        {
            // Built outside the try, so a missing auth.User.Selected throws straight to the
            // caller. Failures inside the try are rethrown too, so DownloadLoggersBetweenDates
            // does the error handling.
            var model = new
            {
                UserID = auth.User.Selected.Id,
                DateFrom = begin,
                DateTo = end
            };

            using (HttpClient client = new HttpClient())
            {
                try
                {
                    var json = JsonConvert.SerializeObject(model);
                    var content = new StringContent(json, Encoding.UTF8, "application/json");

                    // The body is parsed as a JSON array of loggers.
                    var response = await client.PostAsync(HostUrl + "/host/download", content);
                    Task<string> answer = response.Content.ReadAsStringAsync();

                    // The read task is awaited before its status is checked, so the whole body
                    // is parsed; a failed read throws to the catch below.
                    await answer;
                    if (answer.Status == System.Threading.Tasks.TaskStatus.RanToCompletion)
                        return JsonConvert.DeserializeObject<List<LoggerDataTransfer>>(answer.Result);
                    else
                        return null;
                }
                catch(Exception e)
                {
                    throw e;
                }
            }
        }

        /// <summary>
        ///     Upload the logger detect data
        /// </summary>
        /// <param name="auth"></param>
        /// <param name="model"></param>
        /// <returns></returns>
        async static Task<String> UploadLoggerAsync(AuthModel auth, LoggerDataTransfer model)
        {
            // Any failure becomes null, so Upload's retry loop sees a completed call rather than
            // an exception.
            try
            {
                using (HttpClient client = new HttpClient())
                {
                    // The whole logger, including sound and radio bytes read during conversion,
                    // goes in one JSON body. The reply is parsed as a JSON string value.
                    var content = new StringContent(JsonConvert.SerializeObject(model), Encoding.UTF8, "application/json");

                    var response = await client.PostAsync(HostUrl + "/host/upload", content);
                    var answer = response.Content.ReadAsStringAsync();

                    return JsonConvert.DeserializeObject<String>(answer.Result);
                }
            }
            catch (Exception)
            {
                return null;
            }
        }
        

        #endregion Services

        #region Public

        /// <summary>
        ///     Authenticate the user
        /// </summary>
        /// <param name="username"></param>
        /// <param name="password"></param>
        /// <returns></returns>
        public async static Task<AuthModel> CheckUsername(string username, string password)
        {
            // Tries the login up to RETRIES times and returns the first reply that carries a User.
            AuthModel loginInfo = new AuthModel();

            for (int i = 0; i < RETRIES; i++)
            {
                try
                {
                    loginInfo = await AuthUserAsync(username, password);

                    // A null reply, or one without a User, moves straight to the next attempt
                    // without the one-second pause used after exceptions. After three such
                    // replies, the last value is returned, which may be null.
                    if (loginInfo?.User != null)
                        return loginInfo;
                    else
                        continue;
                }
                catch (Exception ex)
                {
                    // Earlier attempts sleep one second on the calling thread and retry. Only the
                    // last attempt logs the error and posts a toast with the exception message
                    // through the mediator.
                    if (i != RETRIES - 1)
                    {
                        System.Threading.Thread.Sleep(1000);
                        continue;
                    }

                    Log.Error("Username", ex);
                    Toast toast = new Toast();
                    toast.DisplayName = ex.Message;
                    Mediator.PostMessage(MessageKeys.ShowToast, toast);
                }
            }

            // Worst case scenario: Return no user
            return loginInfo;
        }

        /// <summary>
        ///     Upload to our server, so we can download it later
        /// </summary>
        /// <param name="auth"></param>
        /// <param name="model"></param>
        /// <returns></returns>
        public static async Task<string> Upload(AuthModel auth, LoggerDataTransfer model)
        {
            for (int i = 0; i < RETRIES; i++)
            {
                try
                {
                    // The first attempt that returns ends the loop with its result. That result is
                    // null when UploadLoggerAsync handled an error itself.
                    return await UploadLoggerAsync(auth, model);
                }
                catch (Exception ex)
                {
                    if (i != RETRIES - 1)
                    {
                        System.Threading.Thread.Sleep(1000);
                        continue;
                    }

                    Log.Error("Upload", ex);
                    Toast toast = new Toast();
                    toast.DisplayName = ex.Message;
                    Mediator.PostMessage(MessageKeys.ShowToast, toast);
                }
            }
            // Reached only after all three attempts threw. It gives an empty string, unlike the
            // null returned for a failure handled inside UploadLoggerAsync.
            return "";
        }

        /// <summary>
        ///     Download the logger from our server
        /// </summary>
        /// <param name="auth"></param>
        /// <param name="serial"></param>
        /// <param name="begin"></param>
        /// <param name="end"></param>
        /// <returns></returns>
        public static async Task<LoggerDataTransfer> DownloadLogger(AuthModel auth, int serial, DateTime begin, DateTime end)
        {
            try
            {
                // Dates are sent as dd|MM|yyyy-HH:mm:ss, so day 3 of month 7 at 14:05:09 becomes
                // 03|07|, then the four-digit year, then -14:05:09. Because
                // DownloadLoggerBySerialAsync turns its own failures into null, this method can
                // return null as well as an empty logger.
                return await DownloadLoggerBySerialAsync(auth, serial, begin.ToString("dd|MM|yyyy-HH:mm:ss"), end.ToString("dd|MM|yyyy-HH:mm:ss"));
            }
            catch(Exception e)
            {
                Log.Error("Download", e);
                Toast toast = new Toast();
                toast.DisplayName = e.Message;
                Mediator.PostMessage(MessageKeys.ShowToast, toast);
            }
            // Reached only when something threw; the caller then gets an empty logger rather than
            // null.
            return new LoggerDataTransfer();

        }

        /// <summary>
        /// Download loggers between dates
        /// </summary>
        /// <param name="auth"></param>
        /// <param name="begin"></param>
        /// <param name="end"></param>
        /// <returns></returns>
        public static async Task<List<LoggerDataTransfer>> DownloadLoggersBetweenDates(AuthModel auth, DateTime begin, DateTime end)
        {
            try
            {
                // Uses the same date format as DownloadLogger. Exceptions rethrown by
                // DownloadLoggerAsync land in the catch here, which logs them, shows a toast and
                // returns an empty list.
                return await DownloadLoggerAsync(auth, begin.ToString("dd|MM|yyyy-HH:mm:ss"), end.ToString("dd|MM|yyyy-HH:mm:ss"));
            }
            catch(Exception e)
            {
                Log.Error("Download Dates", e);
                Toast toast = new Toast();
                toast.DisplayName = e.Message;
                Mediator.PostMessage(MessageKeys.ShowToast, toast);
            }
            return new List<LoggerDataTransfer>();
        }
        
        /// <summary>
        ///     Return the DMA names for comparing with current dma
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        public static async Task<DMAModel> GetDmaNames(string name)
        {
            try
            {
                // Logs in with the remote account credentials from settings, not the signed-in
                // user, and does so again on every call.
                string username = Settings.Default.RemoteUsername;
                string password = Settings.Default.RemotePassword;
                AuthModel remoteUser = await AuthUserAsync(username, password);
                Firebase.Database.FirebaseClient client = new Firebase.Database.FirebaseClient(Settings.Default.DmaDatabaseUrl);
                // If that login failed, remoteUser is null and this line throws. An empty account
                // list throws AuthenticationException. Both cases end in the catch below.
                AccountModel account = remoteUser.Accounts.FirstOrDefault();
                if (account == null)
                {
                    throw new AuthenticationException();
                }
                // An account with a parent is looked up under the parent's id, otherwise under its
                // own id, so accounts sharing a parent read the same DMA entries.
                Guid accountId = account.ParentId != null ? (Guid)account.ParentId : account.Id;
                // Ordering by key and starting at name returns the first key equal to or after
                // name. For name North, a key North wins, else NorthEast, else whatever key comes
                // next in order, such as Oak. If no key is at or after name, First throws, which
                // becomes a toast and a null result.
                return (await client
                    .Child(accountId.ToString())
                    .OrderByKey()
                    .StartAt(name)                  // Does a like for dma names
                    .LimitToFirst(1)
                    .OnceAsync<DMAModel>()).First().Object;
            }
            catch (Exception e)
            {
                // Every failure here is logged under DMA Names and shown as a toast before null is
                // returned.
                Log.Error("DMA Names", e);
                Toast toast = new Toast();
                toast.DisplayName = e.Message;
                Mediator.PostMessage(MessageKeys.ShowToast, toast);
            }
            return null;
        }


        #endregion Public
    }
}
