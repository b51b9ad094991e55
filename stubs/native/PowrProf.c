/* Stand-in for PowrProf.dll, the Windows power plan API that 016 (PowerProfMap) and 013
 * (the password-on-wake writer) call. It keeps the power schemes in a store of its own:
 * the settings of the system (subgroups, settings, their ranges, possible values and
 * attributes) and the schemes, seeded with the three default plans (Balanced, active;
 * High performance; Power saver), each scheme holding an AC and DC value index and a
 * default index per setting. The store is saved in $GARRIVEL_STUB_DIR/powrprof (default
 * /tmp/garrivel-stubs) after every change, so another program reads the same plans.
 * Settings of the stand-in (environment): POWRPROF_UAC=1 makes the admin-only setting
 * (require a password on wakeup) refuse writes, as an unelevated process meets them,
 * unless GARRIVEL_ELEVATED=1 (set by the COM elevation stand-in while its server's calls run).
 * Return codes are Win32 errors, 0 on success, as the real library's. */
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <time.h>
#include <sys/stat.h>

typedef unsigned short wc;
typedef unsigned char guid_t[16];

#define ERROR_FILE_NOT_FOUND 2
#define ERROR_ACCESS_DENIED 5
#define ERROR_INVALID_PARAMETER 87
#define ERROR_MORE_DATA 234
#define ERROR_NO_MORE_ITEMS 259
#define ERROR_NOT_FOUND 1168
#define ACCESS_SCHEME 16
#define ACCESS_SUBGROUP 17
#define ACCESS_INDIVIDUAL_SETTING 18
#define REG_DWORD 4

#define NSUB 12
#define NSET 24
#define NPV 8
#define NSCH 16

typedef struct { unsigned char used; guid_t guid; wc name[48]; wc desc[96]; } subgroup_t;
typedef struct {
    unsigned char used; guid_t sub, guid; wc name[48]; wc desc[96]; wc units[16];
    unsigned attrs, min, max, inc; unsigned npv; wc pvname[NPV][24]; unsigned pv[NPV];
} setting_t;
typedef struct { unsigned char used; guid_t guid; wc name[48]; wc desc[96]; unsigned val[NSET][2], def[NSET][2]; } scheme_t;
typedef struct { unsigned seeded; guid_t active; subgroup_t sub[NSUB]; setting_t set[NSET]; scheme_t sch[NSCH]; } store_t;

static store_t st;

/* ---- the system's defaults ---- */
/* Personality index as the Personality setting holds it: 0 high performance, 1 power saver, 2 balanced. */
static const struct { const char *guid, *name, *desc; } schemes[3] = {
    { "8c5e7fda-e8bf-4a96-9a85-a6e23a8c635c", "High performance", "Favors performance, but may use more energy." },
    { "a1841308-3541-4fab-bc81-f71556f20b4a", "Power saver", "Saves energy by reducing your computer's performance where possible." },
    { "381b4222-f694-41f0-9685-ff5bb260df2e", "Balanced", "Balances performance with energy consumption." } };
static const struct { const char *guid, *name; } subgroups[] = {
    { "fea3413e-7e05-4911-9a71-700331f1c294", "Settings belonging to no subgroup" },
    { "7516b95f-f776-4464-8c53-06167f40cc99", "Display" },
    { "238c9fa8-0aad-41ed-83f4-97be242c8f20", "Sleep" },
    { "0012ee47-9041-4b5d-9b77-535fba8b1442", "Hard disk" },
    { "54533251-82be-4824-96c1-47b60b740d00", "Processor power management" },
    { "e73a048d-bf27-4f12-9731-8b2076e8891f", "Battery" },
    { "4f971e89-eebd-4455-a8de-9e59040e7347", "Power buttons and lid" } };
