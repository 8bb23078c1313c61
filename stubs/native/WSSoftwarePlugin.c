/* Stand-in for the suite's plugins/WSSoftwarePlugin.dll, whose tables index the machine's apps
 * and documents: each table here is the folder $SPEEDBALL_STUB_DIR/<table>, and a query matches
 * the names of the files in it. Parameters that the program marshals as LPTStr arrive as UTF-8
 * under Mono (as UTF-16 on Windows). */
#define _GNU_SOURCE
#include <dirent.h>
#include <strings.h>
#include <sys/stat.h>
#include <unistd.h>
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

/* Appends text to the JSON buffer as the inside of a string, escaping '"' and '\\'. */
static size_t json_text(char *json, size_t used, const char *text)
{
    for (; *text; text++) {
        if (*text == '"' || *text == '\\') json[used++] = '\\';
        json[used++] = *text;
    }
    json[used] = 0;
    return used;
}

/* The installed software as the JSON array [{"name","installPath","iconPath"}] of the "apps"
 * table's files; CIP_APPMGR_ERROR_BUFFER_TOO_SMALL (1) with *len set to the size needed. */
int GetInstallSoftwareInfo(wchar16 *buf, int *len)
{
    TFileInfo files[256];
    int cc = 256;
    query("apps", NULL, files, &cc);
    size_t cap = 64 + (size_t)cc * 3300, used = 0;
    char *json = malloc(cap), desc[800], path[800];
    used += snprintf(json + used, cap - used, "[");
    for (int i = 0; i < cc; i++) {
        utf16_to_8(files[i].fdesc, desc, sizeof desc);
        utf16_to_8(files[i].fpath, path, sizeof path);
        used += snprintf(json + used, cap - used, "%s{\"name\":\"", i ? "," : "");
        used = json_text(json, used, desc);
        used += snprintf(json + used, cap - used, "\",\"installPath\":\"");
        used = json_text(json, used, path);
        used += snprintf(json + used, cap - used, "\",\"iconPath\":\"\"}");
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

#pragma pack(push, 2)
typedef struct {
    wchar16 keywd[64];
    wchar16 expand[64];
    wchar16 title[64];
} TKeyWord;
#pragma pack(pop)

/* The keyword expansions are the files of the "keyword" table: a file's name is the keyword, its
 * first line the term it stands for and its second line, if any, the title to show. */
int QueryKeyword(TKeyWord *out, int *cc)
{
    TFileInfo files[256];
    int n = *cc < 256 ? *cc : 256;
    query("keyword", NULL, files, &n);
    for (int i = 0; i < n; i++) {
        char path[800], keywd[260];
        utf16_to_8(files[i].fpath, path, sizeof path);
        utf16_to_8(files[i].fname, keywd, sizeof keywd);
        char *text = read_text(path);
        char *title = text ? strchr(text, '\n') : NULL;
        if (title) *title++ = 0;
        if (title) title[strcspn(title, "\r\n")] = 0;
        if (text) text[strcspn(text, "\r")] = 0;
        memset(&out[i], 0, sizeof out[i]);
        utf8_to_16(keywd, out[i].keywd, 64);
        utf8_to_16(text ? text : "", out[i].expand, 64);
        utf8_to_16(title ? title : "", out[i].title, 64);
        free(text);
    }
    *cc = n;
    return 0;
}

/* A blank 1x1 PNG: the icons cannot be drawn from the files here. */
static const unsigned char blank_png[] = {
    0x89,0x50,0x4e,0x47,0x0d,0x0a,0x1a,0x0a,0x00,0x00,0x00,0x0d,0x49,0x48,0x44,0x52,0x00,0x00,0x00,0x01,
    0x00,0x00,0x00,0x01,0x08,0x06,0x00,0x00,0x00,0x1f,0x15,0xc4,0x89,0x00,0x00,0x00,0x0b,0x49,0x44,0x41,
    0x54,0x78,0x9c,0x63,0x60,0x00,0x02,0x00,0x00,0x05,0x00,0x01,0x7a,0x5e,0xab,0x3f,0x00,0x00,0x00,0x00,
    0x49,0x45,0x4e,0x44,0xae,0x42,0x60,0x82
};

/* Writes the icon of the file at path as $SPEEDBALL_STUB_DIR/icons/<file name>.png and returns
 * its path in out: CIP_APPMGR_SUCCESS (0), CIP_APPMGR_ERROR_BUFFER_TOO_SMALL (1) with *len set to
 * the size needed, or CIP_APPMGR_ERROR_FILE_CREATED (4) when it cannot be written. */
int CreateFileIcon(const char *path, wchar16 *out, int *len)
{
    char dir[1024], icon[1400];
    if (!path || !*path || !stub_path("icons", dir, sizeof dir)) return 4;
    const char *name = strrchr(path, '/');
    snprintf(icon, sizeof icon, "%s/%s.png", dir, name ? name + 1 : path);
    if ((int)strlen(icon) + 1 > *len) {
        *len = (int)strlen(icon) + 1;
        return 1;
    }
    mkdir(dir, 0755);
    FILE *f = fopen(icon, "wb");
    if (!f) return 4;
    size_t wrote = fwrite(blank_png, 1, sizeof blank_png, f);
    if (fclose(f) != 0 || wrote != sizeof blank_png) return 4;
    *len = utf8_to_16(icon, out, *len);
    return 0;
}

/* Removes the entry named by path's file name from the table's folder: 1 when it was there. */
int DeleteFileFromDatabase(const char *table, const char *path)
{
    char dir[1024], entry[1400];
    const char *name = strrchr(path, '/');
    if (!stub_path(table, dir, sizeof dir)) return 0;
    snprintf(entry, sizeof entry, "%s/%s", dir, name ? name + 1 : path);
    return unlink(entry) == 0;
}
