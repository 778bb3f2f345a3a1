using Valmebex.Commands.Fields;

namespace Valmebex.Phocus.PhocusCore.Commands.Configuration
{
    /// <summary>
    /// Selects the product code that the configuration commands after it apply to.
    /// </summary>
    public class CFGProduct : PhocusCommand
    {
        #region Members

        private const string COMMAND = "CFGPRODUCT";

        #endregion

        #region Properties

        /// <summary>
        /// The product code, e.g. "0x0201".
        /// </summary>
        public FieldString Product { get; } = new FieldString();

        #endregion

        #region Constructors

        public CFGProduct(string sendPrefix)
            : base(COMMAND, sendPrefix, "")
        {
            Fields.Add(Product);
        }

        #endregion
    }
}