/* def: AC, DC index per personality (high performance, power saver, balanced). */
static const struct { int sub; const char *guid, *name, *units; unsigned attrs, min, max; const char *pv[NPV]; unsigned def[3][2]; } settings[] = {
    { 0, "245d8541-3943-4422-b025-13a784f679b7", "Power Scheme Personality", NULL, 1, 0, 0, { "High Performance", "Max Power Savings", "Automatic" }, { {0,0}, {1,1}, {2,2} } },
    { 0, "0e796bdb-100d-47d6-a2d5-f7d2daa51f51", "Require a password on wakeup", NULL, 0, 0, 0, { "No", "Yes" }, { {1,1}, {1,1}, {1,1} } },
    { 1, "3c0bc021-c8a8-4e07-a973-6b14cbcb2b7e", "Turn off display after", "Seconds", 0, 0, 0xFFFFFFFF, { 0 }, { {900,600}, {300,120}, {600,300} } },
    { 2, "29f6c1db-86da-48c5-9fdb-f2b67b1f44da", "Sleep after", "Seconds", 0, 0, 0xFFFFFFFF, { 0 }, { {0,1800}, {900,600}, {1800,900} } },
    { 2, "94ac6d29-73ce-41a6-809f-6363ba21b47e", "Allow hybrid sleep", NULL, 0, 0, 0, { "Off", "On" }, { {1,0}, {1,0}, {1,0} } },
    { 3, "6738e2c4-e8a5-4a42-b16a-e040e769756e", "Turn off hard disk after", "Seconds", 0, 0, 0xFFFFFFFF, { 0 }, { {1200,600}, {1200,600}, {1200,600} } },
    { 4, "893dee8e-2bef-41e0-89c6-b55d0929964c", "Minimum processor state", "%", 0, 0, 100, { 0 }, { {100,100}, {5,5}, {5,5} } },
    { 4, "bc5038f7-23e0-4960-96da-33abaf5935ec", "Maximum processor state", "%", 0, 0, 100, { 0 }, { {100,100}, {100,50}, {100,100} } },
    { 5, "637ea02f-bbcb-4015-8e2c-a1c7b9c0b546", "Critical battery action", NULL, 0, 0, 0, { "Do nothing", "Sleep", "Hibernate", "Shut down" }, { {0,2}, {0,2}, {0,2} } },
    { 6, "5ca83367-6e45-459f-a27b-476b1d01c936", "Lid close action", NULL, 0, 0, 0, { "Do nothing", "Sleep", "Hibernate", "Shut down" }, { {1,1}, {1,1}, {1,1} } } };
#define NSETTINGS (int)(sizeof settings / sizeof settings[0])
#define PERSONALITY 0
#define PASSWORD_ON_WAKE 1

static void parse(const char *s, unsigned char *g)
{
    static const int order[16] = { 3, 2, 1, 0, 5, 4, 7, 6, 8, 9, 10, 11, 12, 13, 14, 15 };
    int i = 0;
    for (; *s && i < 16; s++) {
        unsigned v;
        if (*s == '-') continue;
        sscanf(s, "%2x", &v); s++;
        g[order[i++]] = (unsigned char)v;
    }
}

static void wset(wc *dst, const char *src, int n)
{
    int i = 0;
    for (; src && src[i] && i < n - 1; i++) dst[i] = (unsigned char)src[i];
    dst[i] = 0;
}

static size_t wlen(const wc *s) { size_t n = 0; while (s[n]) n++; return n; }

static void path(char *buf, size_t n)
{
    const char *d = getenv("GARRIVEL_STUB_DIR");
    if (!d || !*d) d = "/tmp/garrivel-stubs";
    mkdir(d, 0777);
    snprintf(buf, n, "%s/powrprof", d);
}

static void save(void)
{
    char p[512]; path(p, sizeof p);
    FILE *f = fopen(p, "wb");
    if (f) { fwrite(&st, sizeof st, 1, f); fclose(f); }
}

/* A default scheme as the system ships it. */
static void seedScheme(scheme_t *s, int p)
{
    memset(s, 0, sizeof *s);
    s->used = 1;
    parse(schemes[p].guid, s->guid);
    wset(s->name, schemes[p].name, 48);
    wset(s->desc, schemes[p].desc, 96);
    for (int i = 0; i < NSETTINGS; i++) {
        s->def[i][0] = s->val[i][0] = settings[i].def[p][0];
        s->def[i][1] = s->val[i][1] = settings[i].def[p][1];
    }
}

