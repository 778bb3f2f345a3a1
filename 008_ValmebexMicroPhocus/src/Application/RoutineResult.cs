using System.Collections.Generic;
using System.Text;

namespace Valmebex.Data
{
    /// <summary>
    /// The outcome of a routine: whether it succeeded, and its messages grouped by key (a logger
    /// serial or a part of the routine). Messages under one key are joined line by line.
    /// </summary>
    public class RoutineResult
    {
        #region Properties

        public bool Success { get; set; }

        public Dictionary<string, StringBuilder> Messages { get; } = new Dictionary<string, StringBuilder>();

        public bool HasMessages
        {
            get { return Messages.Count > 0; }
        }

        #endregion

        #region Methods

        public void AddMessage(string key, string text)
        {
            StringBuilder messages;
            if (Messages.TryGetValue(key, out messages))
            {
                messages.AppendLine().Append(text);
            }
            else
            {
                Messages.Add(key, new StringBuilder(text));
            }
        }

        #endregion
    }
}
