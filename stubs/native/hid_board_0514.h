/* Simulation of the lighting board PID 0x514 (boot loader PID 0x8514) that 010
 * drives, included by hid.c after hid_board_0511.h.
 *
 * Application: the command set of hid_board_0511.h; 0x07 then 0x13 (or 0x07
 * with modifier 6) enters the boot loader.
 *
 * Boot loader: the one in hid.c (unlocked on entry), over a 32 KiB flash with
 * the validation mark at 0x7DFC, kept after every erase and write.
 * HID0514_FLASH_FAULT=1 flips a bit of every flash write; 0xF1, 0xF2 or 0xF4
 * makes every erase, write or validation fail (status 1), the flash unchanged. */

static int b514_bootloader_output(board *b, const unsigned char *r, unsigned len)
{
    elc_state *s = b->state;
    bootloader l = { s->keep.image, ELC_IMAGE, 0x7DFC, &s->flash_unlocked, "HID0514_FLASH_FAULT", s->reply };
    unsigned cmd = bootloader_output(&l, r, len);
    int leave = cmd == 0xF5 && bootloader_marked(&l);
    if (cmd == 0xF1 || cmd == 0xF2 || cmd == 0xF4 || leave) elc_save(b);
    if (leave) {
        s->busy_reads = 0; s->expect_data = 0;
        board_reenumerate(b, 0);
    }
    return cmd != 0;
}

static int b514_output(board *b, int iface, const unsigned char *buf, unsigned len)
{
    return b->in_bootloader ? b514_bootloader_output(b, buf, len) : elc_app_output(b, buf, len);
}

static const board_type board_0514 = {
    0x514, 0x8514, 1, sizeof(elc_state), elc_power_on, b514_output, elc_input
};
