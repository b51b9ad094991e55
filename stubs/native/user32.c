/* Stand-in for the user32.dll calls of 016 (ZenroRo domain): the time of the last user input
 * (GetLastInputInfo) and power-setting notifications (Register/UnregisterPowerSettingNotification).
 * Settings of the stand-in (environment): USER32_IDLE_SECONDS, how long ago the user last
 * touched keyboard or mouse (default 0: just now). A notification registration is kept until
 * it is unregistered; the handle stands for it. */
#include <stdlib.h>
#include <string.h>
#include <time.h>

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
