/*
 * Stand-in for \Object\WCardSDK.dll, the card recognition engine that MiriVio's WSKernel calls.
 * The engine itself is not rebuilt. Its serial-number check is a licence check and stays in
 * force: WCard_SetSerialNumber refuses every serial it is given, so the recognition entry points
 * (auto, manual and single-clip recognition, the text parser) answer "not serialised" and find no
 * field. The other entry points answer plainly from their input: the image file that was set, the
 * user-defined fields that were inserted, the recognition languages listed into the caller's array.
 * Codes are those of MiriVio's result enums (globaltype.cs).
 */
#include <stdint.h>
#include <stdio.h>

#define WSB_CS_SERIAL_NOT_SEILALIZE (-4)
#define WSB_FIR_FILE_NOT_EXIST (-1)
#define WSB_FIR_FILE_FORMAT_ERROR (-3)
#define WSB_SN_INVALIDATE_INPUT (-3)

static char g_image[4096];
static int g_userDefCount;
static uint16_t g_chineseOutput;

/* UTF-16 path to UTF-8 for fopen. */
static void to_utf8(const uint16_t *s, char *out, size_t cap)
{
    size_t n = 0;
    for (; s && *s && n + 4 < cap; s++) {
        uint32_t c = *s;
        if (c >= 0xD800 && c < 0xDC00 && s[1] >= 0xDC00 && s[1] < 0xE000) {
            c = 0x10000 + ((c - 0xD800) << 10) + (*++s - 0xDC00);
        }
        if (c < 0x80) {
            out[n++] = (char)c;
        } else if (c < 0x800) {
            out[n++] = (char)(0xC0 | (c >> 6));
            out[n++] = (char)(0x80 | (c & 0x3F));
        } else if (c < 0x10000) {
            out[n++] = (char)(0xE0 | (c >> 12));
            out[n++] = (char)(0x80 | ((c >> 6) & 0x3F));
            out[n++] = (char)(0x80 | (c & 0x3F));
        } else {
            out[n++] = (char)(0xF0 | (c >> 18));
            out[n++] = (char)(0x80 | ((c >> 12) & 0x3F));
            out[n++] = (char)(0x80 | ((c >> 6) & 0x3F));
            out[n++] = (char)(0x80 | (c & 0x3F));
        }
    }
    out[n] = 0;
}

int WCard_Open(void) { return 0; }

int WCard_SetSerialNumber(const char *szSerialNumber) { return WSB_SN_INVALIDATE_INPUT; }

/* Accepts an existing JPEG, PNG, BMP or TIFF file. */
int WCard_SetCardImageFileW(const uint16_t *szImageFile)
{
    unsigned char h[4] = {0};
    char path[4096];
    to_utf8(szImageFile, path, sizeof path);
    FILE *f = fopen(path, "rb");
    g_image[0] = 0;
    if (!f) {
        return WSB_FIR_FILE_NOT_EXIST;
    }
    size_t n = fread(h, 1, 4, f);
    fclose(f);
    int ok = n >= 2 && ((h[0] == 0xFF && h[1] == 0xD8) || (h[0] == 0x89 && h[1] == 'P') ||
                        (h[0] == 'B' && h[1] == 'M') || (h[0] == 'I' && h[1] == 'I') || (h[0] == 'M' && h[1] == 'M'));
    if (!ok) {
        return WSB_FIR_FILE_FORMAT_ERROR;
    }
    snprintf(g_image, sizeof g_image, "%s", path);
    return 0;
}

int WCard_AutoRecog(int *nField, void *hUserDef, uint16_t wCharSetSetting, uint16_t *wCharSetGetting, uint64_t *dwAngleGetting)
{
    *nField = 0;
    return WSB_CS_SERIAL_NOT_SEILALIZE;
}

int WCard_ManualRecog(int *nField, void *hUserDef, int bForceAngle, uint16_t dwForceAngleDegree, uint16_t wCharSet)
{
    *nField = 0;
    return WSB_CS_SERIAL_NOT_SEILALIZE;
}

int WCard_SingleClipRecogEX(void *hBmp, uint16_t wFieldType, void *hUserDef, int bForceAngle, uint32_t dwForceAngleDegree, uint16_t wCharSet)
{
    return WSB_CS_SERIAL_NOT_SEILALIZE;
}

int WCard_StartParser(const uint16_t *strContactInfo) { return WSB_CS_SERIAL_NOT_SEILALIZE; }

