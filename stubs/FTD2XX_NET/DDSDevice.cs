// Stand-in for the DDS30/DDS130 signal generator hardware. It keeps its settings for the life of the process and
// answers the command lines of DDSCommunication.DDS from them. FTDI serves it in-process as its first USB device
// (DDS130); run as a program it answers on standard input and output, which socat puts on a pseudo-terminal in place
// of the DDS30's virtual COM port.
using System;
using System.Globalization;

namespace FTD2XX_NET
{
	public class DDSDevice
	{
		private double frequency = 1000;
		private int signalForm;

		public string Answer(string command)
		{
			string[] parts = command.Split(' ');
			switch(parts[0])
			{
				case "P?":
					// Version; Betriebsart (Festfrequenz); Frequenz; Minimal-, Maximalfrequenz; Schrittweite; Amplitude in mV;
					// Wobbelstart-, Wobbelstopp-, Wobbelfrequenz; Signalform
					return String.Join(";", "1.0", 0, frequency.ToString(CultureInfo.InvariantCulture), "0.1", 30000000, "0.1", 1000, 100, 10000, 1, signalForm);
				case "F":
					frequency = double.Parse(parts[1], CultureInfo.InvariantCulture);
					return "OK";
				case "S":
					signalForm = int.Parse(parts[1]);
					return "OK";
			}
			return "ERR";
		}

		public static void Main()
		{
			DDSDevice device = new DDSDevice();
			string line;
			while((line = Console.ReadLine()) != null)
			{
				Console.WriteLine(device.Answer(line));
			}
		}
	}
}
