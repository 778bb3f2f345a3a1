/*
 * Loads a table of country dialing entries from an XML file next to the executable and lets
 * callers look entries up by country code or country name. The DialingCodes constructor reads
 * every DialingCode element, turns each into a read-only DialingCode object and sorts the list.
 * Sorting and display both go through DialingCode.ToString, which fetches a localized country name
 * from the assembly's Language resources, so list order follows those names and not the enum
 * order. After construction, callers get a copy of the sorted entries through AvailableCodes or a
 * single entry through GetDialingCode. The file is read once per instance, in the constructor.
 */
using System;
using System.Xml;
using System.IO;
using System.Collections.Generic;

namespace DalleRex.CommonLib
{
    #region DialingCodes class
    /// <summary>
    /// Holds the loaded entries for the lifetime of the instance. There is no reload method, so a
    /// changed file only takes effect in a newly constructed object.
    /// </summary>
    public class DialingCodes
    {
        /// <summary>
        /// Bare file name, resolved against the application's startup folder rather than the
        /// current working directory.
        /// </summary>
        private const string m_strFileName = "SMSDialing.xml";

        /// <summary>
        /// All loading happens here, so a missing file or bad content surfaces as an exception from
        /// the constructor. A missing file gives a file-not-found exception and an unknown country
        /// name gives an ArgumentException from Enum.Parse. Neither is caught, because only
        /// XmlException is handled below.
        /// </summary>
        public DialingCodes()
        {
            try
            {
                // Application.StartupPath is the folder of the running executable, so the XML must
                // be deployed beside it.
                strFilePath = Path.Combine(System.Windows.Forms.Application.StartupPath, m_strFileName);

                XmlDocument XmlDoc = new XmlDocument();
                // With no resolver, the loader does not fetch external DTDs or entities that the
                // document refers to.
                XmlDoc.XmlResolver = null;
                XmlDoc.Load(strFilePath);

                // GetAttribute returns an empty string, not null, when the root has no Version
                // attribute.
                strVersion = XmlDoc.DocumentElement.GetAttribute("Version");

                // GetElementsByTagName matches DialingCode elements at any depth in the document,
                // not only direct children of the root.
                XmlNodeList Nodes = XmlDoc.GetElementsByTagName("DialingCode");

                foreach (XmlElement Node in Nodes)
                {

                    // The Country attribute must match a Countries member name, ignoring case:
                    // "united_kingdom" parses to United_Kingdom. Missing Code, NDD or IDD
                    // attributes become empty strings, while a missing Country gives an empty name
                    // that Enum.Parse rejects. Duplicate countries are all kept.
                    DialingCode oDialingCode = new DialingCode((Countries)Enum.Parse(typeof(Countries),
                        Node.GetAttribute("Country"), true),
                        Node.GetAttribute("Code"),
                        Node.GetAttribute("NDD"),
                        Node.GetAttribute("IDD"));
                    m_arDialingCodes.Add(oDialingCode);
                }

                // List.Sort uses DialingCode.CompareTo, so entries end up in order of their
                // localized display names in the current culture. This order decides which entry
                // GetDialingCode returns for an empty string.
                m_arDialingCodes.Sort();
            }
            catch (XmlException ex)
            {
                // The new exception names the file and copies the original line and position, and
                // it keeps the original as the inner exception so the parser's detail is not lost.
                throw new XmlException(string.Format("{0} {1}", "Failed to load data from", m_strFileName),
                    ex, ex.LineNumber, ex.LinePosition);

            }

        }

        /// <summary>
        /// Field initializers run before the constructor body, so these fields and the list below
        /// already exist when the constructor fills them.
        /// </summary>
        private string strFilePath = "";
        /// <summary>
        /// Filled from the root element's Version attribute; stays empty if the attribute is
        /// absent.
        /// </summary>
        private string strVersion = "";

        /// <summary>
        /// Sorted by display name once loading finishes; nothing in this class adds or removes
        /// entries afterwards.
        /// </summary>
        private List<DialingCode> m_arDialingCodes = new List<DialingCode>();

