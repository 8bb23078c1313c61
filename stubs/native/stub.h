/* Shared helpers of the native stand-ins: UTF-16 output (CharSet.Unicode marshals 2-byte
 * characters, while wchar_t is 4 bytes here) and the stand-in folder named by SPEEDBALL_STUB_DIR. */
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>

typedef uint16_t wchar16;

/* Copies UTF-8 text into a UTF-16 buffer of cap characters, always terminated. Characters past
 * the Basic Multilingual Plane are not needed by the callers and are dropped. */
static inline int utf8_to_16(const char *src, wchar16 *dst, int cap)
{
    int n = 0;
    const unsigned char *s = (const unsigned char *)src;
    while (*s && n < cap - 1) {
        unsigned int c = *s++;
        if (c >= 0xE0 && s[0] && s[1]) { c = ((c & 0x0F) << 12) | ((s[0] & 0x3F) << 6) | (s[1] & 0x3F); s += 2; }
        else if (c >= 0xC0 && s[0]) { c = ((c & 0x1F) << 6) | (s[0] & 0x3F); s += 1; }
        dst[n++] = (wchar16)c;
    }
    if (cap > 0) dst[n] = 0;
    return n;
}

/* Converts UTF-16 text into UTF-8. */
static inline void utf16_to_8(const wchar16 *src, char *dst, int cap)
{
    int n = 0;
    for (; *src && n < cap - 4; src++) {
        unsigned int c = *src;
        if (c < 0x80) dst[n++] = (char)c;
        else if (c < 0x800) { dst[n++] = (char)(0xC0 | (c >> 6)); dst[n++] = (char)(0x80 | (c & 0x3F)); }
        else { dst[n++] = (char)(0xE0 | (c >> 12)); dst[n++] = (char)(0x80 | ((c >> 6) & 0x3F)); dst[n++] = (char)(0x80 | (c & 0x3F)); }
    }
    dst[n] = 0;
}

/* The path of name under the stand-in folder; empty when SPEEDBALL_STUB_DIR is not set. */
static inline int stub_path(const char *name, char *out, int cap)
{
    const char *dir = getenv("SPEEDBALL_STUB_DIR");
    if (!dir || !*dir) return 0;
    snprintf(out, cap, "%s/%s", dir, name);
    return 1;
}

/* Reads a whole file as text (also /proc files, whose size reads as 0); the caller frees it.
 * NULL when it cannot be read. */
static inline char *read_text(const char *path)
{
    FILE *f = fopen(path, "rb");
    if (!f) return NULL;
    size_t size = 0, cap = 4096, got;
    char *text = malloc(cap);
    while ((got = fread(text + size, 1, cap - size - 1, f)) > 0) {
        size += got;
        if (size + 1 == cap) text = realloc(text, cap *= 2);
    }
    text[size] = 0;
    fclose(f);
    return text;
}

/* The text of name under the stand-in folder; NULL when it cannot be read. The caller frees it. */
static inline char *stub_text(const char *name)
{
    char path[1024];
    return stub_path(name, path, sizeof path) ? read_text(path) : NULL;
}
