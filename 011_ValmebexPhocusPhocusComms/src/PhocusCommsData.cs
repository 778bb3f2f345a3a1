/*
 * Holds what a command exchange or a bulk download produces. ExecuteCommand fills a CommsResult
 * with every reply line, the parameter names and values in parallel lists, a table of upper-case
 * keys, the status code and the status line. ResultCode_dict gives the text for a status.
 * CommsCorrelationData carries DownloadBulk's unpacked samples with its final code.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Valmebex.Phocus.PhocusComms
{
    public class CommsCorrelationData
    {
        public int sample_frequency;
        public Int16[] radio_samples;
        public Int16[] noise_samples;
        public ResultCodes result_code;
    }

    public class CommsResult
    {
        /// <summary>
        /// Text for each status. DisplayResult and ResultDescription index this table directly, so
        /// any status number the device sends that is not listed here makes them throw
        /// KeyNotFoundException.
        /// </summary>
        public static readonly Dictionary<uint, string> ResultCode_dict = new Dictionary<uint, string>() 
        {
            { (uint)ResultCodes.UNDEFINED_ERROR, "undefined error"},
            { (uint)ResultCodes.OK, "OK" },
            { (uint)ResultCodes.SYNTAX_ERROR, "syntax error" },
            { (uint)ResultCodes.OVERFLOW_ERROR, "overflow error" },
            { (uint)ResultCodes.FAILURE, "failure" },
            { (uint)ResultCodes.PARAM_OMITTED, "parameter omitted" },
            { (uint)ResultCodes.PARAM_BAD, "parameter bad" },
            { (uint)ResultCodes.TIMEOUT, "timeout" },
            { (uint)ResultCodes.EXIT, "exit" },
            { (uint)ResultCodes.WAITING_FOR_DATA, "waiting for data" },
            { (uint)ResultCodes.NO_LOG, "no log" },
            { (uint)ResultCodes.NOT_SUPPORTED, "not supported" },
            { (uint)ResultCodes.UNKNOWN_COMMAND, "unkown command" },
            { (uint)ResultCodes.TERMINAL_TIMEOUT, "terminal timeout" },
            { (uint)ResultCodes.USER_CANCELLED, "user cancelled" },
            { (uint)ResultCodes.MEMORY_FULL, "memory full" },
            { (uint)ResultCodes.PHSCMD_ERR_END_LOG, "end of log" },
            { (uint)ResultCodes.PHSCMD_ERR_ROP_RKEY, "remote operation refused (radio key)" },

            { (uint)ResultCodes.COM_BAD_CRC, "COM bad CRC" },
            { (uint)ResultCodes.COM_UNKNOWN_COMMAND, "COM unknown command" },
            { (uint)ResultCodes.COM_BAD_LENGTH, "COM bad length" },
            { (uint)ResultCodes.COM_TIMEOUT, "COM timeout" },
            { (uint)ResultCodes.COM_BAD_DATA, "COM bad data" },
            { (uint)ResultCodes.COM_COMMAND_FAILED, "COM command failed" },
            { (uint)ResultCodes.COM_NOT_ALLOWED, "COM not allowed" },
            { (uint)ResultCodes.COM_BAD_RESPONSE, "COM bad response" },
            { (uint)ResultCodes.COM_NOT_SUPPORTED, "COM not supported" },
            { (uint)ResultCodes.COM_NO_LOG, "COM no log" },

            { (uint)ResultCodes.RX_BAD_CRC,"RX bad CRC"},
            { (uint)ResultCodes.RX_UNKNOWN_RESPONSE,"RX unknown response"},
            { (uint)ResultCodes.RX_BAD_LENGTH,"RX bad length"},
            { (uint)ResultCodes.RX_TIMEOUT,"RX timeout"},
            { (uint)ResultCodes.RX_BAD_DATA,"RX bad data"},
            { (uint)ResultCodes.RX_WAKEUP_FAILED,"RX wakeup failed"},

            { (uint)ResultCodes.START_FRONT_EDGE,"START - front edge"},
            { (uint)ResultCodes.START_MOM_PRESS,"START - momentary press"},
            { (uint)ResultCodes.START_HOLD_DOWN,"START - hold down"},
            { (uint)ResultCodes.START_RELEASE,"START - release"},
            { (uint)ResultCodes.STOP_FRONT_EDGE,"STOP - front edge"},
            { (uint)ResultCodes.STOP_MOM_PRESS,"STOP - momentary press"},
            { (uint)ResultCodes.STOP_HOLD_DOWN,"STOP - hold down"},
            { (uint)ResultCodes.STOP_RELEASE,"STOP - release"},

            { (uint)ResultCodes.PC_MALFORMED_RESPONSE,"PC malformed response"},
            { (uint)ResultCodes.PC_UNKNOWN_RESULT_CODE,"PC unknown result code"},
            { (uint)ResultCodes.PC_COMMS_NOT_RESPONDING,"PC Comms Device not responding"},
            { (uint)ResultCodes.PC_COMMS_NOT_FOUND,"PC Comms Device not found"},
            { (uint)ResultCodes.PC_USER_CANCELLED,"PC user cancelled"},
            { (uint)ResultCodes.PC_FAILURE,"PC other error"},
        };

        /// <summary>
        /// parameter[i] and data[i] come from the same reply line, so an index from FindParam reads
        /// the value from data. line holds every non-blank line, including those lines and the
        /// status line.
        /// </summary>
        public List<string> line;
        public List<string> parameter;
        public List<string> data;
        /// <summary>
        /// Keys here are trimmed and upper-case, unlike the entries in parameter.
        /// </summary>
        public Dictionary<string, string> ResultData { get; set; }
        public ResultCodes result_code;
        public string result_line;

        public bool Success { get { return (result_code == ResultCodes.OK); } }

        /// <summary>
        /// A new result reports OK, and so Success, until a caller sets another code.
        /// </summary>
        public CommsResult()
        {
            line = new List<string>();
            parameter = new List<string>();
            data = new List<string>();
            ResultData = new Dictionary<string, string>();
            result_code = ResultCodes.OK;
        }

        /// <summary>
        /// Fills result_line with the table text only when no status line was stored. It then
        /// prints the code and text in red if CommsConsole.HasConsole is true, and sets the console
        /// colour to white afterwards.
        /// </summary>
        public void DisplayResult()
        {
            if (result_line == null)
            {
                result_line = ResultCode_dict[(uint)result_code];
            }

            if (CommsConsole.HasConsole)
            {
                Console.ForegroundColor = ConsoleColor.Red;
                Console.WriteLine("(" + result_code.ToString() + ") " + result_line);
                Console.ForegroundColor = ConsoleColor.White;
            }
        }

        /// <summary>
        /// Matching ignores case but is otherwise exact, and the stored name keeps any spaces
        /// before the colon. For the line "Volt : 3.3", FindParam("Volt") returns -1 while
        /// FindParam("volt ") finds it. Returns the first match, or -1.
        /// </summary>
        public int FindParam(String param)
        {
            param = param.ToLower();

            // Are there any?
            if (parameter.Count() == 0)
                return -1;

            for (int i = 0; i < parameter.Count(); i++)
            {
                if (param == parameter[i].ToLower())
                    return i;
            }

            return -1;
        }

        public String ResultDescription()
        {
            return ResultCode_dict[(uint)result_code];
        }
    }
}
