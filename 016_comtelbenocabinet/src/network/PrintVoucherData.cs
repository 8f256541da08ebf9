/*
 * Voucher print payload: a numeric barcode, an integer amount and the printed text.
 */
using com.telbeno.common.utils;

namespace com.telbeno.cabinet.network
{
    public class PrintVoucherData : Jsonable
    {
        public long barcode;

        public int amount;

        public string printed;
    }
}