/* No recognition ran, so there is no field, character or clip to report. */
int WCard_GetFieldNum(int *nField)
{
    *nField = 0;
    return 0;
}

int WCard_GetFieldTypeByIdx(uint16_t nFieldSeq, int16_t *pwType) { return -1; }

int WCard_GetFieldRectByIdx(uint16_t nFieldSeq, int *l, int *t, int *r, int *b) { return -1; }

int WCard_GetCharNumByFieldIdx(uint16_t nFieldSeq) { return 0; }

int WCard_GetCharRectByFieldIdx(uint16_t nFieldSeq, uint16_t nCharSeq, int *l, int *t, int *r, int *b) { return -1; }

int WCard_GetCharByFieldIdx(uint16_t nFieldSeq, uint16_t nCharSeq, uint16_t *strChar, int nLength, int *nLengthReq)
{
    *nLengthReq = 0;
    return -1;
}

int WCard_GetLastClipCount(void) { return 0; }

int WCard_GetLastClipByIdx(int16_t nIdx, uint16_t *szChar, int *l, int *t, int *r, int *b) { return 0; }

int WCard_GetLastClip(uint16_t *strChar, int *rnLength, int *l, int *t, int *r, int *b)
{
    *rnLength = 0;
    return -1;
}

/* Writes the image that was set, when it is a JPEG, to the given file. */
int WCard_GetJPGImageFile(const uint16_t *pszFileName, uint16_t wQuality)
{
    char path[4096], buf[8192];
    size_t n;
    FILE *in = g_image[0] ? fopen(g_image, "rb") : NULL;
    if (!in) {
        return -1;
    }
    if (fread(buf, 1, 2, in) != 2 || (unsigned char)buf[0] != 0xFF || (unsigned char)buf[1] != 0xD8) {
        fclose(in);
        return -1;
    }
    to_utf8(pszFileName, path, sizeof path);
    FILE *out = fopen(path, "wb");
    if (!out) {
        fclose(in);
        return -1;
    }
    fwrite(buf, 1, 2, out);
    while ((n = fread(buf, 1, sizeof buf, in)) > 0) {
        fwrite(buf, 1, n, out);
    }
    fclose(in);
    fclose(out);
    return 0;
}

int WCard_ResetUserDef(void)
{
    g_userDefCount = 0;
    return 0;
}

int WCard_InsertUserDef(const uint16_t *strName, const uint16_t *strKey, uint16_t wCharset, uint32_t dwUserDefID, uint8_t byCharsetType)
{
    g_userDefCount++;
    return 0;
}

int WCard_AllocUserDefMem(void **pHMem)
{
    *pHMem = g_userDefCount > 0 ? (void *)&g_userDefCount : NULL;
    return 0;
}

int WCard_FreeUserDefMem(void) { return 0; }

/* The recognition languages of MiriVio's WRECOG_CharSet table, those that the kernel maps to a
 * recognition language (WSCard.GetKernelLangIDbyRecogID); the two Chinese scripts are output
 * settings, not languages. */
static const uint16_t g_charSets[] = {
    0x0004, 0x0404, 0x0804, 0x0C04, 0x0009, 0x0411, 0x0412, 0x000C, 0x0007, 0x0010, 0x000A, 0x080A, 0x0016, 0x0416,
    0x0013, 0x0006, 0x0014, 0x001D, 0x000B, 0x0419, 0x0015, 0x000E, 0x001F, 0x0408, 0x0405, 0x041B, 0x0401,
};

/* Fills the caller's array with the languages and sets their number; -11 when the array is short. */
int WCard_GetAllCharSet(uint16_t *pwCharSetID, int nLength, uint16_t *pwCharSetNumber)
{
    int n = (int)(sizeof g_charSets / sizeof g_charSets[0]);
    *pwCharSetNumber = (uint16_t)n;
    if (nLength < n) {
        return -11;
    }
    for (int i = 0; i < n; i++) {
        pwCharSetID[i] = g_charSets[i];
    }
    return 0;
}

int WCard_GetRegionByCharSetID(uint16_t wCharSetID, uint16_t *pwRegionID, int nLength, uint16_t *pwRegionNumber, int bAutoMode)
{
    *pwRegionNumber = 0;
    return -10;
}

int WCard_SetChineseOutputCharset(uint16_t wCharSet)
{
    g_chineseOutput = wCharSet;
    return 0;
}

void Wcard_EnablebCapitalizeName(int bEnable) {}
