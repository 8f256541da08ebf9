/*
 * Assembles a hardware status report. fillData gives it a fresh id and reads printer and bill
 * acceptor errors, door states and two battery levels from a CabinetHAL. It also copies the next
 * voucher values from the shared Cabinet model. Flags are stored as 1 or 0 integers, and error
 * fields are empty strings when there is no error.
 */
using System;
using com.telbeno.common.utils;
using com.telbeno.common.io;
using com.telbeno.common.model;
using com.telbeno.common.battery;
using BatteryStatus = com.telbeno.common.battery.BatteryStatus;

namespace com.telbeno.cabinet.network
{
    public class CabinetStatusAnswer : Jsonable
    {
        public Guid id { get; set; }
        public string printerStatus { get; set; }
        public string bvStatus { get; set; }
        public int mainDoorStatus { get; set; }
        public int bellyDoorStatus { get; set; }
        public int dropDoorStatus { get; set; }
        public int cashboxDoorStatus { get; set; }
        public int logicDoorStatus { get; set; }
        public string nextVoucher { get; set; }
        public string nextJackpotVoucher { get; set; }
        public int tilted { get; set; }
        public int battery1Low { get; set; }
        public int battery2Low { get; set; }
        public string tiltedTimestamp { get; set; }
        public string createdTimestamp { get; set; }
        public string updateTimestamp { get; set; }      

        /// <summary>
        /// tilted is stored as passed. When updateTimestamp is false, the three timestamp
        /// properties keep whatever they held before, which is null on a new object.
        /// </summary>
        public void fillData(CabinetHAL hal, int tilted ,bool updateTimestamp = true)
        {
            id = Guid.NewGuid();

            var status = hal.ticketprinter.status();
            // Empty string unless the printer reports a soft or hard error, in which case the
            // status's own text is kept.
            this.printerStatus = status.isSoftOrHardError()?status.ToString():"";
            
            var bvstatus = hal.billacceptor.status();
            this.bvStatus = bvstatus.isError() ? bvstatus.ToString():"";

            this.mainDoorStatus = hal.doors.isOpen(DoorType.MAIN) ? 1 : 0;
            this.logicDoorStatus = hal.doors.isOpen(DoorType.LOGIC) ? 1 : 0;
            this.cashboxDoorStatus = hal.doors.isOpen(DoorType.CASHBOX) ? 1 : 0;
            this.bellyDoorStatus = hal.doors.isOpen(DoorType.BELLY) ? 1 : 0;
            // The drop door is not read from the HAL; this method always reports it closed.
            this.dropDoorStatus = 0;

            this.tilted = tilted;
            this.battery1Low = hal.battery.getBatteryStatus(0) == BatteryStatus.LOW ? 1 : 0;
            this.battery2Low = hal.battery.getBatteryStatus(1) == BatteryStatus.LOW ? 1 : 0;

            if (updateTimestamp)
            {
                string timestamp;
                this.tiltedTimestamp = timestamp = hal.clock.getCurrentDatetime().ToUniversalTime().ToString("yyyy-MM-ddTHH:mm:ssZ");
                this.createdTimestamp = timestamp;
                this.updateTimestamp = timestamp;
            }
            
            this.nextVoucher = Cabinet.model.nextVoucherToken.Value.ToString();
            this.nextJackpotVoucher = Cabinet.model.nextJackpotVoucherToken.Value.ToString();
            
        }
    }
}
