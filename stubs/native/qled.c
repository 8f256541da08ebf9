/* Stand-in for the native QLed LED adapter library (qled): one in-memory adapter "QLI2" holding its LED frame, channel settings, playback mode and patterns. */
#include <stdint.h>
#include <string.h>

enum { Q_SUCCESS = 0, QLED_ERROR_NO_DEVICE = -1, QLED_ERROR_DEV_BUSY = -6, QLED_ERROR_BADPARAM = -7 };
#define DEVICE_NAME "QLI2"
#define CHANNELS 2
#define MAX_PXLS 512
#define AUTO_NUM 4
#define FLASH_SLOTS 16
#define FLASH_MBIT 16
#define PATTERN_BYTES 4096
#define MODE_BITS 0x87

typedef struct { uint64_t lib_version; char lib_name[32]; } QLedInventory_t;
typedef struct {
    char board_name[32], micro_type[32], micro_vendor[32];
    uint8_t micro_sign[16], micro_bootable, channels;
    uint16_t max_pxls;
    uint8_t auto_num;
    uint16_t auto_pxls;
    uint8_t supp_playlist;
    uint16_t flash_size;
    uint8_t supp_devices[32], fw_rev[4], protocol_rev[2];
    uint64_t lib_version;
    char lib_name[32];
} QLedAdapterInventory_t;
typedef struct { uint32_t time_stamp, flash_size, num_of_patterns, free_mem; uint8_t p_table_pointer; } QLedFlashInfo_t;

struct adapter;
typedef struct pattern { struct adapter *dev; int number; } pattern_t;
typedef struct adapter {
    int open, mode, last_error, flash_count;
    uint8_t frame[MAX_PXLS * 3], led_type[CHANNELS], channel_cfg[CHANNELS][5];
    uint32_t pixels, frames_shown;
    pattern_t auto_patterns[AUTO_NUM], flash_patterns[FLASH_SLOTS];
    pattern_t *playing;
} adapter_t;

static adapter_t adapter;

static int known_name(const char *name) { return name == NULL || name[0] == 0 || strcmp(name, DEVICE_NAME) == 0; }
static adapter_t *dev_of(void *h) { return h == &adapter && adapter.open ? &adapter : NULL; }
static int done(adapter_t *d, int result) { d->last_error = result; return result; }
static pattern_t *pattern_of(void *p) {
    if (!adapter.open) return NULL;
    for (int i = 0; i < AUTO_NUM; i++) if (p == &adapter.auto_patterns[i]) return p;
    for (int i = 0; i < adapter.flash_count; i++) if (p == &adapter.flash_patterns[i]) return p;
    return NULL;
}

int qlcInit(const char *name) { return known_name(name) ? Q_SUCCESS : QLED_ERROR_NO_DEVICE; }
int qlcShutdown(const char *name) { return known_name(name) ? Q_SUCCESS : QLED_ERROR_NO_DEVICE; }

int qlcGetInventory(QLedInventory_t *inv) {
    memset(inv, 0, sizeof *inv);
    inv->lib_version = 0x01000000; /* 1.0.0.0 */
    strcpy(inv->lib_name, "qled stand-in");
    return Q_SUCCESS;
}

void *qlcOpen(const char *name) {
    if (!known_name(name) || adapter.open) return (void *)(intptr_t)-1;
    memset(&adapter, 0, sizeof adapter);
    adapter.open = 1;
    for (int i = 0; i < AUTO_NUM; i++) adapter.auto_patterns[i] = (pattern_t){&adapter, i};
    return &adapter;
}

int qlcClose(void *h) {
    adapter_t *d = dev_of(h);
    if (!d) return QLED_ERROR_NO_DEVICE;
    d->open = 0;
    return Q_SUCCESS;
}

int qlcGetLastError(void *h) { adapter_t *d = dev_of(h); return d ? d->last_error : QLED_ERROR_NO_DEVICE; }

int qlcGetAdapterInventory(void *h, QLedAdapterInventory_t *inv) {
    adapter_t *d = dev_of(h);
    if (!d) return QLED_ERROR_NO_DEVICE;
    memset(inv, 0, sizeof *inv);
    strcpy(inv->board_name, DEVICE_NAME);
    strcpy(inv->micro_type, "in-memory");
    strcpy(inv->micro_vendor, "stand-in");
    inv->channels = CHANNELS;
    inv->max_pxls = MAX_PXLS;
    inv->auto_num = AUTO_NUM;
    inv->auto_pxls = MAX_PXLS;
    inv->supp_playlist = 1;
    inv->flash_size = FLASH_MBIT;
    memset(inv->supp_devices, 0xFF, sizeof inv->supp_devices);
    inv->supp_devices[0] = 0x00; /* APA102 */
    inv->fw_rev[0] = 1;
    inv->protocol_rev[0] = 1;
    inv->lib_version = 0x0001000000000000ull; /* 1.0.0.0 */
    strcpy(inv->lib_name, "qled stand-in");
    return done(d, Q_SUCCESS);
}

