/*
 * Stand-in for IExploreQuery.dll, the Windows service through which ObsaRo registers the patched
 * game. It can't be had here; this file is built with gcc into libIExploreQuery.so next to
 * ObsaRo.exe, where Mono's DllImport finds it, and it prints what it is asked to do.
 */
#include <stdint.h>
#include <stdio.h>

typedef struct { uint32_t data1; uint16_t data2; uint16_t data3; uint8_t data4[8]; } GUID;

int InitialiseIExplore(void)
{
    return 1;
}

int UpdateIExploreInstance(GUID guidInstance)
{
    const uint8_t *d = guidInstance.data4;
    printf("IExploreQuery: registered game instance %08x-%04x-%04x-%02x%02x-%02x%02x%02x%02x%02x%02x\n",
           guidInstance.data1, guidInstance.data2, guidInstance.data3,
           d[0], d[1], d[2], d[3], d[4], d[5], d[6], d[7]);
    fflush(stdout);
    return 1;
}

void ShutdownIExplore(void)
{
    printf("IExploreQuery: shut down\n");
    fflush(stdout);
}
