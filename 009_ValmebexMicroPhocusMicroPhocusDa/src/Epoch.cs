using System;
using System.Collections.Generic;

namespace Valmebex.MicroPhocus.MicroPhocusDatabase
{
    public partial class Epoch
    {
        /// <summary>
        /// Stored in epoch_result_code as an integer. Member order fixes the numbers 0 to 5, so new
        /// codes must go at the end to keep stored values meaning the same.
        /// </summary>
        public enum ReportCode
        {
            LOG_EPOCH_RESULT_ERROR = 0,/**< Something was wrong with the epoch  */
            LOG_EPOCH_RESULT_OK,/**< The epoch completed successfully  */
            LOG_EPOCH_RESULT_CANCELLED,/**< The epoch was canceled before the correct number of seconds  */
            LOG_EPOCH_RESULT_LOW_BAT,/**< The epoch did not collect all its samples because the on-board battery  */
                                     /**<                                                    was too low  */
            LOG_EPOCH_RESULT_LOW_TEMP,/**< The epoch did not collect all its samples because the temperature  */
                                      /**<                                                 was too low.  */
            LOG_EPOCH_RESULT_RUNNING //!< The epoch is collecting data now.
        }

        /// <summary>
        /// gets the Epoch Result Code
        /// </summary>
        public ReportCode ReportCodeEnum
        {
            get
            {
                // A row with no code reads as OK. Any stored integer is cast without a range
                // check, so a value outside 0 to 5 gives an unnamed enum value.
                if ( epoch_result_code.HasValue )
                    return (ReportCode)epoch_result_code.Value;
                return ReportCode.LOG_EPOCH_RESULT_OK;
            }
        }

        public Epoch()
        {
            Histograms = new HashSet<Histogram>();
        }
    
        public long id { get; set; }
        public System.DateTime start_date_time { get; set; }
        public long? cnv { get; set; }
        public long? lcf { get; set; }
        public float? battery_voltage { get; set; }
        public float? battery_percent_remaining { get; set; }
        public float? temperature { get; set; }
        public long? coulomb_count { get; set; }
        public string sound_file { get; set; }
        public long logger_serial { get; set; }
        public long config_guid { get; set; }
        public float? latitude { get; set; }
        public float? longitude { get; set; }
        public int? outlier_thresh { get; set; }
        public int? TH2 { get; set; }
        public int? TH3 { get; set; }
        public int? TH4 { get; set; }
        public int? CNT2 { get; set; }
        public int? CNT3 { get; set; }
        public int? CNT4 { get; set; }
        public int? duration { get; set; }
        public string radio_sound_file { get; set; }
        public int? epoch_result_code { get; set; }
    
        public virtual Configuration Configuration { get; set; }
        public virtual Logger Logger { get; set; }
        public virtual ICollection<Histogram> Histograms { get; set; }
    }
}
