/*
 * Describes logger models by name, digital channel count, per-input analogue capabilities, and
 * modem and serial flags. Two built-in catalogues are rebuilt as fresh arrays on every property
 * access, and AllTypes joins them with the public one first. Types can also be written to and read
 * from an XML file of LoggerType elements, each with attributes and one AnalogueChannel child per
 * analogue input, through SaveTypes, LoadTypes and the two element converters.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.IO;
using System.Reflection;

namespace Valmebex.Logger.DeltaSeries
{
    public class LoggerType
    {
        /// <summary>
        /// XML element and attribute names shared by the writer and the reader, so both sides must
        /// change together.
        /// </summary>
        const string LOGGER_TYPE = "LoggerType";
        const string ANALOGUE_CHANNEL = "AnalogueChannel";
        const string DIGITAL_CHANNEL_COUNT = "DigitalChannelCount";
        const string HAS_MODEM = "HasModem";
        const string INTERNAL_RATING = "InternalTransducerRating";
        const string TYPE_NAME = "Name";
        const string HAS_SERIAL = "HasSerial";

        /// <summary>
        /// Filled by LoadTypes, which appends without clearing, so loading twice duplicates the
        /// entries.
        /// </summary>
        private static List<LoggerType> m_LoadedTypes = new List<LoggerType>();
        private static string m_FilePath = string.Empty;

        /// <summary>
        /// Seven models, all with a modem; only the last is marked serial. Each array entry is one
        /// analogue input, so the 3i has two internal pressure inputs, and the 9 has four voltage
        /// and three current inputs plus two digital channels.
        /// </summary>
        public static LoggerType[] XiLogTypes
        {
            get
            {
                LoggerType[] types = null;

                types = new LoggerType[]
                {
                    //1 F
                    new LoggerType("XiLog+ 1F",1,new AnalogueChannelCapability[]{},true,false),
                    //1 P
                    new LoggerType("XiLog+ 1P",0,new AnalogueChannelCapability[]{AnalogueChannelCapability.InternalPressure},true,false),
                    //2 LOGGER
                    new LoggerType("XiLog+ 2",1,new AnalogueChannelCapability[]{AnalogueChannelCapability.Current | AnalogueChannelCapability.Voltage | AnalogueChannelCapability.MilliVolt},true,false),
                    //2i LOGGER
                    new LoggerType("XiLog+ 2i",1,new AnalogueChannelCapability[]{AnalogueChannelCapability.InternalPressure},true,false),
                    //3i LOGGER
                    new LoggerType("XiLog+ 3i",1,new AnalogueChannelCapability[]{AnalogueChannelCapability.InternalPressure,AnalogueChannelCapability.InternalPressure},true,false),
                    //9 LOGGER
                    new LoggerType("XiLog+ 9",2,new AnalogueChannelCapability[]
                    {AnalogueChannelCapability.Voltage,AnalogueChannelCapability.Voltage,
                    AnalogueChannelCapability.Voltage,AnalogueChannelCapability.Voltage,
                    AnalogueChannelCapability.Current,AnalogueChannelCapability.Current,
                    AnalogueChannelCapability.Current},true,false),
                    //2W LOGGER
                    new LoggerType("XiLog+ 2W",0,new AnalogueChannelCapability[]{AnalogueChannelCapability.Current | AnalogueChannelCapability.Voltage | AnalogueChannelCapability.MilliVolt},true,true)
                };

                return types;

            }
        }

        /// <summary>
        /// Four models numbered like the first four of the public catalogue but without a modem.
        /// Being private, they are reachable only through AllTypes.
        /// </summary>
        private static LoggerType[] PrimeLogTypes
        {
            get
            {
                LoggerType[] types = null;

                types = new LoggerType[]
                {
                    //1 F
                    new LoggerType("PrimeLog+ 1F",1,new AnalogueChannelCapability[]{},false,false),
                    //1 P
                    new LoggerType("PrimeLog+ 1P",0,new AnalogueChannelCapability[]{AnalogueChannelCapability.InternalPressure},false,false),
                    //2 LOGGER
                    new LoggerType("PrimeLog+ 2",1,new AnalogueChannelCapability[]{AnalogueChannelCapability.Current | AnalogueChannelCapability.Voltage | AnalogueChannelCapability.MilliVolt},false,false),
                    //2i LOGGER
                    new LoggerType("PrimeLog+ 2i",1,new AnalogueChannelCapability[]{AnalogueChannelCapability.InternalPressure},false,false),
                };

                return types;
            }
        }

        /// <summary>
        /// Returns 11 entries, the public catalogue then this one, each a new object.
        /// </summary>
        public static LoggerType[] AllTypes { get { return XiLogTypes.Concat(PrimeLogTypes).ToArray();}}

        static LoggerType()
        {
            string uAppPath = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData),
                (Assembly.GetEntryAssembly() ?? Assembly.GetExecutingAssembly()).GetName().Name);
        }

        /// <summary>
        /// Reads the file at m_FilePath and converts every LoggerType element found under the root.
        /// The resolver is cleared so external resources the file references aren't fetched. If a
        /// bad element makes conversion throw partway, the types converted before it stay in the
        /// list.
        /// </summary>
        static void LoadTypes()
        {
            XmlDocument doc = new XmlDocument();
            doc.XmlResolver = null;
            doc.Load(m_FilePath);
            
            XmlNodeList nodes = doc.DocumentElement.GetElementsByTagName(LOGGER_TYPE);

            foreach (XmlNode node in nodes)
            {
                m_LoadedTypes.Add(ElementToLoggerType((XmlElement)node));
            }
        }

        /// <summary>
        /// Creates the target folder if needed, then writes a new document whose "root" element
        /// holds one child per type, replacing any existing file.
        /// </summary>
        static void SaveTypes(LoggerType[] types)
        {
            if(!Directory.Exists(Path.GetDirectoryName(m_FilePath)))
                Directory.CreateDirectory(Path.GetDirectoryName(m_FilePath));
                

            XmlDocument doc = new XmlDocument();
            doc.AppendChild(doc.CreateElement("root"));
            
            
            foreach (var type in types)
            {
                doc.DocumentElement.AppendChild(LoggerTypeToElement(doc,type));
            }

            doc.Save(m_FilePath);
        }

        /// <summary>
        /// A missing attribute comes back as an empty string, which int.Parse and bool.Parse
        /// reject, so the digital count, modem and serial attributes must all be present. The
        /// rating attribute isn't read, so loaded types keep a rating of 0.
        /// </summary>
        static LoggerType ElementToLoggerType(XmlElement element)
        {
            string name = element.GetAttribute(TYPE_NAME);
            int digChannelC = int.Parse(element.GetAttribute(DIGITAL_CHANNEL_COUNT));
            bool hasModem = bool.Parse(element.GetAttribute(HAS_MODEM));
            List<AnalogueChannelCapability> analChannels = new List<AnalogueChannelCapability>();
            bool hasSerial = bool.Parse(element.GetAttribute(HAS_SERIAL));
            

            foreach (XmlElement channelElement in element.GetElementsByTagName(ANALOGUE_CHANNEL))
            {
                // Enum.Parse is case-sensitive and accepts both comma-separated names and numeric
                // text. That covers what ToString writes for combined capabilities such as Current
                // | Voltage | MilliVolt.
                AnalogueChannelCapability ano = (AnalogueChannelCapability)Enum.Parse(typeof(AnalogueChannelCapability), channelElement.InnerText);
                analChannels.Add(ano);
            }

            return new LoggerType(name, digChannelC, analChannels.ToArray(),hasModem,hasSerial);
        }

        /// <summary>
        /// Writes ToString (the name) as the Name attribute and each analogue capability as its own
        /// child in array order, so ElementToLoggerType rebuilds the same input order.
        /// </summary>
        static XmlElement LoggerTypeToElement(XmlDocument doc, LoggerType type)
        {
           XmlElement  ltelement = doc.CreateElement(LOGGER_TYPE);

           ltelement.SetAttribute(TYPE_NAME, type.ToString());
           ltelement.SetAttribute(DIGITAL_CHANNEL_COUNT, type.m_DigitalChannelCount.ToString());
           ltelement.SetAttribute(INTERNAL_RATING, type.m_InternalSensorRating.ToString());
           ltelement.SetAttribute(HAS_MODEM,type.m_HasModem.ToString());
           ltelement.SetAttribute(HAS_SERIAL,type.m_IsSerial.ToString());

            //analog channels
           foreach (AnalogueChannelCapability channel in type.m_AnalogueChannels)
           {
               XmlElement chElement = doc.CreateElement(ANALOGUE_CHANNEL);
               chElement.InnerText = channel.ToString();
               ltelement.AppendChild(chElement);
           }

           return ltelement;
        }

        private string m_Name = "";
        private int m_DigitalChannelCount = 0;

        /// <summary>
        /// Stays null with the parameterless constructor. The other constructor stores the caller's
        /// array itself, and AnalogueChannels hands out that same array.
        /// </summary>
        private AnalogueChannelCapability[] m_AnalogueChannels = null;
        private bool m_HasModem = true;
        private bool m_IsSerial = false;
        
        /// <summary>
        /// A measure the sensitivity/useful range of the device.
        /// </summary>
        private double m_InternalSensorRating = 0.0f;

        public LoggerType() { }

        public LoggerType(string name,int digitalChannelCount, AnalogueChannelCapability[] analogueChannels,bool hasModem,bool isSerial)
        {
            m_Name = name;
            m_DigitalChannelCount = digitalChannelCount;
            m_AnalogueChannels = analogueChannels;
            m_HasModem = hasModem;
            m_IsSerial = isSerial;
        }

        public override string ToString()
        {
            return m_Name;
        }

        public string Name { get { return m_Name; } }
        public int DigitalChannelCount { get { return m_DigitalChannelCount; } }
        public AnalogueChannelCapability[] AnalogueChannels { get { return m_AnalogueChannels; } }
        public bool HasModem { get { return m_HasModem; } }
    }
}
