using System;
using System.Globalization;

namespace DDSCommunication
{
	// Befehlsprotokoll des DDS30 bzw. DDS130: je Befehl eine ASCII-Zeile, je Antwort eine Zeile, Zahlen invariant.
	// "P?" liefert alle Einstellungen durch ';' getrennt, "F <Hz>" setzt die Frequenz, "S <Nr>" die Signalform ("OK").
	public abstract class DDS
	{
		public abstract bool SetDeviceConnectionState(bool connect);

		// Sendet einen Befehl und liefert die Antwortzeile, null wenn das Gerät nicht erreichbar ist.
		protected abstract string Transfer(string command);

		public DDSPreferences ReadPreferences()
		{
			string answer = Transfer("P?");
			if(answer == null)
			{
				throw new InvalidOperationException("Keine Verbindung zum DDS - die Einstellungen können nicht gelesen werden.");
			}
			string[] values = answer.Split(';');
			// Invariant parsing reads "1234.5" the same under a culture such as de-DE, where ','
			// is the decimal separator.
			Func<int, double> number = i => double.Parse(values[i], CultureInfo.InvariantCulture);
			return new DDSPreferences
			{
				Version = values[0],
				DeviceMode = (DDSPreferences.Mode)int.Parse(values[1]),
				Frequency = number(2),
				MinimalFrequency = number(3),
				MaximalFrequency = number(4),
				FrequencyStepSize = number(5),
				Amplitude = number(6),
				WobbleStartFrequency = number(7),
				WobbleStopFrequency = number(8),
				WobbleFrequency = number(9),
				DeviceSignalForm = (DDSPreferences.SignalForm)int.Parse(values[10])
			};
		}

		public double ReadFrequency()
		{
			return ReadPreferences().Frequency;
		}

		public DDSPreferences.SignalForm ReadSignalForm()
		{
			return ReadPreferences().DeviceSignalForm;
		}

		public bool SetFrequency(double frequency)
		{
			DDSPreferences prefs;
			try
			{
				// A missing connection gives false here, but a frequency outside the device's
				// range still throws.
				prefs = ReadPreferences();
			}
			catch(InvalidOperationException)
			{
				return false;
			}
			// Both limits are inclusive and come fresh from the device, so each set costs one
			// extra "P?" exchange.
			if(frequency < prefs.MinimalFrequency || frequency > prefs.MaximalFrequency)
			{
				throw new ArgumentException(String.Format("Die Frequenz muss zwischen {0} Hz und {1} Hz liegen.", prefs.MinimalFrequency, prefs.MaximalFrequency));
			}
			// Sends 2500.25 as "F 2500.25" whatever the current culture.
			return Transfer("F " + frequency.ToString(CultureInfo.InvariantCulture)) == "OK";
		}

		public bool SetSignalForm(DDSPreferences.SignalForm form)
		{
			// The numeric enum value is sent, so Triangle goes out as "S 1".
			return Transfer("S " + (int)form) == "OK";
		}
	}
}
