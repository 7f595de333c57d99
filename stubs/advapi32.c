/*
 * Stand-in for the Windows logon calls that ImpersonationV2 makes (advapi32.dll's LogonUser,
 * DuplicateToken and RevertToSelf, kernel32.dll's CloseHandle). The build compiles it into
 * libadvapi32.so. A token is a local account's uid, which is what Mono's WindowsIdentity takes a
 * token to be; the domain and password are not checked.
 */
#include <errno.h>
#include <pwd.h>
#include <stdint.h>
#include <unistd.h>

#define ERROR_LOGON_FAILURE 1326

int LogonUser(const char *user, const char *domain, const char *password, int logonType,
              int logonProvider, intptr_t *token)
{
    struct passwd *account = getpwnam(user);
    if (account == NULL)
    {
        errno = ERROR_LOGON_FAILURE;
        return 0;
    }
    *token = (intptr_t)account->pw_uid;
    return 1;
}

int DuplicateToken(intptr_t token, int impersonationLevel, intptr_t *newToken)
{
    *newToken = token;
    return 1;
}

int RevertToSelf(void)
{
    return seteuid(getuid()) == 0;
}

int CloseHandle(intptr_t handle)
{
    return 1;
}
