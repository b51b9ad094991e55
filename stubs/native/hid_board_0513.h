/* Simulation of the master IO board (PID 0x513, boot loader PID 0x8513) that
 * 005/007 drive, included by hid.c.
 *
 * Application (9-byte output reports, report ID 2, command in byte 1; replies
 * through the next input report):
 *   0x06 status: [0] status (0x10 ready, 0x11 still resetting), [1] revision 2 in the
 *        high nibble and the chassis type in the low one,
 *        [2] bit 0 door closed, [4] thermal configuration, [5] fan mode
 *   0x07 reset (byte 2 modifier; 6 goes to the boot loader, and so does a
 *        following 0x13, disable watchdog), 0x05 start, 0x0E timing,
 *   0x08 bulk start (byte 2 data ID; the next report is 8 data bytes), 0x09 end,
 *   0x0B firmware version (8 ASCII digits in reply bytes 1..8, read from flash
 *        0x1200), 0x0C USB reboot,
 *   0x14 fan rpm (reply: rpm big-endian, duty 0..255, fan ID), 0x15 fixed fan
 *        speed (fan, %), 0x16 temperature (reply: degrees, sensor ID), 0x17 fan
 *        mode (0 auto, 1 manual, 2 performance), 0x19 door, 0x1B vents (2, position).
 * Fans 1 and 2 cool sensors 1 and 2 (an unknown ID gets a zero reply): a fan
 * runs at the set speed in manual mode, at full speed in performance mode and by
 * temperature in auto mode; the rpm is 50 per percent, and each temperature
 * moves towards what load and fan allow.
 *
 * Boot loader: the one in hid.c, over a 64 KiB flash with the validation mark
 * at 0xF9FC.
 *
 * Kept across runs (file hid-0513): the 64 KiB flash and the bulk data blocks.
 * Settings: HID0513_CHASSIS (default 2, the chassis with a door),
 * HID0513_CONFIG (default 7: both coolers and active venting), HID0513_LOAD
 * (0..100, default 30), HID0513_FLASH_FAULT=1 flips a bit of every flash write. */

#define B513_FLASH_SIZE 0x10000
#define B513_VALIDATION 0xF9FC
#define B513_BLOCKS 8

typedef struct {
    struct {
        unsigned char flash[B513_FLASH_SIZE];
        struct { unsigned char id, used; unsigned short len; unsigned char data[1024]; } blocks[B513_BLOCKS];
    } keep;
    unsigned char reply[64];
    int busy_reads, reset_pending, bulk_id, expect_data, bulk_len;
    unsigned char bulk[1024];
    unsigned char fan_mode, fixed[2], vents, door_closed, started;
    unsigned short tempo;
    double temp[2], duty[2], last;
    int flash_unlocked;
} b513_state;

static void b513_save(b513_state *s) { stub_save("hid-0513", &s->keep, sizeof s->keep); }

/* What a fresh board holds: version 00010000 and the validation mark. */
static void b513_factory(b513_state *s)
{
    memset(&s->keep, 0, sizeof s->keep);
    memset(s->keep.flash, 0xFF, B513_FLASH_SIZE);
    memcpy(s->keep.flash + BOOT_APP_START, "00010000", 8);
    s->keep.flash[B513_VALIDATION] = 0xC2;
    s->keep.flash[B513_VALIDATION + 1] = 0x3D;
}

static unsigned char *b513_block(b513_state *s, unsigned char id)
{
    for (int i = 0; i < B513_BLOCKS; i++)
        if (s->keep.blocks[i].used && s->keep.blocks[i].id == id) return s->keep.blocks[i].data;
    return NULL;
}

/* The application starts: fans in auto mode, vents at their power-on position. */
static void b513_start_app(b513_state *s)
{
    unsigned char *pwron = b513_block(s, 0x21);
    s->fan_mode = 0; s->fixed[0] = s->fixed[1] = 50;
    s->vents = pwron ? pwron[0] : 0;
    s->busy_reads = 0; s->reset_pending = 0; s->expect_data = 0; s->bulk_len = 0;
    s->door_closed = 1; s->started = 0;
}

static void b513_power_on(board *b)
{
    b513_state *s = b->state;
    if (!stub_load("hid-0513", &s->keep, sizeof s->keep)) b513_factory(s);
    b513_start_app(s);
    s->temp[0] = s->temp[1] = 40.0;
    s->last = now_seconds();
    b->in_bootloader = !(s->keep.flash[B513_VALIDATION] == 0xC2 && s->keep.flash[B513_VALIDATION + 1] == 0x3D);
}

/* Advances the temperatures and fan speeds to now. */
static void b513_simulate(b513_state *s)
{
    double t = now_seconds(), dt = t - s->last;
    int load = env_int("HID0513_LOAD", 30);
    s->last = t;
    for (int i = 0; i < 2; i++) {
        double duty;
        if (s->fan_mode == 1) duty = s->fixed[i];
        else if (s->fan_mode == 2) duty = 100;
        else duty = fmin(100, fmax(20, 20 + (s->temp[i] - 45) * 3));
        if (duty > 100) duty = 100;
        s->duty[i] = duty;
        double target = 30 + load * 0.6 + 40 * (1 - duty / 100.0) + i * 5;
        s->temp[i] += (target - s->temp[i]) * (1 - exp(-dt / 0.5));
    }
}

