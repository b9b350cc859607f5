/*
 * Maps mode and signal-form values to German labels by array index, so each array's order must
 * follow its enum's declaration order.
 */
namespace DDSCommunication
{
	public static class DDSUtils
	{
		private static readonly string[] deviceModes = { "Festfrequenz", "Wobbeln" };
		private static readonly string[] signalForms = { "Sinus", "Dreieck", "Rechteck (volle Frequenz)", "Rechteck (halbe Frequenz)" };

		public static string DeviceModeToString(DDSPreferences.Mode mode)
		{
			return deviceModes[(int)mode];
		}

		public static string SignalFormToString(DDSPreferences.SignalForm form)
		{
			return signalForms[(int)form];
		}
	}
}