static void seedSchemes(void)
{
    memset(st.sch, 0, sizeof st.sch);
    for (int p = 0; p < 3; p++) seedScheme(&st.sch[p], p);
    memcpy(st.active, st.sch[2].guid, 16);
}

static void seed(void)
{
    memset(&st, 0, sizeof st);
    st.seeded = 1;
    for (int i = 0; i < (int)(sizeof subgroups / sizeof subgroups[0]); i++) {
        st.sub[i].used = 1;
        parse(subgroups[i].guid, st.sub[i].guid);
        wset(st.sub[i].name, subgroups[i].name, 48);
    }
    for (int i = 0; i < NSETTINGS; i++) {
        setting_t *s = &st.set[i];
        s->used = 1;
        memcpy(s->sub, st.sub[settings[i].sub].guid, 16);
        parse(settings[i].guid, s->guid);
        wset(s->name, settings[i].name, 48);
        wset(s->units, settings[i].units, 16);
        s->attrs = settings[i].attrs; s->min = settings[i].min; s->max = settings[i].max; s->inc = 1;
        for (; s->npv < NPV && settings[i].pv[s->npv]; s->npv++) {
            wset(s->pvname[s->npv], settings[i].pv[s->npv], 24);
            s->pv[s->npv] = s->npv;
        }
    }
    seedSchemes();
}

static void load(void)
{
    char p[512]; path(p, sizeof p);
    FILE *f = fopen(p, "rb");
    if (!f || fread(&st, sizeof st, 1, f) != 1 || !st.seeded) { seed(); save(); }
    if (f) fclose(f);
}

/* ---- lookups ---- */
static int same(const unsigned char *a, const unsigned char *b) { return a && b && !memcmp(a, b, 16); }

static scheme_t *scheme(const unsigned char *g)
{
    for (int i = 0; i < NSCH; i++) if (st.sch[i].used && same(st.sch[i].guid, g)) return &st.sch[i];
    return NULL;
}

static subgroup_t *subgroup(const unsigned char *g)
{
    for (int i = 0; i < NSUB; i++) if (st.sub[i].used && same(st.sub[i].guid, g)) return &st.sub[i];
    return NULL;
}

static int setting(const unsigned char *sub, const unsigned char *g)
{
    for (int i = 0; i < NSET; i++) if (st.set[i].used && same(st.set[i].sub, sub) && same(st.set[i].guid, g)) return i;
    return -1;
}

static int flag(const char *name) { const char *v = getenv(name); return v && *v == '1'; }

/* Copies a UTF-16 string out: a NULL buffer only asks for the size, in bytes with the terminator. */
static unsigned copyOut(const wc *s, unsigned char *buf, unsigned *size)
{
    unsigned need = (unsigned)(wlen(s) + 1) * 2;
    if (!size) return ERROR_INVALID_PARAMETER;
    if (!buf) { *size = need; return 0; }
    if (*size < need) { *size = need; return ERROR_MORE_DATA; }
    memcpy(buf, s, need); *size = need;
    return 0;
}

static void copyIn(wc *dst, int n, const unsigned char *buf, unsigned size)
{
    int count = (int)(size / 2);
    if (count > n - 1) count = n - 1;
    memcpy(dst, buf, count * 2);
    dst[count] = 0;
    dst[wlen(dst)] = 0;
}

/* ---- schemes ---- */
unsigned PowerGetActiveScheme(void *root, unsigned char **active)
{
    load();
    *active = malloc(16);
    memcpy(*active, st.active, 16);
    return 0;
}

unsigned PowerSetActiveScheme(void *root, const unsigned char *g)
{
    load();
    if (!scheme(g)) return ERROR_FILE_NOT_FOUND;
    memcpy(st.active, g, 16); save();
    return 0;
}

