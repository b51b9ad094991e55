/* Stand-in for the Windows HID path: hid.dll (HidD_*), setupapi.dll (SetupDi*)
 * and the kernel32.dll calls made on a HID handle (CreateFile, ReadFile,
 * WriteFile, CloseHandle, GetLastError, FormatMessage). One library, so the
 * three share the open handles and the boards: an assembly on the HID path maps
 * setupapi.dll and kernel32.dll to it with hid.dllmap.config (Mono dllmap).
 *
 * It enumerates the USB boards of vendor 0x187C that are plugged in and hands
 * every report to the board's simulation, one per header hid_board_<pid>.h
 * (listed in board_types below). A board answers from its own state; what it
 * keeps across runs lives in $GARRIVEL_STUB_DIR (default /tmp/garrivel-stubs),
 * and a new $GARRIVEL_STUB_DIR powers every board on afresh.
 *
 * Setting (environment): GARRIVEL_HID_BOARDS lists the boards plugged in by
 * product ID in hex, e.g. "513" or "511,514"; unset plugs in every board, "none"
 * (or any list without a board) plugs in none. A board in its boot loader
 * enumerates under its boot loader product ID but is listed by its application
 * product ID. HID_LOG names a file that records every output report.
 *
 * Adding a board: write hid_board_<pid>.h with a board_type (see struct
 * board_type), include it below and add it to board_types. */
#include <ctype.h>
#include <math.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <sys/stat.h>
#include <time.h>

#define VENDOR_ID 0x187C
#define MAX_HANDLES 1024
#define HANDLE_BASE 0x4800

struct board;

typedef struct board_type {
    unsigned short pid, bootloader_pid;
    int interfaces;                     /* HID interfaces (mi_00 ...) it enumerates */
    size_t state_size;
    /* Power on: fill the state, reading what persists with stub_load. */
    void (*power_on)(struct board *b);
    /* An output report (HidD_SetOutputReport or WriteFile); non-zero on success. */
    int (*output)(struct board *b, int iface, const unsigned char *buf, unsigned len);
    /* An input report (HidD_GetInputReport or ReadFile) into buf; non-zero on success. */
    int (*input)(struct board *b, int iface, unsigned char *buf, unsigned len);
    /* Optional: a feature report (HidD_SetFeature); non-zero on success. */
    int (*feature)(struct board *b, int iface, const unsigned char *buf, unsigned len);
    /* Optional: HidP_GetCaps' usage, usage page and input/output/feature report lengths. */
    void (*caps)(struct board *b, int iface, short caps[5]);
} board_type;

typedef struct board {
    const board_type *type;
    int in_bootloader;      /* enumerates under bootloader_pid */
    unsigned generation;    /* bumped when it re-enumerates: open handles go stale */
    void *state;
} board;

/* ---- helpers for the board simulations ---- */

static void stub_path(char *buf, size_t n, const char *name)
{
    const char *d = getenv("GARRIVEL_STUB_DIR");
    if (!d || !*d) d = "/tmp/garrivel-stubs";
    mkdir(d, 0777);
    snprintf(buf, n, "%s/%s", d, name);
}

/* Reads what a board keeps across runs; returns 0 when there is nothing yet. */
static int stub_load(const char *name, void *p, size_t n)
{
    char path[512]; stub_path(path, sizeof path, name);
    FILE *f = fopen(path, "rb");
    int ok = 0;
    if (f) { ok = fread(p, n, 1, f) == 1; fclose(f); }
    return ok;
}

static void stub_save(const char *name, const void *p, size_t n)
{
    char path[512]; stub_path(path, sizeof path, name);
    FILE *f = fopen(path, "wb");
    if (f) { fwrite(p, n, 1, f); fclose(f); }
}

static int env_int(const char *name, int dflt)
{
    const char *v = getenv(name);
    return v && *v ? (int)strtol(v, NULL, 0) : dflt;
}

