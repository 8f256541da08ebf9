/*
 * Enrollment payload. The defaults apply until they are overwritten, and status and meters start
 * as new objects, so neither is null.
 */
using com.telbeno.common.utils;

namespace com.telbeno.cabinet.network
{
    public class EnrollmentData : Jsonable
    {
        public string serial_number = "ABC";

        public string alias = "something";

        public int enroll_mode = 1;

        public CabinetStatusAnswer status = new CabinetStatusAnswer();

        public CabinetMeterAnswer meters = new CabinetMeterAnswer();
    }
}
