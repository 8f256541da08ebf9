/* Stand-in for the NVRAM device library libnvram.dll: one in-memory NVRAM chip with its operational mode, CRC engine and event callbacks. */
#include <stdint.h>
#include <string.h>

#define NVRAM_SIZE (64 * 1024)
#define OK 0
#define ERR(n) ((int)(0x83ff0800u + (n)))
#define DEVICE_OPEN_ERR ERR(0x02)
#define INVALID_OPMODE_ERR ERR(0x04)
#define INVALID_BANK_ERR ERR(0x06)
#define OUT_OF_RANGE_ERR ERR(0x09)
#define INVALID_PARAM_ERR ERR(0x10)
#define BLOCK_COPY_DONE (1 << 1)
#define CRC_READY (1 << 2)
#define BLOCK_COMPARE_DONE (1 << 3)

typedef struct { uint32_t isr, e_data0, e_data1, e_data2, e_data3, e_address, e_crc; } sNvramDataOut;
typedef struct { uint32_t value, address, bank0, bank1, bank2, bank3; } nvramResultData;
typedef struct { char driver_product[32], driver_version[32], library_product[32], library_version[32]; uint8_t memchips; int32_t memsize; } sNvramInventoryOut;
typedef struct {
    char driverProduct[32], driverVersion[32], libraryProduct[32], libraryVersion[32], fpgaVersion[16];
    uint8_t platformId[2];
    int32_t memsize;
    uint8_t memchips, numberOfBanks, capabilities;
} sNvramFullInventoryOut;
typedef void (*isr_t)(sNvramDataOut *);
typedef void (*isr_ex_t)(sNvramDataOut *, void *);

static uint8_t mem[NVRAM_SIZE];
static int is_open, opmode = 1, bank = 1, crc_type, locked;
static isr_t isr;
static isr_ex_t isr_ex;
static void *isr_ctx;

static int check(uint32_t off, uint32_t len) {
    if (!is_open) return DEVICE_OPEN_ERR;
    return off <= NVRAM_SIZE && len <= NVRAM_SIZE - off ? OK : OUT_OF_RANGE_ERR;
}
static void notify(uint32_t flags, uint32_t address, uint32_t crc) {
    sNvramDataOut d = {flags, 0, 0, 0, 0, address, crc};
    if (isr) isr(&d);
    if (isr_ex) isr_ex(&d, isr_ctx);
}
/* CRC32: reflected 0x04C11DB7 (Ethernet); CRC16: reflected 0x8005 (IBM). */
static uint32_t crc_of(const uint8_t *p, uint32_t n) {
    uint32_t c = crc_type ? 0 : 0xFFFFFFFFu, poly = crc_type ? 0xA001u : 0xEDB88320u;
    while (n--) {
        c ^= *p++;
        for (int k = 0; k < 8; k++) c = c & 1 ? (c >> 1) ^ poly : c >> 1;
    }
    return crc_type ? c : ~c;
}
/* The CRC covers length 16-bit words from start; stored, it goes to crcAddress or else right after the area. */
static int crc_area(uint32_t start, uint32_t length, uint8_t isStore, uint32_t crcAddress, uint32_t *crc, uint32_t *at) {
    uint32_t width = crc_type ? 2 : 4;
    int r = check(start, length * 2);
    *at = crcAddress ? crcAddress : start + length * 2;
    if (r == OK && isStore) r = check(*at, width);
    if (r != OK) return r;
    *crc = crc_of(mem + start, length * 2);
    if (isStore) for (uint32_t i = 0; i < width; i++) mem[*at + i] = (uint8_t)(*crc >> (8 * i));
    return OK;
}

int qxt_nvram_init(isr_t cb) { isr = cb; is_open = 1; return OK; }
int qxt_nvram_initEx(isr_ex_t cb, void *ctx) { isr_ex = cb; isr_ctx = ctx; is_open = 1; return OK; }
int qxt_nvram_terminate(void) { is_open = 0; isr = NULL; isr_ex = NULL; return OK; }
int qxt_nvram_set_opmode(int mode, int banks) {
    if (!is_open) return DEVICE_OPEN_ERR;
    if (mode <= 0 || mode > 0xFF) return INVALID_OPMODE_ERR;
    if (banks <= 0 || banks > 0xF) return INVALID_BANK_ERR;
    opmode = mode; bank = banks;
    return OK;
}
int qxt_nvram_get_opmode(int *mode, int *banks) { if (!is_open) return DEVICE_OPEN_ERR; *mode = opmode; *banks = bank; return OK; }
int qxt_nvram_set_crc(int type) { if (type != 0 && type != 1) return INVALID_PARAM_ERR; crc_type = type; return OK; }

