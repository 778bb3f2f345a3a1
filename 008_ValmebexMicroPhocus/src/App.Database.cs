using GeneralSettings;
using Valmebex.MicroPhocus.MicroPhocusDatabase;

namespace Valmebex.MicroPhocus
{
    public partial class App
    {
        /// <summary>
        /// Sets the database's data path (IsDatabaseUpdateRequired does, and updates an older
        /// database there to the program's version).
        /// </summary>
        partial void SetDataPath()
        {
            DbAdapter.IsDatabaseUpdateRequired(LocationSettings.GetCurrentPhocusDBPath());
        }
    }
}
