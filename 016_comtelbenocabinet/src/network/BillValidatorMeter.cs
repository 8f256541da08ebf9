/*
 * Bill validator counters: a count and value pair for each numbered denomination, for vouchers,
 * for totals and for drop totals, plus counts of drops, rejections, jams and errors. The class
 * computes nothing, so the totals hold whatever the code filling them set.
 */
using com.telbeno.common.utils;

namespace com.telbeno.cabinet.network
{
    public class BillValidatorMeter : Jsonable
    {
        public long count100;
        public long value100;
        public long count200;
        public long value200;
        public long count500;
        public long value500;
        public long count1000;
        public long value1000;
        public long count2000;
        public long value2000;
        public long count5000;
        public long value5000;
        public long count10000;
        public long value10000;
        public long countVoucher;
        public long valueVoucher;
        public long countTotal;
        public long valueTotal;
        public long countDropTotal;
        public long valueDropTotal;
        public long countDrops;
        public long rejections;
        public long jams;
        public long errors;
    }
}
