/* Simulation of the lighting board PID 0x514 (boot loader PID 0x8514) that 010
 * drives, included by hid.c after hid_board_0511.h.
 *
 * Application: the command set of hid_board_0511.h; 0x07 then 0x13 (or 0x07
 * with modifier 6) enters the boot loader.
 *
 * Boot loader (61-byte reports through WriteFile/ReadFile: ID 2, length,
 * command, parameters; reply ID 0x82, command - 0x80, status, CRC) over a 32 KiB
 * flash with 512-byte pages, the application from 0x1200: 0xF7 flash keys (A5 F1
 * unlock, anything else locks; unlocked on entry), 0xF1 erase page, 0xF2 write
 * bytes (reply carries the CRC-16/0x8408 of what the flash now holds), 0xF4
 * write the validation mark (C2 3D at 0x7DFC), 0xF5 exit to the application
 * when marked. Statuses: 0 success, 1 fail, 0x81 flash protected.
 * HID0514_FLASH_FAULT=1 flips a bit of every flash write. */

static unsigned short b514_crc(const unsigned char *p, int n)
{
    unsigned short crc = 0;
    while (n-- > 0) {
        crc ^= *p++;
        for (int i = 0; i < 8; i++) crc = (crc & 1) ? (crc >> 1) ^ 0x8408 : crc >> 1;
    }
    return crc;
}

static int b514_bootloader_output(board *b, const unsigned char *r, unsigned len)
{
    elc_state *s = b->state;
    if (len < 61 || r[0] != 0x02) return 0;
    unsigned cmd = r[2], addr = r[3] | r[4] << 8;
    unsigned char status = 0, *flash = s->keep.image;
    unsigned short crc = 0;
    memset(s->reply, 0, sizeof s->reply);
    switch (cmd) {
    case 0xF7: s->flash_unlocked = r[3] == 0xA5 && r[4] == 0xF1; break;
    case 0xF1:
        if (!s->flash_unlocked) { status = 0x81; break; }
        if (addr < 0x1200 || addr >= ELC_IMAGE) { status = 1; break; }
        memset(flash + addr / 512 * 512, 0xFF, 512);
        break;
    case 0xF2: {
        int n = r[1] - 3;
        if (!s->flash_unlocked) { status = 0x81; break; }
        if (n < 0 || n > 56 || addr < 0x1200 || addr + n > ELC_IMAGE) { status = 1; break; }
        for (int i = 0; i < n; i++) {
            unsigned char v = r[5 + i];
            if (env_int("HID0514_FLASH_FAULT", 0) == 1) v ^= 0x01;
            flash[addr + i] &= v;              /* flash bits only clear; erase sets them */
        }
        crc = b514_crc(flash + addr, n);
        break;
    }
    case 0xF4:
        if (!s->flash_unlocked) { status = 0x81; break; }
        flash[0x7DFC] &= r[3];
        flash[0x7DFD] &= r[4];
        elc_save(b);
        break;
    case 0xF5:
        if (flash[0x7DFC] == 0xC2 && flash[0x7DFD] == 0x3D) {
            elc_save(b);
            s->busy_reads = 0; s->expect_data = 0;
            board_reenumerate(b, 0);
        }
        return 1;                              /* no reply to exit */
    default:
        status = 1;
    }
    s->reply[0] = 0x82;
    s->reply[1] = 4;
    s->reply[2] = (unsigned char)(cmd - 0x80);
    s->reply[3] = status;
    s->reply[4] = (unsigned char)crc;
    s->reply[5] = (unsigned char)(crc >> 8);
    return 1;
}

static int b514_output(board *b, int iface, const unsigned char *buf, unsigned len)
{
    return b->in_bootloader ? b514_bootloader_output(b, buf, len) : elc_app_output(b, buf, len);
}

static const board_type board_0514 = {
    0x514, 0x8514, 1, sizeof(elc_state), elc_power_on, b514_output, elc_input
};
