/*
 * Permission names as strings, each value spelling its own field name exactly; for example,
 * SITE_VIEW is "SITE_VIEW". Being static readonly rather than const, they are set when the type
 * initializes and cannot serve as switch case labels or attribute arguments. The distributor,
 * charity, site and user groups each have add, edit and view entries.
 */
namespace com.telbeno.cabinet.network
{
    public class NDPermissions
    {
        public static readonly string WEB_LOGIN = "WEB_LOGIN";
        public static readonly string APP_LOGIN = "APP_LOGIN";

        public static readonly string CASHIER_LOGIN = "CASHIER_LOGIN";

        public static readonly string CASHIER_ADMIN_LOGIN = "CASHIER_ADMIN_LOGIN";

        public static readonly string DISTRIBUTOR_ADD = "DISTRIBUTOR_ADD";

        public static readonly string DISTRIBUTOR_EDIT = "DISTRIBUTOR_EDIT";

        public static readonly string DISTRIBUTOR_VIEW = "DISTRIBUTOR_VIEW";

        public static readonly string CHARITY_ADD = "CHARITY_ADD";

        public static readonly string CHARITY_EDIT = "CHARITY_EDIT";

        public static readonly string CHARITY_VIEW = "CHARITY_VIEW";

        public static readonly string SITE_ADD = "SITE_ADD";

        public static readonly string SITE_EDIT = "SITE_EDIT";

        public static readonly string SITE_VIEW = "SITE_VIEW";

        public static readonly string USER_ADD = "USER_ADD";

        public static readonly string USER_EDIT = "USER_EDIT";

        public static readonly string USER_VIEW = "USER_VIEW";

        public static readonly string TERM_CHANGE_STATUS = "TERM_CHANGE_STATUS";
    }
}
