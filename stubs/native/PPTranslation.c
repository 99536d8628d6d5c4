/*
 * Stand-in for PPTranslation.dll, the client of an online machine-translation service, which is not
 * reached from here. It accepts the 72 language codes that the program's wrapper names; every
 * translation reports PPTRANSLATION_ERROR_NETUNAVAILABLE (3) and returns no text.
 */
#include <stdint.h>
#include <stdlib.h>

#define PPTRANSLATION_LANG_FIRST 1
#define PPTRANSLATION_LANG_LAST 72
#define PPTRANSLATION_ERROR_NETUNAVAILABLE 3

int PPTranslation_IsValidTranslation(int srcLang, int dstLang)
{
    return srcLang >= PPTRANSLATION_LANG_FIRST && srcLang <= PPTRANSLATION_LANG_LAST
        && dstLang >= PPTRANSLATION_LANG_FIRST && dstLang <= PPTRANSLATION_LANG_LAST;
}

int PPTranslation_GetTranslateResult(int srcLang, int dstLang, int uiLang, const uint16_t *srcText,
                                     void **resultText, void **copyright)
{
    *resultText = NULL;
    *copyright = NULL;
    return PPTRANSLATION_ERROR_NETUNAVAILABLE;
}

void PPTranslation_FreeTranslateResult(void **resultText, void **copyright)
{
    free(*resultText);
    free(*copyright);
    *resultText = NULL;
    *copyright = NULL;
}
