/*
 * Turns the key/value reply of the RECREAD command into a PhocusLogger held in LoggerData. OnParse
 * reads the serial, record type and timestamp first. It then reads the fields kept only for
 * deployment records and the commissioned flag. It builds one LogEpoch whose epoch type picks the
 * noise, bins, survey or recording branch that fills it. Location text passes through
 * ConvertDegreesAngleToCoordinates, and a confidence code sets the hemisphere signs.
 * OnParseLoggerModem then reads the cell fields into a LogModem; only its success makes the parse
 * return true, and any exception on the way is logged and gives false.
 */
using Valmebex.Data;
using Valmebex.Phocus.PhocusCore.Data;
using Valmebex.Phocus.PhocusCore.Fields;
using Valmebex.Utilities;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;

namespace Valmebex.Phocus.PhocusCore.Commands
{
    public class RecRead : PhocusCommand
    {
        #region Members

        /// <summary>
        /// Tag passed to Log.Error so that failures from this parser can be told apart in the log.
        /// </summary>
        private const string TAG = "RECREAD command";
        private const string COMMAND = "RECREAD";
        /// <summary>
        /// Each constant below is a key looked up with TryGetValue in the dictionary given to
        /// OnParse, so the text must match the reply's key exactly, including spaces and case.
        /// </summary>
        private const string SERIAL_PARAMETER = "REC LOGGER ID";
        private const string REC_CONTENT = "REC CONTENT";
        private const string REC_TIMESTAMP = "REC TIMESTAMP";
        /// <summary>
        /// Shared key: it is the fallback for the record timestamp, and it is also the time read
        /// for histograms and surveys.
        /// </summary>
        private const string TIMESTAMP = "TIMESTAMP";
        private const string REC_LOCATION = "REC LOCATION";
        private const string REC_COMMS_MODE = "REC COMMS MODE";
        private const string START_DATE_TIME_PARAMETER = "EPOCH TIME";
        private const string EPOCH_NUMBER_PARAMETER = "EPOCH NUMBER";
        private const string EPOCH_LOGID_PARAMETER = "LOG ID";
        private const string EPOCH_TYPE_PARAMETER = "TYPE";
        private const string EPOCH_LENGTH_PARAMETER = "LENGTH";
        private const string CNV_PARAMETER = "CNV";
        private const string LCF_PARAMETER = "LCF";
        private const string STATUS_PARAMETER = "RESULT";
        private const string BATTERY_VOLTAGE_PARAMETER = "BATTERY";
        private const string COULOMB_PARAMETER = "DISCHARGED";
        private const string TEMPERATURE_PARAMETER = "TEMPERATURE";
        private const string OUTLIER_THRESH = "OUTLIER THRESH";
        private const string TH = "TH";
        private const string CNT = "CNT";
        private const string CONFIG_GUID_PARAMETER = "CONFIG GUID";
        private const string GPS_PARAMETER = "GPS";
        private const string BINS_TIME_PARAMETER = "TIMESTAMP";
        private const string BINS0014_PARAMETER = "BINS 00-14";
        private const string BINS1529_PARAMETER = "BINS 15-29";
        private const string BINS3044_PARAMETER = "BINS 30-44";
        private const string BINS4559_PARAMETER = "BINS 45-59";
        private const string BINS6074_PARAMETER = "BINS 60-74";
        private const string BINS7589_PARAMETER = "BINS 75-89";
        private const string BINS9099_PARAMETER = "BINS 91-99";
        private const string SURVEY_COUNT = "STATIONS";
        private const string PRODUCT = "PRODUCT";
        private const string FLAGS = "FLAGS";
        private const string BCCH = "BCCH";
        private const string BSIC = "BSIC";
        private const string RSSI = "RSSI";
        private const string MCC = "MCC";
        private const string MNC = "MNC";
        private const string LAC = "LAC";
        private const string CELL_ID = "CELL ID";
        private const string STATUS = "STATUS";
        private const string BER = "BER";

        /// <summary>
        /// The order of this list sets the order in which bin values are appended into one
        /// histogram list. Every key must be present in the reply, or no histogram is stored for
        /// that epoch.
        /// </summary>
        private static List<string> BINS_PARAMETERS = new List<string>
        {
            BINS0014_PARAMETER,
            BINS1529_PARAMETER,
            BINS3044_PARAMETER,
            BINS4559_PARAMETER,
            BINS6074_PARAMETER,
            BINS7589_PARAMETER,
            "BINS 90-99"
        };

        /// <summary>
        /// Matches unsigned digit runs only, so a sign or decimal point splits or drops parts:
        /// "-12.5" gives the runs "12" and "5".
        /// </summary>
        private static Regex DigitsRegex = new Regex(@"\d+");
        /// <summary>
        /// Matches a number with its sign and decimal part: "-3.7" yields "-3.7".
        /// </summary>
        private static Regex NumberRegex = new Regex(@"-?\d+(\.\d+)?");
        /// <summary>
        /// Hex digits follow the 0x prefix, so a value such as "0x1A" matches whole.
        /// </summary>
        private static Regex HexRegex = new Regex(@"0[Xx][0-9A-Fa-f]+");

