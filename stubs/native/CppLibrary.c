/* Stand-in for the product's native dialog library: the about box, the 2D and
 * 3D SEG-Y analysis windows, the arbitrary-line window, the cube and line
 * histogram dialogs and the licence install / lock-code dialogs. No window is
 * shown: each call writes one line "CppLibrary stand-in: <function>" to
 * standard error and returns at once.
 *   arbMx                 returns 0 (C# bool false, 4-byte BOOL: nothing was
 *                         shown); its only caller ignores the result
 *   show*HistogramDialog  accept the range they are given: the results are
 *                         the given minRng/maxRng and cancel is 0 (accepted)
 * Strings (no CharSet: Ansi) arrive as UTF-8 under Mono and are not used. */
#include <stdio.h>

static void say(const char *name)
{
    fprintf(stderr, "CppLibrary stand-in: %s\n", name);
    fflush(stderr);
}

void showAbout(void) { say("showAbout"); }
void segy2D(void) { say("segy2D"); }
void segy3D(void) { say("segy3D"); }
void License_InstallLicense(void) { say("License_InstallLicense"); }
void License_showLockCode(void) { say("License_showLockCode"); }

int arbMx(void)
{
    say("arbMx");
    return 0;
}

void showCubeHistogramDialog(const char *cubePath, double minRng, double maxRng,
                             int zerocentered, double *resultMinRng,
                             double *resultMaxRng, int *cancel)
{
    (void)cubePath; (void)zerocentered;
    say("showCubeHistogramDialog");
    if (resultMinRng) *resultMinRng = minRng;
    if (resultMaxRng) *resultMaxRng = maxRng;
    if (cancel) *cancel = 0;
}

void showLineHistogramDialog(const char *rasterName, const double *hist, int n,
                             double min, double max, double minRng, double maxRng,
                             int zerocentered, double *resultMinRng,
                             double *resultMaxRng, int *cancel)
{
    (void)rasterName; (void)hist; (void)n; (void)min; (void)max; (void)zerocentered;
    say("showLineHistogramDialog");
    if (resultMinRng) *resultMinRng = minRng;
    if (resultMaxRng) *resultMaxRng = maxRng;
    if (cancel) *cancel = 0;
}
