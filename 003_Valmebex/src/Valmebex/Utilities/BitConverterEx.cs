using System;
using System.Reflection;
using System.Runtime.InteropServices;

namespace Valmebex.Utilities
{
    /// <summary>
    /// Converts objects to and from bytes through reflection over their public fields. Only Single,
    /// Int32 and UInt32 fields are supported, in the order Type.GetFields returns them and in
    /// BitConverter's machine byte order.
    /// </summary>
    public class BitConverterEx
    {
        /// <summary>
        /// GetBytes 
        /// </summary>
        /// <param name="objObject">This structure is converted into a serial array of bytes</param>
        /// <param name="arBytes">This structure returns the serial array of bytes after it is copied</param>
        /// <param name="iStartIndex">The start point of array of bytes when it is copied into structure detailed</param>
        /// <returns>The next index of bytes after copy</returns>
        public static int GetBytes(ref object objObject, byte[] arBytes, int iStartIndex)
        {
            // This offset is relative to iStartIndex, and the return value is the number of bytes
            // written. Example: two Int32 fields with iStartIndex 10 fill bytes 10..17 and return
            // 8.
            int nextStartIndex = 0;
            FieldInfo[] fields = objObject.GetType().GetFields();

            foreach (FieldInfo field in fields)
            {
                int iSize = Marshal.SizeOf(field.FieldType);
                if (nextStartIndex + iSize <= arBytes.Length)
                {
                    byte[] arTempBytes = null;
                    switch (field.FieldType.FullName)
                    {
                        case "System.Single": // 4 bytes
                            arTempBytes = BitConverter.GetBytes((float)field.GetValue(objObject));
                            break;
                        case "System.Int32": // 4 bytes
                            arTempBytes = BitConverter.GetBytes((int)field.GetValue(objObject));
                            break;
                        case "System.UInt32": // 4 bytes
                            arTempBytes = BitConverter.GetBytes((uint)field.GetValue(objObject));
                            break;
                        default:
                            // An unsupported field throws after the earlier fields have already
                            // been copied.
                            throw new Exception(String.Format("Unable to handle object type ({0})", field.FieldType.FullName));
                    }

                    if (arTempBytes != null)
                        Array.Copy(arTempBytes, 0, arBytes, iStartIndex + nextStartIndex, arTempBytes.Length);

                    nextStartIndex += iSize;
                }
                else
                    throw new Exception("Attempting to copy array to object caused an overflow");
            }

            return nextStartIndex;
        }

        /// <summary>
        /// ToObject 
        /// </summary>
        /// <param name="arBytes">This array of bytes is converted to a object structure</param>
        /// <param name="iStartIndex">the start index of array will be convert</param>
        /// <param name="objObject">the result that is converted from array of bytes to struct</param>
        /// <returns>The next index of bytes after convert</returns>
        public static int ToObject(byte[] arBytes, int iStartIndex, ref object objObject)
        {
            int nextStartIndex = 0;
            FieldInfo[] fields = objObject.GetType().GetFields();

            // Bounds are checked against the marshalled size of the object, not against arBytes. A
            // short array makes BitConverter throw instead.
            int iTotalSize = Marshal.SizeOf(objObject);

            foreach (FieldInfo field in fields)
            {
                int iSize = Marshal.SizeOf(field.FieldType);
                if (nextStartIndex + iSize <= iTotalSize)
                {
                    switch (field.FieldType.FullName)
                    {
                        case "System.Single": // 4 bytes

                            // objObject is a box, so SetValue changes the box the caller holds.
                            // That is how struct values come back through the ref parameter.
                            field.SetValue(objObject, BitConverter.ToSingle(arBytes, iStartIndex + nextStartIndex));
                            break;
                        case "System.Int32": // 4 bytes

                            field.SetValue(objObject, BitConverter.ToInt32(arBytes, iStartIndex + nextStartIndex));
                            break;
                        case "System.UInt32": // 4 bytes

                            field.SetValue(objObject, BitConverter.ToUInt32(arBytes, iStartIndex + nextStartIndex));
                            break;
                        default:
                            throw new Exception(String.Format("Unable to handle object type ({0})", field.FieldType.FullName));
                    }

                    nextStartIndex += iSize;
                }
                else
                    throw new Exception("Attempting to copy array to object caused an overflow");
            }

            return nextStartIndex;
        }


