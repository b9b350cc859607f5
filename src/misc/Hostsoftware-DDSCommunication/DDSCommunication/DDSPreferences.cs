namespace DDSCommunication
{
	// Auszug der Einstellungen bzw. Konfiguration des DDS30 bzw. DDS130
	public class DDSPreferences
	{
		// Reihenfolge wie im Menü der Demosoftware
		public enum SignalForm
		{
			/// <summary>
			/// These values are the numbers in "S" and field 10 of "P?", and they index
			/// DDSUtils.signalForms. Reordering breaks both.
			/// </summary>
			Sine,
			Triangle,
			SquareFullFrequency,
			SquareHalfFrequency
		}

		// Betriebsart
		public enum Mode
		{
			/// <summary>
			/// These values are the numbers in field 1 of "P?", and they index
			/// DDSUtils.deviceModes.
			/// </summary>
			FixedFrequency,
			Wobble
		}

		public string Version { get; set; }
		public Mode DeviceMode { get; set; }
		public double Frequency { get; set; }
		public double MinimalFrequency { get; set; }
		public double MaximalFrequency { get; set; }
		public double FrequencyStepSize { get; set; }
		public double Amplitude { get; set; } // in mV
		public double WobbleStartFrequency { get; set; }
		public double WobbleStopFrequency { get; set; }
		public double WobbleFrequency { get; set; }
		public SignalForm DeviceSignalForm { get; set; }
	}
}
