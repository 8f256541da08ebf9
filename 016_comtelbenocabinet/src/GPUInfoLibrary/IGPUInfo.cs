/*
 * Declares a graphics vendor enum and a disposable contract for querying GPUs: a refresh method,
 * string getters for driver, memory, temperature and device name, a device count, and an
 * error-code message lookup.
 */
using System;

namespace GPUInfoLibrary
{
    public enum GRAPHICS_VENDOR
    {
        NVIDIA=0,
        AMD,
        OTHERS
    }

    public interface IGPUInfo : IDisposable
    {
        void update();
        string getErrorMessage(int code);
        string getDriverVersion();
        string getMemoryDedicated();
        string getMemoryAvailable();
        string getCurrentGPUTemperature();
        string getCurrentDeviceName();
        int deviceCount();
    }
}
