/*
 * Checks that event data and logger configuration survive a trip through their XML form, and that
 * XML of the wrong shape is refused. Each round-trip test builds an object in memory, turns it
 * into XML with GetXMLData or CreateXmlDoc, loads that into a fresh instance and compares fields.
 * The file tests write the XML to a GUID-named temp file, reload it by path and delete the file in
 * finally. The last two tests drive LoggingFunction directly: looking up a reading by time,
 * stopping a read pass early, and converting units on added blocks.
 */
using System;
using System.Collections;
using System.Xml;
using DalleRex.CommonData;
using Xunit;

namespace MicroPhocus.Tests.Common
{
	/// <summary>
	/// Event data and logger configuration through their XML load and save.
	/// </summary>
	public class DataXmlTests
	{
		[Fact]
		public void EventData_XmlRoundTrip()
		{
			// The threshold entry is placed five minutes after this time, so the two entries
			// differ in both type and time.
			DateTime dt = new DateTime(2020, 3, 4, 10, 0, 0);
			// Of the threshold arguments, only 7.5 and true are checked after reload, as Value and
			// Alarmed.
			EventData objData = new EventData(new ArrayList {
				new DataLoggingEventEntry(dt, DataLoggingEventState.BufferOverwrite),
				new ThresholdEventEntry(dt.AddMinutes(5), ThresholdEventState.AboveHighThreshold, "1", 7.5, 5, true) });
			objData.SiteName = "Site A";

			EventData objLoaded = new EventData();
			// LoadXMLData returns true on success, and EventDataBlockTypes.All asks for every
			// block type.
			Assert.True(objLoaded.LoadXMLData(objData.GetXMLData(), EventDataBlockTypes.All));

			Assert.Equal("Site A", objLoaded.SiteName);
			// Entries of different types are saved and loaded as separate blocks.
			Assert.Equal(2, objLoaded.EventDataBlocks.Count);
			// Block order follows entry order, so index 0 holds the data-logging entry and index 1
			// the threshold entry; if the order changed, these casts would throw
			// InvalidCastException.
			DataLoggingEventEntry objFirst = (DataLoggingEventEntry)((EventDataBlock)objLoaded.EventDataBlocks[0]).EventDataEntries[0];
			ThresholdEventEntry objSecond = (ThresholdEventEntry)((EventDataBlock)objLoaded.EventDataBlocks[1]).EventDataEntries[0];
			Assert.Equal(dt, objFirst.EventTime);
			Assert.Equal(DataLoggingEventState.BufferOverwrite, objFirst.EventState);
			Assert.Equal(EventType.Threshold, objSecond.EventType);
			Assert.Equal(7.5, objSecond.Value);
			Assert.True(objSecond.Alarmed);
			// Only non-emptiness is checked, so the test does not depend on the wording of the
			// description.
			Assert.False(string.IsNullOrEmpty(objSecond.Description));
		}

		[Fact]
		public void EventData_SameTimesArePushedApart()
		{
			// The time text is read day first and is compared below with the fourth day of the
			// third month. The EventData element must sit inside a Site element.
			string strXml = "<PWEML><Site ID=\"S\"><EventData>" +
				"<EventEntry Time=\"04/03/2020 10:00:00\" Type=\"DataLogging\" State=\"BufferFull\" />" +
				"<EventEntry Time=\"04/03/2020 10:00:00\" Type=\"DataLogging\" State=\"BufferFull\" />" +
				"</EventData></Site></PWEML>";
			EventData objLoaded = new EventData();
			objLoaded.LoadXMLData(strXml, EventDataBlockTypes.All);
			ArrayList arEntries = ((EventDataBlock)objLoaded.EventDataBlocks[0]).EventDataEntries;
			// Equal times are pushed apart on load: the second of two entries at 10:00:00.000
			// comes back at 10:00:00.001.
			Assert.Equal(new DateTime(2020, 3, 4, 10, 0, 0).AddMilliseconds(1), ((EventEntry)arEntries[1]).EventTime);
		}

		[Fact]
		public void EventData_WithoutSite_Throws()
		{
			// When the Site element is missing, LoadXMLData throws EventDataException instead of
			// returning false.
			Assert.Throws<EventDataException>(() => new EventData().LoadXMLData("<PWEML />", EventDataBlockTypes.All));
		}

