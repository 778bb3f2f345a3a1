using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using System.Xml;

namespace Valmebex.Utilities.LanguageFormat
{
      /// <summary>
      /// Contains loaded language information
      /// </summary>
      public class LanguageData
      {
            /// <summary>
            /// Various types that the file can be
            /// </summary>
            public enum FileType
            {
                  /// <summary>
                  /// Possibility to store binary files
                  /// </summary>
                  Binary,
                  /// <summary>
                  /// Language files that are in plain text
                  /// </summary>
                  Text,
                  /// <summary>
                  /// Language files in XML format
                  /// </summary>
                  XML
            }
            #region Static 

            /// <summary>
            /// The PLF extension
            /// </summary>
            public const string PLF_EXT = ".plf";

            /// <summary>
            /// Opens a dialog for the user to search for a LanguageFormat file
            /// </summary>
            /// <param name="a_ParentForm">parent form</param>
            /// <returns>the selected files, or a single empty string if the dialog was not confirmed</returns>
            public static string[] GetPLFPath(IWin32Window a_ParentForm)
            {
                  // A cancelled dialog yields a one-element array holding an empty string, never
                  // an empty array, so callers must test the first entry.
                  DialogResult result;

                  string[] file = ShowOpenDialog(a_ParentForm, out result);

                  if (result == DialogResult.OK)
                        return file;
                  else
                        return new string[] { "" };
            }         
            
            /// <summary>
            /// Displays a standard open file dialog that filters on PLF and TXT files
            /// </summary>
            /// <param name="a_ParentForm">parent form</param>
            /// <param name="a_Result">the dialogResult from the form</param>
            /// <returns>the selected file names</returns>
            public static string[] ShowOpenDialog(IWin32Window a_ParentForm, out DialogResult a_Result)
            {
                  OpenFileDialog openDialog = new OpenFileDialog();

                  openDialog.Filter = "Valmebex Language Format(*.plf)|*.plf|Text Files(*.txt)|*.txt";
                  openDialog.ShowReadOnly = true;
                  openDialog.CheckPathExists = true;
                  openDialog.CheckFileExists = true;


                  // The result is passed out separately because FileNames alone cannot tell a
                  // cancel from a choice.
                  a_Result = openDialog.ShowDialog(a_ParentForm);


                  return openDialog.FileNames;
            }

            /// <summary>
            /// Displays a standard folder browser dialog.
            /// </summary>
            /// <param name="a_ParentForm">parent form</param>
            /// <param name="a_Result">the dialogResult from the form</param>
            /// <returns>the selected folder, or an empty string if cancelled</returns>
            public static string ShowOpenFolderDialog(IWin32Window a_ParentForm, out DialogResult a_Result)
            {
                  FolderBrowserDialog folderDialog = new FolderBrowserDialog();
                  folderDialog.ShowNewFolderButton = true;

                  a_Result = folderDialog.ShowDialog(a_ParentForm);


                  // Only Cancel is treated as no choice; any other result returns the selected
                  // path.
                  if (a_Result == DialogResult.Cancel)
                        return "";
                  else
                        return folderDialog.SelectedPath;
            }

            /// <summary>
            /// Displays a standard save dialog which filters on PLF and TXT files.
            /// </summary>
            /// <param name="a_ParentForm">Parent form</param>
            /// <param name="a_Result">the dialogResult from the parent form</param>
            /// <param name="a_FileMustExist">whether the save will obligate the user to pick an existing file</param>
            /// <returns>the selected file name, or an empty string if cancelled</returns>
            public static string ShowSaveDialog(IWin32Window a_ParentForm, out DialogResult a_Result, bool a_FileMustExist)
            {
                  SaveFileDialog saveDialog = new SaveFileDialog();

                  saveDialog.Filter = "Valmebex Language Format(*.plf)|*.plf|Text Files(*.txt)|*.txt";
                  // When true the user can only pick an existing file, turning the save dialog
                  // into a choose-existing-file prompt.
                  saveDialog.CheckFileExists = a_FileMustExist;
                  saveDialog.CheckPathExists = true;
                  saveDialog.CreatePrompt = true;
                  saveDialog.OverwritePrompt = true;
                  


                  a_Result = saveDialog.ShowDialog(a_ParentForm);


                  if (a_Result == DialogResult.Cancel)
                        return "";
                  else
                        return saveDialog.FileName;
            }

