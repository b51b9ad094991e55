/* Stand-in for user32.dll: the windows of the hotkey driver and the messages posted to them.
 * USER32_WINDOWS lists the top-level windows that exist, as "class|title" entries separated by
 * ';' (e.g. "HCONTROLUSER|HCONTROLUSER;LMWindow|LaunchManager"); none by default. FindWindow
 * returns the entry's handle (its place in the list, from 1), matching a NULL class or title as
 * any. PostMessage appends "<title> <msg> <wParam> <lParam>" to the file "user32-messages" under
 * $GARRIVEL_STUB_DIR (default /tmp/garrivel-stubs), the window's message queue, and fails for a
 * handle that is no window.
 * For 016 (ZenroRo domain): the time of the last user input (GetLastInputInfo), set by
 * USER32_IDLE_SECONDS, how long ago the user last touched keyboard or mouse (default 0: just
 * now); and power-setting notifications (Register/UnregisterPowerSettingNotification), each
 * registration kept until it is unregistered, the handle standing for it. */
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <sys/stat.h>
#include <time.h>

static int window_at(int index, char *cls, char *title, size_t n)
{
    const char *w = getenv("USER32_WINDOWS");
    int i = 1;
    if (!w) return 0;
    while (*w) {
        const char *end = strchr(w, ';'), *bar;
        size_t len = end ? (size_t)(end - w) : strlen(w);
        bar = memchr(w, '|', len);
        if (i == index && bar) {
            snprintf(cls, n, "%.*s", (int)(bar - w), w);
            snprintf(title, n, "%.*s", (int)(len - (bar - w) - 1), bar + 1);
            return 1;
        }
        if (!end) break;
        w = end + 1;
        i++;
    }
    return 0;
}

void *FindWindow(const char *lpClassName, const char *lpWindowName)
{
    char cls[256], title[256];
    long i;
    for (i = 1; window_at((int)i, cls, title, sizeof cls); i++)
        if ((!lpClassName || !strcmp(lpClassName, cls)) && (!lpWindowName || !strcmp(lpWindowName, title)))
            return (void *)i;
    return NULL;
}

int PostMessage(void *hWnd, unsigned int msg, int wParam, int lParam)
{
    char cls[256], title[256], p[512];
    const char *d = getenv("GARRIVEL_STUB_DIR");
    FILE *f;
    if (!window_at((int)(long)hWnd, cls, title, sizeof cls)) return 0;
    if (!d || !*d) d = "/tmp/garrivel-stubs";
    mkdir(d, 0777);
    snprintf(p, sizeof p, "%s/user32-messages", d);
    if (!(f = fopen(p, "a"))) return 0;
    fprintf(f, "%s %u %d %d\n", title, msg, wParam, lParam);
    fclose(f);
    return 1;
}

typedef struct { unsigned size; unsigned time; } lastinputinfo_t;

/* Milliseconds since boot, the clock GetTickCount (Environment.TickCount) counts. */
static unsigned ticks(void)
{
    struct timespec t;
    clock_gettime(CLOCK_MONOTONIC, &t);
    return (unsigned)(t.tv_sec * 1000 + t.tv_nsec / 1000000);
}

int GetLastInputInfo(lastinputinfo_t *info)
{
    const char *idle = getenv("USER32_IDLE_SECONDS");
    if (!info || info->size != sizeof *info) return 0;
    info->time = ticks() - (idle ? (unsigned)atoi(idle) * 1000u : 0u);
    return 1;
}

#define NREG 64
static struct { int used; void *recipient; unsigned char setting[16]; int flags; } registrations[NREG];

void *RegisterPowerSettingNotification(void *recipient, const unsigned char *setting, int flags)
{
    for (int i = 0; i < NREG; i++) {
        if (registrations[i].used) continue;
        registrations[i].used = 1;
        registrations[i].recipient = recipient;
        memcpy(registrations[i].setting, setting, 16);
        registrations[i].flags = flags;
        return (void *)(long)(i + 1);
    }
    return NULL;
}

int UnregisterPowerSettingNotification(void *handle)
{
    long i = (long)handle - 1;
    if (i < 0 || i >= NREG || !registrations[i].used) return 0;
    registrations[i].used = 0;
    return 1;
}
