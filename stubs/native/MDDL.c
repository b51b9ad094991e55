/* Stand-in for MDDL.dll, the hotkey driver's library that 001 (MadDogHelper) asks for the
 * illuminated keyboard and stealth-mode status. The status is the driver's state, kept in the
 * file "mddl" under $GARRIVEL_STUB_DIR (default /tmp/garrivel-stubs) as two numbers,
 * "<keyboard> <stealth>"; with no file the keyboard is present and stealth mode is off.
 * Returns 0 on success, as the driver does. */
#include <stdio.h>
#include <stdlib.h>

int MDDL_GetAlienKBSMStatus(unsigned char *byKB, unsigned char *bySM)
{
    const char *d = getenv("GARRIVEL_STUB_DIR");
    char p[512];
    unsigned int kb = 1, sm = 0;
    FILE *f;
    if (!d || !*d) d = "/tmp/garrivel-stubs";
    snprintf(p, sizeof p, "%s/mddl", d);
    f = fopen(p, "r");
    if (f) { if (fscanf(f, "%u %u", &kb, &sm) != 2) { kb = 1; sm = 0; } fclose(f); }
    *byKB = (unsigned char)kb;
    *bySM = (unsigned char)sm;
    return 0;
}
