/* Stand-in for the online sign-in service's client library. tenduke_init
 * contacts no service: it only writes the line
 * "tendukeclient stand-in: tenduke_init" to standard error. */
#include <stdio.h>

void tenduke_init(void)
{
    fprintf(stderr, "tendukeclient stand-in: tenduke_init\n");
    fflush(stderr);
}