        #endregion

        #region Propertys

        /// <summary>
        /// The cast depends on the parameterless constructor having added a FieldInt32 as the first
        /// field.
        /// </summary>
        public FieldInt32 Index
        {
            get
            {
                return (FieldInt32)Fields[0];
            }
        }

        /// <summary>
        /// Replaced by a new instance at the start of each OnParse call that gets past the null
        /// check, so values from an earlier reply are not merged in.
        /// </summary>
        public PhocusLogger LoggerData { get; set; }

        #endregion

        #region Constructors

        /// <summary>
        /// Adds the single field that Index reads; both constructors rely on it being at position
        /// 0.
        /// </summary>
        public RecRead()
            : base("RECREAD", "/", "")
        {
            this.Fields.Add(new FieldInt32());
        }

        /// <summary>
        /// Chains to the parameterless constructor so the field exists before Index is
        /// dereferenced.
        /// </summary>
        public RecRead(int index)
            : this()
        {
            Index.Value = index;
        }

        #endregion

        #region Methods

        #region Overrides

        /// <summary>
        /// Returns false for a null dictionary or for any exception. Otherwise the result is that
        /// of OnParseLoggerModem, which runs after all logger and epoch fields are read.
        /// </summary>
        protected override bool OnParse(Dictionary<string, string> commandResult)
        {
            if (commandResult == null)
            {
                return false;
            }

            try
            {
                string value = string.Empty;

                // Created before any parsing, so after an exception LoggerData can still hold a
                // partly filled logger.
                LoggerData = new PhocusLogger();

                #region Parse Serial & Logger Time Stamp

                // REC LOGGER ID.
                if (commandResult.TryGetValue(SERIAL_PARAMETER, out value))
                {
                    // Parsed as hexadecimal, e.g. "1A" gives 26; text that is not hex throws and
                    // ends the parse with false.
                    LoggerData.Serial = Convert.ToInt32(value, 16);
                }

                if (commandResult.TryGetValue(REC_CONTENT, out value))
                {
                    // The RecType set here decides whether the deployment block below runs.
                    LoggerData.RecType = EnumHelper.FromString<RecContent>(value);
                }

                // REC TIMESTAMP is used first and TIMESTAMP only when it is absent. The format is
                // day/month/two-digit year, and any other layout makes ParseExact throw.
                if (commandResult.TryGetValue(REC_TIMESTAMP, out value))
                {
                    LoggerData.RecTimestamp = DateTime.ParseExact(value, "dd/MM/yy HH:mm:ss", DateTimeFormatInfo.InvariantInfo, DateTimeStyles.None);
                }
                else if (commandResult.TryGetValue(TIMESTAMP, out value))
                {
                    LoggerData.RecTimestamp = DateTime.ParseExact(value, "dd/MM/yy HH:mm:ss", DateTimeFormatInfo.InvariantInfo, DateTimeStyles.None);
                }

                #endregion

                #region DEPLOYMENT

                // Battery, temperature, product and REC LOCATION are read into LoggerData only for
                // deployment records.
                if (LoggerData.RecType == RecContent.Deployment)
                {
                    if (commandResult.TryGetValue(REC_LOCATION, out value))
                    {
                        // Expects "latitude,longitude,confidence". Fewer than three parts, or a
                        // confidence that is not an integer, throws into the outer catch.
                        string[] sInfo = value.Split(',');
                        int confidence = int.Parse(sInfo[2]);
                        // Conversion uses the raw confidence, before it is shifted below, so
                        // 124–127 choose the fixed-width degrees/minutes/seconds format.
                        float latitude = ConvertDegreesAngleToCoordinates(sInfo[0], confidence, true);
                        float longitude = ConvertDegreesAngleToCoordinates(sInfo[1], confidence, false);

                        // Folds 124–127 onto 252–255, so both ranges share the sign rules that
                        // follow.
                        if (confidence > 123 && confidence < 128)
                        {
                            confidence += 128;
                        }
                        // Sign rules, traced: 252 makes latitude negative and longitude positive;
                        // 253 makes latitude positive and longitude negative; 254 makes both
                        // negative; 255 or any other value keeps the parsed signs. For example,
                        // raw 126 becomes 254 and gives a south-west fix.
                        if (confidence == 254 || confidence == 252)
                        {
                            if (latitude > 0)
                            {
                                latitude *= -1;
                            }
                        }
                        if (confidence == 253 && latitude < 0)
                        {
                            latitude *= -1;
                        }

                        if (confidence == 254 || confidence == 253)
                        {
                            if (longitude > 0)
                            {
                                longitude *= -1;
                            }
                        }
                        if (confidence == 252 && longitude < 0)
                        {
                            longitude *= -1;
                        }

                        // This location can be replaced by the commissioned GPS block below and by
                        // the recording branch.
                        LoggerData.Location = new Valmebex.Data.Location()
                        {
                            Latitude = latitude,
                            Longitude = longitude,
                            Confidence = (GpsConfidence)confidence
                        };
                    }

                    if (commandResult.TryGetValue(BATTERY_VOLTAGE_PARAMETER, out value))
                    {
                        // Takes the first signed decimal in the text, so surrounding text such as
                        // a unit is ignored.
                        var regMatch = NumberRegex.Match(value);

                        if (regMatch.Success)
                        {
                            LoggerData.BatteryVoltage = Convert.ToSingle(regMatch.Value, NumberFormatInfo.InvariantInfo);
                        }
                    }

                    if (commandResult.TryGetValue(COULOMB_PARAMETER, out value))
                    {
                        // Digit runs are returned in order, and the first and second runs are read
                        // by position. Fewer runs than an index makes the indexer throw into the
                        // outer catch.
                        var matches = DigitsRegex.Matches(value);

                        if (matches[0].Success)
                        {
                            LoggerData.BatteryRemain = Convert.ToInt32(matches[0].Value);
                        }

                        if (matches[1].Success)
                        {
                            LoggerData.BatteryRemain = Convert.ToSingle(matches[1].Value, NumberFormatInfo.InvariantInfo);
                        }
                    }

                    if (commandResult.TryGetValue(TEMPERATURE_PARAMETER, out value))
                    {
                        var regMatch = NumberRegex.Match(value);

                        if (regMatch.Success)
                        {
                            LoggerData.Temperature = Convert.ToSingle(regMatch.Value, NumberFormatInfo.InvariantInfo);
                        }
                    }

                    if (commandResult.TryGetValue(PRODUCT, out value))
                    {
                        // The matched text keeps its "0x" prefix and case, and it is used as the
                        // lookup key in PhocusLogger.CONFIGS. A code with no entry leaves Type
                        // unchanged.
                        var regMatch = HexRegex.Match(value);

                        if (regMatch.Success)
                        {
                            LoggerType type = LoggerType.None;
                            if (PhocusLogger.CONFIGS.TryGetValue(regMatch.Value, out type))
                            {
                                LoggerData.Type = type;
                            }
                        }
                    }
                }

                #endregion

                // A substring test, so any FLAGS text that contains COMMISSIONED counts.
                // IsCommissioned later stops the epoch branches from parsing GPS.
                if (commandResult.TryGetValue(FLAGS, out value) && value.Contains("COMMISSIONED"))
                {
                    LoggerData.IsCommissioned = true;
                    // Same layout and sign rules as the deployment location. When present, it
                    // overwrites the location set for a deployment record.
                    if (commandResult.TryGetValue(GPS_PARAMETER, out value))
                    {
                        string[] sInfo = value.Split(',');
                        int confidence = int.Parse(sInfo[2]);
                        float latitude = ConvertDegreesAngleToCoordinates(sInfo[0], confidence, true);
                        float longitude = ConvertDegreesAngleToCoordinates(sInfo[1], confidence, false);

                        if (confidence > 123 && confidence < 128)
                        {
                            confidence += 128;
                        }
                        if (confidence == 254 || confidence == 252)
                        {
                            if (latitude > 0)
                            {
                                latitude *= -1;
                            }
                        }
                        if (confidence == 253 && latitude < 0)
                        {
                            latitude *= -1;
                        }

                        if (confidence == 254 || confidence == 253)
                        {
                            if (longitude > 0)
                            {
                                longitude *= -1;
                            }
                        }
                        if (confidence == 252 && longitude < 0)
                        {
                            longitude *= -1;
                        }

                        LoggerData.Location = new Valmebex.Data.Location()
                        {
                            Latitude = latitude,
                            Longitude = longitude,
                            Confidence = (GpsConfidence)confidence
                        };
                    }
                }

                #region Parse EPOCH 

                // One epoch per reply. It is added to Epochs only when EPOCH TIME is present, and
                // the fields below are then set on the same item.
                LogEpoch item = new LogEpoch();

                // EPOCH START TIME.
                if (commandResult.TryGetValue(START_DATE_TIME_PARAMETER, out value))
                {
                    // For Drive-by replies, the epoch's start time, used as its key in Epochs, is
                    // replaced by the record timestamp parsed earlier.
                    item.StartDateTime = DateTime.ParseExact(value, "dd/MM/yy HH:mm:ss", DateTimeFormatInfo.InvariantInfo, DateTimeStyles.None);
                    if (commandResult.TryGetValue(REC_COMMS_MODE, out value))
                    {
                        if (value == "Drive-by")
                        {
                            item.StartDateTime = LoggerData.RecTimestamp;
                        }
                    }
                    LoggerData.Epochs.Add(item.StartDateTime, item);
                }

                // EPOCH LOG ID.
                if (commandResult.TryGetValue(EPOCH_LOGID_PARAMETER, out value))
                {
                    // Hexadecimal, like the serial.
                    item.LogId = Convert.ToInt32(value, 16);
                }

                // EPOCH TYPE.
                if (commandResult.TryGetValue(EPOCH_TYPE_PARAMETER, out value))
                {
                    // The first digit run is cast to EpochLogType; this type chooses the switch
                    // branch below and is copied to LoggerData.EpochType.
                    var regMatch = DigitsRegex.Match(value);

                    if (regMatch.Success)
                    {
                        item.Type = (EpochLogType)Convert.ToInt32(regMatch.Value);
                    }

                    LoggerData.EpochType = (EpochLogType)Convert.ToInt32(regMatch.Value);
                }

                 string results = "";
                // Noise logging reads the full set of epoch values and histograms. Intermediate
                // bins reads histograms only, survey builds LoggerSurvey, recording updates
                // LoggerData directly, and any other type only formats the raw pairs.
                switch (item.Type)
                {
                    // NOISE LOGGING.
                    case EpochLogType.NOISE_LOGGING:
                        {
                            // OUTLIER_THRESH
                            if (commandResult.TryGetValue(OUTLIER_THRESH, out value))
                            {
                                item.OutlierThresh = Convert.ToInt32(value);
                            }

                            // TH.
                            if (commandResult.TryGetValue(TH, out value))
                            {
                                // The three values are stored highest number first: "10,20,30"
                                // gives TH4 = 10, TH3 = 20, TH2 = 30. The CNT values below use the
                                // same order.
                                string[] sInfo = value.Split(',');

                                item.TH4 = Convert.ToInt32(sInfo[0]);
                                item.TH3 = Convert.ToInt32(sInfo[1]);
                                item.TH2 = Convert.ToInt32(sInfo[2]);
                            }

                            // CNT.
                            if (commandResult.TryGetValue(CNT, out value))
                            {
                                string[] sInfo = value.Split(',');

                                item.CNT4  = Convert.ToInt32(sInfo[0]);
                                item.CNT3 = Convert.ToInt32(sInfo[1]);
                                item.CNT2 = Convert.ToInt32(sInfo[2]);
                            }

                            // EPOCH LENGTH.
                            if (commandResult.TryGetValue(EPOCH_LENGTH_PARAMETER, out value))
                            {
                                // Read as a 64-bit integer, so values beyond the Int32 range are
                                // accepted.
                                item.Duration = Convert.ToInt64(value);
                            }

                            // CNV
                            if (commandResult.TryGetValue(CNV_PARAMETER, out value))
                            {
                                item.CNV = Convert.ToInt32(value);
                            }

                            // LCF
                            if (commandResult.TryGetValue(LCF_PARAMETER, out value))
                            {
                                item.LCF = Convert.ToInt32(value);
                            }

                            // STATUS.
                            if (commandResult.TryGetValue(STATUS_PARAMETER, out value))
                            {
                                // Only the first digit run is used, so extra text around the
                                // status code is ignored.
                                var regMatch = DigitsRegex.Match(value);

                                if (regMatch.Success)
                                {
                                    item.Status = (EpochStatusEnum)Convert.ToInt32(regMatch.Value);
                                }
                            }

                            // BATTERY VOLTAGE.
                            if (commandResult.TryGetValue(BATTERY_VOLTAGE_PARAMETER, out value))
                            {
                                var regMatch = NumberRegex.Match(value);

                                if (regMatch.Success)
                                {
                                    item.BatteryVoltage = Convert.ToSingle(regMatch.Value, NumberFormatInfo.InvariantInfo);
                                }
                            }

                            // COULOMB COUNT | BATT REM
                            if (commandResult.TryGetValue(COULOMB_PARAMETER, out value))
                            {
                                // The first digit run goes to CoulombCount and the second to
                                // BatteryRemain; for runs "1234" and "56", BatteryRemain becomes
                                // 56.
                                var matches = DigitsRegex.Matches(value);

                                if (matches[0].Success)
                                {
                                    item.CoulombCount = Convert.ToInt32(matches[0].Value);
                                }

                                if (matches[1].Success)
                                {
                                    item.BatteryRemain = Convert.ToSingle(matches[1].Value, NumberFormatInfo.InvariantInfo);
                                }
                            }

                            // TEMPERATURE
                            if (commandResult.TryGetValue(TEMPERATURE_PARAMETER, out value))
                            {
                                var regMatch = NumberRegex.Match(value);

                                if (regMatch.Success)
                                {
                                    item.Temperature = Convert.ToSingle(regMatch.Value, NumberFormatInfo.InvariantInfo);
                                }
                            }

                            // CONFIG GUID.
                            if (commandResult.TryGetValue(CONFIG_GUID_PARAMETER, out value))
                            {
                                // Hexadecimal into a 64-bit value, so up to 16 hex digits fit.
                                item.ConfigGuid = Convert.ToInt64(value, 16);
                            }

                            // GPS or LOCATION
                            if (commandResult.TryGetValue(REC_COMMS_MODE, out value))
                            {
                                string gps;
                                if (value == "Drive-by")
                                {
                                    commandResult.TryGetValue(REC_LOCATION, out gps);
                                }
                                else
                                {
                                    commandResult.TryGetValue(GPS_PARAMETER, out gps);
                                }

                                // Commissioned loggers already took their fix from GPS in the
                                // FLAGS block, so the epoch gets no location here.
                                if (!LoggerData.IsCommissioned)
                                {
                                    // Same "latitude,longitude,confidence" layout and sign rules
                                    // as the deployment location.
                                    string[] sInfo = gps.Split(',');
                                    int confidence = int.Parse(sInfo[2]);
                                    float latitude = ConvertDegreesAngleToCoordinates(sInfo[0], confidence, true);
                                    float longitude = ConvertDegreesAngleToCoordinates(sInfo[1], confidence, false);
                                    if (confidence > 123 && confidence < 128)
                                    {
                                        confidence += 128;
                                    }
                                    if (confidence == 254 || confidence == 252)
                                    {
                                        if (latitude > 0)
                                        {
                                            latitude *= -1;
                                        }
                                    }
                                    if (confidence == 253 && latitude < 0)
                                    {
                                        latitude *= -1;
                                    }

                                    if (confidence == 254 || confidence == 253)
                                    {
                                        if (longitude > 0)
                                        {
                                            longitude *= -1;
                                        }
                                    }
                                    if (confidence == 252 && longitude < 0)
                                    {
                                        longitude *= -1;
                                    }
                                    item.Location = new Valmebex.Data.Location()
                                    {
                                        Latitude = latitude,
                                        Longitude = longitude,
                                        Confidence = (GpsConfidence)confidence
                                    };
                                }
                            }
                            else
                            {
                                // Without REC COMMS MODE, only the GPS key is tried, with the same
                                // commissioned check and sign rules.
                                if (commandResult.TryGetValue(GPS_PARAMETER, out value))
                                {
                                    if (!LoggerData.IsCommissioned)
                                    {
                                        string[] sInfo = value.Split(',');
                                        int confidence = int.Parse(sInfo[2]);
                                        float latitude = ConvertDegreesAngleToCoordinates(sInfo[0], confidence, true);
                                        float longitude = ConvertDegreesAngleToCoordinates(sInfo[1], confidence, false);
                                        if (confidence > 123 && confidence < 128)
                                        {
                                            confidence += 128;
                                        }
                                        if (confidence == 254 || confidence == 252)
                                        {
                                            if (latitude > 0)
                                            {
                                                latitude *= -1;
                                            }
                                        }
                                        if (confidence == 253 && latitude < 0)
                                        {
                                            latitude *= -1;
                                        }

                                        if (confidence == 254 || confidence == 253)
                                        {
                                            if (longitude > 0)
                                            {
                                                longitude *= -1;
                                            }
                                        }
                                        if (confidence == 252 && longitude < 0)
                                        {
                                            longitude *= -1;
                                        }

                                        item.Location = new Valmebex.Data.Location()
                                        {
                                            Latitude = latitude,
                                            Longitude = longitude,
                                            Confidence = (GpsConfidence)confidence
                                        };
                                    }
                                }
                                
                            }

                            // BINS.
                            List<int> bins = new List<int>();
                            // Each key's comma list is appended in list order; for example,
                            // "1,2,3" then "4,5" gives [1,2,3,4,5]. The int.Parse lambda runs
                            // during AddRange, so a bad value throws there.
                            foreach (string s in BINS_PARAMETERS)
                            {
                                if (commandResult.TryGetValue(s, out value))
                                {
                                    var values = value.Split(',').Select(p =>
                                    {
                                        return int.Parse(p);
                                    });

                                    bins.AddRange(values);
                                }
                                else
                                {
                                    // A missing key discards everything gathered so far, so a
                                    // partial histogram is never stored.
                                    bins = null;
                                    break;
                                }
                            }

                            if (bins != null)
                            {
                                // A complete bin list is kept only if TIMESTAMP is also present;
                                // that time is the histogram's key.
                                if (commandResult.TryGetValue(TIMESTAMP, out value))
                                {
                                    DateTime dt = DateTime.ParseExact(value, "dd/MM/yy HH:mm:ss", DateTimeFormatInfo.InvariantInfo, DateTimeStyles.None);
                                    item.Histograms.Add(dt, bins);
                                }
                            }

                            if (commandResult.TryGetValue(EPOCH_NUMBER_PARAMETER, out value))
                            {
                                int num = Convert.ToInt32(value);
                            }
                        }
                        break;

                    // INTERMEDIATE BINS.
                    case EpochLogType.INTERMEDIATE_BINS:
                        {
                            // BINS.
                            List<int> bins = new List<int>();
                            // Same gathering as in noise logging: all keys are needed, values are
                            // appended in order, and the list is stored under the TIMESTAMP time.
                            foreach (string s in BINS_PARAMETERS)
                            {
                                if (commandResult.TryGetValue(s, out value))
                                {
                                    var values = value.Split(',').Select(p =>
                                    {
                                        return int.Parse(p);
                                    });

                                    bins.AddRange(values);
                                }
                                else
                                {
                                    bins = null;
                                    break;
                                }
                            }

                            if (bins != null)
                            {
                                if (commandResult.TryGetValue(TIMESTAMP, out value))
                                {
                                    DateTime dt = DateTime.ParseExact(value, "dd/MM/yy HH:mm:ss", DateTimeFormatInfo.InvariantInfo, DateTimeStyles.None);
                                    item.Histograms.Add(dt, bins);
                                }
                            }

                            if (commandResult.TryGetValue(EPOCH_NUMBER_PARAMETER, out value))
                            {
                                int num = Convert.ToInt32(value);
                            }
                        }
                        break;

                    // SURVEY.
                    case EpochLogType.SURVEY:
                        {
                            // The survey is built even if no stations are present and always
                            // replaces LoggerData.Survey in this branch.
                            LoggerSurvey survey = new LoggerSurvey();

                            if (commandResult.TryGetValue(TIMESTAMP, out value))
                            {
                                survey.Timestamp = DateTime.ParseExact(value, "dd/MM/yy HH:mm:ss", DateTimeFormatInfo.InvariantInfo, DateTimeStyles.None);
                            }
                            
                            int surveyCount = 0;
                            // The count sets how many numbered keys are tried. Without STATIONS it
                            // stays 0 and no entries are read.
                            if (commandResult.TryGetValue(SURVEY_COUNT, out value))
                            {
                                surveyCount = int.Parse(value);
                            }

                            for (int si = 0; si < surveyCount; si++)
                            {
                                // Station entries are keyed "0", "1", … up to count − 1, and a
                                // missing number is skipped.
                                if (commandResult.TryGetValue(si.ToString(), out value))
                                {
                                    string[] sInfo = value.Split(',');

                                    // Field 1 is the key and field 3 the integer power. These
                                    // indexes and the parse are outside the inner try, so a short
                                    // or malformed entry throws into the outer catch.
                                    string frequency = sInfo[1];
                                    int power = int.Parse(sInfo[3]);
                                    try
                                    {
                                        if (survey.Data.ContainsKey(frequency))
                                        {
                                            // For example, powers -80 then -65 for the same key
                                            // leave -65 stored, and a later -90 changes nothing.
                                            if (power > survey.Data[frequency])
                                            {
                                                //if the same freq occurs more than once, use the highest strongest power
                                                survey.Data[frequency] = power;
                                            }
                                        }
                                        else
                                        {
                                            survey.Data.Add(frequency, power);
                                        }
                                    }
                                    catch
                                    {
                                    }
                                }
                            }

                            LoggerData.Survey = survey;
                        }
                        break;

                    // RECORDING.
                    case EpochLogType.RECORDING:
                        {

                            // In this branch the fix, battery voltage and remaining charge go to
                            // LoggerData rather than to the epoch.
                            if (commandResult.TryGetValue(GPS_PARAMETER, out value))
                            {
                                if (!LoggerData.IsCommissioned)
                                {
                                    // Same "latitude,longitude,confidence" layout and sign rules
                                    // as the deployment location.
                                    string[] sInfo = value.Split(',');
                                    int confidence = int.Parse(sInfo[2]);
                                    float latitude = ConvertDegreesAngleToCoordinates(sInfo[0], confidence, true);
                                    float longitude = ConvertDegreesAngleToCoordinates(sInfo[1], confidence, false);
                                    if (confidence > 123 && confidence < 128)
                                    {
                                        confidence += 128;
                                    }
                                    if (confidence == 254 || confidence == 252)
                                    {
                                        if (latitude > 0)
                                        {
                                            latitude *= -1;
                                        }
                                    }
                                    if (confidence == 253 && latitude < 0)
                                    {
                                        latitude *= -1;
                                    }

                                    if (confidence == 254 || confidence == 253)
                                    {
                                        if (longitude > 0)
                                        {
                                            longitude *= -1;
                                        }
                                    }
                                    if (confidence == 252 && longitude < 0)
                                    {
                                        longitude *= -1;
                                    }

                                    LoggerData.Location = new Valmebex.Data.Location()
                                    {
                                        Latitude = latitude,
                                        Longitude = longitude,
                                        Confidence = (GpsConfidence)confidence
                                    };
                                }
                            }
                            // BATTERY VOLTAGE.
                            if (commandResult.TryGetValue(BATTERY_VOLTAGE_PARAMETER, out value))
                            {
                                var regMatch = NumberRegex.Match(value);

                                if (regMatch.Success)
                                {
                                    LoggerData.BatteryVoltage = Convert.ToSingle(regMatch.Value, NumberFormatInfo.InvariantInfo);
                                }
                            }

                            if (commandResult.TryGetValue(COULOMB_PARAMETER, out value))
                            {
                                // Only the second digit run is read; with runs "1234" and "56"
                                // BatteryRemain becomes 56.
                                var matches = DigitsRegex.Matches(value);

                                if (matches[1].Success)
                                {
                                    LoggerData.BatteryRemain = Convert.ToSingle(matches[1].Value, NumberFormatInfo.InvariantInfo);
                                }
                            }
                        }
                        break;

                    default:
                        {
                            // Each pair is added on a new line with tab indentation, for example
                            // "\r\n\t\t\t\t\t\t\tA: 1, ". An empty dictionary gives "NO DATA", and
                            // a line break is always appended.
                            results = "";
                            foreach (KeyValuePair<string, string> kvp in commandResult)
                            {
                                results += "\r\n\t\t\t\t\t\t\t" + kvp.Key + ": " + kvp.Value + ", ";
                            }
                            if (results == "")
                            {
                                results = "NO DATA";
                            }
                            results += "\r\n";
                        }
                        break;
                }

                #endregion

                #region Parse Modem

                // The modem fields are read for every epoch type, after the epoch branch has run.
                LogModem modem = new LogModem();

                // The modem is added to LogModems and true is returned only when
                // OnParseLoggerModem succeeds.
                if (OnParseLoggerModem(ref modem, commandResult))
                {
                    LoggerData.LogModems.Add(modem);
                    return true;
                }

                return false;

                #endregion
            }
            catch (Exception ex)
            {
                // Any exception from parsing or conversion ends up here, and LoggerData keeps
                // whatever was set before it.
                Log.Error(TAG, ex);
                return false;
            }
        }