        #region Countries enumerator
        /// <summary>
        /// XML Country attributes are parsed against these member names. Values start at 0 and rise
        /// in declaration order, so inserting a member shifts the numeric value of every member
        /// after it.
        /// </summary>
        public enum Countries
        {
            /// <summary>Afghanistan</summary>
            Afghanistan = 0,
            /// <summary>Albania</summary>
            Albania,
            /// <summary>Algeria</summary>
            Algeria,
            /// <summary>American_Samoa</summary>
            American_Samoa,
            /// <summary>Andorra</summary>
            Andorra,
            /// <summary>Angola</summary>
            Angola,
            /// <summary>Anguilla</summary>
            Anguilla,
            /// <summary>Antigua_and_Barbuda</summary>
            Antigua_and_Barbuda,
            /// <summary>Argentina</summary>
            Argentina,
            /// <summary>Armenia</summary>
            Armenia,
            /// <summary>Aruba</summary>
            Aruba,
            /// <summary>Australia</summary>
            Australia,
            /// <summary>Austria</summary>
            Austria,
            /// <summary>Azerbaijan</summary>
            Azerbaijan,
            /// <summary>Bahamas</summary>
            Bahamas,
            /// <summary>Bahrain</summary>
            Bahrain,
            /// <summary>Bangladesh</summary>
            Bangladesh,
            /// <summary>Barbados</summary>
            Barbados,
            /// <summary>Belarus</summary>
            Belarus,
            /// <summary>Belgium</summary>
            Belgium,
            /// <summary>Belize</summary>
            Belize,
            /// <summary>Benin</summary>
            Benin,
            /// <summary>Bermuda</summary>
            Bermuda,
            /// <summary>Bhutan</summary>
            Bhutan,
            /// <summary>Bolivia</summary>
            Bolivia,
            /// <summary>Bosnia_and_Herzegovina</summary>
            Bosnia_and_Herzegovina,
            /// <summary>Botswana</summary>
            Botswana,
            /// <summary>Brazil</summary>
            Brazil,
            /// <summary>Brunei</summary>
            Brunei,
            /// <summary>Bulgaria</summary>
            Bulgaria,
            /// <summary>Burkina_Faso</summary>
            Burkina_Faso,
            /// <summary>Burundi</summary>
            Burundi,
            /// <summary>Cambodia</summary>
            Cambodia,
            /// <summary>Cameroon</summary>
            Cameroon,
            /// <summary>Canada</summary>
            Canada,
            /// <summary>Cape_Verde</summary>
            Cape_Verde,
            /// <summary>Cayman_Islands</summary>
            Cayman_Islands,
            /// <summary>Central_African_Republic</summary>
            Central_African_Republic,
            /// <summary>Chad</summary>
            Chad,
            /// <summary>Chile</summary>
            Chile,
            /// <summary>China</summary>
            China,
            /// <summary>Christmas_Island</summary>
            Christmas_Island,
            /// <summary>Cocos_Islands</summary>
            Cocos_Islands,
            /// <summary>Colombia</summary>
            Colombia,
            /// <summary>Comoros</summary>
            Comoros,
            /// <summary>Congo</summary>
            Congo,
            /// <summary>Congo_DRC</summary>
            Congo_DRC,
            /// <summary>Cook_Islands</summary>
            Cook_Islands,
            /// <summary>Costa_Rica</summary>
            Costa_Rica,
            /// <summary>Cote_DIvoire</summary>
            Cote_DIvoire,
            /// <summary>Croatia</summary>
            Croatia,
            /// <summary>Cuba</summary>
            Cuba,
            /// <summary>Cyprus</summary>
            Cyprus,
            /// <summary>Czech_Republic</summary>
            Czech_Republic,
            /// <summary>Denmark</summary>
            Denmark,
            /// <summary>Djibouti</summary>
            Djibouti,
            /// <summary>Dominica</summary>
            Dominica,
            /// <summary>Dominican_Republic</summary>
            Dominican_Republic,
            /// <summary>Ecuador</summary>
            Ecuador,
            /// <summary>Egypt</summary>
            Egypt,
            /// <summary>El_Salvador</summary>
            El_Salvador,
            /// <summary>Equatorial_Guinea</summary>
            Equatorial_Guinea,
            /// <summary>Eritrea</summary>
            Eritrea,
            /// <summary>Estonia</summary>
            Estonia,
            /// <summary>Ethiopia</summary>
            Ethiopia,
            /// <summary>Falkland_Islands</summary>
            Falkland_Islands,
            /// <summary>Faroe_Islands</summary>
            Faroe_Islands,
            /// <summary>Fiji</summary>
            Fiji,
            /// <summary>Finland</summary>
            Finland,
            /// <summary>France</summary>
            France,
            /// <summary>French_Guiana</summary>
            French_Guiana,
            /// <summary>French_Polynesia</summary>
            French_Polynesia,
            /// <summary>Gabon</summary>
            Gabon,
            /// <summary>Gambia</summary>
            Gambia,
            /// <summary>Georgia</summary>
            Georgia,
            /// <summary>Germany</summary>
            Germany,
            /// <summary>Ghana</summary>
            Ghana,
            /// <summary>Gibraltar</summary>
            Gibraltar,
            /// <summary>Greece</summary>
            Greece,
            /// <summary>Greenland</summary>
            Greenland,
            /// <summary>Grenada</summary>
            Grenada,
            /// <summary>Guadeloupe</summary>
            Guadeloupe,
            /// <summary>Guam</summary>
            Guam,
            /// <summary>Guatemala</summary>
            Guatemala,
            /// <summary>Guinea</summary>
            Guinea,
            /// <summary>Guinea_Bissau</summary>
            Guinea_Bissau,
            /// <summary>Guyana</summary>
            Guyana,
            /// <summary>Haiti</summary>
            Haiti,
            /// <summary>Honduras</summary>
            Honduras,
            /// <summary>Hong_Kong</summary>
            Hong_Kong,
            /// <summary>Hungary</summary>
            Hungary,
            /// <summary>Iceland</summary>
            Iceland,
            /// <summary>India</summary>
            India,
            /// <summary>Indonesia</summary>
            Indonesia,
            /// <summary>Iran</summary>
            Iran,
            /// <summary>Iraq</summary>
            Iraq,
            /// <summary>Ireland</summary>
            Ireland,
            /// <summary>Israel</summary>
            Israel,
            /// <summary>Italy</summary>
            Italy,
            /// <summary>Jamaica</summary>
            Jamaica,
            /// <summary>Japan</summary>
            Japan,
            /// <summary>Jordan</summary>
            Jordan,
            /// <summary>Kazakhstan</summary>
            Kazakhstan,
            /// <summary>Kenya</summary>
            Kenya,
            /// <summary>Kiribati</summary>
            Kiribati,
            /// <summary>Korea_North</summary>
            Korea_North,
            /// <summary>Korea_South</summary>
            Korea_South,
            /// <summary>Kuwait</summary>
            Kuwait,
            /// <summary>Kyrgyzstan</summary>
            Kyrgyzstan,
            /// <summary>Laos</summary>
            Laos,
            /// <summary>Latvia</summary>
            Latvia,
            /// <summary>Lebanon</summary>
            Lebanon,
            /// <summary>Lesotho</summary>
            Lesotho,
            /// <summary>Liberia</summary>
            Liberia,
            /// <summary>Libya</summary>
            Libya,
            /// <summary>Liechtenstein</summary>
            Liechtenstein,
            /// <summary>Lithuania</summary>
            Lithuania,
            /// <summary>Luxembourg</summary>
            Luxembourg,
            /// <summary>Macau</summary>
            Macau,
            /// <summary>Macedonia</summary>
            Macedonia,
            /// <summary>Madagascar</summary>
            Madagascar,
            /// <summary>Malawi</summary>
            Malawi,
            /// <summary>Malaysia</summary>
            Malaysia,
            /// <summary>Maldives</summary>
            Maldives,
            /// <summary>Mali</summary>
            Mali,
            /// <summary>Malta</summary>
            Malta,
            /// <summary>Marshall_Islands</summary>
            Marshall_Islands,
            /// <summary>Martinique</summary>
            Martinique,
            /// <summary>Mauritania</summary>
            Mauritania,
            /// <summary>Mauritius</summary>
            Mauritius,
            /// <summary>Mayotte</summary>
            Mayotte,
            /// <summary>Mexico</summary>
            Mexico,
            /// <summary>Micronesia</summary>
            Micronesia,
            /// <summary>Midway_Islands</summary>
            Midway_Islands,
            /// <summary>Moldova</summary>
            Moldova,
            /// <summary>Monaco</summary>
            Monaco,
            /// <summary>Mongolia</summary>
            Mongolia,
            /// <summary>Montenegro</summary>
            Montenegro,
            /// <summary>Montserrat</summary>
            Montserrat,
            /// <summary>Morocco</summary>
            Morocco,
            /// <summary>Mozambique</summary>
            Mozambique,
            /// <summary>Myanmar</summary>
            Myanmar,
            /// <summary>Namibia</summary>
            Namibia,
            /// <summary>Nauru</summary>
            Nauru,
            /// <summary>Nepal</summary>
            Nepal,
            /// <summary>Netherlands</summary>
            Netherlands,
            /// <summary>Netherlands_Antilles</summary>
            Netherlands_Antilles,
            /// <summary>New_Caledonia</summary>
            New_Caledonia,
            /// <summary>New_Zealand</summary>
            New_Zealand,
            /// <summary>New_Zealand_Chatham_Islands</summary>
            New_Zealand_Chatham_Islands,
            /// <summary>Nicaragua</summary>
            Nicaragua,
            /// <summary>Niger</summary>
            Niger,
            /// <summary>Nigeria</summary>
            Nigeria,
            /// <summary>Niue</summary>
            Niue,
            /// <summary>Norfolk_Island</summary>
            Norfolk_Island,
            /// <summary>Northern_Mariana_Islands</summary>
            Northern_Mariana_Islands,
            /// <summary>Norway</summary>
            Norway,
            /// <summary>Oman</summary>
            Oman,
            /// <summary>Pakistan</summary>
            Pakistan,
            /// <summary>Palau</summary>
            Palau,
            /// <summary>Palestinian_Authority</summary>
            Palestinian_Authority,
            /// <summary>Panama</summary>
            Panama,
            /// <summary>Papua_New_Guinea</summary>
            Papua_New_Guinea,
            /// <summary>Paraguay</summary>
            Paraguay,
            /// <summary>Peru</summary>
            Peru,
            /// <summary>Philippines</summary>
            Philippines,
            /// <summary>Pitcairn_Islands</summary>
            Pitcairn_Islands,
            /// <summary>Poland</summary>
            Poland,
            /// <summary>Portugal</summary>
            Portugal,
            /// <summary>Puerto_Rico</summary>
            Puerto_Rico,
            /// <summary>Qatar</summary>
            Qatar,
            /// <summary>Reunion</summary>
            Reunion,
            /// <summary>Romania</summary>
            Romania,
            /// <summary>Russia</summary>
            Russia,
            /// <summary>Rwanda</summary>
            Rwanda,
            /// <summary>Saint_Helena</summary>
            Saint_Helena,
            /// <summary>Saint_Kitts_and_Nevis</summary>
            Saint_Kitts_and_Nevis,
            /// <summary>Saint_Lucia</summary>
            Saint_Lucia,
            /// <summary>Saint_Pierre_and_Miquelon</summary>
            Saint_Pierre_and_Miquelon,
            /// <summary>Saint_Vincent_and_The_Grenadines</summary>
            Saint_Vincent_and_The_Grenadines,
            /// <summary>Samoa</summary>
            Samoa,
            /// <summary>San_Marino</summary>
            San_Marino,
            /// <summary>Sao_Tome_and_Principe</summary>
            Sao_Tome_and_Principe,
            /// <summary>Saudi_Arabia</summary>
            Saudi_Arabia,
            /// <summary>Senegal</summary>
            Senegal,
            /// <summary>Serbia</summary>
            Serbia,
            /// <summary>Seychelles</summary>
            Seychelles,
            /// <summary>Sierra_Leone</summary>
            Sierra_Leone,
            /// <summary>Singapore</summary>
            Singapore,
            /// <summary>Slovakia</summary>
            Slovakia,
            /// <summary>Slovenia</summary>
            Slovenia,
            /// <summary>Solomon_Islands</summary>
            Solomon_Islands,
            /// <summary>Somalia</summary>
            Somalia,
            /// <summary>South_Africa</summary>
            South_Africa,
            /// <summary>Spain</summary>
            Spain,
            /// <summary>Sri_Lanka</summary>
            Sri_Lanka,
            /// <summary>Sudan</summary>
            Sudan,
            /// <summary>Suriname</summary>
            Suriname,
            /// <summary>Svalbard</summary>
            Svalbard,
            /// <summary>Swaziland</summary>
            Swaziland,
            /// <summary>Sweden</summary>
            Sweden,
            /// <summary>Switzerland</summary>
            Switzerland,
            /// <summary>Syria</summary>
            Syria,
            /// <summary>Taiwan</summary>
            Taiwan,
            /// <summary>Tajikistan</summary>
            Tajikistan,
            /// <summary>Tanzania</summary>
            Tanzania,
            /// <summary>Thailand</summary>
            Thailand,
            /// <summary>Timor_Leste</summary>
            Timor_Leste,
            /// <summary>Togo</summary>
            Togo,
            /// <summary>Tokelau</summary>
            Tokelau,
            /// <summary>Tonga</summary>
            Tonga,
            /// <summary>Trinidad_and_Tobago</summary>
            Trinidad_and_Tobago,
            /// <summary>Tunisia</summary>
            Tunisia,
            /// <summary>Turkey</summary>
            Turkey,
            /// <summary>Turkmenistan</summary>
            Turkmenistan,
            /// <summary>Turks_and_Caicos_Islands</summary>
            Turks_and_Caicos_Islands,
            /// <summary>Tuvalu</summary>
            Tuvalu,
            /// <summary>Uganda</summary>
            Uganda,
            /// <summary>Ukraine</summary>
            Ukraine,
            /// <summary>United_Arab_Emirates</summary>
            United_Arab_Emirates,
            /// <summary>United_Kingdom</summary>
            United_Kingdom,
            /// <summary>United_States</summary>
            United_States,
            /// <summary>Uruguay</summary>
            Uruguay,
            /// <summary>Uzbekistan</summary>
            Uzbekistan,
            /// <summary>Vanuatu</summary>
            Vanuatu,
            /// <summary>Venezuela</summary>
            Venezuela,
            /// <summary>Vietnam</summary>
            Vietnam,
            /// <summary>Virgin_Islands</summary>
            Virgin_Islands,
            /// <summary>Wake_Island</summary>
            Wake_Island,
            /// <summary>Wallis_and_Futuna</summary>
            Wallis_and_Futuna,
            /// <summary>Yemen</summary>
            Yemen,
            /// <summary>Zambia</summary>
            Zambia,
            /// <summary>Zimbabwe</summary>
            Zimbabwe
        }
        #endregion

