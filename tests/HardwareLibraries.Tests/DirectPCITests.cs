/*
 * Exercises the DirectPCI wrappers for digital I/O, SRAM, error reporting, temperature sensors and
 * serial numbers, each test calling the static functions in order and checking their results,
 * where 0 or a byte count means success and -1 failure.
 */
using System;
using System.Runtime.InteropServices;
using DirectPCI;
using Xunit;

public class DirectPCITests
{
    [Fact]
    public void DigitalOutputIsSeenOnTheInput()
    {
        Assert.Equal(0, DigitalIO.dpci_io_write_port(0, 0x0F));
        // After this change the test expects port 0 to read 0x9E. Waiting for 0x9E with a zero
        // wait therefore answers 0, while waiting 5 for the earlier 0x0F answers 1.
        Assert.Equal(0, DigitalIO.dpci_io_change_port(0, 0x10, 0x01, 0x80));
        Assert.Equal(0, DigitalIO.dpci_io_wait_port(0, 0xFF, 0x9E, 0));
        Assert.Equal(1, DigitalIO.dpci_io_wait_port(0, 0xFF, 0x0F, 5));
    }

    [Fact]
    public void SramWritesAreReadBackLittleEndian()
    {
        Assert.Equal(0, SRAM.dpci_sram_write8(0x40, 0x11));
        Assert.Equal(0, SRAM.dpci_sram_write16(0x41, 0x3322));
        // The bytes land lowest first: 0x3322 fills 0x41..0x42 as 22 33, and 0x77665544 fills
        // 0x43..0x46 as 44 55 66 77. The nine bytes from 0x40 therefore run 11 through 99.
        Assert.Equal(0, SRAM.dpci_sram_write32(0x43, 0x77665544));
        Assert.Equal(2, SRAM.dpci_sram_write(0x47, new byte[] { 0x88, 0x99 }, 2));
        byte[] back;
        Assert.Equal(9, SRAM.dpci_sram_read(0x40, out back, 9));
        Assert.Equal(new byte[] { 0x11, 0x22, 0x33, 0x44, 0x55, 0x66, 0x77, 0x88, 0x99 }, back);
    }

    [Fact]
    public void FailureGivesMinusOneAndTheOsError()
    {
        // A port index equal to the number of ports is one past the last, so the write fails.
        Assert.Equal(-1, DigitalIO.dpci_io_write_port(DigitalIO.dpci_io_numoports(), 1));
        int code = Error.dpci_last_os_error_code();
        Assert.Equal(22, code); // EINVAL
        Assert.Equal(Error.dpci_os_error_string(code), Error.dpci_last_os_error_string());

        byte[] buffer;
        // Starting two bytes before the end of the SRAM, a 4-byte read overruns it and fails. Even
        // so, the out buffer still comes back with 4 bytes.
        Assert.Equal(-1, SRAM.dpci_sram_read((uint)SRAM.dpci_sram_size() - 2, out buffer, 4));
        Assert.Equal(4, buffer.Length);
    }

    [Fact]
    public void TemperatureStatesComeBackPerSensor()
    {
        // The finally block writes 70 and ALARM_NONE back, so later tests do not see the high
        // alarm.
        Assert.Equal(0, TempSensor.dpci_ts_configure(TempSensor.SENSOR_REMOTE, 20, 0, 90, 0, TempSensor.ALARM_HIGHLO));
        try
        {
            object[] states = new object[2];
            Assert.Equal(TempSensor.STATE_HIGH, TempSensor.dpci_ts_check_state(TempSensor.SENSOR_MASK_ALL, states));
            Assert.Equal(new object[] { TempSensor.STATE_NORMAL, TempSensor.STATE_HIGH }, states);
            Assert.Equal("high", TempSensor.dpci_ts_state_name(TempSensor.STATE_HIGH));
        }
        finally { TempSensor.dpci_ts_configure(TempSensor.SENSOR_REMOTE, 70, 0, 90, 0, TempSensor.ALARM_NONE); }
    }

    [Fact]
    public void ASerialNumbersFamilyAndCheckAreItsFirstAndLastByte()
    {
        serial_struct serial = new serial_struct { number = 0x0102030405060708 };
        Assert.Equal(8, Marshal.SizeOf(typeof(serial_struct)));
        // Family is expected to be 0x08, the lowest byte of number, and check 0x01, its highest.
        // This is the memory order on a little-endian machine.
        Assert.Equal((0x08, 0x01), (serial.data.family, serial.data.check));
    }
}
