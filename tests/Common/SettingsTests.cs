/*
 * Tests storage and utility helpers against a temp folder that belongs to one test. xUnit builds a
 * new SettingsTests for every test, so the constructor creates a GUID-named directory and Dispose
 * deletes it recursively afterwards. Tests that change process-wide state, such as the stored
 * database path or the thread culture, save the old value first and restore it in finally.
 * ConfigFile tests write through one instance and read through a second instance on the same
 * folder, so a value passes only if it reached the file.
 */
using System;
using System.Collections.Generic;
using System.IO;
using DalleRex.CommonData;
using DalleRex.CommonLib;
using GeneralSettings;
using Valmebex.Utilities;
using Valmebex.Utilities.LanguageFormat;
using Xunit;
using ObjectType = DalleRex.CommonData.BaseNode.NodeType;

namespace MicroPhocus.Tests.Common
{
	/// <summary>
	/// Location paths, ConfigFile settings with encrypted passwords, language files,
	/// phone numbers and the site tree.
	/// </summary>
	public class SettingsTests : IDisposable
	{
		/// <summary>
		/// The GUID in the name keeps parallel tests and runs from sharing a folder.
		/// </summary>
		private readonly string m_strDir = Path.Combine(Path.GetTempPath(), "mp-common-" + Guid.NewGuid().ToString("N"));

		public SettingsTests()
		{
			Directory.CreateDirectory(m_strDir);
		}

		public void Dispose()
		{
			Directory.Delete(m_strDir, true);
		}

		[Fact]
		public void LocationSettings_FollowTheStoredDbPath()
		{
			// The stored path is shared by the whole process, so it is saved here and put back in
			// finally.
			string strBefore = LocationSettings.GetCurrentPhocusDBPath();
			try
			{
				LocationSettings.SetDBPath(m_strDir);
				Assert.Equal(m_strDir, LocationSettings.GetCurrentPhocusDBPath());
				// The audio path is the DB path plus "/Audio" with a forward slash; for the PDF
				// path only the ending is checked.
				Assert.Equal(m_strDir + "/Audio", LocationSettings.GetPhocusAudioPath());
				Assert.EndsWith("/Resources/Files/PDF", LocationSettings.GetPhocusPDFPath());
			}
			finally
			{
				LocationSettings.SetDBPath(strBefore);
			}
		}

		[Fact]
		public void ConfigFile_RoundTrip_WithEncryptedPassword()
		{
			// Stored for the assembly: the plain constructors name the file after the entry assembly,
			// which the test runner's domain lacks.
			ConfigFile objConfig = new ConfigFile(true, ".settings.xml", "Settings", "Test", m_strDir);
			objConfig.SetString("Modem", "Port", "COM3");
			objConfig.SetInteger("Modem", "Baud", 9600);
			objConfig.Encrypt("Modem", "Password", "s3cret");

			// The second instance reads the folder that the first instance wrote.
			ConfigFile objReloaded = new ConfigFile(true, ".settings.xml", "Settings", "Test", m_strDir);
			Assert.Equal("COM3", objReloaded.GetString("Modem", "Port", ""));
			Assert.Equal(9600, objReloaded.GetInteger("Modem", "Baud", 0));
			// The stored text differs from the plain password and only Decrypt gives the password
			// back; for a missing key, Decrypt returns the given default.
			Assert.NotEqual("s3cret", objReloaded.GetString("Modem", "Password", ""));
			Assert.Equal("s3cret", objReloaded.Decrypt("Modem", "Password", ""));
			Assert.Equal("none", objReloaded.Decrypt("Modem", "Missing", "none"));
		}

		[Fact]
		public void ConfigFile_EncryptDecrypt()
		{
			// The round trip includes a non-ASCII character. Empty input encrypts to empty, and
			// text that is not Base64 decrypts to empty instead of throwing.
			Assert.Equal("pässword", ConfigFile.Decrypt(ConfigFile.Encrypt("pässword")));
			Assert.Equal("", ConfigFile.Encrypt(""));
			Assert.Equal("", ConfigFile.Decrypt("not base64!"));
		}