static void b513_bulk_end(b513_state *s)
{
    int i, free_slot = -1;
    for (i = 0; i < B513_BLOCKS; i++) {
        if (s->keep.blocks[i].used && s->keep.blocks[i].id == s->bulk_id) break;
        if (!s->keep.blocks[i].used && free_slot < 0) free_slot = i;
    }
    if (i == B513_BLOCKS) i = free_slot < 0 ? 0 : free_slot;
    s->keep.blocks[i].used = 1;
    s->keep.blocks[i].id = (unsigned char)s->bulk_id;
    s->keep.blocks[i].len = (unsigned short)s->bulk_len;
    memset(s->keep.blocks[i].data, 0, sizeof s->keep.blocks[i].data);
    memcpy(s->keep.blocks[i].data, s->bulk, s->bulk_len);
    if (s->bulk_id == 0x20) s->vents = s->bulk[0];   /* the default position applies at once */
    s->bulk_len = 0;
    b513_save(s);
}

static int b513_app_output(board *b, const unsigned char *r, unsigned len)
{
    b513_state *s = b->state;
    if (len < 9) return 0;
    if (s->expect_data) {                  /* the data packet after a bulk start */
        s->expect_data = 0;
        if (s->bulk_len + 8 <= (int)sizeof s->bulk) { memcpy(s->bulk + s->bulk_len, r + 1, 8); s->bulk_len += 8; }
        return 1;
    }
    int reset_pending = s->reset_pending;
    s->reset_pending = 0;
    memset(s->reply, 0, sizeof s->reply);
    switch (r[1]) {
    case 0x06:
        s->reply[0] = s->busy_reads > 0 ? 0x11 : 0x10;
        if (s->busy_reads > 0) s->busy_reads--;
        s->reply[1] = (unsigned char)(0x20 | (env_int("HID0513_CHASSIS", 2) & 0x0F));  /* high nibble: board revision 2 */
        s->reply[2] = s->door_closed;
        s->reply[4] = (unsigned char)(env_int("HID0513_CONFIG", 7) & 0x0F);
        s->reply[5] = s->fan_mode;
        break;
    case 0x07:
        if (r[2] == 6) { board_reenumerate(b, 1); s->flash_unlocked = 1; break; }
        b513_start_app(s);
        s->busy_reads = 2;
        s->reset_pending = 1;
        break;
    case 0x13:
        if (reset_pending) { board_reenumerate(b, 1); s->flash_unlocked = 1; }
        break;
    case 0x05: s->started = 1; break;
    case 0x0E: s->tempo = (unsigned short)(r[2] << 8 | r[3]); break;
    case 0x08:
        if (s->bulk_len == 0 || s->bulk_id != r[2]) s->bulk_len = 0;
        s->bulk_id = r[2];
        s->expect_data = 1;
        break;
    case 0x09: b513_bulk_end(s); break;
    case 0x0B:
        s->reply[0] = 0x01;
        memcpy(s->reply + 1, s->keep.flash + BOOT_APP_START, 8);
        break;
    case 0x0C: board_reenumerate(b, 0); break;
    case 0x14:
        b513_simulate(s);
        if (r[2] == 1 || r[2] == 2) {
            int rpm = (int)(s->duty[r[2] - 1] * 50);
            s->reply[0] = (unsigned char)(rpm >> 8); s->reply[1] = (unsigned char)rpm;
            s->reply[2] = (unsigned char)(s->duty[r[2] - 1] * 255 / 100);
            s->reply[3] = r[2];
        }
        break;
    case 0x15:
        b513_simulate(s);
        if (r[2] == 1 || r[2] == 2) s->fixed[r[2] - 1] = r[3] > 100 ? 100 : r[3];
        break;
    case 0x16:
        b513_simulate(s);
        if (r[2] == 1 || r[2] == 2) {
            s->reply[0] = (unsigned char)lround(s->temp[r[2] - 1]);
            s->reply[1] = r[2];
        }
        break;
    case 0x17:
        b513_simulate(s);
        s->fan_mode = r[3] <= 2 ? r[3] : 0;
        break;
    case 0x19:
        if (r[2] == 1 && env_int("HID0513_CHASSIS", 2) == 2) s->door_closed = 0;
        break;
    case 0x1B:
        if (r[2] == 2) s->vents = r[3];
        break;
    default:
        return 0;
    }
    return 1;
}

static int b513_bootloader_output(board *b, const unsigned char *r, unsigned len)
{
    b513_state *s = b->state;
    bootloader l = { s->keep.flash, B513_FLASH_SIZE, B513_VALIDATION, &s->flash_unlocked, "HID0513_FLASH_FAULT", s->reply };
    unsigned cmd = bootloader_output(&l, r, len);
    int leave = cmd == 0xF5 && bootloader_marked(&l);
    if (cmd == 0xF4 || leave) b513_save(s);
    if (leave) {
        b513_start_app(s);
        board_reenumerate(b, 0);
    }
    return cmd != 0;
}

static int b513_output(board *b, int iface, const unsigned char *buf, unsigned len)
{
    return b->in_bootloader ? b513_bootloader_output(b, buf, len) : b513_app_output(b, buf, len);
}

static int b513_input(board *b, int iface, unsigned char *buf, unsigned len)
{
    b513_state *s = b->state;
    memcpy(buf, s->reply, len < sizeof s->reply ? len : sizeof s->reply);
    return 1;
}

static const board_type board_0513 = {
    0x513, 0x8513, 1, sizeof(b513_state), b513_power_on, b513_output, b513_input
};