        /// <summary>
        /// Each key is optional, and an absent key leaves that property as the caller's new
        /// LogModem had it. For most integer fields, unparsable or overflowing text sets the value
        /// to null. BER alone sets -1 for unparsable text and null on overflow.
        /// </summary>
        private bool OnParseLoggerModem(ref LogModem modem, Dictionary<string, string> commandResult)
        {
            try
            {
                string value = string.Empty;

                // BCCH.
                if (commandResult.TryGetValue(BCCH, out value))
                {
                    try
                    {
                        modem.BCCH = Convert.ToInt32(value);
                    }
                    catch (OverflowException)
                    {
                        modem.BCCH = null;
                    }
                    catch (FormatException)
                    {
                        modem.BCCH = null;
                    }
                }

                // CELL ID.
                if (commandResult.TryGetValue(CELL_ID, out value))
                {
                    try
                    {
                        modem.CellID = Convert.ToInt32(value);
                    }
                    catch (OverflowException)
                    {
                        modem.CellID = null;
                    }
                    catch (FormatException)
                    {
                        modem.CellID = null;
                    }
                }

                // RSSI.
                if (commandResult.TryGetValue(RSSI, out value))
                {
                    // Only the first digit run is kept, so a sign or decimal is dropped: "-85"
                    // gives 85.
                    var regMatch = DigitsRegex.Match(value);

                    if (regMatch.Success)
                    {
                        modem.RSSI = Convert.ToInt32(regMatch.Value, NumberFormatInfo.InvariantInfo);
                    }
                }

                // BSIC.
                if (commandResult.TryGetValue(BSIC, out value))
                {
                    try
                    {
                        modem.BSIC = Convert.ToInt32(value);
                    }
                    catch (OverflowException)
                    {
                        modem.BSIC = null;
                    }
                    catch (FormatException)
                    {
                        modem.BSIC = null;
                    }
                }

                // LAC.
                if (commandResult.TryGetValue(LAC, out value))
                {
                    try
                    {
                        modem.LAC = Convert.ToInt32(value);
                    }
                    catch (OverflowException)
                    {
                        modem.LAC = null;
                    }
                    catch (FormatException)
                    {
                        modem.LAC = null;
                    }
                }

                // MCC.
                if (commandResult.TryGetValue(MCC, out value))
                {
                    try
                    {
                        modem.MCC = Convert.ToInt32(value);
                    }
                    catch (OverflowException)
                    {
                        modem.MCC = null;
                    }
                    catch (FormatException)
                    {
                        modem.MCC = null;
                    }
                }

                // MNC.
                if (commandResult.TryGetValue(MNC, out value))
                {
                    try
                    {
                        modem.MNC = Convert.ToInt32(value);
                    }
                    catch (OverflowException)
                    {
                        modem.MNC = null;
                    }
                    catch (FormatException)
                    {
                        modem.MNC = null;
                    }
                }

                // BER.
                if (commandResult.TryGetValue(BER, out value))
                {
                    try
                    {
                        modem.BER = Convert.ToInt32(value);
                    }
                    catch (OverflowException)
                    {
                        modem.BER = null;
                    }
                    catch (FormatException)
                    {
                        modem.BER = -1;
                    }
                }

                if (commandResult.TryGetValue(STATUS, out value))
                {
                    // Compared after ToUpper, so "suitable" and "Low Rssi" also match; any other
                    // text becomes Other, and an absent key leaves Status unchanged.
                    if (value.ToUpper() == "SUITABLE")
                    {
                        modem.Status = RecStatus.Suitable;
                    }
                    else if (value.ToUpper() == "LOW RSSI")
                    {
                        modem.Status = RecStatus.LowRSSI;
                    }
                    else
                    {
                        modem.Status = RecStatus.Other;
                    }
                }

                // Reached unless an exception escapes the per-field catches, which the outer catch
                // turns into false.
                return true;
            }
            catch
            {
                return false;
            }
        }