		[Fact]
		public void LoggerConfig_XmlRoundTrip()
		{
			LoggerConfig objConfig = new LoggerConfig("Site A");
			objConfig.SerialNumber = "12345";
			objConfig.LoggerFamily = "DeltaSeries";
			objConfig.LoggerDescription = "Logger";
			// The tree is built from the channel down, and each child also receives its parent in
			// the constructor. Each child is then added to its parent's collection with the Add
			// calls below.
			ChannelConfig objChannel = new ChannelConfig(objConfig) { ID = "1", Description = "Inlet", SensorName = "P1", LoggingFunction = LoggingFunctionEnum.Pressure };
			LoggingFunctionConfig objLF = new LoggingFunctionConfig(objChannel);
			objLF.ReadingsType = ReadingsTypeEnum.Average;
			objLF.DataUnits = DataUnitsEnum.Metres;
			objLF.DataInterval = TimeSpan.FromMinutes(15);
			// After reload, 5 and 1 come back as HighThreshold and LowThreshold; 0.5 and true are
			// not checked.
			objLF.Events.Add(new EventConfig(objLF, EventSetupType.OutsideThresholds, 5, 1, 0.5, true));
			objChannel.LoggingFunctions.Add(objLF);
			objConfig.Channels.Add(objChannel);

			XmlDocument objDoc = objConfig.CreateXmlDoc();
			LoggerConfig objLoaded = new LoggerConfig();
			// This overload takes an XmlDocument; the file tests below use the overload that takes
			// a path.
			Assert.True(objLoaded.LoadXMLData(objDoc));

			Assert.Equal("Site A", objLoaded.SiteName);
			Assert.Equal("12345", objLoaded.SerialNumber);
			// These lookups succeed only if the loader rebuilds the whole hierarchy of channel,
			// logging function and event.
			ChannelConfig objCh = objLoaded.Channels.Item(0);
			Assert.Equal(LoggingFunctionEnum.Pressure, objCh.LoggingFunction);
			LoggingFunctionConfig objLFLoaded = objCh.LoggingFunctions.Item(0);
			Assert.Equal(ReadingsTypeEnum.Average, (ReadingsTypeEnum)objLFLoaded.ReadingsType);
			Assert.Equal(DataUnitsEnum.Metres, (DataUnitsEnum)objLFLoaded.DataUnits);
			Assert.Equal(TimeSpan.FromMinutes(15), objLFLoaded.DataInterval);
			EventConfig objEvent = (EventConfig)objLFLoaded.Events[0];
			Assert.Equal(EventSetupType.OutsideThresholds, objEvent.EventType);
			Assert.Equal(5, objEvent.HighThreshold);
			Assert.Equal(1, objEvent.LowThreshold);
		}

		[Fact]
		public void LoggerConfig_OtherXml_IsRefused()
		{
			XmlDocument objDoc = new XmlDocument();
			objDoc.LoadXml("<Other />");
			// A root element of a different name makes LoadXMLData throw LoggedConfigException.
			Assert.Throws<LoggedConfigException>(() => new LoggerConfig().LoadXMLData(objDoc));
		}

		[Fact]
		public void LoggerConfig_SavedTwiceToItsFile_KeepsOneSetOfEvents()
		{
			// The GUID name keeps runs from clashing over one file, and finally deletes the file
			// even when an assertion fails.
			string strFile = System.IO.Path.Combine(System.IO.Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".xml");
			try
			{
				LoggerConfig objConfig = new LoggerConfig("Site A");
				ChannelConfig objChannel = new ChannelConfig(objConfig) { ID = "1", LoggingFunction = LoggingFunctionEnum.Pressure };
				LoggingFunctionConfig objLF = new LoggingFunctionConfig(objChannel);
				objLF.ReadingsType = ReadingsTypeEnum.Average;
				objLF.DataUnits = DataUnitsEnum.Metres;
				objLF.DataInterval = TimeSpan.FromMinutes(15);
				objLF.Events.Add(new EventConfig(objLF, EventSetupType.OutsideThresholds, 5, 1, 0.5, true));
				objChannel.LoggingFunctions.Add(objLF);
				objConfig.Channels.Add(objChannel);
				// FileName points at the file the XML is written to. The second GetXMLData call
				// therefore runs while that file already holds the first save.
				objConfig.FileName = strFile;
				System.IO.File.WriteAllText(strFile, objConfig.GetXMLData());
				System.IO.File.WriteAllText(strFile, objConfig.GetXMLData());

				LoggerConfig objLoaded = new LoggerConfig();
				Assert.True(objLoaded.LoadXMLData(strFile));
				// Exactly one event after two saves shows that the events already in the file are
				// not added a second time.
				Assert.Equal(1, objLoaded.Channels.Item(0).LoggingFunctions.Item(0).Events.Count);
			}
			finally
			{
				System.IO.File.Delete(strFile);
			}
		}

