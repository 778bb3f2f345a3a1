using System.Collections;

namespace DalleRex.CommonData
{
    /// <summary>
    /// Fetches the data of a RemotePWObject from wherever it is held.
    /// </summary>
    public interface IRemoteCallback
    {
        object GetData(RemotePWObject remoteObject, DataTypes dataType);
        ArrayList GetDataCollection(RemotePWObject remoteObject, DataTypes dataType);
        bool ContainsData(RemotePWObject remoteObject, DataTypes dataType);
    }
}