        /// <summary>
        /// Set Bit Flag
        /// </summary>
        /// <param name="iValue">value that setting for</param>
        /// <param name="iStartBit">start setting position</param>
        /// <param name="iBitCount">bits count setting</param>
        /// <param name="iBitFlagValue">flag of bit setting</param>
        public static void SetBitFlag(ref UInt16 iValue, int iStartBit, int iBitCount, int iBitFlagValue)
        {
            // Convert throws OverflowException for negative arguments, and also when the result no
            // longer fits in 16 bits.
            UInt32 iTheValue = Convert.ToUInt32(iValue);

            SetBitFlag(ref iTheValue, Convert.ToUInt32(iStartBit), Convert.ToUInt32(iBitCount), Convert.ToUInt32(iBitFlagValue));

            iValue = Convert.ToUInt16(iTheValue);
        }


        /// <summary>
        /// Set bit flag
        /// </summary>
        /// <param name="iValue">value that setting for</param>
        /// <param name="iStartBit">start setting position</param>
        /// <param name="iBitCount">bits count setting</param>
        /// <param name="iBitFlagValue">flag of bit setting</param>
        public static void SetBitFlag(ref Int32 iValue, int iStartBit, int iBitCount, int iBitFlagValue)
        {
            // The unchecked casts keep the bit pattern, so -1 is handled as 0xFFFFFFFF and comes
            // back as -1.
            UInt32 iTheValue = unchecked((UInt32)iValue);

            SetBitFlag(ref iTheValue, Convert.ToUInt32(iStartBit), Convert.ToUInt32(iBitCount), Convert.ToUInt32(iBitFlagValue));

            iValue = unchecked((Int32)iTheValue);
        }

        /// <summary>
        /// LSB: Least Significant Bit
        /// MSB: Most Significant Bit
        /// 7 6 5 4 3 2 1 0
        /// ^           ^
        /// MSB         LSB
        /// StartBit = 6, Count = 3
        /// bf6bf5bf4.bf3bf2bf1
        /// (0001 1100)
        /// </summary>
        /// <param name="iValue"></param>
        /// <param name="iStartBit"></param>
        /// <param name="iBitCount"></param>
        /// <param name="iBitFlagValue"></param>
        public static void SetBitFlag(ref UInt32 iValue, UInt32 iStartBit, UInt32 iBitCount, UInt32 iBitFlagValue)
        {
            // This builds iBitCount ones. For example, a count of 3 gives 0x7.
            UInt32 iBitFlag = 0;
            while(iBitCount-- > 0)
                iBitFlag = (UInt32)((iBitFlag << 1) + (UInt32)1);

            // iStartBit counts from 1: the field's lowest bit ends up at position iStartBit-1.
            // Example: start 3 and count 2 shift 0x3 twice, giving 0xC.
            while (--iStartBit > 0)
            {
                iBitFlag <<= 1;
                // The value is shifted along with the mask but never trimmed to it. Callers must
                // pass a value that fits in iBitCount bits.
                iBitFlagValue <<= 1;
            }

            // The field is cleared first, so the OR below replaces the old bits instead of merging
            // with them.
            iValue = iValue & ~iBitFlag;
            iValue = iValue | iBitFlagValue;
        }

