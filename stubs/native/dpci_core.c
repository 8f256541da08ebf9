/* Stand-in for the DirectPCI core library (dpci_core): a plain in-memory board with digital I/O, SRAM, EEPROM, ID PROM, ROM, IDLP, batteries, temperature sensors, watchdogs, I2C and PUC. */
#include <errno.h>
#include <stdarg.h>
#include <stdio.h>
#include <string.h>
#include <time.h>
#include <unistd.h>

/* Digital I/O: NOPORTS output ports wired back to the input ports of the same index (a loopback plug). */
#define NIPORTS 4
#define NIRQPORTS 2
#define NOPORTS 4
#define SRAM_SIZE (128 * 1024)
#define E2_SIZE 2048
#define IDPROM_SIZE 128
#define ROM_SIZE (64 * 1024)
#define NBAT 2
#define NSENS 2
#define NPARAMS 41
#define I2C_BUSES 3
#define HOST_BOARD 0x14 /* _DPX_E130 */
#define STANDIN_VID 0xFFFE

static unsigned char ports[NIPORTS > NOPORTS ? NIPORTS : NOPORTS], sram[SRAM_SIZE], e2[E2_SIZE], idprom[IDPROM_SIZE], rom[ROM_SIZE];
static unsigned char idprom_lock[IDPROM_SIZE / 8], i2c_mem[I2C_BUSES][256], gpio[8], puc_e2[1024];
static int last_err, i2c_err, sram_mapped, rom_mapped, copyprotect, sleepcode = 49, debounce[4], qm_level, qm_pass;
static int wd_on, wd_secs, iowd_on, bps_on, bat_period = 60;
static int bat_mv[NBAT] = {3000, 3000}, bat_err_mv[NBAT] = {2500, 2500};
static int ts_temp[NSENS] = {40, 35}, ts_high[NSENS] = {70, 70}, ts_low[NSENS] = {0, 0}, ts_crit[NSENS] = {90, 90}, ts_off[NSENS], ts_alarm[NSENS];
static int puc_connected, puc_level = 4;
static unsigned int puc_params[NPARAMS];
static char strbuf[64];

static const char *board_tags[] = {"NONE", "112", "116", "116U", "117", "S410", "S305", "C705C605", "E105S", "E105F", "E115", "S415",
    "S420", "S425", "E120S", "E120F", "S430", "C710", "PCIE_DEVEL", "S435", "E130", "E135", "S440"};
static const char *idl_events[] = {"no event", "intrusion line#0 c/c", "intrusion line#1 c/c", "intrusion line#2 c/c", "intrusion line#3 c/c",
    "system-reset 1->0", "system-reset 0->1", "watchdog reset host", "intrusion detection processor reset", "intrusion line#0 o/c",
    "intrusion line#1 o/c", "intrusion line#2 o/c", "intrusion line#3 o/c", "intrusion line#4 o/c", "intrusion line#5 o/c",
    "intrusion line#4 c/c", "intrusion line#5 c/c", "current date & time", "new date & time", "internal reset due to WDT",
    "unknown event #20", "Diagnostic port enabled", "Battery 1 too low", "Battery 1 correct", "Battery 2 too low", "Battery 2 correct",
    "Battery 3 too low", "Battery 3 correct", "IDLP reset - no EEPROM", NULL, NULL, NULL, NULL, "internal reset (brown-out)",
    "IDLP firmware checksum error"};
static const char *i2c_errors[] = {"success", "slave not responding", "slave failed to acknowledge", "bus arbitration lost",
    "transaction timeout", "internal driver error", "bus stuck", "bus busy", "bus not found", "invalid buffer"};
static const char *ts_states[] = {"normal", "low", "high", "critical"};
static const char *puc_errors[] = {"success", "not connected", "invalid parameter", "access denied"};

