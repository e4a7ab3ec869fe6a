	/*
	 * Holds zone-programming flags plus a zone number and its upper limit.
	 */
	namespace Zennelix.Models
	{
		public class InfoZone
		{
			public bool isPlus { get; set; }
			public bool IsZoneProgrammingEnabled { get; set; }
			public int ZoneProgrammingNumber { get; set; }
			public int ZoneProgrammingNumberMax { get; set; }
		}
	}
