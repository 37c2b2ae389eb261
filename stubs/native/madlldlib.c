/* Stand-in for madlldlib.dll's CbMpegAudioDecoder, handing the decoding on to libmpg123: 16-bit
   PCM, with a 44-byte WAV header in front when WavPad is not 0. Returns 0 on success. */
#include <mpg123.h>
#include <stdint.h>
#include <stdio.h>
#include <string.h>

static void put32(unsigned char *p, uint32_t v) { p[0] = v; p[1] = v >> 8; p[2] = v >> 16; p[3] = v >> 24; }
static void put16(unsigned char *p, uint16_t v) { p[0] = v; p[1] = v >> 8; }

static void wav_header(unsigned char *h, long channels, long rate, uint32_t size)
{
    memcpy(h, "RIFF", 4); put32(h + 4, 36 + size); memcpy(h + 8, "WAVEfmt ", 8);
    put32(h + 16, 16); put16(h + 20, 1); put16(h + 22, channels); put32(h + 24, rate);
    put32(h + 28, rate * channels * 2); put16(h + 32, channels * 2); put16(h + 34, 16);
    memcpy(h + 36, "data", 4); put32(h + 40, size);
}

int CbMpegAudioDecoder(const char *inFN, const char *outFN, int WavPad, const char *StatMsg, void *func)
{
    const long *rates;
    size_t nrates, i, done;
    long rate;
    int channels, encoding, err, result = 1;
    uint32_t size = 0;
    unsigned char buffer[16384], header[44];
    FILE *out;
    mpg123_handle *mh;

    mpg123_init();
    mh = mpg123_new(NULL, &err);
    if (mh == NULL)
        return 1;
    mpg123_format_none(mh);
    mpg123_rates(&rates, &nrates);
    for (i = 0; i < nrates; i++)
        mpg123_format(mh, rates[i], MPG123_MONO | MPG123_STEREO, MPG123_ENC_SIGNED_16);
    if (mpg123_open(mh, inFN) != MPG123_OK || mpg123_getformat(mh, &rate, &channels, &encoding) != MPG123_OK) {
        mpg123_delete(mh);
        return 2;
    }
    out = fopen(outFN, "wb");
    if (out == NULL) {
        mpg123_delete(mh);
        return 3;
    }
    if (WavPad)
        fwrite(header, 1, 44, out);
    while ((err = mpg123_read(mh, buffer, sizeof buffer, &done)) == MPG123_OK || err == MPG123_NEW_FORMAT) {
        fwrite(buffer, 1, done, out);
        size += done;
    }
    if (err == MPG123_DONE) {
        fwrite(buffer, 1, done, out);
        size += done;
        result = 0;
    }
    if (WavPad && result == 0) {
        wav_header(header, channels, rate, size);
        fseek(out, 0, SEEK_SET);
        fwrite(header, 1, 44, out);
    }
    if (fclose(out) != 0)
        result = 4;
    mpg123_close(mh);
    mpg123_delete(mh);
    return result;
}
