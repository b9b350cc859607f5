/*
 * Carries the DDS line protocol over a named serial port, turning open, read and write failures
 * into false or null instead of exceptions.
 */
using System;
using System.IO;
using System.IO.Ports;

namespace DDSCommunication
{
	// DDS30 über seinen virtuellen COM-Port
	public class DDS30 : DDS
	{
		private readonly SerialPort port;

		public DDS30(string portName)
		{
			// Without the 2000 ms read timeout a missing answer would block ReadLine; its
			// TimeoutException becomes null in Transfer.
			port = new SerialPort(portName) { NewLine = "\n", ReadTimeout = 2000 };
		}

		public override bool SetDeviceConnectionState(bool connect)
		{
			try
			{
				if(!connect)
				{
					port.Close();
				}
				else if(!port.IsOpen)
				{
					port.Open();
				}
				return true;
			}
			catch(Exception ex) when(ex is IOException || ex is UnauthorizedAccessException)
			{
				return false;
			}
		}

		protected override string Transfer(string command)
		{
			try
			{
				port.WriteLine(command);
				return port.ReadLine();
			}
			catch(Exception ex) when(ex is InvalidOperationException || ex is TimeoutException || ex is IOException)
			{
				return null;
			}
		}
	}
}
