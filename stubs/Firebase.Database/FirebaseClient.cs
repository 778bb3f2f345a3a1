// Stand-in for the Firebase realtime database client (FirebaseClient, FirebaseObject<T>): only the
// members 008 calls. It sends the Firebase REST query for a child path and reads the JSON reply.
using System.Collections.Generic;
using Firebase.Database.Query;

namespace Firebase.Database
{
    /// <summary>
    /// Client for a database at a base URL, e.g. "http://127.0.0.1:8750/".
    /// </summary>
    public class FirebaseClient
    {
        public FirebaseClient(string baseUrl)
        {
            BaseUrl = baseUrl.EndsWith("/") ? baseUrl : baseUrl + "/";
        }

        internal string BaseUrl { get; private set; }

        /// <summary>
        /// A query on the child at the given path below the base URL.
        /// </summary>
        public FirebaseQuery Child(string resourceName)
        {
            return new FirebaseQuery(this, resourceName.Trim('/'), new List<KeyValuePair<string, string>>());
        }
    }

    /// <summary>
    /// One child of a query's reply: its key and its value read as T.
    /// </summary>
    public class FirebaseObject<T>
    {
        public FirebaseObject(string key, T obj)
        {
            Key = key;
            Object = obj;
        }

        public string Key { get; private set; }

        public T Object { get; private set; }
    }
}
