/* Stand-in for kernel32.dll: GetVersionEx, which GarriVelTools' SystemInfo asks for the Windows
 * version. It answers as Windows NT of the version in KERNEL32_WINVER ("major.minor[.build]",
 * default 6.1.7601, Windows 7), so the programs' start-up check sees a Windows they support. */
#include <stdio.h>
#include <stdlib.h>
#include <string.h>

typedef struct {
    unsigned int dwOSVersionInfoSize, dwMajorVersion, dwMinorVersion, dwBuildNumber, dwPlatformId;
    char szCSDVersion[128];
} OSVERSIONINFOA;

int GetVersionEx(OSVERSIONINFOA *info)
{
    const char *v = getenv("KERNEL32_WINVER");
    unsigned int major = 6, minor = 1, build = 7601;
    if (!info || info->dwOSVersionInfoSize < sizeof *info) return 0;
    if (v && *v) { build = 0; sscanf(v, "%u.%u.%u", &major, &minor, &build); }
    info->dwMajorVersion = major;
    info->dwMinorVersion = minor;
    info->dwBuildNumber = build;
    info->dwPlatformId = 2; /* VER_PLATFORM_WIN32_NT */
    memset(info->szCSDVersion, 0, sizeof info->szCSDVersion);
    return 1;
}
