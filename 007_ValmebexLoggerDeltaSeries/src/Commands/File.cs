/*
 * Concrete FileBase for a path and prefix pair whose GetFileContents, and so FileLength, return
 * the private Contents byte array.
 */
using System.IO;

namespace Valmebex.Logger.DeltaSeries.Commands
{
    public class File : FileBase
    {

        public File(string filePath, string sendPrefix, string receivePrefix)
            : base(filePath, sendPrefix, receivePrefix)
        {
        }

        public override byte[] GetFileContents()
        {
            return Contents;
        }


        private byte[] Contents { get; set; }
    }
}