		[Fact]
		public void LanguageFile_PlfRoundTrip()
		{
			string strPath = Path.Combine(m_strDir, "fr" + LanguageData.PLF_EXT);
			SortedDictionary<string, string> dict = new SortedDictionary<string, string> { { "srHello", "Bonjour" }, { "srBye", "Au revoir" } };
			// The file is saved in the XML file type, and ReadFile must recover the language and
			// both strings from it.
			Assert.True(LanguageData.SaveToFile(LanguageData.FileType.XML, strPath, new LanguageData("fr", "MicroPhocus", dict)));

			LanguageData objRead = LanguageData.ReadFile(strPath);
			Assert.Equal("fr", objRead.Language);
			Assert.Equal("Bonjour", objRead.Strings["srHello"]);
			Assert.Equal(2, objRead.Strings.Count);
		}

		[Fact]
		public void PhoneNumber_Forms()
		{
			PhoneNumber objNumber = new PhoneNumber("0044 (1234) 567-890");
			// The leading 00 becomes +, and spaces, brackets and hyphens are dropped.
			Assert.Equal("+441234567890", objNumber.InternationalNumber);
			Assert.Equal("441234567890", InternetMessage.GetPremtextPhoneNumber("+44 1234 567890"));
		}

		[Fact]
		public void SiteTree_PathsAndOrder()
		{
			PWObject objRoot = PWObject.Create(ObjectType.Root, "Root", null);
			PWObject objGroup = PWObject.Create(ObjectType.Group, "North", objRoot);
			PWObject objSite = PWObject.Create(ObjectType.Site, "Pump 1", objGroup);
			PWObject objData = PWObject.Create(ObjectType.LoggedData, "Flow", objSite);

			// The path runs from the root down and ends with a backslash, without the node's own
			// name. The group appears as Group although it is named North, while the site appears
			// under its name.
			Assert.Equal("Root\\Group\\Pump 1\\", objData.Path);
			Assert.Same(objSite, objData.GetAssociatedSite());
			Assert.Same(objSite, objSite.GetAssociatedSite());
			// A group has no site above it, so GetAssociatedSite returns null, whereas a site
			// returns itself.
			Assert.Null(objGroup.GetAssociatedSite());
			Assert.True(ObjectType.SubGroup < ObjectType.Site && ObjectType.Site < ObjectType.SetupData);
		}

		[Fact]
		public void SiteTree_MovingASite_MovesItUnderTheNewGroup()
		{
			PWObject objRoot = PWObject.Create(ObjectType.Root, "Root", null);
			PWObject objNorth = PWObject.Create(ObjectType.Group, "North", objRoot);
			PWObject objSouth = PWObject.Create(ObjectType.Group, "South", objRoot);
			PWObject objSite = PWObject.Create(ObjectType.Site, "Pump 1", objNorth);

			// Setting Parent takes the site out of its old group's Children and appends it to the
			// new group's.
			objSite.Parent = objSouth;
			Assert.Empty(objNorth.Children);
			Assert.Same(objSite, objSouth.Children[0]);
		}

		/// <summary>
		/// This empty subclass lets the base class behaviour be tested through an instance.
		/// </summary>
		private class Dictionary : WinCEDictionaryBase
		{
		}

		[Fact]
		public void WinCEDictionary_IndexerAddsAMissingKey()
		{
			System.Collections.IDictionary objDictionary = new Dictionary();
			// Setting a missing key adds it, and setting it again replaces the value, so one entry
			// remains.
			objDictionary["Port"] = "COM3";
			objDictionary["Port"] = "COM4";
			Assert.Equal(1, objDictionary.Count);
			Assert.Equal("COM4", objDictionary["Port"]);
		}

		[Fact]
		public void ThreadMessageQueue_OfValues_WaitsForAMessage()
		{
			// The two queue types share a name but come from different namespaces, and the sender
			// fills each in turn.
			ThreadMessageQueue<int> objQueue = new ThreadMessageQueue<int>();
			Valmebex.CommonStuff.ThreadMessageQueue<int> objOtherQueue = new Valmebex.CommonStuff.ThreadMessageQueue<int>();
			System.Threading.Thread objSender = new System.Threading.Thread(() =>
			{
				// The sender sleeps before each Put, so the blocking calls on this thread really
				// have to wait.
				System.Threading.Thread.Sleep(300);
				objQueue.Put(7);
				System.Threading.Thread.Sleep(300);
				objOtherQueue.Put(8);
			});
			objSender.IsBackground = true;
			objSender.Start();
			// Peek(true) waits and leaves the 7 in place, so Get(true) then takes that same value.
			Assert.Equal(7, objQueue.Peek(true));
			Assert.Equal(7, objQueue.Get(true));
			Assert.Equal(8, objOtherQueue.Get(true));
		}