static double now_seconds(void)
{
    struct timespec ts;
    clock_gettime(CLOCK_MONOTONIC, &ts);
    return ts.tv_sec + ts.tv_nsec / 1e9;
}

/* The board leaves or enters its boot loader: it re-enumerates under the other ID. */
static void board_reenumerate(board *b, int bootloader)
{
    b->in_bootloader = bootloader;
    b->generation++;
}

/* The boot loader boards 0x513 and 0x514 share (61-byte reports through
 * WriteFile/ReadFile: ID 2, length, command, parameters; reply ID 0x82, command
 * - 0x80, status, CRC) over a flash with 512-byte pages, the application from
 * 0x1200: 0xF7 flash keys (A5 F1 unlock, anything else locks), 0xF1 erase page,
 * 0xF2 write bytes (reply carries the CRC-16/0x8408 of what the flash now
 * holds), 0xF4 write the validation mark (C2 3D), 0xF5 exit to the application
 * when marked (no reply). Statuses: 0 success, 1 fail, 0x81 flash protected.
 * The fault setting set to 0xF1, 0xF2 or 0xF4 makes that command fail (status
 * 1) and leaves the flash as it is. */
typedef struct {
    unsigned char *flash;
    unsigned size, mark;            /* flash size; address of the validation mark */
    int *unlocked;
    const char *fault_setting;      /* 1 flips a bit of every flash write; 0xF1, 0xF2, 0xF4 fail that command */
    unsigned char *reply;           /* the board's 64-byte reply */
} bootloader;

#define BOOT_APP_START 0x1200
#define BOOT_PAGE 512

static int bootloader_marked(const bootloader *l)
{
    return l->flash[l->mark] == 0xC2 && l->flash[l->mark + 1] == 0x3D;
}

static unsigned short crc16_8408(const unsigned char *p, int n)
{
    unsigned short crc = 0;
    while (n-- > 0) {
        crc ^= *p++;
        for (int i = 0; i < 8; i++) crc = (crc & 1) ? (crc >> 1) ^ 0x8408 : crc >> 1;
    }
    return crc;
}

/* Returns 0 for a report it does not take, else its command: the board saves its
 * flash after writing it (0x514 after 0xF1, 0xF2 and 0xF4, 0x513 after 0xF4) and
 * starts its application when 0xF5 finds the mark. */
static unsigned bootloader_output(const bootloader *l, const unsigned char *r, unsigned len)
{
    if (len < 61 || r[0] != 0x02) return 0;
    unsigned cmd = r[2], addr = r[3] | r[4] << 8;
    unsigned char status = 0;
    unsigned short crc = 0;
    memset(l->reply, 0, 64);
    if (cmd != 0xF5 && env_int(l->fault_setting, 0) == (int)cmd) status = 1;
    else switch (cmd) {
    case 0xF7: *l->unlocked = r[3] == 0xA5 && r[4] == 0xF1; break;
    case 0xF1:
        if (!*l->unlocked) { status = 0x81; break; }
        if (addr < BOOT_APP_START || addr >= l->size) { status = 1; break; }
        memset(l->flash + addr / BOOT_PAGE * BOOT_PAGE, 0xFF, BOOT_PAGE);
        break;
    case 0xF2: {
        int n = r[1] - 3;
        if (!*l->unlocked) { status = 0x81; break; }
        if (n < 0 || n > 56 || addr < BOOT_APP_START || addr + n > l->size) { status = 1; break; }
        for (int i = 0; i < n; i++) {
            unsigned char v = r[5 + i];
            if (env_int(l->fault_setting, 0) == 1) v ^= 0x01;
            l->flash[addr + i] &= v;    /* flash bits only clear; erase sets them */
        }
        crc = crc16_8408(l->flash + addr, n);
        break;
    }
    case 0xF4:
        if (!*l->unlocked) { status = 0x81; break; }
        l->flash[l->mark] &= r[3];
        l->flash[l->mark + 1] &= r[4];
        break;
    case 0xF5:
        return cmd;
    default:
        status = 1;
    }
    l->reply[0] = 0x82;
    l->reply[1] = 4;
    l->reply[2] = (unsigned char)(cmd - 0x80);
    l->reply[3] = status;
    l->reply[4] = (unsigned char)crc;
    l->reply[5] = (unsigned char)(crc >> 8);
    return cmd;
}

