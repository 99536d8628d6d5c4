/*
 * Stand-in for PPMlangCS.dll, the native reader of the program's .MLG string tables. The string
 * tables are not part of the repository, so this stand-in holds no strings: it hands out per-caller
 * handles, accepts a table file and an active language, and answers every string request with
 * "not found" (0) and an empty buffer. The program's MLG classes then fall back to the string's key.
 */
#include <stdint.h>

static uint32_t g_nextTlsId = 1;

uint32_t InitializePPMlagTls(void)
{
    return g_nextTlsId++;
}

void UnInitializePPMlagTls(uint32_t dwTlsID)
{
}

uint32_t SetInitPPMlagIniFileW(uint32_t dwTlsID, const uint16_t *unicodeFileName)
{
    return dwTlsID != 0 && unicodeFileName != 0;
}

uint32_t SetMLGFile(uint32_t dwTlsID, const uint16_t *unicodeFileName)
{
    return dwTlsID != 0 && unicodeFileName != 0;
}

uint32_t SetActiveLanguage(uint32_t dwTlsID, uint32_t dwLangID)
{
    return dwTlsID != 0;
}

uint32_t GetLanguageStringW(uint32_t dwTlsID, int nID, uint16_t *bufferRetStr, int buffSize)
{
    if (bufferRetStr != 0 && buffSize > 0)
        bufferRetStr[0] = 0;
    return 0;
}
