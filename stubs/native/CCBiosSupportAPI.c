/* Stand-in for CCBiosSupportAPI, the vendor's native BIOS-support library that
 * 006 (BiosSupportAPIMap) calls. It keeps the BIOS flags in a small state file
 * ($GARRIVEL_STUB_DIR, default /tmp/garrivel-stubs, file "ccbios") so a value
 * set by one program is read back by another.
 * Settings of the stand-in (environment): CCBIOS_FAIL=1 makes every call fail
 * (non-zero), CCBIOS_KEYBOARD=0 reports no illuminated keyboard.
 * Every call returns 0 on success, as the real library does. */
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <sys/stat.h>

typedef unsigned short wchar16;

static struct { unsigned char stealth, battery, running; } state;

static int failing(void) { const char *f = getenv("CCBIOS_FAIL"); return f && *f == '1'; }

static void path(char *buf, size_t n)
{
    const char *d = getenv("GARRIVEL_STUB_DIR");
    if (!d || !*d) d = "/tmp/garrivel-stubs";
    mkdir(d, 0777);
    snprintf(buf, n, "%s/ccbios", d);
}

static void load(void)
{
    char p[512]; path(p, sizeof p);
    FILE *f = fopen(p, "rb");
    memset(&state, 0, sizeof state);
    if (f) { if (fread(&state, sizeof state, 1, f) != 1) memset(&state, 0, sizeof state); fclose(f); }
}

static void save(void)
{
    char p[512]; path(p, sizeof p);
    FILE *f = fopen(p, "wb");
    if (f) { fwrite(&state, sizeof state, 1, f); fclose(f); }
}

int Init(void) { return failing() ? 1 : 0; }

/* The real export is the C++ name ?Free@@YAXXZ, which GNU ld reads as a symbol
 * version; GarriVel.Tools.CCBiosSupport.COM.dll.config (Mono dllmap) maps it here. */
int Free(void) { return 0; }

int SetApplicationRunningState(const wchar16 *title, unsigned char isRunning)
{
    if (failing() || !title) return 1;
    load(); state.running = isRunning; save();
    return 0;
}

int GetStealthModeState(unsigned char *value)
{
    if (failing()) return 1;
    load(); *value = state.stealth;
    return 0;
}

int SetStealthModeState(unsigned char value)
{
    if (failing()) return 1;
    load(); state.stealth = value; save();
    return 0;
}

int GetBatteryChargingDisable(unsigned char *value)
{
    if (failing()) return 1;
    load(); *value = state.battery;
    return 0;
}

int SetBatteryChargingDisable(unsigned char value)
{
    if (failing()) return 1;
    load(); state.battery = value; save();
    return 0;
}

int HastIluminatedKeyboard(unsigned char *value)
{
    const char *k = getenv("CCBIOS_KEYBOARD");
    if (failing()) return 1;
    *value = (k && *k == '0') ? 0 : 1;
    return 0;
}