        #region Common

        /// <summary>
        /// Confidence 124–127 selects fixed-width degrees/minutes/seconds text whose first
        /// character is skipped. Any other confidence reads the text as a decimal DDMM.mmm number.
        /// The caller then applies the hemisphere signs.
        /// </summary>
        public float ConvertDegreesAngleToCoordinates(string degreesAngle, int confidence, bool isLat)
        {
            if (confidence > 123 && confidence < 128)
            {

                int intPart;
                float minutes;
                float seconds;
                if (isLat)
                {
                    // Latitude layout: two degree digits from index 1, two minute digits from
                    // index 3, and four digits from index 6 that hold hundredths of a second.
                    // "+5130.1550" gives 51 + 30/60 + 15.5/3600, about 51.5043.
                    intPart =
                        int.Parse(degreesAngle.Substring(1, 2), NumberFormatInfo.InvariantInfo);
                    minutes = float.Parse(degreesAngle.Substring(3, 2), NumberFormatInfo.InvariantInfo);
                    seconds = float.Parse(degreesAngle.Substring(6, 4), NumberFormatInfo.InvariantInfo);
                    return intPart + (minutes / 60) + ((seconds / 100) / 3600);
                }
                // Longitude layout has three degree digits: "+00107.3000" gives 1 + 7/60 + 30/3600
                // = 1.125.
                intPart =
                    int.Parse(degreesAngle.Substring(1, 3), NumberFormatInfo.InvariantInfo);
                minutes = float.Parse(degreesAngle.Substring(4, 2), NumberFormatInfo.InvariantInfo);
                seconds = float.Parse(degreesAngle.Substring(7, 4), NumberFormatInfo.InvariantInfo);
                return intPart + (minutes / 60) + ((seconds / 100) / 3600);

            }

            else
            {
                try
                {
                    // Integer division of the truncated value gives the degrees and the remainder
                    // gives the minutes. For example, 5130.5 gives 51 + 30.5/60, about 51.5083,
                    // and -5130.5 gives about -51.5083.
                    float input = float.Parse(degreesAngle, NumberFormatInfo.InvariantInfo);
                    int degrees = (int)input / 100;
                    float minutes = input % 100;
                    return (degrees + minutes / 60);
                }
                catch (Exception ex)
                {
                    // Text that is not a number gives 0 after logging, instead of failing the
                    // parse.
                    Log.Error(TAG, ex);
                    return 0.0f;
                }
            }
            
        }


