/*
 * Prints the GPU count, driver version, available and dedicated memory, and temperature for the
 * chosen vendor, then returns 0.
 */
using System;
using GPUInfoLibrary;

// Reads the figures of the NVIDIA GPU.
class Program
{
    static int Main()
    {
        using (IGPUInfo gpu = GPUInfoFactory.createGPUInfo(GRAPHICS_VENDOR.NVIDIA))
        {
            // update is called first, ahead of every figure read below.
            gpu.update();
            Console.WriteLine("GPUs: " + gpu.deviceCount());
            Console.WriteLine("Driver: " + gpu.getDriverVersion());
            Console.WriteLine("Memory: " + gpu.getMemoryAvailable() + " available of " + gpu.getMemoryDedicated());
            Console.WriteLine("Temperature: " + gpu.getCurrentGPUTemperature());
        }
        return 0;
    }
}
