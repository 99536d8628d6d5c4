/*
 * Stand-in for PPOnlineTTS.dll, the client of an online speech service that reads text aloud, which
 * is not reached from here. Speaking reports failure (0) and plays nothing; stopping does nothing.
 */
#include <stdint.h>

int PPOnlineTTS_SpeakText(int lang, const uint16_t *text)
{
    return 0;
}

void PPOnlineTTS_StopSpeak(void)
{
}
