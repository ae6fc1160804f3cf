/*
 * colorramps.c - the native colour-ramp library (Cyvelio.ColorRamps.dll) behind
 * ToolbarProxy/ColorRamps.cs.  Ramps are read from ColorRamps.txt in the library's
 * own folder (found with dladdr), one ramp a line:
 *     Name;r,g,b;r,g,b[;...]        each stop r,g,b or r,g,b,a (0..255, alpha 255 if absent)
 * Blank lines and lines starting with '#' are ignored, as are malformed lines.  If the
 * file is missing or holds no valid ramp, one built-in "Red to White to Blue" is used.
 * The default ramp is the first ramp in the file.  Colours are packed r | g<<8 | b<<16 | a<<24.
 * Build: gcc -shared -fPIC -O2 -o Cyvelio.ColorRamps.dll colorramps.c
 * Exports are cdecl; C# bool marshals as a 4-byte int, passed/returned as 0 or 1.
 */
#define _GNU_SOURCE
#include <dlfcn.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>

#define EXPORT __attribute__((visibility("default")))
#define MAX_NAME 256
#define MAX_STOPS 64

typedef struct { char name[MAX_NAME]; int nstops; unsigned char stops[MAX_STOPS][4]; } Ramp;

static Ramp *ramps = NULL;
static int nramps = 0, loaded = 0;
static int active_ramp = 0, reverse_ramp = 0;
static double stretch_low = 0.0, stretch_high = 1.0;

EXPORT int Color_rgba2int(unsigned char r, unsigned char g, unsigned char b, unsigned char a)
{
    return (int)((unsigned)r | (unsigned)g << 8 | (unsigned)b << 16 | (unsigned)a << 24);
}

EXPORT void Color_int2rgba(int i, unsigned char *r, unsigned char *g, unsigned char *b, unsigned char *a)
{
    unsigned u = (unsigned)i;
    *r = u & 255; *g = (u >> 8) & 255; *b = (u >> 16) & 255; *a = (u >> 24) & 255;
}

static char *trim(char *s)
{
    char *e;
    while (*s == ' ' || *s == '\t') s++;
    e = s + strlen(s);
    while (e > s && (e[-1] == ' ' || e[-1] == '\t' || e[-1] == '\r' || e[-1] == '\n')) *--e = '\0';
    return s;
}

/* Parses one "r,g,b[,a]" stop; returns 0 if malformed. */
static int parse_stop(const char *s, unsigned char out[4])
{
    int v[4] = {0, 0, 0, 255}, used = 0, k, n = sscanf(s, "%d ,%d ,%d ,%d %n", &v[0], &v[1], &v[2], &v[3], &used);
    if (n == 3) { used = 0; sscanf(s, "%*d ,%*d ,%*d %n", &used); }
    if (n < 3 || s[used] != '\0') return 0;
    for (k = 0; k < 4; k++) {
        if (v[k] < 0 || v[k] > 255) return 0;
        out[k] = (unsigned char)v[k];
    }
    return 1;
}

/* Parses one line into r; returns 0 for comments, blank or malformed lines. */
static int parse_line(char *line, Ramp *r)
{
    char *field, *next, *name = trim(line);
    if (!strncmp(name, "\xEF\xBB\xBF", 3)) name += 3;                 /* UTF-8 BOM */
    if (*name == '\0' || *name == '#' || !(next = strchr(name, ';'))) return 0;
    *next++ = '\0';
    name = trim(name);
    if (*name == '\0' || strlen(name) >= MAX_NAME) return 0;
    strcpy(r->name, name);
    r->nstops = 0;
    while (next) {
        field = next;
        if ((next = strchr(field, ';'))) *next++ = '\0';
        field = trim(field);
        if (*field == '\0' && !next) break;                              /* trailing ';' */
        if (r->nstops == MAX_STOPS || !parse_stop(field, r->stops[r->nstops])) return 0;
        r->nstops++;
    }
    return r->nstops > 0;
}

static void add_ramp(const Ramp *r)
{
    Ramp *grown = realloc(ramps, (size_t)(nramps + 1) * sizeof(Ramp));
    if (!grown) return;
    ramps = grown;
    ramps[nramps++] = *r;
}

EXPORT void ColorRamps_reloadSystemColorRamps(void)
{
    Dl_info info;
    char path[4096], line[4096];
    const char *slash;
    FILE *f = NULL;
    Ramp r;

    free(ramps); ramps = NULL; nramps = 0; loaded = 1;
    if (dladdr((void *)&ColorRamps_reloadSystemColorRamps, &info) && info.dli_fname
        && (slash = strrchr(info.dli_fname, '/')) != NULL)
        snprintf(path, sizeof path, "%.*s/ColorRamps.txt", (int)(slash - info.dli_fname), info.dli_fname);
    else
        strcpy(path, "ColorRamps.txt");
    if ((f = fopen(path, "r")) != NULL) {
        while (fgets(line, sizeof line, f))
            if (parse_line(line, &r)) add_ramp(&r);
        fclose(f);
    }
    if (nramps == 0) {                                                   /* built-in fallback */
        strcpy(line, "Red to White to Blue;255,0,0;255,255,255;0,0,255");
        if (parse_line(line, &r)) add_ramp(&r);
    }
}

