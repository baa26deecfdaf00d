/*
 * Stand-in for the Win32 calls that Mono on Linux lacks (advapi32.dll, kernel32.dll).
 * Built by build.sh into libAdvapi32.so, with libadvapi32.so and libKernel32.so as links to it,
 * the names under which Mono looks for these DLLs.
 *
 * LogonUserA is a plain sign-in stand-in: it accepts a user and password listed in the file that
 * LOGON_ACCOUNTS names (one "user password" pair a line) and nothing else.
 */
#include <stdio.h>
#include <stdlib.h>
#include <string.h>

#define ERROR_LOGON_FAILURE 1326

static unsigned int last_error;
static unsigned int next_token;

int LogonUserA(const char *user, const char *domain, const char *password,
               unsigned int type, unsigned int provider, unsigned int *token)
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
        last_error = ERROR_LOGON_FAILURE;
        return 0;
    }
    *token = ++next_token;
    return 1;
}

unsigned int GetLastError(void)
{
    return last_error;
}

int CloseHandle(unsigned int handle)
{
    return handle != 0;
}
