// Stand-in for FTDI's D2XX .NET wrapper (FTD2XX_NET.dll), which no package registry serves: only the members
// that DDSCommunication.DDS130 calls. There is no USB here: its first device is the DDSDevice stand-in in this process.
using System.Collections.Generic;
using System.Text;

namespace FTD2XX_NET
{
	public class FTDI
	{
		public enum FT_STATUS
		{
			FT_OK,
			FT_DEVICE_NOT_FOUND,
			FT_DEVICE_NOT_OPENED
		}

		private static readonly DDSDevice device = new DDSDevice();
		private readonly StringBuilder sent = new StringBuilder();
		private readonly Queue<byte> received = new Queue<byte>();

		public bool IsOpen { get; private set; }

		public FT_STATUS OpenByIndex(uint index)
		{
			IsOpen = index == 0;
			return IsOpen ? FT_STATUS.FT_OK : FT_STATUS.FT_DEVICE_NOT_FOUND;
		}

		public FT_STATUS Close()
		{
			IsOpen = false;
			return FT_STATUS.FT_OK;
		}

		// The device stand-in answers each line at once, so Read never has to wait for it.
		public FT_STATUS SetTimeouts(uint readTimeout, uint writeTimeout)
		{
			return IsOpen ? FT_STATUS.FT_OK : FT_STATUS.FT_DEVICE_NOT_OPENED;
		}

		// Each complete line sent is a command; the device's answer line waits to be read.
		public FT_STATUS Write(string dataBuffer, int numBytesToWrite, ref uint numBytesWritten)
		{
			if(!IsOpen)
			{
				return FT_STATUS.FT_DEVICE_NOT_OPENED;
			}
			foreach(char c in dataBuffer.Substring(0, numBytesToWrite))
			{
				if(c != '\n')
				{
					sent.Append(c);
					continue;
				}
				foreach(byte b in Encoding.ASCII.GetBytes(device.Answer(sent.ToString()) + "\n"))
				{
					received.Enqueue(b);
				}
				sent.Clear();
			}
			numBytesWritten = (uint)numBytesToWrite;
			return FT_STATUS.FT_OK;
		}

		public FT_STATUS Read(byte[] dataBuffer, uint numBytesToRead, ref uint numBytesRead)
		{
			if(!IsOpen)
			{
				return FT_STATUS.FT_DEVICE_NOT_OPENED;
			}
			// Returns at once with whatever is queued, even nothing. The real D2XX Read waits for
			// the bytes until the read timeout.
			for(numBytesRead = 0; numBytesRead < numBytesToRead && received.Count > 0; numBytesRead++)
			{
				dataBuffer[numBytesRead] = received.Dequeue();
			}
			return FT_STATUS.FT_OK;
		}
	}
}
