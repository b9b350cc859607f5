/*
 * Drives DDS130Demo.Program.Main through redirected console input and checks DDS130 and DDS30
 * directly. DDS130 talks to the DDSDevice held statically by FTDI, so settings made in one test
 * stay visible to later ones in the same process. The DDS30 test has socat link a pseudo-terminal
 * to FTD2XX_NET.dll run as its own process, which keeps its own settings.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Threading;
using Xunit;

// Die Demosoftware liest und schreibt die Konsole, der DDS130-Platzhalter hält seinen Zustand im Prozess.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace DDSCommunication.Tests
{
	public class ProgramTests
	{
		// Bedient die Demosoftware mit den Eingabezeilen und liefert die Bildschirmausgabe.
		private static string Run(params string[] lines)
		{
			// de-DE fixes the number format of the screen text, so a frequency typed as 1234.5 is
			// expected back as 1234,5.
			CultureInfo.CurrentCulture = new CultureInfo("de-DE");
			StringWriter screen = new StringWriter();
			Console.SetIn(new StringReader(String.Join("\n", lines) + "\n"));
			Console.SetOut(screen);
			DDS130Demo.Program.Main();
			return screen.ToString();
		}

		[Fact]
		public void SetFrequencyIsReadBack()
		{
			Assert.Contains("Aktuelle Frequenz: 1234,5 Hz", Run("2", "2", "1", "1234.5", "9", "9"));
		}

		[Fact]
		public void SetSignalFormIsShown()
		{
			Assert.Contains("Aktueller Status: Dreieck", Run("2", "3", "2", "9", "9"));
		}

		[Fact]
		public void ConnectionToggles()
		{
			string screen = Run("2", "1", "1", "1", "9", "9");
			int connected = screen.IndexOf("Status: Geräteverbindung hergestellt");
			// connected > 0 rules out a missing message, and searching from that position requires
			// the no-connection status to come after it.
			Assert.True(connected > 0 && screen.IndexOf("Status: keine", connected) > connected);
		}

		[Fact]
		public void ProgramEndsInDevicePicker()
		{
			Assert.DoesNotContain("[1] - Beispielhafte", Run("9", "9"));
		}
	}

	public class DDSTests
	{
		[Fact]
		public void OutOfRangeFrequencyIsRefused()
		{
			DDS130 device = new DDS130();
			device.SetDeviceConnectionState(true);
			// 1e9 Hz exceeds the 30000000 Hz maximum that P? reports, so SetFrequency throws
			// before sending F.
			Assert.Throws<ArgumentException>(() => device.SetFrequency(1e9));
			device.SetDeviceConnectionState(false);
		}

		[Fact]
		public void NothingIsReadOrSetWithoutConnection()
		{
			DDS130 device = new DDS130();
			// FTDI is never opened here, so Transfer returns null, ReadPreferences throws and
			// SetFrequency turns that into false.
			Assert.Throws<InvalidOperationException>(() => device.ReadFrequency());
			Assert.False(device.SetFrequency(100));
		}

		[Fact]
		public void PreferencesHoldWhatWasSet()
		{
			DDS130 device = new DDS130();
			device.SetDeviceConnectionState(true);
			device.SetFrequency(2500.25);
			device.SetSignalForm(DDSPreferences.SignalForm.SquareHalfFrequency);
			DDSPreferences prefs = device.ReadPreferences();
			device.SetDeviceConnectionState(false);
			Assert.Equal(2500.25, prefs.Frequency);
			Assert.Equal(DDSPreferences.SignalForm.SquareHalfFrequency, prefs.DeviceSignalForm);
			Assert.Equal(0.1, prefs.MinimalFrequency);
			Assert.Equal(30000000, prefs.MaximalFrequency);
		}

		[Fact]
		public void DDS30TalksOverPseudoTerminal()
		{
			string link = Path.Combine(Path.GetTempPath(), "COM" + Environment.ProcessId);
			string standIn = Path.Combine(AppContext.BaseDirectory, "FTD2XX_NET.dll");
			using Process socat = Process.Start("socat", "pty,link=" + link + ",raw,echo=0 \"EXEC:dotnet " + standIn + "\"");
			try
			{
				// socat creates the link after Process.Start returns; this waits at most 50 × 100
				// ms = 5 s for it.
				for(int i = 0; i < 50 && !File.Exists(link); i++)
				{
					Thread.Sleep(100);
				}
				DDS30 device = new DDS30(link);
				Assert.True(device.SetDeviceConnectionState(true));
				Assert.True(device.SetFrequency(4321.5));
				Assert.Equal(4321.5, device.ReadFrequency());
				Assert.True(device.SetSignalForm(DDSPreferences.SignalForm.Triangle));
				Assert.Equal(DDSPreferences.SignalForm.Triangle, device.ReadSignalForm());
				Assert.True(device.SetDeviceConnectionState(false));
				// Once the port is closed, Transfer returns null, so ReadPreferences throws.
				Assert.Throws<InvalidOperationException>(() => device.ReadFrequency());
			}
			finally
			{
				// Kill(true) ends the whole process tree, including the dotnet process socat runs.
				socat.Kill(true);
			}
		}

		[Fact]
		public void DDS30WithoutPortDoesNotConnect()
		{
			// Opening a path with no device throws, which SetDeviceConnectionState catches and
			// reports as false.
			Assert.False(new DDS30("/dev/ttyDDS30Missing").SetDeviceConnectionState(true));
		}
	}
}
