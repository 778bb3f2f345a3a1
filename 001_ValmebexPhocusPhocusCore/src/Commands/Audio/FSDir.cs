using System;
using System.Collections.Generic;
using Valmebex.Commands.Fields;
using Valmebex.Phocus.PhocusCore.Fields;

namespace Valmebex.Phocus.PhocusCore.Commands.Audio
{
    /// <summary>
    /// Lists the recordings in the module's file store. Each reply line "FILE n: index,logger
    /// serial,dd/MM/yy HH:mm:ss" becomes one entry of IndexList.
    /// </summary>
    public class FSDir : PhocusCommand
    {
        #region Nested types

        /// <summary>
        /// One stored recording.
        /// </summary>
        public class FileEntry
        {
            /// <summary>
            /// The file's index in the store.
            /// </summary>
            public FieldInt32 Index { get; } = new FieldInt32();

            /// <summary>
            /// The serial of the logger that recorded it.
            /// </summary>
            public FieldLong Id { get; } = new FieldLong();

            /// <summary>
            /// When it was recorded.
            /// </summary>
            public FieldTimestamp RecTime { get; } = new FieldTimestamp();
        }

        #endregion

        #region Members

        private const string COMMAND = "FSDIR";
        private const string FILE = "FILE ";

        #endregion

        #region Properties

        /// <summary>
        /// The files listed by the last reply.
        /// </summary>
        public List<FileEntry> IndexList { get; } = new List<FileEntry>();

        #endregion

        #region Constructors

        public FSDir(string sendPrefix)
            : base(COMMAND, sendPrefix, "")
        {
        }

        #endregion

        #region Methods

        protected override bool OnParse(Dictionary<string, string> commandResult)
        {
            if (commandResult == null)
            {
                return false;
            }
            IndexList.Clear();
            string value;
            for (int file = 0; commandResult.TryGetValue(FILE + file, out value); file++)
            {
                string[] parts = value.Split(',');
                FileEntry entry = new FileEntry();
                if (parts.Length == 3 && entry.Index.Parse(parts[0].Trim()) && entry.Id.Parse(parts[1].Trim()) && entry.RecTime.Parse(parts[2].Trim()))
                {
                    IndexList.Add(entry);
                }
            }
            return true;
        }

        #endregion
    }
}
