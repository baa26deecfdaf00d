/*
 * Stand-in for the Win32 calls that Mono on Linux lacks (advapi32.dll, kernel32.dll).
 * Built by build.sh into libAdvapi32.so, with libadvapi32.so and libKernel32.so as links to it,
 * the names under which Mono looks for these DLLs.
 *
 * LogonUserA is a plain sign-in stand-in: it accepts a user and password listed in the file that
 * LOGON_ACCOUNTS names (one "user password" pair a line) and nothing else. Its token is a
 * pointer-sized HANDLE, which CloseHandle accepts only as handed out; a failure's error code is
 * set in errno, where Mono's SetLastError = true reads it for Marshal.GetLastWin32Error.
 *
 * RegOpenKeyEx, RegQueryValueEx and RegCloseKey read HKEY_LOCAL_MACHINE from the store that Mono's
 * registry uses ($MONO_REGISTRY_PATH/LocalMachine, else /etc/mono/registry/LocalMachine: a folder a
 * key, in lower case, with its values in values.xml). Only string values are served.
 */
#include <ctype.h>
#include <errno.h>
#include <iconv.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <sys/stat.h>

#define ERROR_FILE_NOT_FOUND 2
#define ERROR_INVALID_HANDLE 6
#define ERROR_MORE_DATA 234
#define ERROR_LOGON_FAILURE 1326
#define ERROR_UNSUPPORTED_TYPE 1630
#define HKEY_LOCAL_MACHINE 0x80000002u
#define REG_SZ 1
#define REG_EXPAND_SZ 2

static unsigned int last_error;
static unsigned int next_token;
static char tokens[64]; /* a token is the address of one of these */

int LogonUserA(const char *user, const char *domain, const char *password,
               unsigned int type, unsigned int provider, uintptr_t *token)
{
    char line[1024], name[512], secret[512];
    const char *path = getenv("LOGON_ACCOUNTS");
    FILE *f = path ? fopen(path, "r") : NULL;
    int found = 0;

    while (f && !found && fgets(line, sizeof line, f))
        found = sscanf(line, "%511s %511s", name, secret) == 2
                && strcmp(name, user) == 0 && strcmp(secret, password) == 0;
    if (f)
        fclose(f);
    if (!found) {
        errno = last_error = ERROR_LOGON_FAILURE;
        return 0;
    }
    *token = (uintptr_t)&tokens[next_token++ % sizeof tokens];
    return 1;
}

unsigned int GetLastError(void)
{
    return last_error;
}

int CloseHandle(uintptr_t handle)
{
    return handle >= (uintptr_t)tokens && handle < (uintptr_t)(tokens + sizeof tokens);
}

int RegOpenKeyEx(uintptr_t key, const char *sub_key, int options, int sam, uintptr_t *result)
{
    const char *store = getenv("MONO_REGISTRY_PATH");
    char *path, *p;
    struct stat st;

    if (key != HKEY_LOCAL_MACHINE)
        return ERROR_INVALID_HANDLE;
    if (!store)
        store = "/etc/mono/registry";
    path = malloc(strlen(store) + strlen(sub_key) + 16);
    sprintf(path, "%s/LocalMachine/%s", store, sub_key);
    for (p = path + strlen(store) + strlen("/LocalMachine/"); *p; p++)
        *p = *p == '\\' ? '/' : tolower((unsigned char)*p);
    if (stat(path, &st) != 0 || !S_ISDIR(st.st_mode)) {
        free(path);
        return ERROR_FILE_NOT_FOUND;
    }
    *result = (uintptr_t)path;
    return 0;
}

/* Converts between UTF-8 and UTF-16LE; returns the bytes written, or -1. */
static long convert(const char *to, const char *from, char *in, size_t in_len, char *out, size_t out_len)
{
    iconv_t cd = iconv_open(to, from);
    size_t left = out_len;
    size_t done = iconv(cd, &in, &in_len, &out, &left);
    iconv_close(cd);
    return done == (size_t)-1 ? -1 : (long)(out_len - left);
}

/* Undoes the XML escapes of values.xml in place. */
static void unescape(char *s)
{
    static const char *names[] = { "&amp;", "&lt;", "&gt;", "&quot;", "&apos;" };
    static const char chars[] = "&<>\"'";
    char *out = s;
    int i;

    while (*s) {
        for (i = 0; i < 5 && strncmp(s, names[i], strlen(names[i])) != 0; i++)
            ;
        *out++ = i < 5 ? chars[i] : *s;
        s += i < 5 ? strlen(names[i]) : 1;
    }
    *out = 0;
}

int RegQueryValueEx(uintptr_t key, uint16_t *value_name, int reserved, unsigned int *type,
                    uint16_t *data, unsigned int *data_size)
{
    char file[4096], wanted[1024], *xml = NULL, *at, *end = NULL, *text = "", *wide;
    size_t size = 0;
    long bytes, name_len = 0;
    unsigned int needed;
    int status = 0;
    FILE *f;

    while (value_name[name_len])
        name_len++;
    bytes = convert("UTF-8", "UTF-16LE", (char *)value_name, name_len * 2, wanted, sizeof wanted - 1);
    if (!key || bytes < 0)
        return ERROR_INVALID_HANDLE;
    wanted[bytes] = 0;
    snprintf(file, sizeof file, "%s/values.xml", (char *)key);
    if (!(f = fopen(file, "r")))
        return ERROR_FILE_NOT_FOUND;
    getdelim(&xml, &size, 0, f);
    fclose(f);

    /* Each value is <value name="..." type="...">text</value>, or ends in "/>" when empty. */
    for (at = xml; (at = strstr(at, "<value name=\"")) != NULL; at = end) {
        at += strlen("<value name=\"");
        end = strchr(at, '"');
        *end++ = 0;
        unescape(at);
        if (strcasecmp(at, wanted) == 0)
            break;
    }
    if (!at) {
        free(xml);
        return ERROR_FILE_NOT_FOUND;
    }
    at = strstr(end, "type=\"") + strlen("type=\"");
    if (strncmp(at, "string\"", 7) != 0 && strncmp(at, "expand\"", 7) != 0) {
        free(xml);
        return ERROR_UNSUPPORTED_TYPE;
    }
    *type = at[0] == 's' ? REG_SZ : REG_EXPAND_SZ;
    at = strchr(at, '>');
    if (at[-1] != '/') {
        text = at + 1;
        *strstr(text, "</value>") = 0;
        unescape(text);
    }

    wide = malloc(strlen(text) * 4 + 2);
    bytes = convert("UTF-16LE", "UTF-8", text, strlen(text), wide, strlen(text) * 4);
    needed = (unsigned int)bytes + 2;
    if (data && needed > *data_size) {
        status = ERROR_MORE_DATA;
    } else if (data) {
        memcpy(data, wide, bytes);
        data[bytes / 2] = 0;
    }
    *data_size = needed;
    free(wide);
    free(xml);
    return status;
}

int RegCloseKey(uintptr_t key)
{
    free((char *)key);
    return 0;
}
