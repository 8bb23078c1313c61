/* Stand-in for the suite's plugins/WSSoftwarePlugin.dll, whose tables index the machine's apps
 * and documents: each table here is the folder $SPEEDBALL_STUB_DIR/<table>, and a query matches
 * the names of the files in it. Parameters that the program marshals as LPTStr arrive as UTF-8
 * under Mono (as UTF-16 on Windows). */
#define _GNU_SOURCE
#include <dirent.h>
#include <strings.h>
#include "stub.h"

#pragma pack(push, 2)
typedef struct {
    wchar16 fdesc[260];
    wchar16 fname[260];
    wchar16 fpath[260];
    int32_t tag;
} TFileInfo;
#pragma pack(pop)

/* Fills up to *cc records with the files of the table whose names contain text (ignoring
 * case; every file when text is NULL); *cc becomes the number filled. */
static int query(const char *table, const char *text, TFileInfo *out, int *cc)
{
    char dir[1024];
    int cap = *cc, n = 0;
    *cc = 0;
    if (!stub_path(table, dir, sizeof dir)) return 0;
    DIR *d = opendir(dir);
    if (!d) return 0;
    struct dirent *e;
    while ((e = readdir(d)) && n < cap) {
        if (e->d_name[0] == '.' || (text && !strcasestr(e->d_name, text))) continue;
        char path[1300], desc[260];
        snprintf(path, sizeof path, "%s/%s", dir, e->d_name);
        snprintf(desc, sizeof desc, "%s", e->d_name);
        char *dot = strrchr(desc, '.');
        if (dot && dot != desc) *dot = 0;
        if (out) {
            memset(&out[n], 0, sizeof out[n]);
            utf8_to_16(desc, out[n].fdesc, 260);
            utf8_to_16(e->d_name, out[n].fname, 260);
            utf8_to_16(path, out[n].fpath, 260);
            out[n].tag = n;
        }
        n++;
    }
    closedir(d);
    *cc = n;
    return 0;
}

int QueryFileTable(const char *table, int *cc)
{
    *cc = 1 << 30;
    return query(table, NULL, NULL, cc);
}

int QueryAppDocs(const char *table, const char *text, TFileInfo *out, int *cc) { return query(table, text, out, cc); }
int QueryWinApps(const char *table, const char *text, TFileInfo *out, int *cc) { return query(table, text, out, cc); }
int QueryNtfs(const char *table, const char *text, TFileInfo *out, int *cc) { return query(table, text, out, cc); }

/* The installed apps are the files of the "apps" table. */
int GetInstallApps(TFileInfo *out, int *cc) { return query("apps", NULL, out, cc); }

/* The installed software as the JSON array [{"name","installPath","iconPath"}] of the "apps"
 * table's files; CIP_APPMGR_ERROR_BUFFER_TOO_SMALL (1) with *len set to the size needed. */
int GetInstallSoftwareInfo(wchar16 *buf, int *len)
{
    TFileInfo files[256];
    int cc = 256;
    query("apps", NULL, files, &cc);
    size_t cap = 64 + (size_t)cc * 1700, used = 0;
    char *json = malloc(cap), desc[800], path[800];
    used += snprintf(json + used, cap - used, "[");
    for (int i = 0; i < cc; i++) {
        utf16_to_8(files[i].fdesc, desc, sizeof desc);
        utf16_to_8(files[i].fpath, path, sizeof path);
        used += snprintf(json + used, cap - used, "%s{\"name\":\"%s\",\"installPath\":\"%s\",\"iconPath\":\"\"}", i ? "," : "", desc, path);
    }
    used += snprintf(json + used, cap - used, "]");
    if ((int)used + 1 > *len) {
        *len = (int)used + 1;
        free(json);
        return 1;
    }
    utf8_to_16(json, buf, *len);
    free(json);
    return 0;
}

/* No keyword expansions are configured. */
int QueryKeyword(void *out, int *cc)
{
    *cc = 0;
    return 0;
}

/* Icons cannot be drawn here: CIP_APPMGR_ERROR_FILE_CREATED. */
int CreateFileIcon(const char *path, wchar16 *out, int *len) { return 4; }

/* A table lists only the files that exist, so a vanished one is already gone; 1 is success. */
int DeleteFileFromDatabase(const char *table, const char *path) { return 1; }
