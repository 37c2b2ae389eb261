/* Stand-in for winmm.dll's PlaySound (a sound device): plays nothing, writes one line to standard
   error saying what it was asked, and returns 1. */
#include <stdint.h>
#include <stdio.h>
#include <string.h>

int PlaySound(const unsigned char *data, void *hmod, int flags)
{
    uint16_t channels;
    uint32_t rate, size;
    if (data == NULL) {
        fprintf(stderr, "PlaySound: flags 0x%x, purge\n", flags);
        return 1;
    }
    memcpy(&channels, data + 22, 2);
    memcpy(&rate, data + 24, 4);
    memcpy(&size, data + 40, 4);
    fprintf(stderr, "PlaySound: flags 0x%x, %u channels, %u Hz, %u data bytes\n", flags, channels, rate, size);
    return 1;
}
