/*
 * Stand-in for PPWC8WRHelp.dll, the product-activation library, a licence server's client: it
 * always refuses. No register file is ever valid, every activation code is refused, the server
 * knows no device and confirms no registration. Reading the computer's name, which the activation dialog shows, is done for real.
 * Strings are UTF-16, as the callers' CharSet.Unicode sends them.
 */
#include <stdint.h>
#include <unistd.h>

#define PPREG_CODE_OK              1
#define PPREG_CODE_PARAM_ERR      (-2)
#define PPREG_CODE_SNID_ERR       (-3)
#define PPREG_CODE_INVALIDFILE_ERR (-12)
#define PPREG_CODE_REGISTER_SVR_ERR (-24)
#define PPREG_HARDWARE_INFO_DEVNAME 3

/* DoCheckLocalRegisterFileOK: no register file is valid. */
int PPDCLRFO(const uint16_t *inFile) { return PPREG_CODE_INVALIDFILE_ERR; }

/* DoCheckIsUnRegister: the server confirms no registration. */
int PPDCIUR(const uint16_t *inFile) { return PPREG_CODE_REGISTER_SVR_ERR; }

/* GetLocalRegisterFileString: no register file is valid, so it holds nothing. */
int PPGLRFS(const uint16_t *inFile, uint16_t *outString, int buffLen)
{
    if (outString && buffLen > 0)
        outString[0] = 0;
    return PPREG_CODE_INVALIDFILE_ERR;
}

/* GetHardwareInfo: the computer's name. */
int PPGHI(int type, uint16_t *out)
{
    char name[256];
    int i;
    if (type != PPREG_HARDWARE_INFO_DEVNAME || !out || gethostname(name, sizeof(name) - 1) != 0)
        return PPREG_CODE_PARAM_ERR;
    name[sizeof(name) - 1] = 0;
    for (i = 0; name[i]; i++)
        out[i] = (unsigned char)name[i];
    out[i] = 0;
    return PPREG_CODE_OK;
}

/* DoOfflineRegister_DoRegister: no answer file is valid. */
int PPDORDR(const uint16_t *inFile, const uint16_t *outFile) { return PPREG_CODE_INVALIDFILE_ERR; }

/* DoOfflineRegister_Generate_LicenseFile: every activation code is refused. */
int PPDORGL(const uint16_t *code, const uint16_t *email, const uint16_t *dev, const uint16_t *outFile) { return PPREG_CODE_SNID_ERR; }

/* DoOnlineRegister: every activation code is refused. */
int PPDOR(const uint16_t *code, const uint16_t *email, const uint16_t *dev, const uint16_t *outFile) { return PPREG_CODE_SNID_ERR; }

/* DoOnlineQueryDevice: every activation code is refused. */
int PPDOQD(const uint16_t *code, uint16_t *deviceNames)
{
    if (deviceNames)
        deviceNames[0] = 0;
    return PPREG_CODE_SNID_ERR;
}