        /// <summary>
        /// Expects [±]DDMM.SS… for latitude or [±]DDDMM.SS… for longitude. The first two digits
        /// after the point are whole seconds and the rest are decimals. For example, "-5130.1550"
        /// gives -(51 + 30/60 + 15.5/3600). The sign applies to the whole coordinate.
        /// </summary>
        public float ConvertDegreesAngleToCoordinates(string location, bool isLongitude)
        {
            // The sign is read before the trims remove it; the magnitude is built unsigned and the
            // sign is applied at the end.
            bool isnegative = location.StartsWith("-");
            location = location.Trim('+');
            location = location.Trim('-');
            float degrees;
            float minutes;
            float seconds;
            // first get the degrees
            string[] aNumber = location.Split('.');
            // Text without a decimal point has no second element, and reading aNumber[1] throws.
            string degree = aNumber[0];

            string minutesSeconds = aNumber[1];

            if (isLongitude)
            {
                // "00107.3000" gives degrees 1, minutes 7 and seconds 30.00, so the result is
                // 1.125.
                degrees = float.Parse(new string(degree.Take(3).ToArray()), NumberFormatInfo.InvariantInfo);
                minutes = float.Parse(new string(degree.Skip(3).ToArray()), NumberFormatInfo.InvariantInfo);
            }
            else
            {
                degrees = float.Parse(new string(degree.Take(2).ToArray()), NumberFormatInfo.InvariantInfo);
                minutes = float.Parse(new string(degree.Skip(2).ToArray()), NumberFormatInfo.InvariantInfo);
            }

            // The fraction digits are split after the second one: "1550" becomes 15.50 seconds.
            seconds =
                float.Parse(new string(minutesSeconds.Take(2).ToArray()) + "." +
                                     (new string(minutesSeconds.Skip(2).ToArray())), NumberFormatInfo.InvariantInfo);

            float coordinate = degrees + (minutes / 60.0f) + (seconds / 3600.0f);
            return isnegative ? -coordinate : coordinate;
        }
        #endregion

        #endregion

        #endregion
    }
}