static int fail(int err) { last_err = err; return -1; }
static int in_range(unsigned int off, unsigned int len, unsigned int size) { return off <= size && len <= size - off; }
static void put_le(unsigned char *p, unsigned int v, int n) { for (int i = 0; i < n; i++) p[i] = (unsigned char)(v >> (8 * i)); }
static const char *version_string(int v) {
    snprintf(strbuf, sizeof strbuf, "%u.%u.%u.%u", (unsigned)v >> 28, (v >> 20) & 0xFF, (v >> 12) & 0xFF, v & 0xFFF);
    return strbuf;
}

/* Versions, open, errors */
int dpci_api_version(void) { return (1 << 28) | (2 << 20) | (0 << 12) | 1; }
const char *dpci_api_version_string(void) { return version_string(dpci_api_version()); }
int dpci_drv_version(void) { return (1 << 28) | (2 << 20) | (0 << 12) | 1; }
const char *dpci_drv_version_string(void) { return version_string(dpci_drv_version()); }
int dpci_core_open(void) { return 0; }
int dpci_last_os_error_code(void) { return last_err; }
const char *dpci_last_os_error_string(void) { return strerror(last_err); }
const char *dpci_os_error_string(int code) { return strerror(code); }

/* Batteries */
int dpci_bat_num_batteries(void) { return NBAT; }
int dpci_bat_get_status(int n) { return n < 0 || n >= NBAT ? fail(EINVAL) : bat_mv[n] >= bat_err_mv[n]; }
int dpci_bat_get_status_mask(void) { int m = 0; for (int i = 0; i < NBAT; i++) if (!dpci_bat_get_status(i)) m |= 1 << i; return m; }
int dpci_bat_read(void) { return dpci_bat_get_status_mask(); }
int dpci_bat_get_level(int n) { return n < 0 || n >= NBAT ? fail(EINVAL) : bat_mv[n]; }
int dpci_bat_set_check_period(int code) { return code < 0 || code > 3 ? fail(EINVAL) : (bat_period = 60 * (code + 1)); }
int dpci_bat_set_error_level(int n, int mv) { if (n < 0 || n >= NBAT) return fail(EINVAL); bat_err_mv[n] = mv; return 0; }
int dpci_bat_get_errorlevel(int n) { return dpci_bat_get_status_mask(); }

/* Boards */
int dpci_board_find_code_by_ids(unsigned short vid, unsigned short did, unsigned short rb_vid, unsigned short rb_did) {
    return vid == STANDIN_VID && did < sizeof board_tags / sizeof *board_tags ? did : fail(ENODEV);
}
int dpci_board_get_host_board_code(void) { return HOST_BOARD; }
const char *dpci_board_get_tag_from_code(int code) { return code < 0 || code >= (int)(sizeof board_tags / sizeof *board_tags) ? NULL : board_tags[code]; }
const char *dpci_board_get_name_from_code(int code) {
    const char *tag = dpci_board_get_tag_from_code(code);
    if (!tag) return NULL;
    snprintf(strbuf, sizeof strbuf, "DPX-%s", tag);
    return strbuf;
}
const char *dpci_board_get_host_board_name(void) { return dpci_board_get_name_from_code(HOST_BOARD); }
const char *dpci_board_get_host_board_tag(void) { return dpci_board_get_tag_from_code(HOST_BOARD); }

/* E130 battery-backed power supply */
int dpci_e130_bps_enable(int enable) { bps_on = enable != 0; return 0; }
int dpci_e130_bps_is_enabled(void) { return bps_on; }
int dpci_e130_bps_is_charged(void) { return bps_on; }

/* EEPROM, GPIO, events, quiet mode */
int dpci_e2_size(void) { return E2_SIZE; }
int dpci_e2_write8(unsigned int off, unsigned char v) { if (off >= E2_SIZE) return fail(EINVAL); e2[off] = v; return 0; }
int dpci_gpio_write_op(int line, unsigned char v) { if (line < 0 || line >= 8) return fail(EINVAL); gpio[line] = v; return 0; }
int dpci_ev_set_debounce(unsigned int mask, int ms) { for (int i = 0; i < 4; i++) if (mask & (1u << i)) debounce[i] = ms; return 0; }
int dpci_qm_set(int passthrough, int level) { if (level < 0 || level > 255) return fail(EINVAL); qm_pass = passthrough; qm_level = level; return 0; }

