using Valmebex.Logger.DeltaSeries.Commands;
using Valmebex.Logger.DeltaSeries.ErrorReporting;
using DalleRex.CommonData;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Valmebex.Logger.DeltaSeries.Additions
{
    public class DeltaFile
    {
        /// <summary>
        /// List of all the found data blocks.
        /// </summary>
        public List<DeltaDataBlock> DataBlocks { get { return m_dataBlocks; } }

        /// <summary>
        /// List of all the found event blocks.
        /// </summary>
        public List<DeltaEventBlock> EventBlocks { get { return m_eventBlocks; } }

        public delegate void HeaderErrorEventHandler(object sender, EventArgs e);

        public static event HeaderErrorEventHandler AddErrorMessage;

        List<DeltaDataBlock>  m_dataBlocks  = new List<DeltaDataBlock>();
        List<DeltaEventBlock> m_eventBlocks = new List<DeltaEventBlock>();

        int m_intfilesize = 0;
        bool m_blnValidFile = false; // if any Block headers were found this value is set to true.

        Exception m_DecompressError = null;

        /// <summary>
        /// Decodes a file that has already been read into bytes and putes them into one object for base analysis. 
        /// </summary>
        /// <param name="bytes">The bytes of the file.</param>
        /// <param name="a_intfilesize">The file size to use in component data</param>
        public DeltaFile(List<byte> bytes, int a_intfilesize)
        {
            m_intfilesize = a_intfilesize;
            m_blnValidFile = DecompressBytes(bytes);
        }

        /// <summary>
        /// Encodes an uncompressed float to the logger 21 bit format
        /// </summary>
        /// <param name="value">float value of any size, however does not support Infinity or NAN values</param>
        /// <returns>A 21bit compressed uint</returns>
        public static uint EncodeToFloat21(float value)
        {
            const uint MAX_INT_32 = 2147483648;

            uint returnVal;
            uint floatVal = BitConverter.ToUInt32(BitConverter.GetBytes(value), 0);
            //MSB is sign, was going to move it to 21st bit but it would clash with exponent field
            // so Signed bit still stored first bit but then its not sign value just needs to be used to 
            // detect if using field.

            Boolean useNegativeField = value < 1;

            //Exponent field in float is centered around 127, so remove 127 to get real exponent, eg. there is 128 + exp options 

            int realExp = (int) ((floatVal >> 23) & 0xFF) - 127;

            if (realExp == -127)
            {
                returnVal = 0;
            }
            else if (realExp < -30)
            {
                //Exponent range of 49 bits to log so can't rely on stuffing exponent into a local 7 bit segment, so multiply value to move it into 31 bits and assume negative exponent.
                if (value < 0)
                    value = -value;

                value = value * (float) (Math.Pow(2, 44)); //This multiplication is never going to be accurate and its the negative exponent issue,
                                                           //Float is only 24bits so if exponent goes say like 16 then there is no guarantee there are enough bits available to store such precision.
                
                returnVal = (uint) value; //This value will always be positive.
                
            }
            else if (realExp > 31)
            {
                returnVal = 0x3F << 14; //Exponent range is from 49 bits of negative exponent to 31 bits of positive exponent, past 31 bits the lower order bits are lost,
                                               //So decided to cap the returning value with overflow flags.
            }
            else
            {
                returnVal = (uint) (realExp + 31) << 14; //Mask back to zero based, add 31 so that zero based again
                returnVal |= (floatVal >> 9) & 0x3FFF; //will always move solution is ok because 7 bits of exponent are removed. Check real float format when hit here
            }

            if ((floatVal & MAX_INT_32) != 0)
                returnVal |= 1 << 20;

            return returnVal;
        }

        /// <summary>
        /// Encodes an uncompressed float to the logger 21 bit format into hex digits ready to add to a download script
        /// </summary>
        /// <param name="value">float value of any size, however does not support Infinity or NAN values</param>
        /// <returns>A 21bit compressed hex representation of the float in 6 digits 0x _ _ _ _ _ _ </returns>
        public static string EncodeToFloat21Hex(float value)
        {
            uint compressedValue = EncodeToFloat21(value);

            List<byte> bytes = new List<byte>(BitConverter.GetBytes(compressedValue));
            bytes.RemoveAt(3);
            bytes.Reverse();
            bytes.Insert(3, 0);

            compressedValue = BitConverter.ToUInt32(bytes.ToArray(), 0);

            return compressedValue.ToString("X6");
        }


        public static string EncodeToFloat21ASCII(float value)
        {
            uint compressedValue = EncodeToFloat21(value);

            return System.Text.Encoding.ASCII.GetString(BitConverter.GetBytes(compressedValue));
        }

        /// <summary>
        /// Converts 3 ascii characters into one float.
        /// </summary>
        /// <param name="data">A list of bytes</param>
        /// <param name="index">Index to start</param>
        /// <returns>Uncompressed float</returns>
        public static float DecodeFloat(List<byte> data, int index)
        {
            uint compressedValue;
            compressedValue = DecodeValue(data, index, 3);
            return CompressedTo32bitFloat(compressedValue);
        }

        public static float CompressedTo32bitFloat(uint compressedValue)
        {
#if DEBUG
            Float21 temp = Float21.FromBytes(BitConverter.GetBytes(compressedValue));
#endif

            uint exponent = ((compressedValue >> 14) & 0x3F);
            uint sign = compressedValue & (1 << 20); //Value extracted with 21th bit as 1 when negative
            compressedValue = compressedValue & 0x3FFF;
            float retnVal = (float) compressedValue;
            if (exponent == 0)
            {
                // its the old standerd equation
                //Smallest expo is -31 based on a value of 0x04000
                //Hence value is actually:
                //1.0*2^-31 + 1.0*2^-32 + 1.0*2^-33 + 1.0*2^-34 + 1.0*2^-35 + 1.0*2^-36 + 1.0*2^-37
                //              +1.0*2^-38 + 1.0*2^-39 + 1.0*2^-40 + 1.0*2^-41 + 1.0*2^-42 + 1.0*2^-43 + 1.0*2^-44 +1.0*2^-45 + 1.0*2^-46
                //              +1.0*2^-47 + 1.0*2^-48 + 1.0*2^-49
                //so following equation maps that, however its signed to suit smaller numbers.
                
                retnVal = ((float) retnVal * (float) (Math.Pow(2, -30)) / 0x4000);
            }
            else if (exponent == 0x3F)
            {
                retnVal = retnVal == 0 ? float.MaxValue : (float) LoggingFunction.NO_VALUE;  // Largest Expo
            }
            else
            {
                retnVal = (float) ((1.0 + (((double) retnVal) / 0x4000)) * (Math.Pow(2, (double) exponent - 31)));
            }
            
            float sgndRetn = retnVal;

            if (sign != 0 && retnVal != (float) LoggingFunction.NO_VALUE) 
                //Hmm, here is where it could be a (21 bit positive) value below -Exponent thats large positive(0x3F) and mantissa 0x3FF and it gets treated here NO_value when it should'nt.								
                //However if this value is "small" positive(0x02fff) the Resultv output will be lost. Although should never be that small
            {
                sgndRetn = -sgndRetn;
            }            

#if DEBUG
            if (((float) temp != sgndRetn) && retnVal != (float) LoggingFunction.NO_VALUE)
                throw new System.FormatException("Data does not match");
#endif
            return sgndRetn;
        }

        static uint DecodeValue(List<byte> arBytes, int index, int count)
        {
            uint retVal = 0;

            // Decode a output value from raw string
            for (int j = index + count - 1; j >= index; j--)
            {
                retVal = retVal << 7;
                if (arBytes[j] < 112)
                    retVal = (uint) (retVal | (byte) (arBytes[j] - 48));
                else
                    retVal = (uint) (retVal | (byte) ((arBytes[j] - 176) + 64));
            }
            return retVal;
        }

        /// <summary>
        /// a function to decompress an entire file, saving all the found Blocks into lists.
        /// </summary>
        /// <param name="bytes"></param>
        /// <returns>True if any header Blocks in bytes</returns>
        private bool DecompressBytes(List<byte> bytes)
        {
            DeltaDataBlock dataBlock   = new DeltaDataBlock(new DataBlockHeader());
            DeltaEventBlock eventBlock = new DeltaEventBlock(new EventBlockHeader());

            //Used to store previos header which determin how the body is decompressed.
            bool isRegularDataBlock = false;
            int index;

            index = 0;
           
            while (index < bytes.Count)
            {
                try
                {
                    if (bytes[index] == dataBlock.Header.CommandPrefix[0])
                    {
                        dataBlock = new DeltaDataBlock(new DataBlockHeader());
                        isRegularDataBlock = true;
                        index = RetrieveDataHeader(bytes, m_dataBlocks, dataBlock, index);
                    }
                }
                catch
                {
                    index++;
                    continue;
                }

                try
                {
                    //Footers
                    if (index < bytes.Count && bytes[index] == dataBlock.Footer.CommandPrefix[0])
                    {
                        index = RetrieveDataFooter(bytes, dataBlock, index);
                    }
                }
                catch (Exception)
                {
                    index++;
                    continue;
                }

                try
                {
                    if (index < bytes.Count && bytes[index] == eventBlock.Header.CommandPrefix[0])
                    {
                        eventBlock = new DeltaEventBlock(new EventBlockHeader());
                        isRegularDataBlock = false;
                        index = RetrieveEventHeader(bytes, m_eventBlocks, eventBlock, index);
                    }
                    //Else it is a data point
                    else if (index < bytes.Count && bytes[index] != '\r' && bytes[index] != '\n')
                    {                        
                        try
                        {
                            if (isRegularDataBlock)
                            {
                                float dataPoint = DecodeFloat(bytes, index);
                                dataBlock.Values.Add(dataPoint);
                                index += 2;
                            }
                            else
                            {
                                //Get the random binary value in the 4 digit tag and shift it out, then only last two bits are eventnumber
                                uint rawValue = DecodeValue(bytes, index, 4);
                                uint eventNumber = (rawValue & 0x8000000) >> 27;
                                uint timeVal = (rawValue & 0x7F);
                                float seconds = (float) timeVal / 100.0f;
                                float totalTime = (float) ((rawValue & 0xFFFF80) >> 7) + seconds;
                                var newHeader = new EventStamp(TimeSpan.FromSeconds(totalTime), (int) eventNumber);
                                eventBlock.EventStamps.Add(newHeader);
                                index += 3;
                            }
                            
                        }
                        catch (ArgumentOutOfRangeException)
                        {
                            if (AddErrorMessage != null)
                                AddErrorMessage(Resources.String_FileIsCorrupted, new EventArgs());
                        }
                        catch (Exception)
                        {
                            index++;
                            continue;
                        }
                    }
                }
                catch (Exception)
                {
                }
                index++;
            }
            return m_eventBlocks.Count > 0 || m_dataBlocks.Count > 0;
        }


        static int RetrieveEventHeader(List<byte> bytes, List<DeltaEventBlock> blocks, DeltaEventBlock eventBlock, int index)
        {
            string sValue;
            index++; // Skip command prefix
            sValue = BytesToString(bytes, ref index, new char[] { '\r', '\n' });
            CommandFormatErrorReport report;
            if (eventBlock.Header.Parse("\"=" + sValue + ",", out report))
            {
                blocks.Add(eventBlock);
            }
            else
            {
                if (report is ParameterCountErrorReport &&  AddErrorMessage != null) AddErrorMessage(report.ReportText, new EventArgs());
            }
            return index;
        }

        static int RetrieveDataFooter(List<byte> bytes, DeltaDataBlock dataBlock, int index)
        {
            index++; // Skip command prefix
            string sValue = BytesToString(bytes, ref index, new char[] { '\r', '\n' });
            if (!dataBlock.Footer.Parse("*=" + sValue + ",")) // empty footer
            {
                throw new Exception("Corrupt file footer, failed to parse!");
            }
            return index;
        }

        /// <summary>
        /// Extracts a string till a char is found in terminationChars chars
        /// </summary>
        /// <param name="bytes"></param>
        /// <param name="index"></param>
        /// <param name="terminationChars"></param>
        /// <returns></returns>
        public static string BytesToString(List<byte> bytes, ref int index, char[] terminationChars)
        {
            string returnVal = string.Empty;
            //Terminator char example, 5, 14, 23, 46
            while (index < bytes.Count && !terminationChars.Contains((char) (bytes[index])))
            {
                returnVal += Convert.ToChar(bytes[index]);
                index++;
            }
            return returnVal;
        }

        public static string BytesToString(List<byte> bytes)
        {
            int readIndex = 0;
            return BytesToString(bytes, ref readIndex, new char[0] { });
        }

        static int RetrieveDataHeader(List<byte> bytes, List<DeltaDataBlock> blocks, DeltaDataBlock dataBlock, int index)
        {
            index++; // Skip command prefix
            string sValue = BytesToString(bytes, ref index, new char[] { '\r', '\n' });
            CommandFormatErrorReport report;
            bool retVal = dataBlock.Header.Parse("!=" + sValue, out report);

            if (report != null && report is HeaderTimeIntervalErrorReport)
            {
                if (AddErrorMessage != null) 
                    AddErrorMessage(report.ReportText, new EventArgs());
            }

            if (dataBlock.Header.Parse("!=" + sValue, out report)) // empty header
            { 
                blocks.Add(dataBlock);
            }

            return index;
        }
    }
}
