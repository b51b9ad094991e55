/* Simulation of the lighting board PID 0x511 that 004 drives, included by hid.c;
 * hid_board_0514.h reuses its application part (the same command set).
 *
 * Application (9-byte output reports, command in byte 1; report ID not checked;
 * replies through the next input report):
 *   0x06 status: [0] status (0x10 ready, 0x11 still resetting)
 *   0x07 reset (byte 2 modifier; 6, or a following 0x13, goes to the boot loader
 *        on boards that have one), 0x05 start (byte 2 override power status),
 *   0x0E timing (tempo, big-endian in bytes 2..3), 0x0D dim lights (byte 2
 *        brightness, byte 3 mode), 0x01..0x04 light commands (kept as the colours set),
 *   0x08 bulk start (byte 2 data ID; the next report is 8 data bytes), 0x09 end:
 *        the data is kept as that ID's EEPROM slot,
 *   0x0A read data (byte 2 data ID): the next 8 bytes of the slot in reply bytes
 *        1..8, from its start again after a bulk end or another ID; 0x11 fetch
 *        (the reply stays as it is),
 *   0x0B firmware version (8 ASCII digits in reply bytes 1..8, the first bytes of
 *        the application image), 0x0C USB reboot (the board re-enumerates; an
 *        image written to slot 1, Firmware, becomes the application).
 *
 * Kept across runs (file hid-<pid>): the application image, the EEPROM slots
 * and the dim-lights setting. Each start writes what the lights show to
 * hid-<pid>.lights: tempo, override, dim lights (brightness, mode), then one
 * line per light command in hex; each bulk end writes the slots to
 * hid-<pid>.eeprom, one line per data ID: the ID, then the data in hex. */

#define ELC_IMAGE 0x8000
#define ELC_SLOTS 8
#define ELC_SLOT_SIZE 1024
#define ELC_COMMANDS 128

typedef struct {
    struct {
        unsigned char image[ELC_IMAGE];
        struct { unsigned char id, used; unsigned short len; unsigned char data[ELC_SLOT_SIZE]; } slots[ELC_SLOTS];
        unsigned char dim_brightness, dim_mode;
    } keep;
    unsigned char reply[64];
    int busy_reads, reset_pending, bulk_id, expect_data, bulk_len, read_id, read_pos;
    unsigned char bulk[ELC_IMAGE], firmware[ELC_IMAGE];
    int bulk_closed, firmware_len;
    unsigned char commands[ELC_COMMANDS][8];
    int command_count, override;
    unsigned short tempo;
    /* boot loader (hid_board_0514.h) */
    int flash_unlocked;
} elc_state;

static void elc_name(const board *b, char *buf, size_t n, const char *suffix)
{
    snprintf(buf, n, "hid-%04x%s", b->type->pid, suffix);
}

static void elc_save(board *b)
{
    elc_state *s = b->state;
    char name[32]; elc_name(b, name, sizeof name, "");
    stub_save(name, &s->keep, sizeof s->keep);
}

/* Where the application image starts: boards with a boot loader keep it in
 * flash after the boot loader, at 0x1200. */
static unsigned elc_app_start(const board *b)
{
    return b->type->bootloader_pid ? 0x1200 : 0;
}

/* A fresh board: version 00010000 at the start of its image (and the boot
 * loader's validation mark at 0x7DFC). */
static void elc_power_on(board *b)
{
    elc_state *s = b->state;
    char name[32]; elc_name(b, name, sizeof name, "");
    if (!stub_load(name, &s->keep, sizeof s->keep)) {
        memset(&s->keep, 0, sizeof s->keep);
        memset(s->keep.image, 0xFF, ELC_IMAGE);
        memcpy(s->keep.image + elc_app_start(b), "00010000", 8);
        if (b->type->bootloader_pid) { s->keep.image[0x7DFC] = 0xC2; s->keep.image[0x7DFD] = 0x3D; }
        s->keep.dim_brightness = 100;
    }
    b->in_bootloader = b->type->bootloader_pid && !(s->keep.image[0x7DFC] == 0xC2 && s->keep.image[0x7DFD] == 0x3D);
}

static void elc_write_lights(board *b)
{
    elc_state *s = b->state;
    char name[40], path[512]; elc_name(b, name, sizeof name, ".lights");
    stub_path(path, sizeof path, name);
    FILE *f = fopen(path, "w");
    if (!f) return;
    fprintf(f, "tempo %u\noverride %d\ndim %u %u\n", s->tempo, s->override, s->keep.dim_brightness, s->keep.dim_mode);
    for (int i = 0; i < s->command_count; i++) {
        for (int j = 0; j < 8; j++) fprintf(f, "%02X", s->commands[i][j]);
        fputc('\n', f);
    }
    fclose(f);
}

static void elc_write_eeprom(board *b)
{
    elc_state *s = b->state;
    char name[40], path[512]; elc_name(b, name, sizeof name, ".eeprom");
    stub_path(path, sizeof path, name);
    FILE *f = fopen(path, "w");
    if (!f) return;
    for (int i = 0; i < ELC_SLOTS; i++) {
        if (!s->keep.slots[i].used) continue;
        fprintf(f, "%02X ", s->keep.slots[i].id);
        for (int j = 0; j < s->keep.slots[i].len; j++) fprintf(f, "%02X", s->keep.slots[i].data[j]);
        fputc('\n', f);
    }
    fclose(f);
}

