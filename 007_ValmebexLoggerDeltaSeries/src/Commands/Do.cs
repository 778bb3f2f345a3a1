using Valmebex.Logger.DeltaSeries;
using Valmebex.Logger.DeltaSeries.Fields;

namespace Valmebex.Logger.DeltaSeries.Commands
{
    /// <summary>
    /// Script Run and Output Redirect
    /// Executes a previously loaded script.
    /// The optional output parameter is a path for the file on the SD card.
    /// Place an asterisk at the front of the path to interpret the path as relative to the root of the SD card. Otherwise, it is interpreted as relative to the folder containing the script currently running.
    /// If the parameter begins with a * character, then the command will response with ENQ if the script file was found, or NAK if it was not found.
    /// If the parameter does not begin with a * character, then the command will return only ENQ.
    /// Whilst the script is running, any output produced by the script will be redirected to the file path indicated by this command.
    /// The redirect remains in place until the script has finished. If a different redirect is required, the script must explicitly redirect output to it specifically.
    /// The command will execute in parallel with the script. The logger will respond with ENQ if the script and redirect were loaded successfully, or NAK if the script was not found or there is no free script engine available.
    /// 07 DO script.pws *out.txt 0D
    /// 06
    /// </summary>
    public class Do : DeltaCommand
    {
        /// <param name="targetScript">script to execute</param>
        /// <param name="outputPath">the path/(file) to write to</param>
        public Do(string targetScript, string outputPath, string sendPrefix, string receivePrefix)
            : base("DO", sendPrefix, receivePrefix)
        {
            // The script name comes first and the output path second, as in DO script.pws
            // *out.txt. Both fields are marked Always.
            this.Fields.Add(new FieldString(targetScript) { Priority = FieldPriority.Always });
            // A leading * makes the path relative to the SD card root. It also makes the logger
            // answer NAK when the script is not found, not just ENQ.
            this.Fields.Add(new FieldString(outputPath) { Priority = FieldPriority.Always });
        }
    }
}
