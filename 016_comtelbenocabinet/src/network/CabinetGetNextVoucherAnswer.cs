/*
 * Response carrying the next regular voucher value and the next jackpot voucher value, both as
 * strings.
 */
using com.telbeno.common.meters;
using com.telbeno.common.network;

namespace com.telbeno.cabinet.network
{
    public class CabinetGetNextVoucherAnswer : Response
    {
        public string next_voucher;
        public string next_jackpot_voucher;
    }
}
