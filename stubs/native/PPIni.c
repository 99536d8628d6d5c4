/*
 * Stand-in for PPIni.dll, the profile-file helper that WCExpress uses for its ScanWizard.pni:
 * reads and writes "key=value" lines under "[section]" headers of a text file. Values are text
 * (type 0). Backslashes in the file name are read as path separators.
 */
#include <stdio.h>
#include <stdlib.h>
#include <string.h>

#define LINE_MAX_LEN 1024

static void local_path(const char *in, char *out, size_t size)
{
    size_t i;
    for (i = 0; in[i] && i + 1 < size; i++)
        out[i] = in[i] == '\\' ? '/' : in[i];
    out[i] = 0;
}

static void trim_end(char *s)
{
    size_t n = strlen(s);
    while (n > 0 && (s[n - 1] == '\n' || s[n - 1] == '\r'))
        s[--n] = 0;
}

static int is_section(const char *line, const char *section)
{
    size_t n = strlen(section);
    return line[0] == '[' && strncmp(line + 1, section, n) == 0 && line[n + 1] == ']';
}

static const char *key_value(const char *line, const char *key)
{
    size_t n = strlen(key);
    return strncmp(line, key, n) == 0 && line[n] == '=' ? line + n + 1 : NULL;
}

/* Copies the value of key in section into buf; 0 when found, -1 when the file or key is missing. */
int PPGetProfileValue(const char *section, const char *key, unsigned int *type, char *buf, unsigned int *size, const char *fileName)
{
    char path[4096], line[LINE_MAX_LEN];
    int inSection = 0, rtn = -1;
    FILE *f;
    local_path(fileName, path, sizeof(path));
    f = fopen(path, "r");
    if (!f)
        return -1;
    while (fgets(line, sizeof(line), f)) {
        const char *value;
        trim_end(line);
        if (line[0] == '[') {
            inSection = is_section(line, section);
            continue;
        }
        if (inSection && (value = key_value(line, key)) != NULL && *size > 0) {
            strncpy(buf, value, *size - 1);
            buf[*size - 1] = 0;
            *size = (unsigned int)strlen(buf);
            *type = 0;
            rtn = 0;
            break;
        }
    }
    fclose(f);
    return rtn;
}

/* Sets key in section to the text in buf, adding the section or key when missing; 0 on success. */
int PPSetProfileValue(const char *section, const char *key, unsigned int type, const char *buf, unsigned int size, const char *fileName)
{
    char path[4096], line[LINE_MAX_LEN];
    char *out = NULL;
    size_t len = 0;
    int inSection = 0, done = 0;
    FILE *f, *mem;
    local_path(fileName, path, sizeof(path));
    mem = open_memstream(&out, &len);
    if (!mem)
        return -1;
    f = fopen(path, "r");
    while (f && fgets(line, sizeof(line), f)) {
        trim_end(line);
        if (line[0] == '[') {
            if (inSection && !done) {
                fprintf(mem, "%s=%s\n", key, buf);
                done = 1;
            }
            inSection = is_section(line, section);
        } else if (inSection && !done && key_value(line, key)) {
            fprintf(mem, "%s=%s\n", key, buf);
            done = 1;
            continue;
        }
        fprintf(mem, "%s\n", line);
    }
    if (f)
        fclose(f);
    if (!done) {
        if (!inSection)
            fprintf(mem, "[%s]\n", section);
        fprintf(mem, "%s=%s\n", key, buf);
    }
    fclose(mem);
    f = fopen(path, "w");
    if (!f) {
        free(out);
        return -1;
    }
    fwrite(out, 1, len, f);
    fclose(f);
    free(out);
    return 0;
}
