/*
 * Console demo that lets the user pick a DDS30 on a serial port or a DDS130 over USB, then drives
 * it through nested numbered menus. Every menu reads its input through GetValidChoice, which keeps
 * asking until the typed integer is in the allowed set. The chosen device sits in a static field
 * that all handlers share. The frequency, signal form and settings screens each open the device
 * connection on entry and close it on exit. Any exception that escapes device selection or the
 * menus ends the program with a connection error message.
 */
using System;
using System.Collections.Generic;
using DDSCommunication;
using System.IO.Ports;

namespace DDS130Demo
{
	public class Program
	{
		/// <summary>
		/// Written only by PickDevice, which resets it to false, and by ToggleDeviceConnection; the
		/// edit screens open and close the connection without touching it.
		/// </summary>
		private static bool ddsConnectionEnabled;
		/// <summary>
		/// Null after choice [9] in PickDevice, which makes Main skip the menu.
		/// </summary>
		private static DDS device; // alternativ DDS30 mit entsprechender Parametrisierung im Konstruktor

		public static void Main()
		{

			try
			{
				// For choice 9, PickDevice leaves device null, so the main menu is skipped and the
				// program ends.
				PickDevice();
				if(device != null)
				{
					ShowMenu();
				}
			}
			catch(Exception)
			{
				// Exceptions from the port prompt, the device constructors or any menu all land
				// here, so this message appears for any failure, and the program ends after a key
				// press.
				Console.Clear();
				Console.WriteLine("FEHLER: Die Verbindung mit dem DDS konnte nicht hergestellt werden.");
				Console.ReadKey(true);
			}
		}

        private static void PickDevice()
        {
            ddsConnectionEnabled = false;
            Console.Clear();
            Console.WriteLine("=== Demosoftware für DDS30 und DDS130 ===");
            Console.WriteLine("[1] - DDS30 (VCP)");
            Console.WriteLine("[2] - DDS130 (USB)");
            Console.WriteLine("[9] - Programmende");

            // Only 1, 2 or 9 can come back, so the default branch below means 9.
            int choice = GetValidChoice(new int[] { 1, 2, 9 });

            switch (choice)
            {
                case 1:
                    Console.WriteLine();
                    device = new DDS30(GetValidComPort());
                    break;
                case 2:
                    device = new DDS130();
                    break;
                default:
                    device = null;
                    return;
            }
            // Starts from a closed connection, matching ddsConnectionEnabled = false set above.
            device.SetDeviceConnectionState(false);
        }


		/// <summary>
		/// Reads lines until one parses as an int contained in validInputs. Non-numbers,
		/// overflowing numbers and values outside the list all land in the catch, because the
		/// explicit throw routes rejected values into the same re-prompt path.
		/// </summary>
		private static int GetValidChoice(int[] validInputs)
		{
			List<int> validList = new List<int>(validInputs);
			bool correctInput;
			int choice = -1;
			Console.Write("Auswahl: ");
			
			do
			{
				correctInput = true;
				try
				{
					choice = Int32.Parse(Console.ReadLine());
					if(!validList.Contains(choice))
					{
						throw new Exception();
					}
				}
				catch
				{
					Console.Write("ungültige Eingabe - Auswahl: ");
					correctInput = false;
				}

			} while(!correctInput);

			return choice;
		}

        /// <summary>
        /// Port names are expected to be "COM" plus digits, so that "COM12" gives Substring(3, 2) =
        /// "12". That port is listed as [12], and typing 12 rebuilds "COM12". A name that is not in
        /// this form makes Int32.Parse throw, and Main catches it.
        /// </summary>
        private static String GetValidComPort()
        {
            String[] portNames = SerialPort.GetPortNames();
            int[] portNumbers = new int[portNames.Length];
            
            Console.WriteLine("Bitte wählen Sie einen COM für die Verbindung.");

            for (int i = 0; i < portNames.Length; i++)
            {
                String s = portNames[i];
                portNumbers[i] = Int32.Parse(s.Substring(3, s.Length - 3));
                Console.WriteLine("[" + portNumbers[i] + "] - " + s);
            }

            return "COM" + GetValidChoice(portNumbers);
        }
		
		private static void ShowMenu()
		{
			
			bool showMenu = true;
			Console.Clear();
			do
			{
				Console.WriteLine("=== Demosoftware für DDS30 und DDS130 ===\n");
				
				Console.WriteLine("[1] - Beispielhafte Geräteverbindung zum DDS30/DDS130 herstellen bzw. unterbrechen");
				Console.WriteLine("[2] - Frequenz ändern");
				Console.WriteLine("[3] - Signalform ändern");
				Console.WriteLine("[4] - Aktuelle Einstellungen ausgeben");
				Console.WriteLine("[9] - Programmende\n");

				// Each submenu handler returns here; choice 9 ends the loop, and Main then
				// returns.
				int input = GetValidChoice(new int[] {1, 2, 3, 4, 9});
				Console.Clear();
				switch(input)
				{
					case 1:
						DemonstrateDeviceConnection();
						break;
					case 2:
						EditFrequency();
						break;
					case 3:
						EditSignalForm();
						break;
					case 4:
						ShowPreferences();
						break;
					default:
						showMenu = false;
						break;
				}
				Console.Clear();
			} while(showMenu);
		}
		