            /// <summary>
            /// Reads a language file of the specified file path, as XML if it loads as such and as text otherwise,
            /// and returns its respective LanguageData
            /// </summary>
            /// <param name="a_FilePath">the path of the file to read</param>
            /// <returns>Newly Allocated LanguageData</returns>
            public static LanguageData ReadFile(string a_FilePath)
            {
                  LanguageData.FileType type;
                  XmlDocument xmlDoc = new XmlDocument();
                  // With no resolver, external DTDs and entities are not fetched while the file is
                  // probed.
                  xmlDoc.XmlResolver = null;
                  // Format is detected by trying to parse as XML; any parse failure, including a
                  // missing file, falls back to the text reader.
                  try
                  {
                        xmlDoc.Load(a_FilePath);
                        type = FileType.XML;

                  }
                  catch
                  {
                        type = FileType.Text;
                  }

                  LanguageData returnLanguage = null;
                  switch (type)
                  {
                        case FileType.Text:
                              returnLanguage = ReadText(a_FilePath);
                              break;
                        case FileType.XML:
                              returnLanguage = ReadXml(a_FilePath);
                              break;
                        case FileType.Binary:
                              return null;
                              
                        default:
                              return null;
                  }
                  // The path is kept only for a successful read, so OriginalPath stays null when
                  // the reader returns null.
                  if (returnLanguage != null)
                        returnLanguage.m_OriginalPath = a_FilePath;

                  return returnLanguage;

            }

            private static LanguageData ReadText(string a_FilePath)
            {
                  SortedDictionary<string, string> strings= new SortedDictionary<string,string>();
                  // Text files are read with the reader's default encoding detection; a byte order
                  // mark, such as the Unicode one SaveToText writes, selects the encoding.
                  FileStream file = new FileStream(a_FilePath, FileMode.Open);
                  StreamReader filereader = new StreamReader(file);

                  string langtype = "";
                  List<string> pairsList = new List<string>();
                  List<string> ignoredKeys = new List<string>();
                  while (!filereader.EndOfStream)
                  {
                        string str = filereader.ReadLine();
                        // Blank lines are dropped, so pairs are counted over non-empty lines and
                        // the reported line numbers are positions in that filtered list, not in
                        // the file.
                        if (str != "")
                              pairsList.Add(str);
                  }

                  filereader.Close();
                  // An empty or all-blank file makes pairsList empty and this index throws.
                  if (pairsList[0].StartsWith("#StringLanguage.") && !strings.ContainsKey("StringLanguage"))
                  {
                        // A leading "#StringLanguage.fr" line gives the language "fr"; the line is
                        // removed so pairing starts at the next line.
                        langtype = pairsList[0].Replace("#StringLanguage.", "");
                        pairsList.Remove(pairsList[0]);



                  }
                  // Lines are consumed two at a time; an odd trailing line has no partner and is
                  // ignored.
                  for (int i = 0; i < pairsList.Count - 1; i += 2)
                  {

                        if (pairsList[i] == null || pairsList[i + 1] == null)
                        {
                              MessageBox.Show(string.Format("String on line {0} or {1} may not exist", i, i + 1));
                              return null;
                        }
                        string english = pairsList[i];
                        string foreign = pairsList[i + 1];

                        // English lines look like "Hello"= and translation lines like "Hallo"; any
                        // other shape aborts the whole load with a message and null.
                        if (!english.EndsWith("\"=") || !english.StartsWith("\""))
                        {
                              MessageBox.Show(string.Format("English string on Line {0} is not in the correct format", i));
                              return null;
                        }
                        if ( !foreign.EndsWith("\"") || !foreign.StartsWith("\""))
                        {
                              MessageBox.Show(string.Format("Foreign string on Line {0} is not in the correct format", i + 1));
                              return null;
                        }
                        english = english.Trim();
                        english = english.Trim(new char[] { '"' });
                        // Trimming quotes, then quotes and '=', turns "Hello"= into Hello; quotes
                        // or '=' at the ends of the text itself are stripped too.
                        english = english.Trim(new char[] { '"' ,'='});
                        foreign = foreign.Trim();
                        foreign = foreign.Trim(new char[] { '"' });

                        // Literal \r and \n sequences are turned back into control characters,
                        // reversing the escaping done on save.
                        english = english.Replace("\\r", "\r");
                        english = english.Replace("\\n", "\n");

                        foreign = foreign.Replace("\\r", "\r");
                        foreign = foreign.Replace("\\n", "\n");
                        // On duplicate English keys the first occurrence wins.
                        if (!strings.ContainsKey(english))
                              strings.Add(english, foreign);
                  }
                  return new LanguageData(langtype, "", strings, new List<string>());
            }