/* ---- the boards ---- */

#include "hid_board_0513.h"
#include "hid_board_0511.h"
#include "hid_board_0514.h"
#include "hid_board_0516.h"

static const board_type *board_types[] = { &board_0513, &board_0511, &board_0514, &board_0516 };
#define BOARD_COUNT (sizeof board_types / sizeof board_types[0])

static board boards[BOARD_COUNT];
static char powered_dir[512];

/* Powers every board on again when $GARRIVEL_STUB_DIR names another folder. */
static void sync_boards(void)
{
    const char *d = getenv("GARRIVEL_STUB_DIR");
    if (!d) d = "";
    if (boards[0].type && strcmp(d, powered_dir) == 0) return;
    snprintf(powered_dir, sizeof powered_dir, "%s", d);
    for (size_t i = 0; i < BOARD_COUNT; i++) {
        board *b = &boards[i];
        unsigned generation = b->generation + 1;
        free(b->state);
        memset(b, 0, sizeof *b);
        b->type = board_types[i];
        b->generation = generation;
        b->state = calloc(1, b->type->state_size);
        b->type->power_on(b);
    }
}

static int plugged(const board *b)
{
    const char *list = getenv("GARRIVEL_HID_BOARDS");
    if (!list) return 1;
    const char *p = list;
    while (*p) {
        char *end;
        unsigned long pid = strtoul(p, &end, 16);
        if (end == p) { p++; continue; }
        if (pid == b->type->pid) return 1;
        p = end;
    }
    return 0;
}

static unsigned short current_pid(const board *b)
{
    return b->in_bootloader ? b->type->bootloader_pid : b->type->pid;
}

/* The n-th present interface, counting every interface of every plugged board. */
static board *present_interface(unsigned n, int *iface)
{
    for (size_t i = 0; i < BOARD_COUNT; i++) {
        board *b = &boards[i];
        if (!plugged(b)) continue;
        if (n < (unsigned)b->type->interfaces) { *iface = (int)n; return b; }
        n -= b->type->interfaces;
    }
    return NULL;
}

/* HID_LOG names a file each output report is appended to, as hex: a run's record. */
static void log_report(const board *b, const unsigned char *buf, unsigned len)
{
    const char *path = getenv("HID_LOG");
    FILE *f = path && *path ? fopen(path, "a") : NULL;
    if (!f) return;
    fprintf(f, "%04x", current_pid(b));
    for (unsigned i = 0; i < len && i < 9; i++) fprintf(f, " %02x", buf[i]);
    fprintf(f, "\n");
    fclose(f);
}

/* ---- kernel32 ---- */

static unsigned last_error;

unsigned GetLastError(void) { return last_error; }

static struct { int used; board *b; int iface; unsigned generation; } handles[MAX_HANDLES];

/* A handle works while its board stays plugged in under the same enumeration. */
static board *handle_board(void *h, int *iface)
{
    long i = (long)h - HANDLE_BASE;
    sync_boards();
    if (i < 0 || i >= MAX_HANDLES || !handles[i].used) { last_error = 6; return NULL; }  /* ERROR_INVALID_HANDLE */
    board *b = handles[i].b;
    if (!plugged(b) || b->generation != handles[i].generation) { last_error = 1167; return NULL; }  /* ERROR_DEVICE_NOT_CONNECTED */
    *iface = handles[i].iface;
    return b;
}

