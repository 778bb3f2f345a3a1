/*
 * Turns a recording's hex dump into two WAV files. SaveSoundFile decodes the text with FromHex and
 * checks its length against the sample counts in the CorMeta reply. It then calls WriteWave twice
 * into the same folder: once for the leading noise bytes and once for the radio bytes that follow.
 * Any exception along the way is logged and reported as false.
 */
using System;
using System.IO;
using System.Text;
using Valmebex.Utilities;

namespace Valmebex.Phocus.PhocusCore.Commands.Audio
{
    /// <summary>
    /// Writes a dumped recording as two 16-bit mono WAV files: the noise and the radio samples.
    /// </summary>
    public static class AudioHelper
    {
        #region Members

        private const string TAG = "AudioHelper";
        private const string AUDIO_FOLDER = "Audio";

        #endregion

        #region Methods

        /// <summary>
        /// Saves the samples of soundString (hex, 16-bit little-endian, noise then radio, counted
        /// by meta) under &lt;dataPath&gt;/Audio/&lt;serial&gt;/. Returns false when the text does not
        /// hold the samples meta describes or a file cannot be written.
        /// </summary>
        public static bool SaveSoundFile(string serial, string fileTitle, string radioFileTitle, string soundString, string dataPath, CorMeta meta)
        {
            try
            {
                // FromHex gives null for null or odd-length text, and a non-hex pair makes
                // Convert.ToByte throw, which the catch below turns into false.
                byte[] samples = FromHex(soundString);
                int noiseBytes = meta.NoiseSamples * 2;
                int radioBytes = meta.RadioSamples * 2;
                // Each sample is two bytes, so 3 noise and 2 radio samples need exactly 10 bytes
                // (20 hex characters): noise takes bytes 0-5 and radio bytes 6-9.
                if (samples == null || meta.SampleRate <= 0 || samples.Length != noiseBytes + radioBytes)
                {
                    return false;
                }

                string folder = Path.Combine(dataPath, AUDIO_FOLDER, serial);
                Directory.CreateDirectory(folder);
                WriteWave(Path.Combine(folder, fileTitle), meta.SampleRate, samples, 0, noiseBytes);
                WriteWave(Path.Combine(folder, radioFileTitle), meta.SampleRate, samples, noiseBytes, radioBytes);
                return true;
            }
            catch (Exception ex)
            {
                Log.Error(TAG, ex);
                return false;
            }
        }

        private static byte[] FromHex(string hex)
        {
            if (hex == null || hex.Length % 2 != 0)
            {
                return null;
            }
            byte[] bytes = new byte[hex.Length / 2];
            for (int i = 0; i < bytes.Length; i++)
            {
                bytes[i] = Convert.ToByte(hex.Substring(i * 2, 2), 16);
            }
            return bytes;
        }

        private static void WriteWave(string path, int sampleRate, byte[] data, int offset, int count)
        {
            using (BinaryWriter writer = new BinaryWriter(File.Create(path)))
            {
                writer.Write(Encoding.ASCII.GetBytes("RIFF"));
                // The RIFF size counts everything after this field: the 36 header bytes from
                // "WAVE" through the data size, plus the sample bytes.
                writer.Write(36 + count);
                writer.Write(Encoding.ASCII.GetBytes("WAVEfmt "));
                writer.Write(16);
                writer.Write((short)1);
                writer.Write((short)1);
                writer.Write(sampleRate);
                // Byte rate and, below, block align follow from one channel of 16-bit samples,
                // which is 2 bytes per frame.
                writer.Write(sampleRate * 2);
                writer.Write((short)2);
                writer.Write((short)16);
                writer.Write(Encoding.ASCII.GetBytes("data"));
                writer.Write(count);
                writer.Write(data, offset, count);
            }
        }

        #endregion
    }
}
