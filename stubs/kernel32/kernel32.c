/*
 * Stand-in for kernel32.dll on Mono: only GetTimeZoneInformation, which CommonFunc imports.
 * It fills the Win32 TIME_ZONE_INFORMATION from the local time zone of this machine.
 * CtrlSetupLib.dll.config maps kernel32.dll to this library (libkernel32.so).
 */
#include <stdint.h>
#include <string.h>
#include <time.h>

typedef struct {
    int32_t  Bias;
    uint16_t StandardName[32];
    uint16_t StandardDate[8];
    int32_t  StandardBias;
    uint16_t DaylightName[32];
    uint16_t DaylightDate[8];
    int32_t  DaylightBias;
} TIME_ZONE_INFORMATION;

static void copy_name(uint16_t *dst, const char *src)
{
    int i = 0;
    for (; src != NULL && src[i] != '\0' && i < 31; i++)
        dst[i] = (unsigned char)src[i];
    dst[i] = 0;
}

/* Returns TIME_ZONE_ID_UNKNOWN (0), STANDARD (1) or DAYLIGHT (2), as Win32 does. */
uint32_t GetTimeZoneInformation(TIME_ZONE_INFORMATION *info)
{
    time_t now = time(NULL);
    struct tm local;

    tzset();
    localtime_r(&now, &local);
    memset(info, 0, sizeof(*info));
    info->Bias = (int32_t)(timezone / 60);      /* minutes, UTC = local + Bias */
    copy_name(info->StandardName, tzname[0]);
    copy_name(info->DaylightName, tzname[1]);
    if (!daylight)
        return 0;
    info->DaylightBias = -60;
    return local.tm_isdst > 0 ? 2 : 1;
}
