/*
 * Mouse handlers on this control each speak one localized resource string through the system
 * speech synthesizer, running the speech on a thread-pool task so the UI thread keeps handling
 * input. Each of the four handlers repeats the same pattern with a different string. A separate
 * value struct holds one set of readings as strings, coordinates, a start time and an identifier.
 */
using System.Speech.Synthesis;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Valmebex.MicroPhocus.Properties;

namespace Valmebex.MicroPhocus.Presentation.Views {
	public partial class ShellView : UserControl {

		public ShellView() {
			InitializeComponent();
		}

		private void Rectangle_Red(object sender, MouseButtonEventArgs e) {
			// Speak blocks until playback ends, so it runs off the UI thread, and a new
			// synthesizer per click lets a click made before earlier speech finishes run
			// independently, disposing each synthesizer when it is done.
			var debuggingTask = new System.Threading.Tasks.Task(() => {
				using (var speech = new SpeechSynthesizer()) {
					speech.Speak(Valmebex.MicroPhocus.Properties.Resources.sSideInfoRed);
				}
			});
			debuggingTask.Start();
		}
		private void Rectangle_Orange(object sender, MouseButtonEventArgs e) {
			var debuggingTask = new System.Threading.Tasks.Task(() => {
				using (var speech = new SpeechSynthesizer()) {
					speech.Speak(Valmebex.MicroPhocus.Properties.Resources.sSideInfoOrange);
				}
			});
			debuggingTask.Start();
		}
		private void Rectangle_Green(object sender, MouseButtonEventArgs e) {
			var debuggingTask = new System.Threading.Tasks.Task(() => {
				using (var speech = new SpeechSynthesizer()) {
					speech.Speak(Valmebex.MicroPhocus.Properties.Resources.sSideInfoGreen);
				}
			});
			debuggingTask.Start();
		}
		private void Rectangle_Blue(object sender, MouseButtonEventArgs e) {
			var debuggingTask = new System.Threading.Tasks.Task(() => {
				using (var speech = new SpeechSynthesizer()) {
					speech.Speak(Valmebex.MicroPhocus.Properties.Resources.sSideInfoBlue);
				}
			});
			debuggingTask.Start();
		}
	}

	/// <summary>
	/// The properties with internal setters can be assigned only within this assembly, while the
	/// public fields can be written from anywhere.
	/// </summary>
	public struct SCoordinates {
		public string Temp { get; internal set; }
		public string Signal { get; internal set; }
		public string BatteryVoltage { get; internal set; }
		public string BatteryPercentage;
		internal string SoundFilePath;
		public string Serial;
		public string Title;
		public double Longitude;
		public double Latitude;
		public System.DateTime StartDateTime;
		public int CNV;
		public int LCF;
		public System.Int64 ID;
	}
}
