/*
 * Stand-in for GameuxInstallHelper.dll, the Windows game-registration helper that ObsaRo asks
 * for the instance GUID of the installed game. It can't be had here; this file is built with gcc
 * into libGameuxInstallHelper.so next to ObsaRo.exe, where Mono's DllImport finds it.
 */
#include <limits.h>
#include <stdint.h>
#include <stdlib.h>
#include <string.h>

typedef struct { uint32_t data1; uint16_t data2; uint16_t data3; uint8_t data4[8]; } GUID;

/* Returns 0 and a GUID derived from the game executable's full path when that file exists
 * (backslashes are read as separators), and HRESULT_FROM_WIN32(ERROR_FILE_NOT_FOUND) otherwise. */
int RetrieveGUIDForApplication(const char *gdfBinPath, GUID *instanceGuid)
{
    char *path = strdup(gdfBinPath);
    char fullPath[PATH_MAX];
    uint64_t hash[2] = { 14695981039346656037ULL, 1099511628211ULL };

    memset(instanceGuid, 0, sizeof *instanceGuid);
    for (char *c = path; *c; c++)
        if (*c == '\\')
            *c = '/';
    int found = realpath(path, fullPath) != NULL;
    free(path);
    if (!found)
        return (int)0x80070002;

    /* FNV-1a over the path, run twice with different seeds to fill the 128 bits */
    for (int half = 0; half < 2; half++)
        for (const unsigned char *c = (const unsigned char *)fullPath; *c; c++)
            hash[half] = (hash[half] ^ *c) * 1099511628211ULL;
    memcpy(instanceGuid, hash, sizeof hash);
    return 0;
}
