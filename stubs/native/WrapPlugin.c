/* Stand-in for the suite's WrapPlugin.dll: the configuration getters read files under
 * $SPEEDBALL_STUB_DIR/config (one file a getter, config/<Function>.txt, a setter writing the file
 * its getter reads), and the memory and network figures come from this machine's /proc. */
#include <time.h>
#include "stub.h"

/* Copies a text file into buf (len characters); -1 asks the caller for a larger buffer. An
 * absent file gives an empty text, which the caller treats as "no configuration". */
static int copy_file(const char *name, wchar16 *buf, int len)
{
    char *text = stub_text(name);
    if (!text) { if (len > 0) buf[0] = 0; return 0; }
    size_t end = strlen(text);
    while (end && (text[end - 1] == '\n' || text[end - 1] == '\r')) text[--end] = 0;
    int needed = (int)end + 1;
    if (needed > len) { free(text); return -1; }
    utf8_to_16(text, buf, len);
    free(text);
    return 0;
}

/* GetConfig("SpeedBall") is the JSON in config/SpeedBall.json. */
int GetConfig(const char *model, wchar16 *buf, int len)
{
    char name[512];
    snprintf(name, sizeof name, "config/%s.json", model);
    return copy_file(name, buf, len);
}

int GetConfigByKey(const char *model, const char *key, wchar16 *buf, int len)
{
    char name[512];
    snprintf(name, sizeof name, "config/%s.%s.txt", model, key);
    return copy_file(name, buf, len);
}

int GetMachineType(wchar16 *buf, int len)
{
    return copy_file("config/MachineType.txt", buf, len);
}

/* The number in config/<name>.txt; fallback, meaning "off" or "none", when the file is absent. */
static int number(const char *name, int fallback)
{
    char file[256];
    snprintf(file, sizeof file, "config/%s.txt", name);
    char *text = stub_text(file);
    int value = text ? atoi(text) : fallback;
    free(text);
    return value;
}

/* Text getters: 0 and the text of config/<Function>.txt (empty when absent). */
#define TEXT_GETTER(name) int name(wchar16 *buf, int len) { return copy_file("config/" #name ".txt", buf, len); }
TEXT_GETTER(GetAppChannel)
TEXT_GETTER(GetAppVersion)
TEXT_GETTER(GetHotWordChannel)
TEXT_GETTER(GetWidgetDefaultModeChannel)
TEXT_GETTER(GetInstallPath)
TEXT_GETTER(GetCPUVersion)
TEXT_GETTER(GetDeviceMac)
TEXT_GETTER(GetDeviceSN)
TEXT_GETTER(GetLUDPMacAddress)

/* Switches and machine checks: the number in config/<Function>.txt, off (0) when absent. */
#define SWITCH(name) int name(void) { return number(#name, 0) != 0; }
SWITCH(UseSearchPanel)
SWITCH(UseOfficeReminder)
SWITCH(UseLongtimeReminder)
SWITCH(IsDrariBexPC)
SWITCH(IsGameSeting)
SWITCH(IsZhengJiuZhePC)
SWITCH(IsNeedReboot)
SWITCH(IsSpeakerInstalled)
SWITCH(GetGameNoDisStatus)
SWITCH(IsEvritraAppsChannel)

/* Policies and the hot-word interval: -1, "not configured", when absent. */
int GetBrowserPolicy(void) { return number("GetBrowserPolicy", -1); }
int GetXiangxiuPolicy(void) { return number("GetXiangxiuPolicy", -1); }
int GetHotwordUpdateInterval(void) { return number("GetHotwordUpdateInterval", -1); }

/* No overclocking is supported here unless the file says so. */
unsigned int GetOCSupportType(void) { return (unsigned int)number("GetOCSupportType", 0); }

/* Writes the file GetGameNoDisStatus reads; true when it was written. */
int SetGameNoDisStatus(int status)
{
    char path[1024];
    if (!stub_path("config/GetGameNoDisStatus.txt", path, sizeof path)) return 0;
    FILE *f = fopen(path, "w");
    if (!f) return 0;
    fprintf(f, "%d\n", status ? 1 : 0);
    return fclose(f) == 0;
}

/* The suite starts for the named module; nothing needs preparing here. */
int Initialize(const wchar16 *module) { return 0; }

/* The speed-ball settings "day_showtimes interval_time display_time display_percent" from
 * config/GetSpeedBallAPI.txt; a value the file does not give is left unchanged. -1 when absent. */
int GetSpeedBallAPI(int *day_showtimes, int *interval_time, int *display_time, int *display_percent)
{
    char *text = stub_text("config/GetSpeedBallAPI.txt");
    if (!text) return -1;
    int v[4];
    int *out[4] = { day_showtimes, interval_time, display_time, display_percent };
    int got = sscanf(text, "%d %d %d %d", &v[0], &v[1], &v[2], &v[3]);
    for (int i = 0; i < got; i++) *out[i] = v[i];
    free(text);
    return 0;
}

/* The smart-home browser's path, from config/WP_GetSmartHomePath.txt; the caller's buffer holds
 * 255 characters. False when none is installed. */
int WP_GetSmartHomePath(wchar16 *buf)
{
    return copy_file("config/WP_GetSmartHomePath.txt", buf, 255) == 0 && buf[0] != 0;
}

/* Nothing can be launched here: the smart-home app is not installed. */
int LaunchSmartHome(void) { return 0; }

/* No game zone was started, so there is nothing to release. */
int UnInitGameZone(void) { return 1; }

static long long meminfo(const char *key)
{
    char *text = read_text("/proc/meminfo");
    long long value = 0;
    char *at = text ? strstr(text, key) : NULL;
    if (at) value = atoll(at + strlen(key));
    free(text);
    return value;
}

/* Percentage of physical memory in use. */
int GetMemoryRatio(void)
{
    long long total = meminfo("MemTotal:");
    long long available = meminfo("MemAvailable:");
    return total > 0 ? (int)((total - available) * 100 / total) : 0;
}

/* Upload and download speed in KB/s since the previous call, summed over all interfaces. */
int GetNetworkSpeed(int64_t *up, int64_t *down)
{
    static long long last_rx = -1, last_tx = -1;
    static struct timespec last;
    long long rx = 0, tx = 0;
    char *text = read_text("/proc/net/dev");
    /* Two header lines, then one line an interface. */
    char *line = text ? strchr(text, '\n') : NULL;
    line = line ? strchr(line + 1, '\n') : NULL;
    while (line && *++line) {
        char *colon = strchr(line, ':');
        if (!colon) break;
        long long v[9];
        if (sscanf(colon + 1, "%lld %lld %lld %lld %lld %lld %lld %lld %lld", &v[0], &v[1], &v[2], &v[3], &v[4], &v[5], &v[6], &v[7], &v[8]) == 9) {
            rx += v[0];
            tx += v[8];
        }
        line = strchr(line, '\n');
    }
    free(text);
    struct timespec now;
    clock_gettime(CLOCK_MONOTONIC, &now);
    double seconds = (now.tv_sec - last.tv_sec) + (now.tv_nsec - last.tv_nsec) / 1e9;
    *up = *down = 0;
    if (last_rx >= 0 && seconds > 0) {
        *up = (int64_t)((tx - last_tx) / 1024 / seconds);
        *down = (int64_t)((rx - last_rx) / 1024 / seconds);
    }
    last_rx = rx;
    last_tx = tx;
    last = now;
    return 1;
}

/* Reports the clean's progress and returns when it is done; there is nothing to trim here. */
int ClearMemory(void (*callback)(int progress, void *param), void *param)
{
    if (callback) callback(100, param);
    return 0;
}