		/// <summary>
		/// Leaves the message visible for three seconds, then clears it so the calling menu redraws
		/// on a blank screen.
		/// </summary>
		private static void DisplayConnectionError()
		{
			Console.WriteLine("Fehler: Beim Herstellen bzw. Verbinden zum DDS130 ist ein Fehler aufgetreten.\n");
			System.Threading.Thread.Sleep(3000);
			Console.Clear();
		}

		// Teil des Demonstrationsprogramms - Knopf zur manuellen Geraeteverbindung.
		// Andere Funktionen managen ihre Geraeteverbindung selbst bzw stellen diese zu Beginn her.
		// Von einer manuellen Manipulation der Geraeteverbindung wird abgeraten, es sollten nur die hier dargestellten
		// Funktionen oeffentlich sein.
		private static void DemonstrateDeviceConnection()
		{
			bool showMenu = true;
			do
			{
				// The status text comes from ddsConnectionEnabled, not from a query to the device.
				string connectionState = GetDeviceConnectionState();
				Console.WriteLine("=== Geräteverbindung zum DDS30 bzw. DDS130 herstellen bzw. unterbrechen ===");
				Console.WriteLine("Dies dient zur Demonstration, andere Ansteuerungen verwalten die Geräteverbindung automatisch.\n");
				
				Console.WriteLine("Aktueller Status: {0}", connectionState);
				Console.WriteLine("[1] Status umschalten");
				Console.WriteLine("[9] Hauptmenü");

				int input = GetValidChoice(new int[] { 1, 9 });
				switch(input)
				{
					case 1:	
						ToggleDeviceConnection();
						break;
					case 9: // Hauptmenü					
						if(ddsConnectionEnabled) // Es könne Fehler auftreten falls Geräteverbindung beibehalten wird - Close
						// Device setzt Geräteverbindung auf false, wenn SetDeviceConnectionState(false) aufgerufen wird.
						{
							ToggleDeviceConnection();
						}
						showMenu = false;
						break;
				}
				Console.Clear();
			} while(showMenu);
		}

		/// <summary>
		/// The flag is flipped before the device call, so it holds the requested state whether or
		/// not SetDeviceConnectionState returns true.
		/// </summary>
		private static void ToggleDeviceConnection()
		{
			bool state;
			if(ddsConnectionEnabled)
			{
				state = false;
				ddsConnectionEnabled = false;
			}
			else
			{
				state = true;
				ddsConnectionEnabled = true;
			}
			
			if(!device.SetDeviceConnectionState(state))
			{
				DisplayConnectionError();
			}
		}
	
		private static string GetDeviceConnectionState()
		{
			if(ddsConnectionEnabled)
			{
				return "Geräteverbindung hergestellt";
			}
			else
			{
				return "keine Geräteverbindung hergestellt";
			}
		}
	
		private static void EditFrequency()
		{
			// The null test short-circuits, so SetDeviceConnectionState is never called on a null
			// device; if opening fails, the screen is skipped.
			if(device == null || !device.SetDeviceConnectionState(true))
			{
				DisplayConnectionError();
				return;
			}
		
			bool showMenu = true;
			do
			{
				Console.WriteLine("=== Frequenz ändern ===\n");
				// The format ",0.##" groups thousands and keeps at most two decimals. For example,
				// 1234.5 prints as 1,234.5, with separators taken from the current culture.
				Console.WriteLine("Aktuelle Frequenz: {0:,0.##} Hz", GetFrequency());
				
				Console.WriteLine("[1] Frequenz setzen");
				Console.WriteLine("[9] Hauptmenü\n");

				int input = GetValidChoice(new int[]{1, 9});
				switch(input)
				{
					case 1:
						SetFrequency();
						break;
					case 9:
						showMenu = false;
						break;
				}
				Console.Clear();
			} while(showMenu);
			// Closes the connection opened on entry once the user leaves with 9.
			if(!device.SetDeviceConnectionState(false))
			{
				DisplayConnectionError();
			}
		}
		
		/// <summary>
		/// Only InvalidOperationException is handled: its message is printed and 0 is shown as the
		/// frequency. Other exceptions propagate up to Main.
		/// </summary>
		private static double GetFrequency()
		{
			try
			{
				return device.ReadFrequency();
			}
			catch(InvalidOperationException ex)
			{
				Console.WriteLine(ex.Message);
				return 0;
			}
		}

