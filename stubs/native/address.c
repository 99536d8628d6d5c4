/*
 * Stand-in for the address helper DLL of MiriVio's KernelAddressPhone (the "\object\..._address.dll"
 * of MiriVio.cs, mapped onto this library in MiriVio.dll.config). AddressFormatID picks MiriVio's
 * ADDR_FMT from the ISO country code; FullAddress and GoogleMapAddress join the address parts in
 * that format's order. Strings are UTF-16; output buffers hold 0x400 units.
 */
#include <stdint.h>

#define CAP 0x3FF

enum { AF_NONE, AF_TAIWAN, AF_USA, AF_EUROPE, AF_JAPAN, AF_KOREA, AF_SINGAPORE, AF_INDIA, AF_CANADA, AF_RUSSIA, AF_HUNGARY };

static const char *g_asia = "tw cn hk mo";
static const char *g_europe = "ad al at ba be bg by ch cy cz de dk ee es fi fo fr gr hr ie im is it li lt lu lv mc md me mk mt nl no pl pt ro rs se si sk ua uk va";

static int in_list(const char *list, const uint16_t *cc)
{
    for (; *list; list += list[2] ? 3 : 2) {
        if (list[0] == (cc[0] | 32) && list[1] == (cc[1] | 32)) {
            return 1;
        }
    }
    return 0;
}

int AddressFormatID(const uint16_t *wStreet, const uint16_t *wCity, const uint16_t *wProvince, const uint16_t *wPostalCode,
                    uint16_t *wCountry, int FormatID, const uint16_t *szcountryCode, int BCRLang, uint16_t SysLang)
{
    const uint16_t *cc = szcountryCode;
    if (!cc || !cc[0] || !cc[1] || cc[2]) {
        return FormatID > AF_NONE ? FormatID : AF_USA;
    }
    static const struct { char code[3]; int fmt; } single[] = {
        {"us", AF_USA}, {"jp", AF_JAPAN}, {"kr", AF_KOREA}, {"sg", AF_SINGAPORE}, {"in", AF_INDIA},
        {"ca", AF_CANADA}, {"ru", AF_RUSSIA}, {"hu", AF_HUNGARY}};
    for (unsigned i = 0; i < sizeof single / sizeof single[0]; i++) {
        if (single[i].code[0] == (cc[0] | 32) && single[i].code[1] == (cc[1] | 32)) {
            return single[i].fmt;
        }
    }
    if (in_list(g_asia, cc)) {
        return AF_TAIWAN;
    }
    return in_list(g_europe, cc) ? AF_EUROPE : AF_USA;
}

/* Appends s after sep (sep only when both the output and s are non-empty). */
static void put(uint16_t *out, int *n, const char *sep, const uint16_t *s)
{
    if (!s || !s[0]) {
        return;
    }
    for (; *n > 0 && *sep && *n < CAP; sep++) {
        out[(*n)++] = (uint16_t)*sep;
    }
    for (; *s && *n < CAP; s++) {
        out[(*n)++] = *s;
    }
    out[*n] = 0;
}

int FullAddress(const uint16_t *wStreet, const uint16_t *wCity, const uint16_t *wProvince, const uint16_t *wPostalCode,
                const uint16_t *wCountry, int FormatID, uint16_t *strAddress)
{
    int n = 0;
    strAddress[0] = 0;
    switch (FormatID) {
    case AF_TAIWAN:
    case AF_JAPAN:
    case AF_KOREA: /* largest part first */
        put(strAddress, &n, " ", wCountry);
        put(strAddress, &n, " ", wPostalCode);
        put(strAddress, &n, " ", wProvince);
        put(strAddress, &n, " ", wCity);
        put(strAddress, &n, " ", wStreet);
        break;
    case AF_EUROPE:
    case AF_RUSSIA:
    case AF_HUNGARY: /* postal code before the city */
        put(strAddress, &n, ", ", wStreet);
        put(strAddress, &n, ", ", wPostalCode);
        put(strAddress, &n, n > 0 && wPostalCode && wPostalCode[0] ? " " : ", ", wCity);
        put(strAddress, &n, ", ", wProvince);
        put(strAddress, &n, ", ", wCountry);
        break;
    default: /* street, city, state zip, country */
        put(strAddress, &n, ", ", wStreet);
        put(strAddress, &n, ", ", wCity);
        put(strAddress, &n, ", ", wProvince);
        put(strAddress, &n, wProvince && wProvince[0] ? " " : ", ", wPostalCode);
        put(strAddress, &n, ", ", wCountry);
        break;
    }
    return n;
}

int GoogleMapAddress(const uint16_t *wStreet, const uint16_t *wCity, const uint16_t *wProvince, const uint16_t *wPostalCode,
                     const uint16_t *wCountry, uint16_t *strAddress)
{
    return FullAddress(wStreet, wCity, wProvince, wPostalCode, wCountry, AF_USA, strAddress);
}
