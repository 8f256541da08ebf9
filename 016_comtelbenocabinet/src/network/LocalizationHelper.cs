/*
 * Day-first date pattern; hh is the 12-hour clock, paired with the AM/PM designator tt.
 */
namespace com.telbeno.cabinet.network
{
    public class LocalizationHelper
    {
        public const string DATE_FORMAT = "dd/MM/yyyy hh:mm tt";
    }
}
