/*
 * Models a site status record and a message pairing it with a drop status; locationOpen is true
 * only when open equals 1.
 */
namespace com.telbeno.cabinet.network {
	public class SiteStatusAnswer {
		public int id_site_status { get; set; }
		public int id_site { get; set; }
		public long? open_timestamp { get; set; }
		public int open { get; set; }
		public long? create_timestamp { get; set; }
		public long? update_timestamp { get; set; }

		public bool locationOpen => open == 1;
	}

	public class SiteStatusMsgAnswer {
		public SiteStatusAnswer siteStatus { get; set; }
		public DropStatusAnswer dropStatus { get; set; }
	}
}
