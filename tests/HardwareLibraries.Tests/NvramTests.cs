/*
 * Exercises the NVRAM library's static calls on a device object the test owns: reads and writes,
 * CRC over an area in two modes, and how result codes tell errors from warnings. The CRC mode is
 * library-wide, so a test that changes it puts it back.
 */
using System;
using System.Text;
using Bradatec.LibNvram.NvramComponent;
using Xunit;

public class NvramTests : IDisposable
{
    readonly NVRAMDevice device = new NVRAMDevice();

    /// <summary>
    /// xUnit builds a new instance for every test, so each one opens its own session here and
    /// closes it in Dispose.
    /// </summary>
    public NvramTests() { Assert.Equal(0, NVRAM.qxt_nvram_initEx(device)); }

    public void Dispose() { NVRAM.qxt_nvram_terminate(); device.Dispose(); }

    [Fact]
    public void WritesAreReadBack()
    {
        byte b; ushort w; uint d; byte[] block = new byte[5];
        // The areas don't overlap: byte at 0x10, word at 0x12–0x13, dword at 0x14–0x17, block at
        // 0x20–0x24, so each read must return its own value.
        Assert.Equal(0, NVRAM.qxt_nvram_writebyte(0x10, 0xA5));
        Assert.Equal(0, NVRAM.qxt_nvram_writeword(0x12, 0xBEEF));
        Assert.Equal(0, NVRAM.qxt_nvram_writedword(0x14, 0x12345678));
        Assert.Equal(0, NVRAM.qxt_nvram_writeblock(0x20, 5, new byte[] { 1, 2, 3, 4, 5 }));
        Assert.Equal(0, NVRAM.qxt_nvram_readbyte(0x10, out b));
        Assert.Equal(0, NVRAM.qxt_nvram_readword(0x12, out w));
        Assert.Equal(0, NVRAM.qxt_nvram_readdword(0x14, out d));
        Assert.Equal(0, NVRAM.qxt_nvram_readblock(0x20, 5, block));
        Assert.Equal(new object[] { (byte)0xA5, (ushort)0xBEEF, 0x12345678u, new byte[] { 1, 2, 3, 4, 5 } }, new object[] { b, w, d, block });
    }

    [Fact]
    public void Crc32IsNotifiedAndStoredAfterTheArea()
    {
        NVRAMNotificationEventArgs seen = null;
        device.OnDeviceNotification += (s, e) => seen = e;
        NVRAM.qxt_nvram_writeblock(0x100, 8, Encoding.ASCII.GetBytes("12345678"));

        // The length argument is 4 while the written bytes run to 0x107, and the CRC is read back
        // from 0x108, the first address past them.
        Assert.Equal(0, NVRAM.qxt_nvram_calculate_crc(0x100, 4, (byte)BANK_IDS.BANK0, 1, 0));

        uint stored;
        NVRAM.qxt_nvram_readdword(0x108, out stored);
        Assert.Equal(NVRAMNotification.CRC_READY, seen.MessageFlags);
        Assert.Equal(new uint[] { 0x9AE0DAAF, 0x108, 0x9AE0DAAF }, new[] { seen.CRC, seen.StorageAddress, stored });
    }

    [Fact]
    public void Crc16IsReturnedWithoutStoring()
    {
        nvramResultData data;
        NVRAM.qxt_nvram_writeblock(0x200, 8, Encoding.ASCII.GetBytes("12345678"));
        // The mode is library-wide, so finally sets CRC32 again for the tests after this one.
        Assert.Equal(0, NVRAM.qxt_nvram_set_crc(CRC_IDS.NVRAM_CRC16));
        try
        {
            Assert.False(NVRAMResult.IsError(NVRAM.nvramCalculateCrc(0x200, 4, (byte)BANK_IDS.BANK0, 0, 0, out data)));
            Assert.Equal(0x3C9Du, data.value);
        }
        finally { NVRAM.qxt_nvram_set_crc(CRC_IDS.NVRAM_CRC32); }
    }

    [Fact]
    public void ErrorsCarryBit31AndWarningsDoNot()
    {
        uint size, d;
        NVRAM.qxt_nvram_get_size(out size);
        // Four bytes read from size - 2 would run two bytes past the end.
        int outOfRange = NVRAM.qxt_nvram_readdword(size - 2, out d);
        Assert.Equal(NVRAMResultCode.QXT_LIB_NVRAM_OUT_OF_RANGE_ERR, (NVRAMResultCode)outOfRange);
        Assert.True(NVRAMResult.IsError(outOfRange));
        Assert.False(NVRAMResult.IsError(NVRAMResultCode.QXT_LIB_NVRAM_INVALID_LEN_WRN));

        // After terminate, a write reports the device as not open.
        NVRAM.qxt_nvram_terminate();
        Assert.Equal(NVRAMResultCode.QXT_LIB_NVRAM_DEVICE_OPEN_ERR, (NVRAMResultCode)NVRAM.qxt_nvram_writebyte(0, 1));
    }
}