        /// <summary>
        /// Here iStartBit counts from 0 within integers of eIntType's width, starting at
        /// iByteOffset.
        /// </summary>
        private static long GetIntBitField(byte[] arBuffer, int iStartBit, int iBitCount, bool bSignedValue, int iByteOffset, IntType eIntType)
        {
            int iIntBitCount = (int)eIntType * 8;


            long iValue = 0;

            // Start bits past one integer move whole integers into the byte offset. Example: Byte
            // type with start 11 becomes start 3 at offset +1.
            while(iStartBit >= iIntBitCount)
            {
                iStartBit -= iIntBitCount;
                iByteOffset += iIntBitCount / 8;
            }

            // The buffer is padded with zero bytes on a copy, so ToInt64 can always read 8 bytes.
            // The caller's array is left unchanged.
            if (arBuffer.Length < 8 + iByteOffset)
            {
                byte[] arTempBuffer = new byte[8 + iByteOffset];

                Array.Copy(arBuffer, 0, arTempBuffer, 0, arBuffer.Length);
                Array.Clear(arTempBuffer, arBuffer.Length, arTempBuffer.Length - arBuffer.Length);

                arBuffer = arTempBuffer;
            }

            iValue = BitConverter.ToInt64(arBuffer, iByteOffset);

            // After the loop, iSignBit is the field's top bit and iBitMask covers the field. For a
            // count of 5 these are 0x10 and 0x1F.
            long iSignBit = 1; //1000 0000
            long iBitMask = 1; //0000 0001

            for (int byBitIndex = 0; byBitIndex < iBitCount - 1; byBitIndex++)
            {
                iBitMask = (iBitMask << 1) + 1; //0111 1111
                iSignBit = iSignBit << 1; //1000 0000
            }

            for (int byBitIndex = 0; byBitIndex < iStartBit; byBitIndex++)
                iBitMask = iBitMask << 1;

            iValue = ((iValue & iBitMask) >> iStartBit);

            // This sign-extends up to the type width, and the narrow cast then extends into the
            // long. Example: Byte type, count 5, raw 0x18: the mask grows to 0xF0, 0xF8 is sbyte
            // -8.
            if (bSignedValue && (iValue & iSignBit) == iSignBit)
            {
                iBitMask = iSignBit;

                for (int byBitIndex = 0; byBitIndex < iIntBitCount - iBitCount; byBitIndex++)
                    iBitMask = (iBitMask << 1) + iSignBit;

                switch (eIntType)
                {
                    case IntType.Byte:
                        iValue = (sbyte)(iValue | iBitMask);
                        break;
                    case IntType.Word:
                        iValue = (Int16)(iValue | iBitMask);
                        break;
                    case IntType.DWord:
                        iValue = (Int32)(iValue | iBitMask);
                        break;
                }
            }
            return iValue;
        }
    
        /// <summary>
        /// Bit Fileds
        /// </summary>
        /// <param name="arBuffer">Bit Array</param>
        /// <param name="iStartBit">Start Position</param>
        /// <param name="iBitCount">Bits Count</param>
        /// <param name="bSignedValue">Is signed value</param>
        /// <param name="iByteOffset">Byte of bit Offset</param>
        public static int GetBitField(byte[] arBuffer, int iStartBit, int iBitCount, bool bSignedValue, int iByteOffset)
        {
            int iValue = 0;
            // The narrowest type that can hold the field is chosen, so sign extension stops at
            // that width.
            if (iBitCount <= 8)
            {
                iValue = (int)GetIntBitField(arBuffer, iStartBit, iBitCount, bSignedValue, iByteOffset, IntType.Byte); 
            }
            else if (iBitCount <= 16)
            {
                iValue = (int)GetIntBitField(arBuffer, iStartBit, iBitCount, bSignedValue, iByteOffset, IntType.Word);
            }
            else if (iBitCount <= 32)
            {
                iValue = (int)GetIntBitField(arBuffer, iStartBit, iBitCount, bSignedValue, iByteOffset, IntType.DWord);
            }
            else throw new Exception("Bit fields greater than 32 bits not supported");

            return iValue;
        }

        public BitConverterEx()
        {
        }

        private enum IntType
        {
            /// <summary>
            /// Each value is the width in bytes, used for both bit arithmetic and offsets.
            /// </summary>
            Byte = 1,
            Word = 2,
            DWord = 4
        }
    }
}
