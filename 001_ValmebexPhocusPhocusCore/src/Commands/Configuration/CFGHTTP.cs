using Valmebex.Commands.Fields;

namespace Valmebex.Phocus.PhocusCore.Commands.Configuration
{
    /// <summary>
    /// The modem's HTTP upload: timeouts, server, path, and the noise and radio upload rates and depths.
    /// </summary>
    public class CFGHTTP : PhocusCommand
    {
        #region Members

        private const string COMMAND = "CFGHTTP";

        #endregion

        #region Properties

        /// <summary>
        /// Whether HTTP upload is on.
        /// </summary>
        public FieldFlag enable { get; } = new FieldFlag();

        /// <summary>
        /// IP timeout in seconds.
        /// </summary>
        public FieldInt32 ip_timeout { get; } = new FieldInt32();

        /// <summary>
        /// Transaction timeout in seconds.
        /// </summary>
        public FieldInt32 transaction { get; } = new FieldInt32();

        /// <summary>
        /// Response timeout in seconds.
        /// </summary>
        public FieldInt32 response { get; } = new FieldInt32();

        /// <summary>
        /// Server port.
        /// </summary>
        public FieldInt32 port { get; } = new FieldInt32();

        /// <summary>
        /// Server domain.
        /// </summary>
        public FieldString domain { get; } = new FieldString();

        /// <summary>
        /// Server path.
        /// </summary>
        public FieldString path { get; } = new FieldString();

        /// <summary>
        /// Noise upload rate.
        /// </summary>
        public FieldInt32 noise_rate { get; } = new FieldInt32();

        /// <summary>
        /// Noise upload depth.
        /// </summary>
        public FieldInt32 noise_depth { get; } = new FieldInt32();

        /// <summary>
        /// Radio upload rate.
        /// </summary>
        public FieldInt32 radio_rate { get; } = new FieldInt32();

        /// <summary>
        /// Radio upload depth.
        /// </summary>
        public FieldInt32 radio_depth { get; } = new FieldInt32();

        #endregion

        #region Constructors

        public CFGHTTP()
            : this(true, "/")
        {
        }

        public CFGHTTP(bool enable, string sendPrefix)
            : base(COMMAND, sendPrefix, "")
        {
            Fields.Add(this.enable);
            Fields.Add(ip_timeout);
            Fields.Add(transaction);
            Fields.Add(response);
            Fields.Add(port);
            Fields.Add(domain);
            Fields.Add(path);
            Fields.Add(noise_rate);
            Fields.Add(noise_depth);
            Fields.Add(radio_rate);
            Fields.Add(radio_depth);
            this.enable.Value = enable;
        }

        #endregion
    }
}