unsigned PowerEnumerate(void *root, const unsigned char *schemeGuid, const unsigned char *sub, unsigned flags, unsigned index, unsigned char *buf, unsigned *size)
{
    unsigned n = 0;
    load();
    if (!size) return ERROR_INVALID_PARAMETER;
    if (!buf) { *size = 16; return 0; }
    if (*size < 16) return ERROR_MORE_DATA;
    if (flags == ACCESS_SCHEME) {
        for (int i = 0; i < NSCH; i++) if (st.sch[i].used && n++ == index) { memcpy(buf, st.sch[i].guid, 16); return 0; }
    } else if (flags == ACCESS_SUBGROUP) {
        if (!scheme(schemeGuid)) return ERROR_FILE_NOT_FOUND;
        for (int i = 0; i < NSUB; i++) if (st.sub[i].used && n++ == index) { memcpy(buf, st.sub[i].guid, 16); return 0; }
    } else if (flags == ACCESS_INDIVIDUAL_SETTING) {
        if (!scheme(schemeGuid)) return ERROR_FILE_NOT_FOUND;
        for (int i = 0; i < NSET; i++) if (st.set[i].used && same(st.set[i].sub, sub) && n++ == index) { memcpy(buf, st.set[i].guid, 16); return 0; }
    } else return ERROR_INVALID_PARAMETER;
    return ERROR_NO_MORE_ITEMS;
}

/* A new scheme with a fresh GUID and the source's name and values. */
unsigned PowerDuplicateScheme(void *root, const unsigned char *source, unsigned char **dest)
{
    scheme_t *src;
    load();
    if (!(src = scheme(source))) return ERROR_FILE_NOT_FOUND;
    for (int i = 0; i < NSCH; i++) {
        if (st.sch[i].used) continue;
        st.sch[i] = *src;
        FILE *r = fopen("/dev/urandom", "rb");
        if (!r || fread(st.sch[i].guid, 16, 1, r) != 1) for (int k = 0; k < 16; k++) st.sch[i].guid[k] = (unsigned char)rand();
        if (r) fclose(r);
        st.sch[i].guid[7] = (st.sch[i].guid[7] & 0x0F) | 0x40;
        st.sch[i].guid[8] = (st.sch[i].guid[8] & 0x3F) | 0x80;
        if (!*dest) *dest = malloc(16);
        memcpy(*dest, st.sch[i].guid, 16);
        save();
        return 0;
    }
    return ERROR_NOT_FOUND;
}

unsigned PowerDeleteScheme(void *root, const unsigned char *g)
{
    scheme_t *s;
    load();
    if (!(s = scheme(g))) return ERROR_FILE_NOT_FOUND;
    if (same(st.active, g)) return ERROR_ACCESS_DENIED;
    s->used = 0; save();
    return 0;
}

/* Custom schemes go, the default ones come back as shipped, Balanced active. */
unsigned PowerRestoreDefaultPowerSchemes(void)
{
    load(); seedSchemes(); save();
    return 0;
}

unsigned PowerRestoreIndividualDefaultPowerScheme(const unsigned char *g)
{
    load();
    for (int p = 0; p < 3; p++) {
        guid_t d; parse(schemes[p].guid, d);
        if (!same(d, g)) continue;
        scheme_t *s = scheme(g);
        for (int i = 0; !s && i < NSCH; i++) if (!st.sch[i].used) s = &st.sch[i];
        if (!s) return ERROR_NOT_FOUND;
        seedScheme(s, p); save();
        return 0;
    }
    return ERROR_FILE_NOT_FOUND;
}

/* ---- names and descriptions: of a scheme, a subgroup (setting NULL) or a setting ---- */
static wc *text(const unsigned char *schemeGuid, const unsigned char *sub, const unsigned char *set, int description)
{
    if (sub && set) { int i = setting(sub, set); return i < 0 ? NULL : description ? st.set[i].desc : st.set[i].name; }
    if (sub) { subgroup_t *s = subgroup(sub); return !s ? NULL : description ? s->desc : s->name; }
    scheme_t *s = scheme(schemeGuid);
    return !s ? NULL : description ? s->desc : s->name;
}

unsigned PowerReadFriendlyName(void *root, const unsigned char *s, const unsigned char *sub, const unsigned char *set, unsigned char *buf, unsigned *size)
{
    wc *t; load();
    if (!(t = text(s, sub, set, 0))) return ERROR_FILE_NOT_FOUND;
    return copyOut(t, buf, size);
}

