/*
 * Site configuration record: name, address parts and phone, the voucher's first line, a timezone,
 * a charity name and an integer tito setting.
 */
namespace com.telbeno.cabinet.network
{
    public class SiteConfigAnswer
    {
        public string site_name { get; set; }
        public string site_address { get; set; }
        public string site_city { get; set; }
        public string site_state { get; set; }
        public string site_zip { get; set; }
        public string site_phone { get; set; }
        public string voucher_line1 { get; set; }
        public string timezone { get; set; }
        public string charity_name { get; set; }
        public int tito { get; set; }
    }
}