/* Host and IO board watchdogs */
int dpci_wd_enable(int secs) { wd_on = 1; wd_secs = secs ? secs : 60; return 0; }
int dpci_wd_disable(void) { wd_on = 0; return 0; }
int dpci_wd_reset(void) { return wd_on ? 0 : fail(EPERM); }
int dpci_io_board_supported(void) { return 1; }
int dpci_io_getboard_id(void) { return 801003; }
int dpci_io_getboard_rev(void) { return 8; }
int dpci_iowd_enable(void) { iowd_on = 1; return 0; }
int dpci_iowd_disable(void) { iowd_on = 0; return 0; }
int dpci_iowd_pat(void) { return iowd_on ? 0 : fail(EPERM); }

/* I2C: one 256-byte slave at address 0x50 on each bus */
int dpci_i2c_numbuses(void) { return I2C_BUSES; }
const char *dpci_i2c_error_string(int code) { return code == -1 ? "transaction in progress" : code < 0 || code > 9 ? NULL : i2c_errors[code]; }
int dpci_i2c_last_error(void) { return i2c_err; }
const char *dpci_i2c_last_error_string(void) { return dpci_i2c_error_string(i2c_err); }
int dpci_i2c_write8(int bus, int slave, unsigned int off, unsigned char v) {
    i2c_err = bus < 0 || bus >= I2C_BUSES ? 8 : slave != 0x50 ? 1 : off > 255 ? 9 : 0;
    if (i2c_err) return fail(EIO);
    i2c_mem[bus][off] = v;
    return 0;
}

/* Intrusion detection processor */
int dpci_id_fwversion(void) { return 5; }
int dpci_id_fwversion_full(void) { return (0 << 24) | (1 << 16) | (2 << 8) | 5; }
int dpci_id_intrusionstatus(void) { return 0; }
int dpci_id_setsleeptime(int code) { int old = sleepcode; if (code < 49 || code > 52) return fail(EINVAL); sleepcode = code; return old; }
int dpci_id_numevents(void) { return sizeof idl_events / sizeof *idl_events; }
const char *dpci_id_event_name(int code) { return code < 0 || code >= dpci_id_numevents() ? NULL : idl_events[code]; }
int dpci_id_readchecksum(void) { unsigned int s = 0; for (int i = 0; i < ROM_SIZE; i++) s += rom[i]; return s & 0xFFFF; }

/* ID PROM: 16 pages of 8 bytes, MFID in the last two bytes */
int dpci_idprom_size(void) { return IDPROM_SIZE; }
int dpci_idprom_read(unsigned int off, unsigned char *buf, unsigned int len) {
    if (!in_range(off, len, IDPROM_SIZE)) return fail(EINVAL);
    memcpy(buf, idprom + off, len);
    return (int)len;
}
int dpci_idprom_page_status(unsigned int page) { return page >= IDPROM_SIZE / 8 ? fail(EINVAL) : idprom_lock[page]; }
int dpci_idprom_lock_page(unsigned int page, int type) {
    if (page >= IDPROM_SIZE / 8 || (type != 0 && type != 0x55 && type != 0xAA)) return fail(EINVAL);
    if (idprom_lock[page] == 0x55) return fail(EPERM);
    idprom_lock[page] = (unsigned char)type;
    return 0;
}
int dpci_idprom_write8(unsigned int off, unsigned char v) {
    if (off >= IDPROM_SIZE) return fail(EINVAL);
    if (idprom_lock[off / 8]) return fail(EPERM);
    idprom[off] = v;
    return 0;
}
int dpci_idprom_read_mfid(void) { return idprom[0x7E] | idprom[0x7F] << 8; }
int dpci_idprom_write_mfid(unsigned short mfid) {
    if (dpci_idprom_write8(0x7E, mfid & 0xFF) || dpci_idprom_write8(0x7F, mfid >> 8)) return -1;
    return dpci_idprom_read_mfid();
}
int dpci_idprom_set_copyprotect(void) { copyprotect = 1; return 0; }
int dpci_idprom_get_copyprotect(void) { return copyprotect; }

