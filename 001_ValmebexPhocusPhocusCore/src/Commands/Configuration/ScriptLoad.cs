using System.Text;
using Valmebex.Commands.Fields;

namespace Valmebex.Phocus.PhocusCore.Commands.Configuration
{
    /// <summary>
    /// Loads one of the modem's scripts. The command carries the script's number and length;
    /// the script text goes as the payload when the module asks for it.
    /// </summary>
    public class ScriptLoad : PhocusCommand
    {
        #region Members

        private const string COMMAND = "SCRIPTLOAD";
        private readonly byte[] m_Script;

        #endregion

        #region Properties

        /// <summary>
        /// The script's number.
        /// </summary>
        public FieldInt32 Number { get; } = new FieldInt32();

        /// <summary>
        /// The script's length in bytes.
        /// </summary>
        public FieldInt32 Length { get; } = new FieldInt32();

        public override byte[] Payload
        {
            get { return m_Script; }
        }

        #endregion

        #region Constructors

        public ScriptLoad(int number, string script)
            : base(COMMAND, "/", "")
        {
            m_Script = Encoding.ASCII.GetBytes(script ?? "");
            Fields.Add(Number);
            Fields.Add(Length);
            Number.Value = number;
            Length.Value = m_Script.Length;
        }

        #endregion
    }
}