            private static LanguageData ReadXml(string a_FilePath)
            {
                  if (File.Exists(a_FilePath))
                  {

                        XmlDocument doc = new XmlDocument();
                        doc.XmlResolver = null;

                        doc.Load(a_FilePath);

                        // The Language attribute is required; without it this throws rather than
                        // returning null.
                        string language = doc.DocumentElement.Attributes["Language"].Value;
                        
                        string application = "";

                        if (doc.DocumentElement.HasAttribute("Application"))
                              application = doc.DocumentElement.Attributes["Application"].Value;

                  
                        SortedDictionary<string, string> strings = new SortedDictionary<string, string>();
                        List<string> ignored = new List<string>();

                        foreach(XmlElement element in doc.GetElementsByTagName("TranslationPair"))
                        {
                              // Add throws on a duplicate English key, so a hand-edited file with
                              // repeats fails to load.
                              strings.Add(element.Attributes["English"].Value, element.Attributes["Translation"].Value);
                              if (element.HasAttribute("Ignored"))
                              {
                                    // Ignored must parse as a boolean such as True or false; other
                                    // text throws.
                                    if (bool.Parse(element.Attributes["Ignored"].Value))
                                          ignored.Add(element.Attributes["English"].Value);

                              }
                        }



                        return new LanguageData(language, application, strings, ignored);

                  }
                  return null;
            }
            
            /// <summary>
            /// Writes the contents of the specified LanguageData to a file.
            /// Only the XML format is currently written; the other types return false.
            /// </summary>
            /// <param name="a_FileType">PLF = XML, TXT = Text, OBJ = Binary Serialized</param>
            /// <param name="a_FilePath">The filepath to write the file to, if it is null it will return false</param>
            /// <param name="a_LanguageData">the language data object to serialize</param>
            /// <returns>whether the file was written</returns>
            public static bool SaveToFile(FileType a_FileType, string a_FilePath, LanguageData a_LanguageData)
            {
                  bool returnValue = false;

                  // Clears read-only and other attributes so an existing file can be overwritten.
                  if (File.Exists(a_FilePath))
                  {
                        FileInfo info = new FileInfo(a_FilePath);
                        info.Attributes = FileAttributes.Normal;
                  }

                  switch(a_FileType)
                  {
                        case FileType.XML:
                              returnValue = SaveToXML(a_FilePath, a_LanguageData);
                              break;
                        case FileType.Text:
                              returnValue = false;
                              break;
                        case FileType.Binary:
                              returnValue = SaveToBinary(a_FilePath, a_LanguageData);
                              break;
                  }
                  // The stored path is updated only after a successful write.
                  if (returnValue)
                        a_LanguageData.m_OriginalPath = a_FilePath;
                  return returnValue;
            }

            private static bool SaveToText(string a_FilePath, LanguageData a_LanguageData)
            {
                  SortedDictionary<string, string> strings = a_LanguageData.Strings;
                  if (!Directory.Exists(Path.GetDirectoryName(a_FilePath)))
                        Directory.CreateDirectory(Path.GetDirectoryName(a_FilePath));

                  // Written as UTF-16 with a byte order mark, which ReadText's reader detects on
                  // load.
                  StreamWriter fileWriter = new StreamWriter(a_FilePath, false, System.Text.Encoding.Unicode);

                  try
                  {
                        // A StringLanguage entry becomes the header line and is removed from the
                        // caller's dictionary, changing the live data.
                        if (strings.ContainsKey("StringLanguage"))
                        {
                              fileWriter.WriteLine(String.Format("#StringLanguage.{0}", strings["StringLanguage"]));
                              strings.Remove("StringLanguage");
                        }
                        foreach (KeyValuePair<string, string> pair in strings)
                        {
                              string eng = String.Format("\"{0}\"=", pair.Key);
                              string f = String.Format("\"{0}\"", pair.Value);




                              // Escaping line breaks keeps each string on one line, so the
                              // two-line pair layout read by ReadText holds.
                              eng = eng.Replace("\r", "\\r");
                              eng = eng.Replace("\n", "\\n");

                              f = f.Replace("\r", "\\r");
                              f = f.Replace("\n", "\\n");


                              fileWriter.WriteLine(eng);
                              fileWriter.WriteLine(f);
                        }
                        fileWriter.Close();
                  }
                  catch
                  {
                        fileWriter.Close();
                        return false;
                  }
                  return true;
            }

