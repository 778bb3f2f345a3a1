// Stand-in for the Firebase realtime database client's query builder: only the members 008 calls.
// Each step adds a REST parameter; OnceAsync sends GET {base}{path}.json?{parameters}.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Firebase.Database.Query
{
    /// <summary>
    /// A child path with its ordering and filter parameters.
    /// </summary>
    public class FirebaseQuery
    {
        private readonly FirebaseClient m_client;
        private readonly string m_path;
        private readonly List<KeyValuePair<string, string>> m_parameters;

        internal FirebaseQuery(FirebaseClient client, string path, List<KeyValuePair<string, string>> parameters)
        {
            m_client = client;
            m_path = path;
            m_parameters = parameters;
        }

        /// <summary>
        /// Orders the children by key (orderBy="$key").
        /// </summary>
        public FirebaseQuery OrderByKey()
        {
            return With("orderBy", JsonConvert.SerializeObject("$key"));
        }

        /// <summary>
        /// Keeps children ordered at or after value (startAt="value").
        /// </summary>
        public FirebaseQuery StartAt(string value)
        {
            return With("startAt", JsonConvert.SerializeObject(value));
        }

        /// <summary>
        /// Keeps the first count children (limitToFirst=count).
        /// </summary>
        public FirebaseQuery LimitToFirst(int count)
        {
            return With("limitToFirst", count.ToString());
        }

        /// <summary>
        /// The URL the query reads.
        /// </summary>
        private string BuildUrl()
        {
            string query = string.Join("&", m_parameters.Select(p => p.Key + "=" + Uri.EscapeDataString(p.Value)));
            return m_client.BaseUrl + m_path + ".json" + (query.Length > 0 ? "?" + query : "");
        }

        /// <summary>
        /// Reads the query once; a JSON object reply gives one item per child, null gives none.
        /// </summary>
        public async Task<IReadOnlyCollection<FirebaseObject<T>>> OnceAsync<T>()
        {
            using (HttpClient client = new HttpClient())
            {
                HttpResponseMessage response = await client.GetAsync(BuildUrl()).ConfigureAwait(false);
                response.EnsureSuccessStatusCode();
                string body = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
                JToken reply = JToken.Parse(body);
                List<FirebaseObject<T>> items = new List<FirebaseObject<T>>();
                if (reply is JObject)
                    foreach (JProperty child in ((JObject)reply).Properties())
                        items.Add(new FirebaseObject<T>(child.Name, child.Value.ToObject<T>()));
                return items;
            }
        }

        private FirebaseQuery With(string name, string value)
        {
            List<KeyValuePair<string, string>> parameters = new List<KeyValuePair<string, string>>(m_parameters);
            parameters.Add(new KeyValuePair<string, string>(name, value));
            return new FirebaseQuery(m_client, m_path, parameters);
        }
    }
}