static void ensure_loaded(void) { if (!loaded) ColorRamps_reloadSystemColorRamps(); }

static void copy_name(const char *src, int max_chars, char *buf)
{
    size_t n;
    if (!buf || max_chars <= 0) return;
    n = strlen(src);
    if (n > (size_t)max_chars - 1) {
        n = (size_t)max_chars - 1;
        while (n > 0 && ((unsigned char)src[n] & 0xC0) == 0x80) n--;  /* keep UTF-8 whole */
    }
    memcpy(buf, src, n);
    buf[n] = '\0';
}

EXPORT int ColorRamps_numColorRamps(void) { ensure_loaded(); return nramps; }

EXPORT void ColorRamps_getColorRampName(int i, int max_chars, char *buf)
{
    ensure_loaded();
    copy_name(i >= 0 && i < nramps ? ramps[i].name : "", max_chars, buf);
}

EXPORT void ColorRamps_getDefaultColorRampName(int max_chars, char *buf)
{
    ensure_loaded();
    copy_name(nramps > 0 ? ramps[0].name : "Red to White to Blue", max_chars, buf);
}

/* The caller's name arrives one byte per character (Mono keeps each char's low byte), so
 * each stored UTF-8 code point is compared by its low byte: Latin-1 names round-trip. */
static int name_equals(const unsigned char *s, const unsigned char *name)
{
    unsigned cp;
    while (*s) {
        if (*s < 0x80) cp = *s++;
        else if ((*s & 0xE0) == 0xC0 && s[1]) { cp = (s[0] & 0x1Fu) << 6 | (s[1] & 0x3Fu); s += 2; }
        else return 0;                                   /* beyond Latin-1 or not UTF-8 */
        if (cp > 0xFF || cp != *name++) return 0;
    }
    return *name == '\0';
}

EXPORT int ColorRamps_getColorRampIndexFromName(const char *name)
{
    int i;
    ensure_loaded();
    if (!name) return -1;
    for (i = 0; i < nramps; i++)
        if (name_equals((const unsigned char *)ramps[i].name, (const unsigned char *)name)) return i;
    return -1;
}

/* Fills n colours spaced evenly along ramp i (entry 0 = first stop, n-1 = last stop);
 * an unknown ramp gives all zeros. */
EXPORT void ColorRamps_getColorRampTable(int i, int n, int *table)
{
    int k, c, seg;
    double t, frac;
    unsigned char rgba[4];
    const Ramp *r;
    ensure_loaded();
    if (!table || n <= 0) return;
    if (i < 0 || i >= nramps) { memset(table, 0, (size_t)n * sizeof *table); return; }
    r = &ramps[i];
    for (k = 0; k < n; k++) {
        t = (n > 1 && r->nstops > 1) ? (double)k * (r->nstops - 1) / (n - 1) : 0.0;
        seg = (int)t;
        if (seg >= r->nstops - 1) seg = r->nstops > 1 ? r->nstops - 2 : 0;
        frac = r->nstops > 1 ? t - seg : 0.0;
        for (c = 0; c < 4; c++) {
            double a = r->stops[seg][c], b = r->stops[r->nstops > 1 ? seg + 1 : 0][c];
            rgba[c] = (unsigned char)(a + (b - a) * frac + 0.5);
        }
        table[k] = Color_rgba2int(rgba[0], rgba[1], rgba[2], rgba[3]);
    }
}

/* Shared process-wide settings; stored as given, not checked against the ramp list. */
EXPORT int ColorRamps_getActiveColorRamp(void) { return active_ramp; }
EXPORT void ColorRamps_setActiveColorRamp(int i) { active_ramp = i; }
EXPORT int ColorRamps_getReverseColorRamp(void) { return reverse_ramp; }
EXPORT void ColorRamps_setReverseColorRamp(int b) { reverse_ramp = b != 0; }
EXPORT double ColorRamps_getColorRampStretchLow(void) { return stretch_low; }
EXPORT void ColorRamps_setColorRampStretchLow(double d) { stretch_low = d; }
EXPORT double ColorRamps_getColorRampStretchHigh(void) { return stretch_high; }
EXPORT void ColorRamps_setColorRampStretchHigh(double d) { stretch_high = d; }
