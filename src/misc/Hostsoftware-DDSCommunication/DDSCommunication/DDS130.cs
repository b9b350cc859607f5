using System.Text;
using FTD2XX_NET;

namespace DDSCommunication
{
	// DDS130 direkt über USB (FTDI D2XX), ohne virtuellen COM-Port
	public class DDS130 : DDS
	{
		private readonly FTDI ftdi = new FTDI();

		public override bool SetDeviceConnectionState(bool connect)
		{
			if(!connect)
			{
				// Disconnecting a device that is not open counts as success.
				return !ftdi.IsOpen || ftdi.Close() == FTDI.FT_STATUS.FT_OK;
			}
			// Lese- und Schreib-Timeout wie beim DDS30, sonst wartet Read ohne Ende auf eine ausbleibende Antwort
			return ftdi.IsOpen || ftdi.OpenByIndex(0) == FTDI.FT_STATUS.FT_OK && ftdi.SetTimeouts(2000, 2000) == FTDI.FT_STATUS.FT_OK;
		}

		protected override string Transfer(string command)
		{
			uint count = 0;
			// One byte per char is written, so the command has to be ASCII.
			if(ftdi.Write(command + "\n", command.Length + 1, ref count) != FTDI.FT_STATUS.FT_OK)
			{
				return null;
			}
			StringBuilder answer = new StringBuilder();
			byte[] buffer = new byte[1];
			// Reads byte by byte up to '\n'. An error or a read with no byte before that gives
			// null and drops the partial line.
			while(ftdi.Read(buffer, 1, ref count) == FTDI.FT_STATUS.FT_OK && count == 1)
			{
				if(buffer[0] == '\n')
				{
					return answer.ToString();
				}
				answer.Append((char)buffer[0]);
			}
			return null;
		}
	}
}
