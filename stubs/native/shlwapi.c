/* Stand-in for the Windows shell path helper library (shlwapi.dll) that the
 * utility assembly calls for path tests and relative/absolute conversions.
 * Small working versions for this machine's paths: '/' is the separator and
 * the root, '\\' is accepted as a separator in input too, output uses '/'.
 * Strings arrive as UTF-8 (CharSet.Auto is Ansi under Mono on Linux, and Mono
 * marshals Ansi as UTF-8), StringBuilder buffers hold MAX_PATH bytes.
 *   PathIsRelative      1 unless the path starts with a separator (NULL/"" -> 1)
 *   PathFileExists      1 if stat() finds the path (also tried with '\\' -> '/')
 *   PathRemoveFileSpec  strips the last component in place: "/a/b" -> "/a",
 *                       "/a" -> "/", "a" -> ""; 0 when nothing is left to strip
 *   PathCombine         dir + '/' + file (file alone when absolute), with "."
 *                       and ".." resolved, written to dest; Mono frees a
 *                       returned string with free(), so a malloc'd copy is
 *                       returned (NULL on failure), not dest itself
 *   PathRelativePathTo  "./x/y" or "../x/y" from a folder (attribute 0 or
 *                       Directory bit) or a file's folder to the target path
 *                       (its attribute is ignored, the name is kept); 0 when
 *                       one path is absolute and the other not, or two
 *                       relative paths share no first component */
#include <stdlib.h>
#include <string.h>
#include <sys/stat.h>

#define MAX_PATH 260
#define ATTR_DIRECTORY 0x10
#define BUF 4096

static int is_sep(char c) { return c == '/' || c == '\\'; }

/* Rewrites in with '/' separators, no empty, "." or trailing components and
 * ".." resolved where possible. Returns the length, or -1 if it does not fit. */
static int normalize(const char *in, char *out, size_t cap)
{
    size_t n = 0, base;
    int abs = is_sep(in[0]);
    const char *p = in;
    if (cap < 2) return -1;
    if (abs) out[n++] = '/';
    base = n;
    while (*p) {
        const char *s;
        size_t len;
        while (is_sep(*p)) p++;
        if (!*p) break;
        s = p;
        while (*p && !is_sep(*p)) p++;
        len = (size_t)(p - s);
        if (len == 1 && s[0] == '.') continue;
        if (len == 2 && s[0] == '.' && s[1] == '.') {
            if (n > base) {
                size_t k = n;
                while (k > base && out[k - 1] != '/') k--;
                if (!(n - k == 2 && out[k] == '.' && out[k + 1] == '.')) {
                    n = k > base ? k - 1 : base;
                    continue;
                }
            } else if (abs) {
                continue;           /* ".." at the root stays at the root */
            }
        }
        if (n > base) {
            if (n + 1 >= cap) return -1;
            out[n++] = '/';
        }
        if (n + len >= cap) return -1;
        memcpy(out + n, s, len);
        n += len;
    }
    out[n] = 0;
    return (int)n;
}

int PathIsRelative(const char *path)
{
    return !(path && is_sep(path[0]));
}

int PathFileExists(const char *path)
{
    struct stat st;
    char buf[BUF];
    size_t i;
    if (!path || !*path) return 0;
    if (stat(path, &st) == 0) return 1;
    if (strlen(path) >= sizeof buf) return 0;
    for (i = 0; path[i]; i++) buf[i] = path[i] == '\\' ? '/' : path[i];
    buf[i] = 0;
    return stat(buf, &st) == 0;
}

int PathRemoveFileSpec(char *path)
{
    char *last = NULL, *q;
    if (!path || !*path) return 0;
    for (q = path; *q; q++)
        if (is_sep(*q)) last = q;
    if (!last) { path[0] = 0; return 1; }
    if (last == path) {
        if (!path[1]) return 0;     /* the root itself */
        path[1] = 0;
        return 1;
    }
    *last = 0;
    return 1;
}

char *PathCombine(char *dest, const char *dir, const char *file)
{
    char joined[2 * BUF + 2];
    if (!dest || (!dir && !file)) return NULL;
    dest[0] = 0;
    if (!file) file = "";
    if (!dir || !*dir || is_sep(file[0])) {
        if (strlen(file) >= BUF) return NULL;
        strcpy(joined, file);
    } else {
        if (strlen(dir) >= BUF || strlen(file) >= BUF) return NULL;
        strcpy(joined, dir);
        strcat(joined, "/");
        strcat(joined, file);
    }
    if (normalize(joined, dest, MAX_PATH) < 0) { dest[0] = 0; return NULL; }
    return strdup(dest);
}

int PathRelativePathTo(char *out, const char *from, unsigned attrFrom,
                       const char *to, unsigned attrTo)
{
    char f[BUF], t[BUF];
    const char *a, *b;
    size_t common = 0, up = 0, n;
    (void)attrTo;
    if (!out) return 0;
    out[0] = 0;
    if (!from || !to || !*from || !*to) return 0;
    if (is_sep(from[0]) != is_sep(to[0])) return 0;
    if (normalize(from, f, sizeof f) < 0 || normalize(to, t, sizeof t) < 0) return 0;
    if (attrFrom != 0 && !(attrFrom & ATTR_DIRECTORY)) {
        char *s = strrchr(f, '/');  /* a file: start from its folder */
        if (!s) f[0] = 0;
        else s[s == f ? 1 : 0] = 0;
    }
    a = f[0] == '/' ? f + 1 : f;
    b = t[0] == '/' ? t + 1 : t;
    while (*a && *b) {
        size_t la = strcspn(a, "/"), lb = strcspn(b, "/");
        if (la != lb || memcmp(a, b, la) != 0) break;
        a += la; b += lb;
        if (*a == '/') a++;
        if (*b == '/') b++;
        common++;
    }
    if (f[0] != '/' && common == 0) return 0;
    if (*a) {
        up = 1;
        for (; *a; a++) if (*a == '/') up++;
    }
    n = up ? 3 * up - 1 : 1;
    if (*b) n += 1 + strlen(b);
    if (n >= MAX_PATH) return 0;
    if (up) {
        strcpy(out, "..");
        while (--up) strcat(out, "/..");
    } else {
        strcpy(out, ".");
    }
    if (*b) { strcat(out, "/"); strcat(out, b); }
    return 1;
}
