/* Stand-in for the GPU info libraries NVIDIA_GPU_INFO.dll (built with -DGPU_PRESENT=1: one in-memory GPU) and DUMMY_GPU_INFO.dll (built without: no GPU found). */
#include <stdio.h>

#ifndef GPU_PRESENT
#define GPU_PRESENT 0
#endif

typedef struct { int count, dedicated_mb, used_mb, temperature_c; } gpu_stats;

/* The device's live figures and the snapshot updateStats takes of them, which the getters report. */
static gpu_stats device = {1, 4096, 512, 45}, stats;
static int initialized;

int initialize(void) {
    initialized = GPU_PRESENT;
    if (initialized) stats = device;
    return initialized ? 0 : -1;
}
void destroy(void) { initialized = 0; stats = (gpu_stats){0}; }
void updateStats(void) { if (initialized) stats = device; }
void getDriverVersion(char *s) { snprintf(s, 256, "%s", initialized ? "1.0 (stand-in)" : ""); }
int getMemoryDedicated(char *s) {
    if (initialized) snprintf(s, 256, "%d MB", stats.dedicated_mb); else s[0] = 0;
    return stats.dedicated_mb;
}
void getMemoryAvailable(char *s) { if (initialized) snprintf(s, 256, "%d MB", stats.dedicated_mb - stats.used_mb); else s[0] = 0; }
void getCurrentGPUTemperature(char *s) { if (initialized) snprintf(s, 256, "%d C", stats.temperature_c); else s[0] = 0; }
int getDeviceCount(void) { return stats.count; }
