/* Simulation of the lighting peripheral PID 0x516 that 014 drives, included by
 * hid.c. Two HID interfaces, both usage page 0x08 usage 0x52: interface 0 the
 * LED interface (9-byte output reports), interface 1 the storage interface
 * (9-byte feature reports).
 *
 * An output report (ID 2) sets two colours: bytes 1..3 and 5..7 are the red,
 * green and blue nibbles, bytes 4 and 8 the brightness. A feature report (ID 3)
 * is a stored visualization. hid-0516.lights shows the last colours set and
 * the stored visualization, each report in hex; the stored one is kept across
 * runs (file hid-0516). */

typedef struct {
    struct { unsigned char stored[9]; } keep;
    unsigned char colours[9];
} b516_state;

static void b516_write_lights(board *b)
{
    b516_state *s = b->state;
    char path[512]; stub_path(path, sizeof path, "hid-0516.lights");
    FILE *f = fopen(path, "w");
    if (!f) return;
    fputs("colours ", f);
    for (int i = 0; i < 9; i++) fprintf(f, "%02X", s->colours[i]);
    fputs("\nstored ", f);
    for (int i = 0; i < 9; i++) fprintf(f, "%02X", s->keep.stored[i]);
    fputc('\n', f);
    fclose(f);
}

static void b516_power_on(board *b)
{
    b516_state *s = b->state;
    stub_load("hid-0516", &s->keep, sizeof s->keep);
}

static int b516_output(board *b, int iface, const unsigned char *buf, unsigned len)
{
    b516_state *s = b->state;
    if (iface != 0 || len < 9 || buf[0] != 0x02) return 0;
    memcpy(s->colours, buf, 9);
    b516_write_lights(b);
    return 1;
}

static int b516_feature(board *b, int iface, const unsigned char *buf, unsigned len)
{
    b516_state *s = b->state;
    if (iface != 1 || len < 9 || buf[0] != 0x03) return 0;
    memcpy(s->keep.stored, buf, 9);
    stub_save("hid-0516", &s->keep, sizeof s->keep);
    b516_write_lights(b);
    return 1;
}

static int b516_input(board *b, int iface, unsigned char *buf, unsigned len)
{
    return 0;
}

/* Usage, usage page, input, output and feature report lengths. */
static void b516_caps(board *b, int iface, short caps[5])
{
    caps[0] = 0x52; caps[1] = 0x08;
    caps[3] = iface == 0 ? 9 : 0;
    caps[4] = iface == 1 ? 9 : 0;
}

static const board_type board_0516 = {
    0x516, 0, 2, sizeof(b516_state), b516_power_on, b516_output, b516_input, b516_feature, b516_caps
};
