/*
 * Open and closed counters for four doors. The names of the cashbox pair start with a capital
 * letter, unlike the others.
 */
namespace com.telbeno.cabinet.network
{
    public class DoorMeter
    {
        public long mainDoorOpen;
        public long mainDoorClosed;
        public long logicDoorOpen;
        public long logicDoorClosed;
        public long bellyDoorOpen;
        public long bellyDoorClosed;
        public long CashboxDoorOpen;
        public long CashboxDoorClosed;
    }
}