/* Opens a path SetupDiGetDeviceInterfaceDetailW gave: ...pid_XXXX&mi_NN... */
void *CreateFile(const char *name, unsigned access, unsigned share, void *security,
                 unsigned disposition, unsigned flags, void *templ)
{
    sync_boards();
    const char *p = name ? strstr(name, "pid_") : NULL;
    const char *m = name ? strstr(name, "mi_") : NULL;
    if (p) {
        unsigned pid = (unsigned)strtoul(p + 4, NULL, 16);
        int iface = m ? atoi(m + 3) : 0;
        for (size_t i = 0; i < BOARD_COUNT; i++) {
            board *b = &boards[i];
            if (!plugged(b) || current_pid(b) != pid || iface >= b->type->interfaces) continue;
            for (int h = 0; h < MAX_HANDLES; h++) {
                if (handles[h].used) continue;
                handles[h].used = 1; handles[h].b = b; handles[h].iface = iface;
                handles[h].generation = b->generation;
                return (void *)(long)(HANDLE_BASE + h);
            }
        }
    }
    last_error = 2;  /* ERROR_FILE_NOT_FOUND */
    return (void *)-1L;
}

int CloseHandle(void *h)
{
    long i = (long)h - HANDLE_BASE;
    if (i < 0 || i >= MAX_HANDLES || !handles[i].used) { last_error = 6; return 0; }
    handles[i].used = 0;
    return 1;
}

int WriteFile(void *h, const unsigned char *buf, unsigned n, unsigned *written, void *overlapped)
{
    int iface;
    board *b = handle_board(h, &iface);
    if (written) *written = 0;
    if (b) log_report(b, buf, n);
    if (!b || !b->type->output(b, iface, buf, n)) { if (b) last_error = 31; return 0; }  /* ERROR_GEN_FAILURE */
    if (written) *written = n;
    return 1;
}

int ReadFile(void *h, unsigned char *buf, unsigned n, unsigned *read, void *overlapped)
{
    int iface;
    board *b = handle_board(h, &iface);
    if (read) *read = 0;
    if (!b || !b->type->input(b, iface, buf, n)) { if (b) last_error = 31; return 0; }
    if (read) *read = n;
    return 1;
}

/* FORMAT_MESSAGE_ALLOCATE_BUFFER: *buffer gets a text the caller owns. */
unsigned FormatMessage(unsigned flags, void *source, unsigned id, unsigned lang,
                       char **buffer, unsigned size, void *args)
{
    char text[64];
    snprintf(text, sizeof text, "%s (error %u)",
             id == 1167 ? "The device is not connected." :
             id == 6 ? "The handle is invalid." :
             id == 2 ? "The system cannot find the file specified." : "A device attached to the system is not functioning.", id);
    *buffer = strdup(text);
    return (unsigned)strlen(text);
}

/* ---- setupapi ---- */

typedef struct { unsigned cbSize; unsigned char guid[16]; unsigned Flags; unsigned long Reserved; } SP_DEVICE_INTERFACE_DATA;

static const unsigned char hid_guid[16] = {  /* {4D1E55B2-F16F-11CF-88CB-001111000030} */
    0xB2, 0x55, 0x1E, 0x4D, 0x6F, 0xF1, 0xCF, 0x11, 0x88, 0xCB, 0x00, 0x11, 0x11, 0x00, 0x00, 0x30 };

void *SetupDiGetClassDevsA(const unsigned char *guid, void *enumerator, void *parent, unsigned flags)
{
    sync_boards();
    return (void *)0x5E70;
}

int SetupDiDestroyDeviceInfoList(void *info)
{
    return 1;
}