static unsigned char *elc_slot(elc_state *s, int id, int *len)
{
    for (int i = 0; i < ELC_SLOTS; i++)
        if (s->keep.slots[i].used && s->keep.slots[i].id == id) { *len = s->keep.slots[i].len; return s->keep.slots[i].data; }
    *len = 0;
    return NULL;
}

static void elc_bulk_end(board *b)
{
    elc_state *s = b->state;
    s->read_id = -1;
    s->bulk_closed = 1;
    if (s->bulk_id == 0x01) {                  /* Firmware: flashed on the next USB reboot */
        memcpy(s->firmware, s->bulk, s->bulk_len);
        s->firmware_len = s->bulk_len;
        return;
    }
    int i, free_slot = -1;
    for (i = 0; i < ELC_SLOTS; i++) {
        if (s->keep.slots[i].used && s->keep.slots[i].id == s->bulk_id) break;
        if (!s->keep.slots[i].used && free_slot < 0) free_slot = i;
    }
    if (i == ELC_SLOTS) i = free_slot < 0 ? 0 : free_slot;
    int n = s->bulk_len > ELC_SLOT_SIZE ? ELC_SLOT_SIZE : s->bulk_len;
    s->keep.slots[i].used = 1;
    s->keep.slots[i].id = (unsigned char)s->bulk_id;
    s->keep.slots[i].len = (unsigned short)n;
    memset(s->keep.slots[i].data, 0, ELC_SLOT_SIZE);
    memcpy(s->keep.slots[i].data, s->bulk, n);
    elc_save(b);
    elc_write_eeprom(b);
}

/* The application's commands; boot_pid 0 when the board has no boot loader. */
static int elc_app_output(board *b, const unsigned char *r, unsigned len)
{
    elc_state *s = b->state;
    if (len < 9) return 0;
    if (s->expect_data) {                      /* the data packet after a bulk start */
        s->expect_data = 0;
        if (s->bulk_len + 8 <= (int)sizeof s->bulk) { memcpy(s->bulk + s->bulk_len, r + 1, 8); s->bulk_len += 8; }
        return 1;
    }
    int reset_pending = s->reset_pending;
    s->reset_pending = 0;
    if (r[1] != 0x11) memset(s->reply, 0, sizeof s->reply);
    switch (r[1]) {
    case 0x01: case 0x02: case 0x03: case 0x04:
        if (s->command_count < ELC_COMMANDS) memcpy(s->commands[s->command_count++], r + 1, 8);
        break;
    case 0x05:
        s->override = r[2];
        elc_write_lights(b);
        s->command_count = 0;
        break;
    case 0x06:
        s->reply[0] = s->busy_reads > 0 ? 0x11 : 0x10;
        if (s->busy_reads > 0) s->busy_reads--;
        break;
    case 0x07:
        if (r[2] == 6 && b->type->bootloader_pid) { board_reenumerate(b, 1); s->flash_unlocked = 1; break; }
        s->busy_reads = 2; s->reset_pending = 1; s->expect_data = 0; s->bulk_len = 0; s->command_count = 0;
        break;
    case 0x13:
        if (reset_pending && b->type->bootloader_pid) { board_reenumerate(b, 1); s->flash_unlocked = 1; }
        break;
    case 0x0D: s->keep.dim_brightness = r[2]; s->keep.dim_mode = r[3]; elc_save(b); break;
    case 0x0E: s->tempo = (unsigned short)(r[2] << 8 | r[3]); s->command_count = 0; break;
    case 0x08:
        if (s->bulk_closed || s->bulk_id != r[2]) s->bulk_len = 0;
        s->bulk_closed = 0;
        s->bulk_id = r[2];
        s->expect_data = 1;
        break;
    case 0x09: elc_bulk_end(b); break;
    case 0x0A: {
        int n = s->firmware_len;
        const unsigned char *data = r[2] == 0x01 ? s->firmware : elc_slot(s, r[2], &n);
        if (r[2] != s->read_id || s->read_pos >= n) { s->read_id = r[2]; s->read_pos = 0; }
        if (data && s->read_pos < n) memcpy(s->reply + 1, data + s->read_pos, n - s->read_pos < 8 ? n - s->read_pos : 8);
        s->read_pos += 8;
        break;
    }
    case 0x11: break;
    case 0x0B: memcpy(s->reply + 1, s->keep.image + elc_app_start(b), 8); break;
    case 0x0C:
        if (s->firmware_len > 0) {
            memset(s->keep.image, 0xFF, ELC_IMAGE);
            memcpy(s->keep.image, s->firmware, s->firmware_len);
            s->firmware_len = 0;
            elc_save(b);
        }
        board_reenumerate(b, 0);
        break;
    default:
        return 0;
    }
    return 1;
}

static int elc_input(board *b, int iface, unsigned char *buf, unsigned len)
{
    elc_state *s = b->state;
    memcpy(buf, s->reply, len < sizeof s->reply ? len : sizeof s->reply);
    return 1;
}

static int b511_output(board *b, int iface, const unsigned char *buf, unsigned len)
{
    return elc_app_output(b, buf, len);
}

static const board_type board_0511 = {
    0x511, 0, 1, sizeof(elc_state), elc_power_on, b511_output, elc_input
};
