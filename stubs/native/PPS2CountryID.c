/*
 * Stand-in for PPS2CountryID.dll, which MiriVio's XGlobalStorage asks for the ISO country code of a
 * country name written in any language, from the table file langcode.txt (not part of the
 * repository). IDF reports whether the table file can be read; GCID answers a text that already
 * is a two-letter code with that code in lower case (1 = found) and finds nothing else.
 */
#include <stdint.h>
#include <stdio.h>

int IDF(const uint16_t *fileName)
{
    char path[4096];
    int n = 0;
    for (; fileName && fileName[n] && n < 4095; n++) {
        path[n] = fileName[n] < 0x80 ? (char)fileName[n] : '?';
    }
    path[n] = 0;
    FILE *f = fopen(path, "rb");
    if (!f) {
        return 0;
    }
    fclose(f);
    return 1;
}

static int is_letter(uint16_t c) { return (c | 32) >= 'a' && (c | 32) <= 'z'; }

int GCID(const uint16_t *findStr, uint16_t *retCountryID, int retBufSize)
{
    if (!findStr || !is_letter(findStr[0]) || !is_letter(findStr[1]) || findStr[2] || retBufSize < 3) {
        return 0;
    }
    retCountryID[0] = findStr[0] | 32;
    retCountryID[1] = findStr[1] | 32;
    retCountryID[2] = 0;
    return 1;
}
