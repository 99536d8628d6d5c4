/*
 * Stand-in for BaiduEngine.dll, the client of an online translation service, which is not reached
 * from here. A session opens with service id 1; every translation reports WR_E_NETWORKFAIL (2, as
 * BaiduTranslation.errStatus numbers it) and returns no text.
 */
#include <stdint.h>
#include <stdlib.h>

#define WR_E_NETWORKFAIL 2

int PPBD_Initial(uint32_t *serviceId)
{
    *serviceId = 1;
    return 1;
}

int PPBD_Translate(uint32_t serviceId, int srcLang, int dstLang, const uint16_t *srcText, void **resultText)
{
    *resultText = NULL;
    return WR_E_NETWORKFAIL;
}

int PPBD_FreeMemory(uint32_t serviceId, void *text)
{
    free(text);
    return 0;
}

int PPBD_Uninitial(uint32_t serviceId)
{
    return 0;
}
