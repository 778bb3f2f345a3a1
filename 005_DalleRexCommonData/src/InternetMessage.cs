/*
 * Holds one message with its phone number, reply text, server number, timestamp and raw received
 * bytes. Every constructor runs through the four-argument one, which makes sure the number starts
 * with "+" before wrapping it in a PhoneNumber. The phone-number string properties read from that
 * object.
 */
using System;
using DalleRex.CommonData;
using DalleRex.CommonLib;

namespace DalleRex.CommonData
{
    public class InternetMessage
    {
        private PhoneNumber m_objPhoneNumber = null;
        /// <summary>
        /// Getter and Setter for Message String
        /// </summary>
        public string Message
        {
            get { return m_strMessage; }
            set
            {
                m_strMessage = value;
            }
        }
        public string Response
        {
            get { return m_strResponse; }
            set { m_strResponse = value; }            
        }
        /// <summary>
        /// Getter and Setter for PhoneNumber Object
        /// </summary>
        public PhoneNumber PhoneNumber
        {
            get { return m_objPhoneNumber; }
            set
            {
                m_objPhoneNumber = value;
            }
        }
        /// <summary>
        /// International Phone Number string
        /// </summary>
        public string InternationalPhoneNumber
        {
            // Requires PhoneNumber to be non-null; the constructors always set it, but the setter
            // accepts null.
            get { return m_objPhoneNumber.InternationalNumber; }
        }
        /// <summary>
        /// Local Phone Number (without leading zeros for example) string
        /// </summary>
        public string LocalPhoneNumber
        {
            get { return m_objPhoneNumber.LocalNumber; }
        }
        public string ServerNumber
        {
            get { return m_strServerNumber; }
            set { m_strServerNumber = value; }
        }
        /// <summary>
        /// Getter and Setter for DateTime object
        /// </summary>
        public DateTime Time
        {
            get { return m_Time; }
            set
            {
                m_Time = value;
            }
        }
        /// <summary>
        /// Time dirty flag
        /// </summary>
        public bool IsTimeDirty
        {
            get { return m_bIsTimeDirty; }
        }
        /// <summary>
        /// This byte array is used to save the attachment
        /// </summary>
        public byte[] ReceiveRawMessage
        {
            get { return m_ReceiveRawMessage; }
            set { m_ReceiveRawMessage = value; }
        }
        public InternetMessage(DateTime dtTime)
            : this(dtTime, "", "") { }
        /// <summary>
        /// Uses the current local time and an empty number, which the main constructor turns into
        /// "+".
        /// </summary>
        public InternetMessage()
            : this(DateTime.Now, "", "") { }
        public InternetMessage(string strPhoneNumber, string strMessage)
            : this(DateTime.Now, strPhoneNumber, strMessage) { }

        //member variables
        private string m_strServerNumber = "";
        private string m_strMessage = "";
        /// <summary>
        /// These initializers run before any constructor body, and the four-argument constructor
        /// then overwrites the time.
        /// </summary>
        private DateTime m_Time = DateTime.Now;
        private byte[] m_ReceiveRawMessage = null;
        private bool m_bIsTimeDirty = false;
        private string m_strResponse = "";

        public InternetMessage(DateTime dt, string strPhoneNumber, string strMessage)
        {
            Time = dt;
            m_strMessage = strMessage;
            // A number that already starts with "+" is kept as it is, while "441234" becomes
            // "+441234". A null number throws at StartsWith.
            m_objPhoneNumber = new PhoneNumber(strPhoneNumber.StartsWith("+") ? strPhoneNumber : string.Format("+{0}", strPhoneNumber));
        }

        /// <summary>
        /// Builds a PhoneNumber from the input and returns its international form with every "+"
        /// removed.
        /// </summary>
        public static string GetPremtextPhoneNumber(string a_PhoneNumber)
        {
            PhoneNumber phone = new PhoneNumber(a_PhoneNumber);
            string strPhone = phone.InternationalNumber;
            strPhone = strPhone.Replace("+", "");
            return strPhone;
        }
    }
}
