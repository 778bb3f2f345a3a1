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

        /// <summary>
        /// Copies the fields of a native find result into managed types.
        /// </summary>
        public FindData(Win32API.Win32FindData objFindData)
        {
            FileAttributes = (FileAttributes)objFindData.FileAttributes;

            // Each value keeps only the low 16 bits of both halves, joined into a 32-bit number
            // before conversion.
            uint lngTime = ((objFindData.creationTime_lowDateTime & 0xFFFF) + ((objFindData.creationTime_highDateTime & 0xFFFF) << 16));
            dtCreation = Win32API.GetDateTimeFromTimeT(lngTime);

            lngTime = ((objFindData.lastAccessTime_lowDateTime & 0xFFFF) + ((objFindData.lastAccessTime_highDateTime & 0xFFFF) << 16));
            dtLastAccess = Win32API.GetDateTimeFromTimeT(lngTime);

            lngTime = ((objFindData.lastWriteTime_lowDateTime & 0xFFFF) + ((objFindData.lastWriteTime_highDateTime & 0xFFFF) << 16));
            dtLastWrite = Win32API.GetDateTimeFromTimeT(lngTime);

            // File size is built the same way, so it can never exceed 32 bits.
            lngTime = ((objFindData.nFileSizeLow & 0xFFFF) + ((objFindData.nFileSizeHigh & 0xFFFF) << 16));
            FileSize = lngTime;

            FileName = objFindData.fileName;
        }
    }
}