        /// <summary>
        /// A new array is built on each read. Changing the returned array does not change the
        /// internal list, but the DialingCode objects inside it are shared.
        /// </summary>
        public DialingCode[] AvailableCodes
        {
            get { return m_arDialingCodes.ToArray(); }
        }

        /// <summary>
        /// Returns null when nothing matches, which is the default that List.Find yields for a
        /// class type. A null argument throws at the Length check.
        /// </summary>
        public DialingCode GetDialingCode(string a_strDialingCode)
        {
            // An empty string picks the first entry in display-name order. If the list is also
            // empty, control falls through to Find, which returns null.
            if (a_strDialingCode.Length == 0 && m_arDialingCodes.Count > 0)
            {
                return m_arDialingCodes[0];
            }
            else
            {
                // Find returns the first match in sorted order, so if two entries share a code,
                // the one whose name sorts first wins.
                DialingCode oDialingCode = m_arDialingCodes.Find(delegate(DialingCode compareCode)
                {
                    // Both tests are exact, case-sensitive string comparisons. The argument
                    // matches either the stored code text exactly as written in the XML, or the
                    // enum member name such as "New_Zealand"; a display name from ToString does
                    // not match.
                    return compareCode.CountryCode.ToString() == a_strDialingCode
                        || compareCode.Country.ToString() == a_strDialingCode;
                });

                return oDialingCode;
            }
        }

    }
    #endregion