int SetupDiEnumDeviceInterfaces(void *info, void *devinfo, const unsigned char *guid, unsigned index,
                                SP_DEVICE_INTERFACE_DATA *data)
{
    int iface;
    if (!present_interface(index, &iface)) { last_error = 259; return 0; }  /* ERROR_NO_MORE_ITEMS */
    memcpy(data->guid, hid_guid, 16);
    data->Flags = 1;                       /* SPINT_ACTIVE */
    data->Reserved = index + 1;            /* which interface, for the detail call */
    return 1;
}

/* The detail data is the 4-byte cbSize followed by the path in 8-bit characters. */
int SetupDiGetDeviceInterfaceDetailW(void *info, SP_DEVICE_INTERFACE_DATA *data, unsigned char *detail,
                                     unsigned size, unsigned *required, void *devinfo)
{
    int iface;
    board *b = data->Reserved ? present_interface((unsigned)data->Reserved - 1, &iface) : NULL;
    if (!b) { last_error = 259; return 0; }
    char path[128];
    int n = snprintf(path, sizeof path, "\\\\?\\hid#vid_%04x&pid_%04x&mi_%02d#stub&%u#{4d1e55b2-f16f-11cf-88cb-001111000030}",
                     VENDOR_ID, current_pid(b), iface, b->generation);
    if (required) *required = 4 + n + 1;
    if (!detail || size < 4 + (unsigned)n + 1) { last_error = 122; return 0; }  /* ERROR_INSUFFICIENT_BUFFER */
    memcpy(detail + 4, path, n + 1);
    return 1;
}

/* ---- hid ---- */

unsigned HidD_GetHidGuid(unsigned char *guid)
{
    memcpy(guid, hid_guid, 16);
    return 0;
}

typedef struct { unsigned Size; unsigned short VendorID, ProductID, VersionNumber; } HIDD_ATTRIBUTES;

int HidD_GetAttributes(void *h, HIDD_ATTRIBUTES *a)
{
    int iface;
    board *b = handle_board(h, &iface);
    if (!b) return 0;
    a->VendorID = VENDOR_ID;
    a->ProductID = current_pid(b);
    a->VersionNumber = 0x0100;
    return 1;
}

int HidD_SetOutputReport(void *h, const unsigned char *buf, unsigned len)
{
    int iface;
    board *b = handle_board(h, &iface);
    if (b) log_report(b, buf, len);
    return b && b->type->output(b, iface, buf, len);
}

int HidD_GetInputReport(void *h, unsigned char *buf, unsigned len)
{
    int iface;
    board *b = handle_board(h, &iface);
    return b && b->type->input(b, iface, buf, len);
}

int HidD_SetFeature(void *h, const unsigned char *buf, unsigned len)
{
    int iface;
    board *b = handle_board(h, &iface);
    return b && b->type->feature && b->type->feature(b, iface, buf, len);
}

/* The preparsed data is the handle itself; HidP_GetCaps asks its board. */
int HidD_GetPreparsedData(void *h, void **preparsed)
{
    int iface;
    if (!handle_board(h, &iface)) return 0;
    *preparsed = h;
    return 1;
}

int HidD_FreePreparsedData(void **preparsed)
{
    return 1;
}

/* HIDP_CAPS: 32 shorts, the first five usage, usage page and report lengths. */
int HidP_GetCaps(void *preparsed, short *caps)
{
    int iface;
    board *b = handle_board(preparsed, &iface);
    if (!b) return (int)0xC0110001;        /* HIDP_STATUS_INVALID_PREPARSED_DATA */
    memset(caps, 0, 32 * sizeof(short));
    if (b->type->caps) b->type->caps(b, iface, caps);
    return 0x00110000;                     /* HIDP_STATUS_SUCCESS */
}

/* For the managed USB watcher stand-in: 1 when a board with this product ID (as it
 * enumerates now) is plugged in. */
int StubHid_IsPresent(unsigned short pid)
{
    sync_boards();
    for (size_t i = 0; i < BOARD_COUNT; i++)
        if (plugged(&boards[i]) && current_pid(&boards[i]) == pid) return 1;
    return 0;
}