		/// <summary>
		/// A false result from the device is reported as a connection error. An ArgumentException
		/// prints its message and waits for a key, so the message is not wiped by the Console.Clear
		/// that follows in EditFrequency.
		/// </summary>
		private static void SetFrequency()
		{
			double freq = GetFrequencyFromUser();
			try
			{
				if(!device.SetFrequency(freq))
				{
					DisplayConnectionError();
				}
			}
			catch(ArgumentException ex)
			{
				Console.WriteLine(ex.Message);
				Console.ReadKey();
			}
		}

		/// <summary>
		/// Dots are replaced with commas before TryParse, so "12.5" is parsed as "12,5", which
		/// suits cultures that use a decimal comma. The loop repeats until parsing succeeds.
		/// </summary>
		private static double GetFrequencyFromUser()
		{
			double frequency;
			do
			{
				Console.Write("Zu setzende Frequenz in Hz: ");
			} while(!double.TryParse(Console.ReadLine().Replace('.',','), out frequency));
			
			return frequency;
		}

		private static void EditSignalForm()
		{
			if(device == null || !device.SetDeviceConnectionState(true))
			{
				DisplayConnectionError();
				return;
			}

			bool showMenu = true;
			do
			{
				string currentState = GetCurrentSignalFormAsString();
				Console.WriteLine("=== Signalform ändern ===\n");
				Console.WriteLine("Aktueller Status: {0}", currentState);
				Console.WriteLine("[1] Sinus");
				Console.WriteLine("[2] Dreieck");
				Console.WriteLine("[3] Rechteck (volle Frequenz)");
				Console.WriteLine("[4] Rechteck (halbe Frequenz)");
				Console.WriteLine("[9] Hauptmenü\n");

				// Choices 1 to 4 go to ChangeSignalForm. A false result shows the error line for
				// two seconds before the screen is cleared.
				int choice = GetValidChoice(new int[]{1, 2, 3, 4, 9});
				switch(choice)
				{
					case 9:
						showMenu = false;
						break;
					default:
						if(!ChangeSignalForm(choice))
						{
							System.Console.WriteLine("--> Fehler bei Editierung der Signalform.");
							System.Threading.Thread.Sleep(2000);
						}
						break;
				}
				Console.Clear();
			} while(showMenu);
			if(!device.SetDeviceConnectionState(false))
			{
				DisplayConnectionError();
			}
		}
	
		private static void ShowPreferences()
		{
			if(device == null || !device.SetDeviceConnectionState(true))
			{
				DisplayConnectionError();
				return;
			}
			
			// All settings are fetched in one call, and the connection stays open until the key
			// press below.
			DDSPreferences prefs = device.ReadPreferences();
			Console.WriteLine("=== Aktuelle Einstellungen bzw. Konfiguration (Auszug) ===");
			Console.WriteLine("Version            : {0}", prefs.Version);
			Console.WriteLine("Betriebsart        : {0}", DDSUtils.DeviceModeToString(prefs.DeviceMode));
			Console.WriteLine("Frequenz           : {0} Hz", prefs.Frequency);
			Console.WriteLine("Minimalfrequenz    : {0} Hz", prefs.MinimalFrequency);
			Console.WriteLine("Maximalfrequenz    : {0} Hz", prefs.MaximalFrequency);
			Console.WriteLine("Schrittweite       : {0} Hz", prefs.FrequencyStepSize);
			Console.WriteLine("Amplitude          : {0} mV", prefs.Amplitude);
			Console.WriteLine("Wobbelstartfrequenz: {0} Hz", prefs.WobbleStartFrequency);
			Console.WriteLine("Wobbelstoppfrequenz: {0} Hz", prefs.WobbleStopFrequency);
			Console.WriteLine("Wobbelfrequenz     : {0} Hz", prefs.WobbleFrequency);
			Console.WriteLine("Signalform         : {0}", DDSUtils.SignalFormToString(prefs.DeviceSignalForm));
			Console.WriteLine();
			Console.Write("Druecken Sie eine beliebige Taste um fortzufahren...");
			Console.ReadKey(true);
			if(!device.SetDeviceConnectionState(false))
			{
				DisplayConnectionError();
			}
		}

		private static string GetCurrentSignalFormAsString()
		{
			return DDSUtils.SignalFormToString(device.ReadSignalForm());
		}
	
		private static bool ChangeSignalForm(int choice)
		{
			// Menu numbers are one above the enum values: choice 1 casts to value 0 and choice 4
			// casts to value 3. The menu order in EditSignalForm must therefore match the order of
			// the enum's members.
			return device.SetSignalForm((DDSPreferences.SignalForm)(choice-1));
		}
	}
}