unsigned PowerReadDescription(void *root, const unsigned char *s, const unsigned char *sub, const unsigned char *set, unsigned char *buf, unsigned *size)
{
    wc *t; load();
    if (!(t = text(s, sub, set, 1))) return ERROR_FILE_NOT_FOUND;
    return copyOut(t, buf, size);
}

unsigned PowerWriteFriendlyName(void *root, const unsigned char *s, const unsigned char *sub, const unsigned char *set, const unsigned char *buf, unsigned size)
{
    wc *t; load();
    if (!(t = text(s, sub, set, 0))) return ERROR_FILE_NOT_FOUND;
    copyIn(t, 48, buf, size); save();
    return 0;
}

unsigned PowerWriteDescription(void *root, const unsigned char *s, const unsigned char *sub, const unsigned char *set, const unsigned char *buf, unsigned size)
{
    wc *t; load();
    if (!(t = text(s, sub, set, 1))) return ERROR_FILE_NOT_FOUND;
    copyIn(t, 96, buf, size); save();
    return 0;
}

/* ---- values of a scheme: which = 0 AC, 1 DC ---- */
static unsigned readIndex(const unsigned char *s, const unsigned char *sub, const unsigned char *set, unsigned *out, int which, int def)
{
    scheme_t *sc; int i;
    load();
    if (!(sc = scheme(s))) return ERROR_FILE_NOT_FOUND;
    if ((i = setting(sub, set)) < 0) return ERROR_NOT_FOUND;
    *out = def ? sc->def[i][which] : sc->val[i][which];
    return 0;
}

static unsigned writeIndex(const unsigned char *s, const unsigned char *sub, const unsigned char *set, unsigned value, int which, int def)
{
    scheme_t *sc; int i;
    load();
    if (!(sc = scheme(s))) return ERROR_FILE_NOT_FOUND;
    if ((i = setting(sub, set)) < 0) return ERROR_NOT_FOUND;
    if (i == PASSWORD_ON_WAKE && flag("POWRPROF_UAC") && !flag("GARRIVEL_ELEVATED")) return ERROR_ACCESS_DENIED;
    if (def) sc->def[i][which] = value; else sc->val[i][which] = value;
    save();
    return 0;
}

unsigned PowerReadACValueIndex(void *r, const unsigned char *s, const unsigned char *sub, const unsigned char *set, unsigned *v) { return readIndex(s, sub, set, v, 0, 0); }
unsigned PowerReadDCValueIndex(void *r, const unsigned char *s, const unsigned char *sub, const unsigned char *set, unsigned *v) { return readIndex(s, sub, set, v, 1, 0); }
unsigned PowerReadACDefaultIndex(void *r, const unsigned char *s, const unsigned char *sub, const unsigned char *set, unsigned *v) { return readIndex(s, sub, set, v, 0, 1); }
unsigned PowerReadDCDefaultIndex(void *r, const unsigned char *s, const unsigned char *sub, const unsigned char *set, unsigned *v) { return readIndex(s, sub, set, v, 1, 1); }
unsigned PowerWriteACValueIndex(void *r, const unsigned char *s, const unsigned char *sub, const unsigned char *set, unsigned v) { return writeIndex(s, sub, set, v, 0, 0); }
unsigned PowerWriteDCValueIndex(void *r, const unsigned char *s, const unsigned char *sub, const unsigned char *set, unsigned v) { return writeIndex(s, sub, set, v, 1, 0); }
unsigned PowerWriteACDefaultIndex(void *r, const unsigned char *s, const unsigned char *sub, const unsigned char *set, unsigned v) { return writeIndex(s, sub, set, v, 0, 1); }
unsigned PowerWriteDCDefaultIndex(void *r, const unsigned char *s, const unsigned char *sub, const unsigned char *set, unsigned v) { return writeIndex(s, sub, set, v, 1, 1); }

/* The value as registry data (a DWORD). */
static unsigned readValue(const unsigned char *s, const unsigned char *sub, const unsigned char *set, unsigned *type, unsigned char *buf, unsigned *size, int which)
{
    unsigned v, e = readIndex(s, sub, set, &v, which, 0);
    if (e) return e;
    if (type) *type = REG_DWORD;
    if (!size) return ERROR_INVALID_PARAMETER;
    if (!buf) { *size = 4; return 0; }
    if (*size < 4) return ERROR_MORE_DATA;
    memcpy(buf, &v, 4); *size = 4;
    return 0;
}