int qxt_nvram_calculate_crc(uint32_t start, uint32_t length, uint8_t b, uint8_t isStore, uint32_t crcAddress) {
    uint32_t crc, at;
    int r = crc_area(start, length, isStore, crcAddress, &crc, &at);
    if (r == OK) notify(CRC_READY, at, crc);
    return r;
}
/* One chip, one copy: a copy has nothing to move and a compare finds no difference; both end with their event. */
static int block_op(uint32_t start, uint32_t length, uint32_t event) { int r = check(start, length * 2); if (r == OK) notify(event, start, 0); return r; }
int qxt_nvram_block_copy(uint32_t start, uint32_t length, uint8_t b) { return block_op(start, length, BLOCK_COPY_DONE); }
int qxt_nvram_block_step_copy(uint32_t start, uint32_t length, uint8_t b) { return block_op(start, length, BLOCK_COPY_DONE); }
int qxt_nvram_block_compare(uint32_t start, uint32_t length, uint8_t b) { return block_op(start, length, BLOCK_COMPARE_DONE); }

static int rd(uint32_t off, void *out, uint32_t n) { int r = check(off, n); if (r == OK) memcpy(out, mem + off, n); return r; }
static int wr(uint32_t off, const void *in, uint32_t n) { int r = check(off, n); if (r == OK) memcpy(mem + off, in, n); return r; }
int qxt_nvram_readbyte(uint32_t off, uint8_t *v) { return rd(off, v, 1); }
int qxt_nvram_readword(uint32_t off, uint16_t *v) { return rd(off, v, 2); }
int qxt_nvram_readdword(uint32_t off, uint32_t *v) { return rd(off, v, 4); }
int qxt_nvram_readblock(uint32_t off, uint32_t len, uint8_t *data) { return rd(off, data, len); }
int qxt_nvram_writebyte(uint32_t off, uint8_t v) { return wr(off, &v, 1); }
int qxt_nvram_writeword(uint32_t off, uint16_t v) { return wr(off, &v, 2); }
int qxt_nvram_writedword(uint32_t off, uint32_t v) { return wr(off, &v, 4); }
int qxt_nvram_writeblock(uint32_t off, uint32_t len, const uint8_t *data) { return wr(off, data, len); }
int qxt_nvram_get_size(uint32_t *size) { if (!is_open) return DEVICE_OPEN_ERR; *size = NVRAM_SIZE; return OK; }
int qxt_nvram_lock(int16_t timeout) { if (!is_open) return DEVICE_OPEN_ERR; locked = 1; return OK; }
int qxt_nvram_unlock(void) { if (!is_open) return DEVICE_OPEN_ERR; locked = 0; return OK; }

int qxt_nvram_inventory(sNvramInventoryOut *inv) {
    memset(inv, 0, sizeof *inv);
    strcpy(inv->driver_product, "nvram stand-in");
    strcpy(inv->driver_version, "1.0");
    strcpy(inv->library_product, "libnvram stand-in");
    strcpy(inv->library_version, "1.0");
    inv->memchips = 1;
    inv->memsize = NVRAM_SIZE;
    return is_open ? OK : DEVICE_OPEN_ERR;
}
int qxt_nvram_full_inventory(sNvramFullInventoryOut *inv) {
    sNvramInventoryOut s;
    int r = qxt_nvram_inventory(&s);
    memset(inv, 0, sizeof *inv);
    memcpy(inv->driverProduct, s.driver_product, 128);
    strcpy(inv->fpgaVersion, "none");
    inv->memsize = NVRAM_SIZE;
    inv->memchips = 1;
    inv->numberOfBanks = 1;
    inv->capabilities = 1 << 1; /* SUPPORT_CRC16 */
    return r;
}

uint32_t nvramCalculateCrc(uint32_t start, uint32_t length, uint8_t b, uint8_t isStore, uint32_t crcAddress, nvramResultData *res) {
    uint32_t crc = 0, at = 0;
    int r = crc_area(start, length, isStore, crcAddress, &crc, &at);
    memset(res, 0, sizeof *res);
    res->value = res->bank0 = crc;
    res->address = at;
    return (uint32_t)r;
}
static uint32_t block_result(uint32_t start, uint32_t length, nvramResultData *res) { memset(res, 0, sizeof *res); return (uint32_t)check(start, length * 2); }
uint32_t nvramBlockCompare(uint32_t start, uint32_t length, uint8_t b, nvramResultData *res) { return block_result(start, length, res); }
uint32_t nvramBlockCopy(uint32_t start, uint32_t length, uint8_t b, nvramResultData *res) { return block_result(start, length, res); }
uint32_t nvramBlockStepCopy(uint32_t start, uint32_t length, uint8_t b, nvramResultData *res) { return block_result(start, length, res); }

uint32_t qxtMemoryInit(void) { is_open = 1; return OK; }
uint32_t qxtMemoryRead(uint32_t off, uint32_t len, void *data) { return (uint32_t)rd(off, data, len); }
uint32_t qxtMemoryWrite(uint32_t off, uint32_t len, const void *data) { return (uint32_t)wr(off, data, len); }
uint32_t qxtMemorySize(uint32_t *size) { return (uint32_t)qxt_nvram_get_size(size); }
