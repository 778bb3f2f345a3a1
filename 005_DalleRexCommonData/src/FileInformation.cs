using System;
using System.Text;

namespace DalleRex.CommonData
{
    /// <summary>
    /// Read-only view over a fixed 512-byte record; every field is decoded on demand at a fixed
    /// offset.
    /// </summary>
    public class FileInformation
    {
        /// <summary>
        /// The byte[] conversion hands out this same array, so writes by the caller show up in the
        /// properties.
        /// </summary>
        private byte[] data = new byte[512];
        /// <summary>
        /// Byte Array Implicit Conversion Operator
        /// </summary>
        /// <param name="fi">The Instance to Convert</param>
        public static implicit operator byte[] (FileInformation fi)
        {
            return fi.data;
        }
        /// <summary>
        /// File Attributes
        /// </summary>
        public int FileAttributes
        {
            get
            {
                // Bytes 0 to 3, little-endian on the usual Windows targets.
                return BitConverter.ToInt32(data, 0);
            }
        }
        /// <summary>
        /// The Creation Time of This File
        /// </summary>
        public DateTime CreateTime
        {
            get
            {
                // Bytes 4 to 11 hold a Windows FILETIME (100 ns ticks since 1601, UTC);
                // FromFileTime converts it to local time.
                long filetime = BitConverter.ToInt64(data, 4);
                return DateTime.FromFileTime(filetime);
            }
        }
        /// <summary>
        /// The Last Access Time of This File
        /// </summary>
        public DateTime LastAccessTime
        {
            get
            {
                long filetime = BitConverter.ToInt64(data, 12);
                return DateTime.FromFileTime(filetime);
            }
        }
        /// <summary>
        /// The Last Write Time of This File
        /// </summary>
        public DateTime LastWriteTime
        {
            get
            {
                long filetime = BitConverter.ToInt64(data, 20);
                return DateTime.FromFileTime(filetime);
            }
        }
        /// <summary>
        /// File Size
        /// </summary>
        public long FileSize
        {
            get
            {
                // Combines the 32-bit words at 28 (high half) and 32 (low half) into one size.
                return ((long)BitConverter.ToUInt32(data, 28) << 32) | BitConverter.ToUInt32(data, 32);
            }
        }
        public string FileName
        {
            get
            {
                // UTF-16 name in bytes 40 to 295, 128 characters at most, with trailing NULs
                // stripped.
                return Encoding.Unicode.GetString(data, 40, 256).TrimEnd(new char[] { '\0' });
            }
        }
    }
}