unsigned PowerReadACValue(void *r, const unsigned char *s, const unsigned char *sub, const unsigned char *set, unsigned *type, unsigned char *buf, unsigned *size) { return readValue(s, sub, set, type, buf, size, 0); }
unsigned PowerReadDCValue(void *r, const unsigned char *s, const unsigned char *sub, const unsigned char *set, unsigned *type, unsigned char *buf, unsigned *size) { return readValue(s, sub, set, type, buf, size, 1); }

/* ---- definitions of the settings ---- */
#define SETTING(sub, set) int i; load(); if ((i = setting(sub, set)) < 0) return ERROR_FILE_NOT_FOUND; setting_t *d = &st.set[i]

unsigned PowerReadSettingAttributes(const unsigned char *sub, const unsigned char *set)
{
    int i; load();
    return (i = setting(sub, set)) < 0 ? 0 : st.set[i].attrs;
}

unsigned PowerWriteSettingAttributes(const unsigned char *sub, const unsigned char *set, unsigned attrs) { SETTING(sub, set); d->attrs = attrs; save(); return 0; }

/* Only a range setting has units. */
unsigned PowerReadValueUnitsSpecifier(void *r, const unsigned char *sub, const unsigned char *set, unsigned char *buf, unsigned *size)
{
    SETTING(sub, set);
    if (!d->units[0]) return ERROR_FILE_NOT_FOUND;
    return copyOut(d->units, buf, size);
}

unsigned PowerWriteValueUnitsSpecifier(void *r, const unsigned char *sub, const unsigned char *set, const unsigned char *buf, unsigned size) { SETTING(sub, set); copyIn(d->units, 16, buf, size); save(); return 0; }
unsigned PowerReadValueMin(void *r, const unsigned char *sub, const unsigned char *set, unsigned *v) { SETTING(sub, set); *v = d->min; return 0; }
unsigned PowerReadValueMax(void *r, const unsigned char *sub, const unsigned char *set, unsigned *v) { SETTING(sub, set); *v = d->max; return 0; }
unsigned PowerReadValueIncrement(void *r, const unsigned char *sub, const unsigned char *set, unsigned *v) { SETTING(sub, set); *v = d->inc; return 0; }
unsigned PowerWriteValueMin(void *r, const unsigned char *sub, const unsigned char *set, unsigned v) { SETTING(sub, set); d->min = v; save(); return 0; }
unsigned PowerWriteValueMax(void *r, const unsigned char *sub, const unsigned char *set, unsigned v) { SETTING(sub, set); d->max = v; save(); return 0; }
unsigned PowerWriteValueIncrement(void *r, const unsigned char *sub, const unsigned char *set, unsigned v) { SETTING(sub, set); d->inc = v; save(); return 0; }

unsigned PowerReadPossibleFriendlyName(void *r, const unsigned char *sub, const unsigned char *set, unsigned index, unsigned char *buf, unsigned *size)
{
    SETTING(sub, set);
    if (index >= d->npv) return ERROR_FILE_NOT_FOUND;
    return copyOut(d->pvname[index], buf, size);
}

unsigned PowerWritePossibleFriendlyName(void *r, const unsigned char *sub, const unsigned char *set, unsigned index, const unsigned char *buf, unsigned size)
{
    SETTING(sub, set);
    if (index >= NPV) return ERROR_INVALID_PARAMETER;
    if (index >= d->npv) d->npv = index + 1;
    copyIn(d->pvname[index], 24, buf, size); save();
    return 0;
}

unsigned PowerReadPossibleValue(void *r, const unsigned char *sub, const unsigned char *set, unsigned *type, unsigned index, unsigned char *buf, unsigned *size)
{
    SETTING(sub, set);
    if (index >= d->npv) return ERROR_FILE_NOT_FOUND;
    if (type) *type = REG_DWORD;
    if (!buf) { *size = 4; return 0; }
    if (*size < 4) return ERROR_MORE_DATA;
    memcpy(buf, &d->pv[index], 4); *size = 4;
    return 0;
}

