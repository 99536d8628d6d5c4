/*
 * Stand-in for MAPI32.DLL, the system's simple mail interface, through which the program hands a
 * message to the mail program (outside code). MAPISendMail writes each message handed to it into a
 * new folder under the folder that MAPI_MAIL_FOLDER names (default: $HOME/.local/share/MapiMail):
 * message.txt with the subject, one line per recipient (To, Cc, Bcc: name <address>), one line per
 * attached file and then the text, and a copy of each attached file. An attached file that can't be
 * read ends the call with MAPI_E_ATTACHMENT_NOT_FOUND, a folder that can't be written with
 * MAPI_E_FAILURE. Backslashes in file paths are read as path separators.
 */
#include <errno.h>
#include <stdint.h>
#include <stdio.h>
#include <string.h>
#include <stdlib.h>
#include <strings.h>
#include <sys/stat.h>
#include <time.h>

typedef struct
{
    uint32_t ulReserved, ulRecipClass;
    const char *lpszName, *lpszAddress;
    uint32_t ulEIDSize;
    void *lpEntryID;
} MapiRecipDesc;

typedef struct
{
    uint32_t ulReserved, flFlags, nPosition;
    const char *lpszPathName, *lpszFileName;
    void *lpFileType;
} MapiFileDesc;

typedef struct
{
    uint32_t ulReserved;
    const char *lpszSubject, *lpszNoteText, *lpszMessageType, *lpszDateReceived, *lpszConversationID;
    uint32_t flFlags;
    MapiRecipDesc *lpOriginator;
    uint32_t nRecipCount;
    MapiRecipDesc *lpRecips;
    uint32_t nFileCount;
    MapiFileDesc *lpFiles;
} MapiMessage;

#define SUCCESS_SUCCESS 0
#define MAPI_E_FAILURE 2
#define MAPI_E_ATTACHMENT_NOT_FOUND 11
#define MAPI_E_BAD_RECIPTYPE 15

static void local_path(const char *in, char *out, size_t size)
{
    size_t i;
    for (i = 0; in[i] && i + 1 < size; i++)
        out[i] = in[i] == '\\' ? '/' : in[i];
    out[i] = 0;
}

/* Creates the folder and its parents; 0 when it exists afterwards. */
static int make_dirs(const char *path)
{
    char buf[4096];
    size_t i;
    snprintf(buf, sizeof buf, "%s", path);
    for (i = 1; buf[i]; i++)
    {
        if (buf[i] == '/')
        {
            buf[i] = 0;
            if (mkdir(buf, 0777) != 0 && errno != EEXIST)
                return -1;
            buf[i] = '/';
        }
    }
    return mkdir(buf, 0777) != 0 && errno != EEXIST ? -1 : 0;
}

static const char *base_name(const char *path)
{
    const char *slash = strrchr(path, '/');
    return slash ? slash + 1 : path;
}

static int copy_file(const char *from, const char *to)
{
    char buf[65536];
    size_t n;
    int result = 0;
    FILE *in = fopen(from, "rb"), *out;
    if (!in)
        return -1;
    out = fopen(to, "wb");
    if (!out)
    {
        fclose(in);
        return -1;
    }
    while ((n = fread(buf, 1, sizeof buf, in)) > 0)
        if (fwrite(buf, 1, n, out) != n)
            result = -1;
    fclose(in);
    return fclose(out) != 0 ? -1 : result;
}

uint32_t MAPISendMail(uintptr_t lhSession, uintptr_t ulUIParam, MapiMessage *lpMessage, uint32_t flFlags, uint32_t ulReserved)
{
    static const char *classes[] = { "From", "To", "Cc", "Bcc" };
    char root[4096], dir[4352], path[8448], file[4096];
    const char *env = getenv("MAPI_MAIL_FOLDER"), *home = getenv("HOME");
    uint32_t i;
    int n;
    FILE *out;

    for (i = 0; i < lpMessage->nRecipCount; i++)
        if (lpMessage->lpRecips[i].ulRecipClass < 1 || lpMessage->lpRecips[i].ulRecipClass > 3)
            return MAPI_E_BAD_RECIPTYPE;
    for (i = 0; i < lpMessage->nFileCount; i++)
    {
        FILE *f;
        local_path(lpMessage->lpFiles[i].lpszPathName ? lpMessage->lpFiles[i].lpszPathName : "", file, sizeof file);
        if (!(f = fopen(file, "rb")))
            return MAPI_E_ATTACHMENT_NOT_FOUND;
        fclose(f);
    }

    if (env && *env)
        local_path(env, root, sizeof root);
    else
        snprintf(root, sizeof root, "%s/.local/share/MapiMail", home ? home : "/tmp");
    if (make_dirs(root) != 0)
        return MAPI_E_FAILURE;
    for (n = 1;; n++)
    {
        snprintf(dir, sizeof dir, "%s/mail-%ld-%d", root, (long)time(NULL), n);
        if (mkdir(dir, 0777) == 0)
            break;
        if (errno != EEXIST)
            return MAPI_E_FAILURE;
    }

    snprintf(path, sizeof path, "%s/message.txt", dir);
    if (!(out = fopen(path, "w")))
        return MAPI_E_FAILURE;
    fprintf(out, "Subject: %s\n", lpMessage->lpszSubject ? lpMessage->lpszSubject : "");
    for (i = 0; i < lpMessage->nRecipCount; i++)
    {
        const MapiRecipDesc *r = &lpMessage->lpRecips[i];
        const char *address = r->lpszAddress ? r->lpszAddress : "";
        if (strncasecmp(address, "SMTP:", 5) == 0)
            address += 5;
        fprintf(out, "%s: %s <%s>\n", classes[r->ulRecipClass], r->lpszName ? r->lpszName : "", address);
    }
    for (i = 0; i < lpMessage->nFileCount; i++)
    {
        const MapiFileDesc *f = &lpMessage->lpFiles[i];
        const char *name;
        local_path(f->lpszPathName, file, sizeof file);
        name = base_name(f->lpszFileName && *f->lpszFileName ? f->lpszFileName : file);
        fprintf(out, "Attachment: %s (%s)\n", name, file);
        snprintf(path, sizeof path, "%s/%s", dir, name);
        if (copy_file(file, path) != 0)
        {
            fclose(out);
            return MAPI_E_FAILURE;
        }
    }
    fprintf(out, "\n%s", lpMessage->lpszNoteText ? lpMessage->lpszNoteText : "");
    return fclose(out) != 0 ? MAPI_E_FAILURE : SUCCESS_SUCCESS;
}
