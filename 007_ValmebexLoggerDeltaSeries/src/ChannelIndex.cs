/*
 * Converts a channel identifier between three forms: a text code such as "D1A", one packed byte,
 * and an object holding channel number, type, subchannel and a derived flag. FromString and
 * ToString share the letter codes, and FromByte and ToByte share the bit layout. Equals compares
 * the four decoded properties, so indexes built from either form can be matched.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;

namespace Valmebex.Logger.DeltaSeries
{
    /// <summary>
    /// Represents how a channel is indexed.
    /// ChannelIndex will parse into string readable format as well as byte.
    /// </summary>
    public class ChannelIndex
    {
        /// <summary>
        /// Group names used both to build the regex and to read its groups back in FromString.
        /// </summary>
        const string channelType = "channelType";
        const string index = "index";
        const string subchannel = "subchannel";

        /// <summary>
        /// Unpacks the byte. Bits 6–7 (ID &amp; 0xC0, unshifted) are cast to ChannelType, bit 3 is
        /// the derived flag, bit 5 the subchannel and bits 0–2 the channel number, so only channels
        /// 0 to 7 can be carried. For example, 0x0A has bit 3 set and low bits 010, giving channel
        /// 2, derived. Returns null if any step throws.
        /// </summary>
        public static  ChannelIndex FromByte(byte ID)
        {
            try
            {
                ChannelType ctype = (ChannelType)(ID & (byte)(0xC0));
                int index = (ID & (byte)(0x07));
                bool isDerived = Convert.ToBoolean((ID & 0x08) >> 3);
                SubChannel sub = (SubChannel)((ID >> 5) & 0x1);
                
                return new ChannelIndex(index, ctype, sub,isDerived);
            }
            catch { return null; }
        }

        /// <summary>
        /// Parses letters, digits and an optional trailing letter; text that doesn't match gives
        /// null. An unknown letter code falls through the switch and leaves the type Serial, not
        /// derived. int.Parse throws on a number too large for an int, and Enum.Parse throws if the
        /// trailing letter names no SubChannel member (matched case-insensitively).
        /// </summary>
        public static ChannelIndex FromString(string newID)
        {
            //get channel type strings
            ChannelType type = ChannelType.Serial;
            SubChannel sub = SubChannel.None;
            bool isDerived = false;
            
            Match m = regex.Match(newID);
            if (m.Success)
            {
                //get channel type from it.
                switch (m.Groups[channelType].Value)
                {
                    case "D":
                        type = ChannelType.Digital;
                        break;
                    case "A":
                        type = ChannelType.Analogue;
                        break;
                    case "S":
                        type = ChannelType.Serial;
                        break;
                    case "DS":
                        type = ChannelType.Serial;
                        isDerived = true;
                        break;
                    case "R":
                        type = ChannelType.Digital;
                        isDerived = true;
                        break;
                    case "DA":
                        type = ChannelType.Analogue;
                        isDerived = true;
                        break;
                }

                int i = int.Parse(m.Groups[index].Value);

                if (m.Groups[subchannel].Success)
                {
                    sub = (SubChannel)Enum.Parse(typeof(SubChannel), m.Groups[subchannel].Value,true);
                }

                return new ChannelIndex(i, type, sub,isDerived);
            }

            return null;//shouldn't be anything.
        }

        public int ChannelNumber { get; private set; }

        public SubChannel SubChannel { get; private set; }

        public ChannelType ChannelType { get; private set; }

        public bool IsDerived { get; private set; }

        /// <summary>
        /// The subchannel is kept only for non-analogue types, so an analogue index always reports
        /// SubChannel.None whatever was passed.
        /// </summary>
        public ChannelIndex(int a_channelNumber, ChannelType a_type, SubChannel a_subChannel = SubChannel.None,bool isDerived = false)
        {
            SubChannel = SubChannel.None;
            IsDerived = isDerived;
            this.ChannelType = a_type;
            ChannelNumber = a_channelNumber;

            //if analouge don't care about the subchannel
            if (ChannelType != Logger.DeltaSeries.ChannelType.Analogue)
                SubChannel = a_subChannel;
        }

        /// <summary>
        /// Anchored pattern: one or more letters, one or more digits, then at most one letter. For
        /// "DA12" the type group is "DA" and the number is 12, because the digits end the letter
        /// group.
        /// </summary>
        static Regex regex = new Regex(string.Format("^(?<{0}>[A-Za-z]+)(?<{1}>\\d+)(?<{2}>[A-Za-z])?$",channelType,index,subchannel));

        /// <summary>
        /// Joins the type code, the number and the lower-case subchannel name. A derived digital
        /// channel 4 with no subchannel gives "R4", and a type outside the three cases gets an
        /// empty prefix.
        /// </summary>
        public override string ToString()
        {
            //some invalid and default characters
            string subChannelChar = string.Empty;
            if (SubChannel != SubChannel.None) subChannelChar = SubChannel.ToString().ToLower();
            
            string channeltypeString = string.Empty;

            if (IsDerived)
            {
                switch (ChannelType)
                {
                    case ChannelType.Digital:
                         channeltypeString =  "R";
                        break;
                    case ChannelType.Analogue:
                         channeltypeString =  "DA";
                        break;
                    case ChannelType.Serial:
                        channeltypeString = "DS";
                        break;
                }
            }
            else
            {
                switch (ChannelType)
                {
                    case ChannelType.Digital:
                        channeltypeString = "D";
                        break;
                    case ChannelType.Analogue:
                        channeltypeString = "A";
                        break;
                    case ChannelType.Serial:
                        channeltypeString = "S";
                        break;
                }
            }

            return string.Format("{0}{1}{2}", channeltypeString, ChannelNumber, subChannelChar);// "D1A"->(channeltype)(channelnum)(subchannel)
        }

        /// <summary>
        /// Inverse of FromByte. The number is masked to three bits, so channel 9 is stored as 1.
        /// The ChannelType value is OR'd in unshifted, so it must lie within the bits FromByte
        /// reads for the round trip to hold. Channel 2, derived, no subchannel gives 0x0A plus the
        /// type bits.
        /// </summary>
        public byte ToByte()
        {
            byte val = (byte)(ChannelNumber & 0x07);
            val |= (byte)this.ChannelType;
            val |= (byte)(Convert.ToByte(IsDerived) << 3);
            if(SubChannel != Logger.DeltaSeries.SubChannel.None)val |= (byte)((byte)SubChannel << 5);

            return val;
        }

        /// <summary>
        /// Determines if compared to another object of type ChannelIndex.
        /// Compares properties (ChannelType, SubChannel, ChannelNumber, IsDerived)
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public override bool Equals(object obj)
        {
            // Objects of any other type fall back to Object.Equals, which compares references.
            if (obj is ChannelIndex)
            {
                ChannelIndex other = (ChannelIndex)obj;
                return other.ChannelNumber == ChannelNumber &&
                    other.ChannelType == this.ChannelType &&
                    other.SubChannel ==  SubChannel &&
                    other.IsDerived == IsDerived;
            }
            else
                return base.Equals(obj);
        }
    }
}
