/*
 * Stand-in for \object\cut_phone_number_dll.dll, the phone-number helper of MiriVio's
 * KernelAddressPhone. CutExtension_Plus splits a number from its extension (after "ext", "x",
 * "#" or the CJK extension words); CutPhoneNumber_Plus writes a number in international form for
 * the country of MiriVio's CALLPHONE_COUNTRYID (calling codes per ITU-T E.164). The DLL's
 * decorated names (_CutExtension_Plus@12, _CutPhoneNumber_Plus@16) are mapped onto these in
 * MiriVio.dll.config. Output buffers hold 0x400 UTF-16 units.
 */
#include <stdint.h>

#define CAP 0x3FF

static const int g_callingCode[] = {
    0, 886, 1, 86, 852, 1, 44, 91, 65, 60, 62, 81, 82, 61, 49, 33, 39, 34, 351, 31, 55,
    43, 32, 41, 47, 36, 48, 46, 45, 358, 90, 7, 30, 52, 420, 421, 64, 63, 66, 84, 359,
    357, 386, 40, 385, 353, 423, 352, 375, 380, 372, 7, 371, 370, 971, 966};

static int is_digit(uint16_t c) { return c >= '0' && c <= '9'; }

static int lower(uint16_t c) { return c >= 'A' && c <= 'Z' ? c + 32 : c; }

/* Length of the extension marker starting at s[i], or 0. */
static int marker(const uint16_t *s, int i)
{
    if (s[i] == '#' || s[i] == 0x8F49 /* 轉 */) {
        return 1;
    }
    if (s[i] == 0x5206 && (s[i + 1] == 0x6A5F || s[i + 1] == 0x673A)) { /* 分機 分机 */
        return 2;
    }
    if (lower(s[i]) == 'e' && lower(s[i + 1]) == 'x' && lower(s[i + 2]) == 't') {
        return s[i + 3] == '.' ? 4 : 3;
    }
    if (lower(s[i]) == 'x' && i > 0 && (s[i - 1] == ' ' || is_digit(s[i - 1]))) {
        return 1;
    }
    return 0;
}

void CutExtension_Plus(const uint16_t *strSrc, uint16_t *strOut, uint16_t *strExt)
{
    int i = 0, n = 0, e = 0, m = 0;
    while (strSrc && strSrc[i] && !(m = marker(strSrc, i))) {
        i++;
    }
    for (n = 0; n < i && n < CAP; n++) {
        strOut[n] = strSrc[n];
    }
    while (n > 0 && (strOut[n - 1] == ' ' || strOut[n - 1] == ',')) {
        n--;
    }
    strOut[n] = 0;
    if (m) {
        for (i += m; strSrc[i] && e < CAP; i++) {
            if (is_digit(strSrc[i])) {
                strExt[e++] = strSrc[i];
            }
        }
    }
    strExt[e] = 0;
}

void CutPhoneNumber_Plus(const uint16_t *strInput, uint16_t *strOut, uint8_t byCountry, int bCountryCode)
{
    char digits[CAP + 1];
    int n = 0, o = 0, i = 0, plus = 0;
    for (; strInput && strInput[i] && n < CAP; i++) {
        if (strInput[i] == '+' && n == 0) {
            plus = 1;
        } else if (is_digit(strInput[i])) {
            digits[n++] = (char)strInput[i];
        }
    }
    digits[n] = 0;
    i = 0;
    if (!plus && n > 2 && digits[0] == '0' && digits[1] == '0') {
        plus = 1;
        i = 2;
    }
    if (plus || bCountryCode) {
        strOut[o++] = '+';
    }
    if (!plus && bCountryCode && byCountry < sizeof g_callingCode / sizeof g_callingCode[0]) {
        char cc[8];
        int c = g_callingCode[byCountry], k = 0;
        do {
            cc[k++] = (char)('0' + c % 10);
            c /= 10;
        } while (c);
        while (k) {
            strOut[o++] = cc[--k];
        }
        while (digits[i] == '0' && byCountry != 16) { /* trunk prefix; Italy keeps its 0 */
            i++;
        }
    }
    for (; digits[i] && o < CAP; i++) {
        strOut[o++] = digits[i];
    }
    strOut[o] = 0;
}