/* Digital I/O */
int dpci_io_numiports(int irq) { return irq ? NIRQPORTS : NIPORTS; }
int dpci_io_numoports(void) { return NOPORTS; }
int dpci_io_write_port(int port, unsigned char v) { if (port < 0 || port >= NOPORTS) return fail(EINVAL); ports[port] = v; return 0; }
int dpci_io_change_port(int port, unsigned char set, unsigned char clear, unsigned char toggle) {
    if (port < 0 || port >= NOPORTS) return fail(EINVAL);
    ports[port] = (unsigned char)(((ports[port] | set) & ~clear) ^ toggle);
    return 0;
}
static int io_write(unsigned char off, unsigned int v, int n) { if (off + n > (int)sizeof ports) return fail(EINVAL); put_le(ports + off, v, n); return 0; }
int dpci_io_write8(unsigned char off, unsigned char v) { return io_write(off, v, 1); }
int dpci_io_write16(unsigned char off, unsigned short v) { return io_write(off, v, 2); }
int dpci_io_write32(unsigned char off, unsigned int v) { return io_write(off, v, 4); }
/* Waits until the masked pins of an IRQ port (port < 0: any IRQ port) show edge_state; 0 when they do, 1 on timeout. */
static int wait_ports(int port, unsigned char mask, unsigned char state, unsigned int timeout_ms) {
    for (unsigned int t = 0;; t++) {
        for (int p = port < 0 ? 0 : port; p < (port < 0 ? NIRQPORTS : port + 1); p++)
            if ((ports[p] & mask) == (state & mask)) return 0;
        if (t >= timeout_ms) return 1;
        usleep(1000);
    }
}
int dpci_io_wait_port(int port, unsigned char mask, unsigned char state, unsigned int timeout_ms) {
    return port < 0 || port >= NIRQPORTS ? fail(EINVAL) : wait_ports(port, mask, state, timeout_ms);
}
int dpci_io_wait_int(unsigned char mask, unsigned char state, unsigned int timeout_ms) { return wait_ports(-1, mask, state, timeout_ms); }
/* No power failure ever comes: the wait runs out. */
int dpci_io_wait_pfd(unsigned int timeout_ms) { usleep(timeout_ms * 1000u); return 1; }
int dpci_dis_read(void) { return 0; }

/* Power-up controller */
int dpci_puc_supported(void) { return 1; }
int dpci_puc_connect(const char *dev_path) { puc_connected = 1; return 0; }
void dpci_puc_disconnect(void) { puc_connected = 0; puc_level = 4; }
int dpci_puc_login(int async, int level, const char *password) {
    if (!puc_connected) return -1;
    if (level < 0 || level > 4) return -2;
    puc_level = level;
    return 0;
}
int dpci_puc_logout(int async) { if (!puc_connected) return -1; puc_level = 4; return 0; }
const char *dpci_puc_error_message(int error, char **bufp) {
    const char *m = error > 0 || error < -3 ? "unknown error" : puc_errors[-error];
    if (bufp) *bufp = (char *)m;
    return m;
}
static int puc_set(int param, unsigned int v) {
    if (!puc_connected) return -1;
    if (param < 0 || param >= NPARAMS) return -2;
    if (puc_level == 4) return -3;
    puc_params[param] = v;
    return 0;
}
int dpci_puc_set_parameter_8bit(int async, int param, unsigned char v) { return puc_set(param, v); }
int dpci_puc_set_parameter_16bit(int async, int param, unsigned short v) { return puc_set(param, v); }
int dpci_puc_set_parameter_32bit(int async, int param, unsigned int v) { return puc_set(param, v); }
int dpci_puc_set_datetime_ts(int async, unsigned int ts) { return puc_set(6 /* PARAM_DATETM */, ts); }
const char *dpci_puc_event_name(int code) { snprintf(strbuf, sizeof strbuf, "PUC event %d", code); return strbuf; }
const char *dpci_puc_ts_to_string(unsigned int ts) {
    time_t t = ts;
    strftime(strbuf, sizeof strbuf, "%Y-%m-%d %H:%M:%S", gmtime(&t));
    return strbuf;
}
int dpci_puc_e2_size(void) { return sizeof puc_e2; }
int dpci_puc_e2_write8(int async, int off, unsigned char v) {
    if (!puc_connected) return -1;
    if (off < 0 || off >= (int)sizeof puc_e2) return -2;
    puc_e2[off] = v;
    return 0;
}

