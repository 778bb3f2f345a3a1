using System.Collections;
using System;
using Valmebex.Utilities;
using DalleRex.CommonData;

namespace DalleRex.CommonData
{
	/// <summary>
	/// Summary description for NetworkConfigClass.
	/// Stores the phone network names and numbers.
	/// </summary>
	public class NetworkConfig:IEnumerable
	{
        #region Private Properties

		// Pair class to hold Network names and id's
	   public class Network
		{

            private string m_Name;
            private string m_Number;

            public Network( string name, string number)
            { m_Name=name;m_Number=number; }

            public string Name { get { return m_Name; } }

            public string PhoneNumber { get { return m_Number; } }

            public override string ToString()
            { return String.Format("{0}({1})",m_Name,m_Number); }

            public string Text { get { return this.ToString(); } }

		}// class Network

        private Network[] m_Networks;
        
        /// <summary>
        /// Section name for the total count; each network lives in its own section
        /// "Network/Network{n}", numbered from 1.
        /// </summary>
        const string m_Network="Network";

        #endregion Private Properties

        #region Enumerator Class

		public class NetEnumerator: IEnumerator
		{
			private int nIndex;
			private NetworkConfig collection;
			public NetEnumerator(NetworkConfig coll)
			{
				collection = coll;
				nIndex = -1;
			}

            public void Reset()
			{ nIndex = -1; }

            public bool MoveNext()
            {
                nIndex++;
                // MoveNext does not check for a null array; Load always creates one, so
                // enumeration starts only after construction.
                return(nIndex < collection.m_Networks.GetLength(0));
            }

			public object Current 
			{ get { return (collection.m_Networks[nIndex]); } }

		} // end of enumerator class

        #endregion Enumerator Class

		public NetworkConfig()
		{ Load(); }
          
		private void Load()
		{
            ConfigFile f=new ConfigFile();
			// A missing, zero or unreadable total counts as 0 and triggers the defaults below. A
			// negative total skips that and fails when the array is created.
			int total=f.GetInteger(m_Network,"Total",0);

			// look up the total. If there are none there then
			// we want to set a default
			if(total==0)
			{
				// The defaults are written back to the config file, so they persist and later
				// loads read them as configured data.
				f.SetString(m_Network,"Total","4");
				f.SetString("Network/Network1","Name","02");
				f.SetString("Network/Network1","Number","00447700900001");
				f.SetString("Network/Network2","Name","Orange");
				f.SetString("Network/Network2","Number","00447700900002");
				f.SetString("Network/Network3","Name","Vodafone");
				f.SetString("Network/Network3","Number","00447700900003");
				f.SetString("Network/Network4","Name","T-Mobile");
				// Network4's default number is the same as Network1's, so FindByNumber with that
				// number returns both.
				f.SetString("Network/Network4","Number","00447700900001");

				total=4;
			}

			// create an array, the size of how many items are in the key file
            m_Networks=new Network[total];

			// Numbering is 1-based in the file and 0-based in the array. A missing section yields
			// a network with empty name and number rather than an error.
			for(int n=1;n<= total;n++)
			{
				// Create a section key
				string section="Network/Network" + n.ToString();
				string name=f.GetString(section,"Name","");
				string number=f.GetString(section,"Number","");

                m_Networks[n-1]=new Network(name,number);

			}			
		}

        public Network[] FindByNumber(string number)
        {
            ArrayList Networks=new ArrayList();
            // Every network whose number matches is returned; with no match the result is an empty
            // array, never null.
            foreach(Network net in this)
                if(net.PhoneNumber==number)
                    Networks.Add(net);
            Network[] ret=new Network[Networks.Count];
            for(int i=0;i<Networks.Count;i++)
                ret[i]=Networks[i] as Network;
            return ret;
        }

        public Network[] GetNetworks()
        { return m_Networks; }

        /// <summary>
        /// Finds the first network with the given name
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        public Network FindByName(string name)
        {
            foreach(Network net in this)
            {
                // The name comparison is exact and case-sensitive; null means no match.
                if(net.Name==name)
                    return net;
            }
            return null;
        }

		public NetEnumerator GetEnumerator()
		{ return new NetEnumerator(this); }

        IEnumerator IEnumerable.GetEnumerator()
        { return GetEnumerator(); }

	} // End of NetworkConfig class


}
