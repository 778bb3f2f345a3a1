/*
 * Plain property bags for exchanging loggers and remote-programming configurations with the remote
 * service. They hold no logic, so any check or conversion happens where they are filled or read. A
 * logger carries lists of epochs and deployments, an epoch its histograms, and a configuration its
 * epoch start times and one broadcast setup.
 */
using System;
using System.Collections.Generic;

namespace SyvoVia.Models
{
    /// <summary>
    /// A logger as sent to and returned by the remote service, with its epochs and deployments.
    /// </summary>
    public class LoggerDataTransfer
    {
        /// <summary>
        /// Nullable, so a logger may be sent without a serial or a position.
        /// </summary>
        public long? Serial { get; set; }
        public string PhoneNumber { get; set; }
        public string SiteName { get; set; }
        public int LoggerType { get; set; }
        public double? Latitude { get; set; }
        public double? Longitude { get; set; }
        public Guid UserID { get; set; }
        public string Dma { get; set; }
        /// <summary>
        /// Unset lists stay null, not empty, so readers must check before iterating.
        /// </summary>
        public List<EpochDataTransfer> Epochs { get; set; }
        public List<DeploymentDataTransfer> Deployments { get; set; }
    }

    /// <summary>
    /// One epoch; dates are strings in "yyyy-MM-dd HH:mm:ss", sound as the WAV file's bytes.
    /// </summary>
    public class EpochDataTransfer
    {
        public string StartDate { get; set; }
        public int CNV { get; set; }
        public int LCF { get; set; }
        public double? Latitude { get; set; }
        public double? Longitude { get; set; }
        public double? RemainingBattery { get; set; }
        public int? Duration { get; set; }
        public int? OutlierThresh { get; set; }
        public int? CNT2 { get; set; }
        public int? CNT3 { get; set; }
        public int? CNT4 { get; set; }
        public int? TH2 { get; set; }
        public int? TH3 { get; set; }
        public int? TH4 { get; set; }
        /// <summary>
        /// The whole file as raw bytes, so its length sets much of the message's size.
        /// </summary>
        public byte[] SoundData { get; set; }
        public byte[] RadioData { get; set; }
        public List<HistogramDataTransfer> Histograms { get; set; }
    }

    public class HistogramDataTransfer
    {
        public string Timestamp { get; set; }
        /// <summary>
        /// One byte per bin, so each bin holds 0 to 255.
        /// </summary>
        public byte[] Bins { get; set; }
    }

    public class DeploymentDataTransfer
    {
        /// <summary>
        /// A string, like the epoch dates, whereas the configuration types below use DateTime.
        /// </summary>
        public string Timestamp { get; set; }
        public float BatteryRemain { get; set; }
        public float BatteryVoltage { get; set; }
        /// <summary>
        /// Unlike the logger and epoch positions, these floats are not nullable, so an unset
        /// position reads 0.
        /// </summary>
        public float Latitude { get; set; }
        public float Longitude { get; set; }
        public float Temperature { get; set; }
    }

    /// <summary>
    /// A configuration sent for remote programming.
    /// </summary>
    public class ConfigDataTransfer
    {
        public string Name { get; set; }
        /// <summary>
        /// A long here, where an epoch's Duration is a nullable int.
        /// </summary>
        public long Duration { get; set; }
        public byte NoiseSeconds { get; set; }
        public short SurveyMode { get; set; }
        public int Threshold { get; set; }
        public Guid UserId { get; set; }
        public List<EpochConfigDataTransfer> EpochConfigs { get; set; }
        public BroadcastConfigDataTransfer ModemConfig { get; set; }
    }

    public class EpochConfigDataTransfer
    {
        public DateTime StartTime { get; set; }
    }

    public class BroadcastConfigDataTransfer
    {
        public string AlarmPhone { get; set; }
        public string HostPhone { get; set; }
        /// <summary>
        /// Null when no first transmission time is set.
        /// </summary>
        public DateTime? FirstTransmission { get; set; }
        /// <summary>
        /// A byte, so it ranges from 0 to 255.
        /// </summary>
        public byte Period { get; set; }
        public TransmissionReportEnum Type { get; set; }
        public int RetryAttempts { get; set; }
        public int RetryDelay { get; set; }
        public bool IsLeak { get; set; }
        public bool DiagnosticFailure { get; set; }
    }
}