/* ROM (firmware and FPGA images, read-only) */
int dpci_rom_size(void) { return ROM_SIZE; }
int dpci_rom_read(unsigned int off, unsigned char *buf, unsigned int len) {
    if (!in_range(off, len, ROM_SIZE)) return fail(EINVAL);
    memcpy(buf, rom + off, len);
    return (int)len;
}
void *dpci_rom_map(void) { rom_mapped = 1; return rom; }
int dpci_rom_unmap(void) { if (!rom_mapped) return fail(EINVAL); rom_mapped = 0; return 0; }

/* Non-volatile SRAM */
int dpci_sram_size(void) { return SRAM_SIZE; }
int dpci_sram_read(unsigned int off, unsigned char *buf, unsigned int len) {
    if (!in_range(off, len, SRAM_SIZE)) return fail(EINVAL);
    memcpy(buf, sram + off, len);
    return (int)len;
}
int dpci_sram_write(unsigned int off, const unsigned char *buf, unsigned int len) {
    if (!in_range(off, len, SRAM_SIZE)) return fail(EINVAL);
    memcpy(sram + off, buf, len);
    return (int)len;
}
static int sram_put(unsigned int off, unsigned int v, int n) { if (!in_range(off, n, SRAM_SIZE)) return fail(EINVAL); put_le(sram + off, v, n); return 0; }
int dpci_sram_write8(unsigned int off, unsigned char v) { return sram_put(off, v, 1); }
int dpci_sram_write16(unsigned int off, unsigned short v) { return sram_put(off, v, 2); }
int dpci_sram_write32(unsigned int off, unsigned int v) { return sram_put(off, v, 4); }
void *dpci_sram_map(void) { sram_mapped = 1; return sram; }
int dpci_sram_unmap(void) { if (!sram_mapped) return fail(EINVAL); sram_mapped = 0; return 0; }

/* Temperature sensors */
static int ts_state(int n) {
    int t = ts_temp[n] + ts_off[n];
    return t >= ts_crit[n] ? 3 : t >= ts_high[n] ? 2 : t <= ts_low[n] ? 1 : 0;
}
int dpci_ts_init(void) { return 0; }
int dpci_ts_numsensors(void) { return NSENS; }
int dpci_ts_configure(int n, int high, int low, int crit, int offset, int alarm) {
    if (n < 0 || n >= NSENS || alarm < 0 || alarm > 2) return fail(EINVAL);
    ts_high[n] = high; ts_low[n] = low; ts_crit[n] = crit; ts_off[n] = offset; ts_alarm[n] = alarm;
    return 0;
}
/* Combined state of the sensors in mask; each sensor's own state goes to the next int* argument. */
int dpci_ts_check_state(unsigned int mask, ...) {
    va_list ap;
    int combined = 0;
    if (mask == 0 || mask >> NSENS) return fail(EINVAL);
    va_start(ap, mask);
    for (int n = 0; n < NSENS; n++) {
        if (!(mask & (1u << n))) continue;
        int s = ts_state(n);
        *va_arg(ap, int *) = s;
        if (s > combined) combined = s;
    }
    va_end(ap);
    return combined;
}
int dpci_ts_wait_alarm(unsigned int timeout_ms) {
    for (int n = 0; n < NSENS; n++) {
        int s = ts_state(n);
        if ((ts_alarm[n] == 1 && s == 3) || (ts_alarm[n] == 2 && s != 0)) return 0;
    }
    usleep(timeout_ms * 1000u);
    return 1;
}
const char *dpci_ts_state_name(int state) { return state < 0 || state > 3 ? "<invalid>" : ts_states[state]; }