            private static bool SaveToXML(string a_FilePath, LanguageData a_LanguageData)
            {
                  try
                  {
                        XmlDocument xmlDoc = new XmlDocument();

                        XmlElement rootNode = xmlDoc.CreateElement("ValmebexLanguageData");

                        rootNode.SetAttribute("Language", a_LanguageData.Language);
                        rootNode.SetAttribute("Application", a_LanguageData.Application);

                        

                        xmlDoc.AppendChild(rootNode);

                        foreach (KeyValuePair<string, string> pair in a_LanguageData.Strings)
                        {
                              // Literal \r and \n in keys become real line breaks, matching how
                              // ReadText stores keys.
                              string english = pair.Key.Replace("\\r", "\r").Replace("\\n", "\n");
                              string translation = pair.Value;


                              XmlElement pairElement = xmlDoc.CreateElement("TranslationPair");
                              pairElement.SetAttribute("English", english);
                              pairElement.SetAttribute("Translation", translation);
                              
                              // The lookup uses the converted key, so an ignored key still holding
                              // literal \r or \n is saved as not ignored.
                              pairElement.SetAttribute("Ignored", a_LanguageData.IgnoredKeys.Contains(english).ToString());
                                    

                              rootNode.AppendChild(pairElement);
                        }


                        // The directory is created only after the document is fully built, so a
                        // failure while building leaves no new folders.
                        if (!Directory.Exists(Path.GetDirectoryName(a_FilePath)))
                              Directory.CreateDirectory(Path.GetDirectoryName(a_FilePath));

                        xmlDoc.Save(a_FilePath);
                  }
                  catch
                  {
                        return false;
                  }

                  return true;
            }

            private static bool SaveToBinary(string a_FilePath, LanguageData a_LanguageData)
            {
                  return false;
            }


            #endregion


            /// <summary>
            /// Set by ReadFile and SaveToFile in this class; null for data built in memory and
            /// never saved.
            /// </summary>
            internal string m_OriginalPath;


            /// <summary>
            /// Gets the original path of the file
            /// Internal because serializing would create an empty tag in the xml
            /// </summary>
            public string OriginalPath
            {
                  get { return m_OriginalPath; }
            }



            /// <summary>
            /// The representation of the pairs found on language files
            /// </summary>
            public SortedDictionary<string, string> Strings
            {
                  get { return m_Strings; }
            }


            /// <summary>
            /// The language specified
            /// </summary>
            public string Language
            {
                  get { return m_Language; }
            }

            /// <summary>
            /// The application the languagedata is for.
            /// </summary>
            public string Application
            {
                  get { return m_Application; }
            }
            /// <summary>
            /// The keys that are to be ignored when reading and writing language files.
            /// </summary>
            public List<string> IgnoredKeys
            {
                  get { return m_IgnoredKeys; }
            }

            #region Backing Fields 

            private string m_Language = "";
            private string m_Application = "";
            private SortedDictionary<string, string> m_Strings = new SortedDictionary<string, string>();
            private List<string> m_IgnoredKeys = new List<string>();
            #endregion




            /// <summary>
            /// Serialization compatible constructor
            /// </summary>
            /// <param name="a_Language">The language of the file</param>
            /// <param name="a_Application">The application the language data is for</param>
            /// <param name="a_Strings">SortedDictionary of string sets</param>
            /// <param name="a_IgnoredKeys">A list of ignored keys.</param>
            
            public LanguageData(string a_Language, string a_Application, SortedDictionary<string, string> a_Strings, List<string> a_IgnoredKeys)
            {
                  m_Language      = a_Language;
                  m_Application   = a_Application;
                  // The caller's dictionary is kept, not copied, so later changes by either side
                  // are shared.
                  m_Strings       = a_Strings;

                  // StringLanguage is a header key in text files, not a translation, so it is
                  // removed from the stored pairs.
                  if (a_Strings.ContainsKey("StringLanguage"))
                        a_Strings.Remove("StringLanguage");
                  
                  m_IgnoredKeys   = a_IgnoredKeys;

            }

            /// <summary>
            /// Overload to allow a constructor without ignored keys
            /// </summary>
            /// <param name="a_Language">The language of the file</param>
            /// <param name="a_Application">The application the language data is for</param>
            /// <param name="a_Strings">SortedDictionary of string sets</param>
            
            public LanguageData(string a_Language, string a_Application, SortedDictionary<string, string> a_Strings)
                  : this(a_Language, a_Application, a_Strings, new List<string>())
            {
            }

            /// <summary>
            /// Both arrays are paired by index; the foreign array must be at least as long, and a
            /// repeated English string throws.
            /// </summary>
            internal LanguageData(string a_Language, string[] a_EnglishStrings, string[] a_ForeignStrings)
            {
                  m_Language = a_Language;
                  for (int i = 0; i < a_EnglishStrings.Length; i++)
                  {
                        m_Strings.Add(a_EnglishStrings[i], a_ForeignStrings[i]);
                  }
            }
      }
}
