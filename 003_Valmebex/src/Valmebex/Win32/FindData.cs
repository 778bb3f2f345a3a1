/*
 * Converts a Win32 find-data record into managed values: the file attributes, the three timestamps
 * as DateTime values, the 64-bit file size and the file name. All conversion happens once in the
 * constructor, and afterwards the public fields can be read or overwritten freely.
 */
using System;
using System.IO;
using System.Windows.Forms;
using Valmebex.Win32;
using DalleRex.CommonLib;


namespace Valmebex.Win32
{
    public class FindData
    {
        public FileAttributes FileAttributes=FileAttributes.None;

        public DateTime dtCreation = new DateTime();

        public DateTime dtLastAccess = new DateTime();

        public DateTime dtLastWrite = new DateTime();

        public ulong FileSize = 0;
        public string FileName = "";

        public FindData(Win32API.Win32FindData objFindData)
        {
            // The attribute bits are cast directly to the .NET FileAttributes flags, so matching
            // bit values carry over as they are.
            FileAttributes = (FileAttributes)objFindData.FileAttributes;

            // Each value joins both 32-bit halves into a 64-bit number
            // before conversion.
            ulong lngTime = (((ulong)objFindData.creationTime_highDateTime << 32) | objFindData.creationTime_lowDateTime);
            // FromFileTime reads the combined value as Windows file-time ticks and returns local
            // time.
            dtCreation = DateTime.FromFileTime((long)lngTime);

            lngTime = (((ulong)objFindData.lastAccessTime_highDateTime << 32) | objFindData.lastAccessTime_lowDateTime);
            dtLastAccess = DateTime.FromFileTime((long)lngTime);

            lngTime = (((ulong)objFindData.lastWriteTime_highDateTime << 32) | objFindData.lastWriteTime_lowDateTime);
            dtLastWrite = DateTime.FromFileTime((long)lngTime);

            // File size is built the same way from its two 32-bit halves.
            lngTime = (((ulong)objFindData.nFileSizeHigh << 32) | objFindData.nFileSizeLow);
            // Example: high part 1 and low part 16 give 4,294,967,312 bytes.
            FileSize = lngTime;

            FileName = objFindData.fileName;
        }
    }
}
