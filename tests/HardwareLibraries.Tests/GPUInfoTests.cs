/*
 * Builds one GPU reader per vendor through the factory, refreshes it with update and checks its
 * answers: NVIDIA reports one device with 4096 MB and some driver version, AMD no device and empty
 * strings.
 */
using GPUInfoLibrary;
using Xunit;

public class GPUInfoTests
{
    [Fact]
    public void NvidiaReportsItsGpu()
    {
        using (IGPUInfo gpu = GPUInfoFactory.createGPUInfo(GRAPHICS_VENDOR.NVIDIA))
        {
            gpu.update();
            Assert.Equal(1, gpu.deviceCount());
            Assert.Equal("4096 MB", gpu.getMemoryDedicated());
            Assert.NotEmpty(gpu.getDriverVersion());
        }
    }

    [Fact]
    public void OtherVendorsFindNoGpu()
    {
        using (IGPUInfo gpu = GPUInfoFactory.createGPUInfo(GRAPHICS_VENDOR.AMD))
        {
            gpu.update();
            Assert.Equal(0, gpu.deviceCount());
            Assert.Equal("", gpu.getDriverVersion());
            Assert.Equal("", gpu.getCurrentGPUTemperature());
        }
    }
}
