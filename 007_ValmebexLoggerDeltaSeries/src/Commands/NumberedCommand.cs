using System.Xml.Serialization;

namespace Valmebex.Logger.DeltaSeries.Commands
{
    /// <summary>
    /// Base class for commands that have a number after the prefix, eg CTRL0, CTRL1.
    /// </summary>
    public abstract class NumberedCommand : DeltaCommand
    {
        private int m_CommandNumber;
        /// <summary>
        /// Gets whatever this command has a number, e.g CTRL0.
        /// </summary>
        [XmlAttribute]
        public int Number
        {
            get { return m_CommandNumber; }
            // Rebuilds the prefix from the stored base prefix, so TOT with 5 gives TOT5.
            set { m_CommandNumber = value; CommandPrefix = CompilePrefix(m_Prefix, m_CommandNumber); }
        }
        private string m_Prefix = string.Empty;

        public NumberedCommand(string commandPrefix, int number) : 
            base(CompilePrefix(commandPrefix, number), DEFAULT_SEND_PREFIX, DEFAULT_RECEIVE_PREFIX)
        {
            m_Prefix = commandPrefix;
            m_CommandNumber = number;
        }
        /// <summary>
        /// Number stays 0 and the prefix gets 0 appended, e.g. CTRL0.
        /// </summary>
        public NumberedCommand(string commandPrefix) :
            base(CompilePrefix(commandPrefix, 0), DEFAULT_SEND_PREFIX, DEFAULT_RECEIVE_PREFIX)
        {
            m_Prefix = commandPrefix;
        }
        private static string CompilePrefix(string commandPrefix, int number)
        {
            // The DSC prefix never takes a number, though Number still stores it.
            if (commandPrefix == "DSC") return commandPrefix;
            return commandPrefix + number.ToString();
        }
    }
}
