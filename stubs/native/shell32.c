/* Stand-in for the Windows shell library (shell32.dll): SHGetFolderPath, which
 * the utility assembly asks for the local application data folder (CSIDL 28)
 * to find the licence folder. Gives $XDG_DATA_HOME when set and absolute, else
 * $HOME/.local/share, and returns 0 (S_OK). Any other folder, a missing $HOME
 * or a path of MAX_PATH bytes or more gives E_FAIL and an empty path. The
 * folder is not created. The declaration has no CharSet (Ansi), which Mono
 * marshals as UTF-8, so the StringBuilder buffer is MAX_PATH bytes of UTF-8. */
#include <stdio.h>
#include <stdlib.h>

#define MAX_PATH 260
#define CSIDL_LOCAL_APPDATA 0x1c
#define E_FAIL ((int)0x80004005u)

int SHGetFolderPath(void *hwnd, int folder, void *token, unsigned flags, char *path)
{
    const char *xdg = getenv("XDG_DATA_HOME"), *home = getenv("HOME");
    int n;
    (void)hwnd; (void)token; (void)flags;
    if (!path) return E_FAIL;
    path[0] = 0;
    if ((folder & 0xff) != CSIDL_LOCAL_APPDATA) return E_FAIL;
    if (xdg && xdg[0] == '/')
        n = snprintf(path, MAX_PATH, "%s", xdg);
    else if (home && *home)
        n = snprintf(path, MAX_PATH, "%s/.local/share", home);
    else
        return E_FAIL;
    if (n < 0 || n >= MAX_PATH) { path[0] = 0; return E_FAIL; }
    return 0;
}
