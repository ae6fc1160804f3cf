/* Stand-in for the product's native utility library (licence queries, the
 * sign-in utility, data-file checks and amplitude statistics).
 *   License_isUsingCyvelioLicense  0: every licence answer refuses, so the
 *                                  licence check stays in force
 *   run_tenduke_loginutility       writes "CyvelioUtil stand-in:
 *                                  run_tenduke_loginutility" to standard error
 *                                  and returns -1: failure, no sign-in utility
 *                                  ran (0 would be success; the caller ignores it)
 *   checkURLisOK(URL, workspace)   1 if the path a URL names exists (file or
 *                                  folder), else 0. "file:///p", "file://localhost/p"
 *                                  and "file:p" URLs (%XX decoded) and plain
 *                                  paths are accepted; other schemes (e.g.
 *                                  "urn:name:X") and other hosts give 0. A
 *                                  relative path is taken from the folder that
 *                                  holds the workspace, as the managed
 *                                  convertPathToAbsolutePath(workspace, path)
 *                                  does. '\\' is accepted as a separator.
 *                                  CharSet.Unicode: both strings arrive as
 *                                  UTF-16 under Mono; bool is a 4-byte BOOL.
 *   getEffectiveRange, getEffectiveRangeIndex, getPercentCut
 *                                  compute nothing: both results are set to NaN,
 *                                  which the caller answers with its fallback
 *                                  (the layer's full sample range). The
 *                                  StringBuilder paths arrive as UTF-8. */
#include <ctype.h>
#include <math.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <strings.h>
#include <sys/stat.h>

#define BUF 4096

int License_isUsingCyvelioLicense(void)
{
    return 0;
}

int run_tenduke_loginutility(void)
{
    fprintf(stderr, "CyvelioUtil stand-in: run_tenduke_loginutility\n");
    fflush(stderr);
    return -1;
}

void getEffectiveRange(char *brickPath, float percentCutLow, float percentCutHigh,
                       float *emin, float *emax)
{
    (void)brickPath; (void)percentCutLow; (void)percentCutHigh;
    if (emin) *emin = NAN;
    if (emax) *emax = NAN;
}

void getEffectiveRangeIndex(char *indexPath, char *segyPath, float percentCutLow,
                            float percentCutHigh, float *emin, float *emax)
{
    (void)indexPath; (void)segyPath; (void)percentCutLow; (void)percentCutHigh;
    if (emin) *emin = NAN;
    if (emax) *emax = NAN;
}

void getPercentCut(char *brickPath, float emin, float emax,
                   float *percentCutLow, float *percentCutHigh)
{
    (void)brickPath; (void)emin; (void)emax;
    if (percentCutLow) *percentCutLow = NAN;
    if (percentCutHigh) *percentCutHigh = NAN;
}

/* UTF-16 (as Mono passes CharSet.Unicode strings) to UTF-8; 0 if too long. */
static int utf8(const uint16_t *in, char *out, size_t cap)
{
    size_t n = 0;
    if (!in) { out[0] = 0; return 1; }
    for (; *in; in++) {
        uint32_t c = *in;
        if (c >= 0xd800 && c < 0xdc00 && in[1] >= 0xdc00 && in[1] < 0xe000)
            c = 0x10000 + ((c - 0xd800) << 10) + (*++in - 0xdc00);
        if (n + 5 > cap) return 0;
        if (c < 0x80) out[n++] = (char)c;
        else if (c < 0x800) {
            out[n++] = (char)(0xc0 | c >> 6);
            out[n++] = (char)(0x80 | (c & 0x3f));
        } else if (c < 0x10000) {
            out[n++] = (char)(0xe0 | c >> 12);
            out[n++] = (char)(0x80 | ((c >> 6) & 0x3f));
            out[n++] = (char)(0x80 | (c & 0x3f));
        } else {
            out[n++] = (char)(0xf0 | c >> 18);
            out[n++] = (char)(0x80 | ((c >> 12) & 0x3f));
            out[n++] = (char)(0x80 | ((c >> 6) & 0x3f));
            out[n++] = (char)(0x80 | (c & 0x3f));
        }
    }
    out[n] = 0;
    return 1;
}

static int hex(char c)
{
    if (c >= '0' && c <= '9') return c - '0';
    if (c >= 'a' && c <= 'f') return c - 'a' + 10;
    if (c >= 'A' && c <= 'F') return c - 'A' + 10;
    return -1;
}

static int exists(const char *path)
{
    struct stat st;
    char buf[BUF];
    size_t i;
    if (stat(path, &st) == 0) return 1;
    if (strlen(path) >= sizeof buf) return 0;
    for (i = 0; path[i]; i++) buf[i] = path[i] == '\\' ? '/' : path[i];
    buf[i] = 0;
    return stat(buf, &st) == 0;
}

int checkURLisOK(const uint16_t *URL, const uint16_t *workspacePath)
{
    char url[BUF], ws[BUF], path[BUF], full[2 * BUF + 2];
    const char *p;
    size_t n = 0, i;
    if (!utf8(URL, url, sizeof url) || !utf8(workspacePath, ws, sizeof ws) || !url[0])
        return 0;
    p = url;
    if (strncasecmp(p, "file:", 5) == 0) {
        p += 5;
        if (p[0] == '/' && p[1] == '/') {           /* authority: none or localhost */
            const char *host = p + 2, *end = strchr(host, '/');
            size_t hl = end ? (size_t)(end - host) : strlen(host);
            if (hl != 0 && !(hl == 9 && strncasecmp(host, "localhost", 9) == 0))
                return 0;
            if (!end) return 0;
            p = end;
        }
        for (; *p; p++) {                           /* %XX decoding */
            if (p[0] == '%' && hex(p[1]) >= 0 && hex(p[2]) >= 0) {
                path[n++] = (char)(hex(p[1]) * 16 + hex(p[2]));
                p += 2;
            } else {
                path[n++] = *p;
            }
        }
        path[n] = 0;
    } else {
        i = 0;                                      /* scheme: ALPHA *(ALNUM/+/-/.) */
        if (isalpha((unsigned char)p[0]))
            for (i = 1; isalnum((unsigned char)p[i]) || (p[i] && strchr("+-.", p[i])); i++)
                ;
        if (i > 1 && p[i] == ':') return 0;         /* some other scheme */
        strcpy(path, p);
    }
    if (!path[0]) return 0;
    if (path[0] == '/' || path[0] == '\\') return exists(path);
    /* Relative: from the folder holding the workspace. */
    strcpy(full, ws);
    {
        char *last = NULL, *q;
        for (q = full; *q; q++)
            if (*q == '/' || *q == '\\') last = q;
        if (!last) full[0] = 0;
        else last[last == full ? 1 : 0] = 0;
    }
    if (full[0] && full[strlen(full) - 1] != '/') strcat(full, "/");
    strcat(full, path);
    return exists(full);
}