		[Fact]
		public void ConfigFile_DatesRoundTrip_UnderADotCulture()
		{
			System.Globalization.CultureInfo objBefore = System.Threading.Thread.CurrentThread.CurrentCulture;
			try
			{
				// The German culture writes dates with dots, so a culture-formatted date would not
				// match the fixed text checked below.
				System.Threading.Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo("de-DE");
				ConfigFile objConfig = new ConfigFile(true, ".settings.xml", "Settings", "Test", m_strDir);
				objConfig.SetDateTime("Modem", "LastCall", new DateTime(2024, 1, 2, 10, 30, 15));
				objConfig.SetDate("Modem", "Installed", new DateTime(2023, 12, 31));

				ConfigFile objReloaded = new ConfigFile(true, ".settings.xml", "Settings", "Test", m_strDir);
				// The stored text is year first, with slashes, whatever the culture.
				Assert.Equal("2024/01/02 10:30:15", objReloaded.GetString("Modem", "LastCall", ""));
				Assert.Equal(new DateTime(2024, 1, 2, 10, 30, 15), objReloaded.GetDateTime("Modem", "LastCall", DateTime.MinValue));
				// A value stored with SetDate reads back through GetDateTime as midnight of that
				// day.
				Assert.Equal(new DateTime(2023, 12, 31), objReloaded.GetDateTime("Modem", "Installed", DateTime.MinValue));
			}
			finally
			{
				System.Threading.Thread.CurrentThread.CurrentCulture = objBefore;
			}
		}

		[Fact]
		public void ConfigFile_OwnSection_KeepsTheLastValue()
		{
			ConfigFile objConfig = new ConfigFile(true, ".activity.xml", "Activity", "Test", m_strDir);
			objConfig.SetString("Modem", "Port", "COM3");
			// Setting the same key twice must leave only the later value in the file.
			objConfig.SetString("Modem", "Port", "COM4");

			ConfigFile objReloaded = new ConfigFile(true, ".activity.xml", "Activity", "Test", m_strDir);
			Assert.Equal("COM4", objReloaded.GetString("Modem", "Port", ""));
		}

		[Fact]
		public void DirectoryCopy_KeepsDottedFolderNames()
		{
			// Both the source folder and its subfolder have dotted names, and the copy must keep
			// the part after each dot.
			string strSource = Path.Combine(m_strDir, "Data.2024");
			Directory.CreateDirectory(Path.Combine(strSource, "Site.1"));
			File.WriteAllText(Path.Combine(strSource, "Site.1", "a.txt"), "x");
			string strTarget = Path.Combine(m_strDir, "Copy");
			Directory.CreateDirectory(strTarget);

			// The copy recreates the source folder itself inside the target, not only the folder's
			// contents.
			Valmebex.Utilities.FileUtilities.DirectoryCopy(strSource, strTarget);
			Assert.True(File.Exists(Path.Combine(strTarget, "Data.2024", "Site.1", "a.txt")));
		}

		[Fact]
		public void NumberSeparatorDouble_ReadsGroupedNumbers()
		{
			// Formatting 1234.5 with "N" inserts this culture's group separator, and
			// NumberSeparatorDouble must read the grouped text back as 1234.5.
			Assert.Equal(1234.5, LanguageConversion.NumberSeparatorDouble(1234.5.ToString("N", new LanguageConversion().NumberFormat)));
		}

		[Fact]
		public void ThreadMessageQueue_ThrowingPut_ReleasesTheQueue()
		{
			Valmebex.CommonStuff.ThreadMessageQueue<string> objQueue = new Valmebex.CommonStuff.ThreadMessageQueue<string>();
			// After a null has been put, the next Put throws NullReferenceException.
			objQueue.Put((string)null);
			Assert.Throws<NullReferenceException>(() => objQueue.Put("a"));

			// If the throwing Put left the queue held, Clear on another thread would not finish,
			// and Join returning true within 2 s shows that it did.
			System.Threading.Thread objOther = new System.Threading.Thread(() => objQueue.Clear());
			objOther.IsBackground = true;
			objOther.Start();
			Assert.True(objOther.Join(2000));
		}
	}
}