    #region DialingCode class
    /// <summary>
    /// Each object is fixed once constructed: no setters exist, so country, code, NDD and IDD never
    /// change after loading.
    /// </summary>
    public class DialingCode : IComparable
    {
        /// <summary>
        /// A separate ResourceManager is created for each entry and reads the
        /// DalleRex.CommonLib.Language resources embedded in this assembly.
        /// </summary>
        private System.Resources.ResourceManager resources = new
            System.Resources.ResourceManager("DalleRex.CommonLib.Language", System.Reflection.Assembly.GetExecutingAssembly());

        /// <summary>
        /// Values are stored exactly as given; no trimming or format checks are applied to the code
        /// strings.
        /// </summary>
        public DialingCode(DialingCodes.Countries eCountry, string strCode, string strNDD, string strIDD)
        {
            m_eCountry = eCountry;
            m_strCountryCode = strCode;
            m_strNDD = strNDD;
            m_strIDD = strIDD;
        }

        private DialingCodes.Countries m_eCountry;
        private string m_strCountryCode;
        private string m_strNDD;
        private string m_strIDD;

        public DialingCodes.Countries Country
        {
            get { return m_eCountry; }
        }
        public string CountryCode
        {
            get { return m_strCountryCode; }
        }
        public string NDD
        {
            get { return m_strNDD; }
        }
        public string IDD
        {
            get { return m_strIDD; }
        }

        /// <summary>
        /// Builds the resource key from the enum name, so Countries.Norway looks up "srNorway" in
        /// the current UI culture. ResourceManager.GetString returns null when the key is missing,
        /// so an entry without a resource string displays as null.
        /// </summary>
        public override string ToString()
        {
            return resources.GetString(string.Format("sr{0}", m_eCountry.ToString()));
        }

        /// <summary>
        /// The argument must be a DialingCode: any other type throws InvalidCastException, and null
        /// throws when its ToString is called.
        /// </summary>
        public int CompareTo(object obj)
        {
            DialingCode oDialingCode = (DialingCode)obj;

            // Compares the localized names with the current culture's rules. String.Compare sorts
            // a null name before any text, so entries without a resource string end up first after
            // sorting.
            return string.Compare(this.ToString(), oDialingCode.ToString());
        }
    }
    #endregion
}