int qlcSetPlaybackMode(void *h, int mode) {
    adapter_t *d = dev_of(h);
    if (!d) return QLED_ERROR_NO_DEVICE;
    if (mode == 0 || (mode & ~MODE_BITS)) return done(d, QLED_ERROR_BADPARAM);
    d->mode = mode;
    return done(d, Q_SUCCESS);
}

static int get_pattern(void *h, int index, int count, pattern_t *table, void **out) {
    adapter_t *d = dev_of(h);
    *out = NULL;
    if (!d) return QLED_ERROR_NO_DEVICE;
    if (index < 0 || index >= count) return done(d, QLED_ERROR_BADPARAM);
    *out = &table[index];
    return done(d, Q_SUCCESS);
}
int qlcGetAutoPattern(void *h, int index, void **out) { return get_pattern(h, index, AUTO_NUM, adapter.auto_patterns, out); }
int qlcGetFlashPattern(void *h, int index, void **out) { return get_pattern(h, index, adapter.flash_count, adapter.flash_patterns, out); }

int qlcPlayPattern(void *p) {
    pattern_t *pt = pattern_of(p);
    if (!pt) return QLED_ERROR_NO_DEVICE;
    pt->dev->playing = pt;
    return done(pt->dev, Q_SUCCESS);
}

int qlcStopPattern(void *p) {
    pattern_t *pt = pattern_of(p);
    if (!pt) return QLED_ERROR_NO_DEVICE;
    if (pt->dev->playing == pt) pt->dev->playing = NULL;
    return done(pt->dev, Q_SUCCESS);
}

int qlcStorePattern(void *h, void *p, int index) {
    adapter_t *d = dev_of(h);
    pattern_t *pt = pattern_of(p);
    if (!d) return QLED_ERROR_NO_DEVICE;
    if (!pt || index < 0 || index > d->flash_count || index >= FLASH_SLOTS) return done(d, QLED_ERROR_BADPARAM);
    d->flash_patterns[index] = (pattern_t){d, pt->number};
    if (index == d->flash_count) d->flash_count++;
    return done(d, Q_SUCCESS);
}

int qlcGetFlashInfo(void *h, QLedFlashInfo_t *info) {
    adapter_t *d = dev_of(h);
    if (!d) return QLED_ERROR_NO_DEVICE;
    memset(info, 0, sizeof *info);
    info->flash_size = FLASH_MBIT * 1024u * 1024u;
    info->num_of_patterns = d->flash_count;
    info->free_mem = info->flash_size - d->flash_count * PATTERN_BYTES * 8u;
    return done(d, Q_SUCCESS);
}

/* data: pixels LEDs of 3 bytes (red, green, blue); the adapter shows the frame at once. */
int qlcWriteFrame(void *h, const uint8_t *data, uint32_t pixels) {
    adapter_t *d = dev_of(h);
    if (!d) return QLED_ERROR_NO_DEVICE;
    if (pixels > MAX_PXLS || (pixels && !data)) return done(d, QLED_ERROR_BADPARAM);
    memcpy(d->frame, data, pixels * 3);
    d->pixels = pixels;
    d->frames_shown++;
    return done(d, Q_SUCCESS);
}

int qlcFlush(void *h) { adapter_t *d = dev_of(h); return d ? done(d, Q_SUCCESS) : QLED_ERROR_NO_DEVICE; }

/* QLI2 control requests: set/get LED type {channel, type}, get/set channel configuration {channel, 4 settings}. */
int qlcDevCtl(void *h, int code, uint8_t *payload, uint32_t size) {
    adapter_t *d = dev_of(h);
    if (!d) return QLED_ERROR_NO_DEVICE;
    int type_req = code == 0 || code == 2, cfg_req = code == 4 || code == 6;
    if (!payload || !(type_req || cfg_req) || size != (type_req ? 2u : 5u) || payload[0] >= CHANNELS) return done(d, QLED_ERROR_BADPARAM);
    uint8_t ch = payload[0];
    switch (code) {
    case 0: if (payload[1] > 1) return done(d, QLED_ERROR_BADPARAM); d->led_type[ch] = payload[1]; break;
    case 2: payload[1] = d->led_type[ch]; break;
    case 4: memcpy(payload + 1, d->channel_cfg[ch] + 1, 4); break;
    case 6: memcpy(d->channel_cfg[ch], payload, 5); break;
    }
    return done(d, Q_SUCCESS);
}

/* Not in the real library: lets a test see what the adapter shows. Copies the first max_pixels LEDs of the frame to out and returns the frame's LED count. */
uint32_t qlcStandInFrame(uint8_t *out, uint32_t max_pixels) {
    uint32_t n = adapter.pixels < max_pixels ? adapter.pixels : max_pixels;
    memcpy(out, adapter.frame, n * 3);
    return adapter.pixels;
}