unsigned PowerWritePossibleValue(void *r, const unsigned char *sub, const unsigned char *set, unsigned type, unsigned index, const unsigned char *buf, unsigned size)
{
    SETTING(sub, set);
    if (index >= NPV || size < 4) return ERROR_INVALID_PARAMETER;
    if (index >= d->npv) d->npv = index + 1;
    memcpy(&d->pv[index], buf, 4); save();
    return 0;
}

unsigned PowerCreatePossibleSetting(void *r, const unsigned char *sub, const unsigned char *set, unsigned index)
{
    SETTING(sub, set);
    if (index >= NPV) return ERROR_INVALID_PARAMETER;
    if (index >= d->npv) d->npv = index + 1;
    save();
    return 0;
}

/* A new setting (and its subgroup when new), value 0 in every scheme. */
unsigned PowerCreateSetting(void *r, const unsigned char *sub, const unsigned char *set)
{
    load();
    if (setting(sub, set) >= 0) return 0;
    if (!subgroup(sub))
        for (int k = 0; k < NSUB; k++) if (!st.sub[k].used) { memset(&st.sub[k], 0, sizeof st.sub[k]); st.sub[k].used = 1; memcpy(st.sub[k].guid, sub, 16); break; }
    for (int i = 0; i < NSET; i++) {
        if (st.set[i].used) continue;
        memset(&st.set[i], 0, sizeof st.set[i]);
        st.set[i].used = 1; st.set[i].inc = 1;
        memcpy(st.set[i].sub, sub, 16); memcpy(st.set[i].guid, set, 16);
        for (int k = 0; k < NSCH; k++) memset(st.sch[k].val[i], 0, sizeof st.sch[k].val[i]), memset(st.sch[k].def[i], 0, sizeof st.sch[k].def[i]);
        save();
        return 0;
    }
    return ERROR_NOT_FOUND;
}

/* A NULL setting removes the subgroup with its settings. */
unsigned PowerRemovePowerSetting(const unsigned char *sub, const unsigned char *set)
{
    load();
    if (set) { int i = setting(sub, set); if (i < 0) return ERROR_FILE_NOT_FOUND; st.set[i].used = 0; save(); return 0; }
    subgroup_t *s = subgroup(sub);
    if (!s) return ERROR_FILE_NOT_FOUND;
    s->used = 0;
    for (int i = 0; i < NSET; i++) if (same(st.set[i].sub, sub)) st.set[i].used = 0;
    save();
    return 0;
}

/* ---- capabilities (SYSTEM_POWER_CAPABILITIES of winnt.h): a laptop with a battery ---- */
typedef struct { unsigned granularity, capacity; } scale_t;
typedef struct {
    unsigned char PowerButtonPresent, SleepButtonPresent, LidPresent, SystemS1, SystemS2, SystemS3, SystemS4, SystemS5,
        HiberFilePresent, FullWake, VideoDimPresent, ApmPresent, UpsPresent, ThermalControl, ProcessorThrottle,
        ProcessorMinThrottle, ProcessorMaxThrottle, FastSystemS4, spare2[3], DiskSpinDown, spare3[8],
        SystemBatteriesPresent, BatteriesAreShortTerm;
    scale_t BatteryScale[3];
    int AcOnLineWake, SoftLidWake, RtcWake, MinDeviceWakeState, DefaultLowLatencyWake;
} caps_t;

int GetPwrCapabilities(caps_t *c)
{
    memset(c, 0, sizeof *c);
    c->PowerButtonPresent = c->SleepButtonPresent = c->LidPresent = 1;
    c->SystemS3 = c->SystemS4 = c->SystemS5 = c->HiberFilePresent = c->FullWake = c->VideoDimPresent = 1;
    c->ThermalControl = c->ProcessorThrottle = 1;
    c->ProcessorMaxThrottle = 100;
    c->DiskSpinDown = c->SystemBatteriesPresent = 1;
    return 1;
}

int IsPwrHibernateAllowed(void) { return 1; }
