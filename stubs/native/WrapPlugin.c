/* Stand-in for the suite's WrapPlugin.dll: the configuration getters read files under
 * $SPEEDBALL_STUB_DIR/config, and the memory and network figures come from this machine's /proc. */
#include <time.h>
#include "stub.h"

/* Copies a text file into buf (len characters); -1 asks the caller for a larger buffer. An
 * absent file gives an empty text, which the caller treats as "no configuration". */
static int copy_file(const char *name, wchar16 *buf, int len)
{
    char path[1024];
    char *text = stub_path(name, path, sizeof path) ? read_text(path) : NULL;
    if (!text) { if (len > 0) buf[0] = 0; return 0; }
    int needed = (int)strlen(text) + 1;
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