		[Fact]
		public void LoggerConfig_AllChannelsDeleted_StayDeletedInItsFile()
		{
			string strFile = System.IO.Path.Combine(System.IO.Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".xml");
			try
			{
				LoggerConfig objConfig = new LoggerConfig("Site A");
				ChannelConfig objChannel = new ChannelConfig(objConfig) { ID = "1", LoggingFunction = LoggingFunctionEnum.Pressure };
				LoggingFunctionConfig objLF = new LoggingFunctionConfig(objChannel);
				objLF.ReadingsType = ReadingsTypeEnum.Average;
				objLF.DataUnits = DataUnitsEnum.Metres;
				objLF.DataInterval = TimeSpan.FromMinutes(15);
				objChannel.LoggingFunctions.Add(objLF);
				objConfig.Channels.Add(objChannel);
				objConfig.FileName = strFile;
				System.IO.File.WriteAllText(strFile, objConfig.GetXMLData());

				LoggerConfig objEdited = new LoggerConfig();
				Assert.True(objEdited.LoadXMLData(strFile));
				// objEdited was loaded from the file. Its next save must write the empty channel
				// collection, not the channel the file still holds.
				objEdited.Channels.Clear();
				System.IO.File.WriteAllText(strFile, objEdited.GetXMLData());

				LoggerConfig objLoaded = new LoggerConfig();
				Assert.True(objLoaded.LoadXMLData(strFile));
				Assert.Equal(0, objLoaded.Channels.Count);
			}
			finally
			{
				System.IO.File.Delete(strFile);
			}
		}

		[Fact]
		public void LoggingFunction_ReadingOnABoundary_IsTheOneStartingThere_AndAPartialReadLetsDataBeAdded()
		{
			DateTime dtStart = new DateTime(2020, 3, 4, 8, 0, 0);
			// Readings are 15-minute averages in metres, and the blocks arrive in metres too, so
			// no unit conversion applies.
			LoggingFunction objLF = new LoggingFunction("1 Pressure", "Site A", LoggingFunctionEnum.Pressure, ReadingsTypeEnum.Average, DataUnitsEnum.Metres, TimeSpan.FromMinutes(15));
			// Three readings from 08:00: 1.0 covers 08:00 to 08:15, 2.0 covers 08:15 to 08:30 and
			// 3.0 covers 08:30 to 08:45.
			objLF.AddLoggedDataBlock(dtStart, new ArrayList { 1.0, 2.0, 3.0 }, DataUnitsEnum.Metres, new bool[0]);

			double dReading;
			// 08:15 is the boundary between the first two readings, and the reading that starts
			// there, 2.0, is returned.
			Assert.True(objLF.GetReadingContaining(dtStart.AddMinutes(15), out dReading));
			Assert.Equal(2.0, dReading);

			// A pass read up to an earlier finish ends there, so a later block can be added.
			DateTime dtReading;
			Assert.True(objLF.GetFirstReading(out dReading, out dtReading));
			// The loop reads forward until GetNextReading returns false at the 08:15 finish, which
			// ends the pass partway through the block.
			while (objLF.GetNextReading(out dReading, out dtReading, dtStart.AddMinutes(15))) { }
			// The new block starts at 09:00, after the first block ends at 08:45, and it must be
			// found by time.
			objLF.AddLoggedDataBlock(dtStart.AddHours(1), new ArrayList { 4.0 }, DataUnitsEnum.Metres, new bool[0]);
			Assert.True(objLF.GetReadingContaining(dtStart.AddHours(1), out dReading));
			Assert.Equal(4.0, dReading);
		}

		[Fact]
		public void LoggingFunction_AddingReadingsInOtherUnits_LeavesTheCallersListAlone()
		{
			ArrayList arReadings = new ArrayList { 1.0, 2.0 };
			// The function stores feet but the block arrives in metres, so AddLoggedDataBlock
			// converts. The asserts below check that the converted values are not written back
			// into the caller's list.
			LoggingFunction objLF = new LoggingFunction("1 Pressure", "Site A", LoggingFunctionEnum.Pressure, ReadingsTypeEnum.Average, DataUnitsEnum.Feet, TimeSpan.FromMinutes(15));
			objLF.AddLoggedDataBlock(new DateTime(2020, 3, 4, 8, 0, 0), arReadings, DataUnitsEnum.Metres, new bool[0]);

			Assert.Equal(1.0, (double)arReadings[0]);
			Assert.Equal(2.0, (double)arReadings[1]);
		}
	}
}
