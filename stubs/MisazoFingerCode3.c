/*
 * Stand-in for the maker's native fingerprint SDK (MisazoFingerCode3.dll) behind
 * MisazoFingerCode3Wrapper's FC3* imports. Own code, written from the wrapper's calls.
 *
 * Encoding: the BMP file bytes are turned to gray, cut into square blocks, and every block
 * whose ridges vary enough counts as finger area; for it the template keeps the ridge
 * orientation (0..179 degrees) and its coherence (0..100) from the gradient structure tensor.
 * Template data ("Misazo" format):
 *   "MFC3", version 1, quality, cols (u16 LE), rows (u16 LE), count (u16 LE),
 *   then count entries of 4 bytes: col, row, orientation, coherence.
 * Matching: the best overlap of the two block grids over small shifts; each common block
 * scores by how close its orientations are; score 0..100.
 */
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <math.h>
#include <stdint.h>
#include <stdarg.h>
#include "bmp.h"

#define ERROR_NOT_INITIALIZED -2
#define ERROR_BITMAP_NO_FINGER -15
#define ERROR_TEMPLATE_SIZE -21
#define ERROR_TEMPLATE_PTR_NULL -23
#define ERROR_TEMPLATE1_BAD -25
#define ERROR_TEMPLATE2_BAD -26
#define ERROR_CORRUPT_DATA -39
#define ERROR_INVALID_HANDLE -43
#define ERROR_INVALID_PARAMETER -44
#define ERROR_PARAM_IS_READONLY -47
#define ERROR_UNKNOWN_PARAMETER -206
#include "putstring.h"

typedef void (*LogFunc)(int level, const char *msg);
typedef void (*ProgressFunc)(int percent, void *user);

enum { KIND_ENCODER = 1, KIND_MATCHER, KIND_TEMPLATE };
#define MAXPROP 24

typedef struct { const char *name; const char *def; int readonly; } PropDef;
typedef struct {
    int kind;
    char *values[MAXPROP];
    ProgressFunc progress;
    void *user;
    unsigned char *data;
    size_t size;
} Obj;

static const PropDef encoderProps[] = {
    {"Version", "1.0.0", 1}, {"FingerPosition", "0", 0}, {"FingerPositionSet", "0", 0},
    {"ImpressionType", "0", 0}, {"CaptureEquipmentCertification", "0", 0},
    {"CaptureDeviceTypeID", "0", 0}, {"CodingType", "0", 0}, {"UseShapeCoding", "0", 0},
    {"MinutiaeMinCount", "0", 0}, {"MinutiaeMaxCount", "0", 0}, {"MinutiaeSort", "0", 0},
    {"MaxSize", "0", 0}, {"Format", "Misazo", 0}, {NULL, NULL, 0}};
static const PropDef templateProps[] = {
    {"Version", "1.0.0", 1}, {"Quality", "0", 1}, {"CodingType", "0", 1}, {"HasShapeData", "0", 1},
    {"FingerPosition", "0", 0}, {"FingerPositionSet", "0", 0}, {"ImpressionType", "0", 0},
    {"CaptureEquipmentCertification", "0", 0}, {"CaptureDeviceTypeID", "0", 0},
    {"MinutiaeMinCount", "0", 0}, {"MinutiaeMaxCount", "0", 0}, {"MinutiaeSort", "0", 0},
    {"MaxSize", "0", 0}, {"Format", "Misazo", 0}, {"Subformat", "Default", 0}, {NULL, NULL, 0}};
static const PropDef matcherProps[] = {{"Version", "1.0.0", 1}, {NULL, NULL, 0}};

static int initialized = 0;
static int logLevel = 0;
static LogFunc logHandler = NULL;

static void logmsg(int level, const char *fmt, ...)
{
    char buf[256];
    va_list ap;
    if (!logHandler || level > logLevel) return;
    va_start(ap, fmt);
    vsnprintf(buf, sizeof buf, fmt, ap);
    va_end(ap);
    logHandler(level, buf);
}

static const PropDef *defs(Obj *o)
{
    return o->kind == KIND_ENCODER ? encoderProps : o->kind == KIND_TEMPLATE ? templateProps : matcherProps;
}

static Obj *newObj(int kind)
{
    Obj *o = calloc(1, sizeof(Obj));
    int i;
    o->kind = kind;
    for (i = 0; defs(o)[i].name; i++) o->values[i] = strdup(defs(o)[i].def);
    return o;
}

static int findProp(Obj *o, const char *name)
{
    int i;
    for (i = 0; defs(o)[i].name; i++)
        if (name && strcmp(defs(o)[i].name, name) == 0) return i;
    return -1;
}

static void putProp(Obj *o, const char *name, const char *value)
{
    int i = findProp(o, name);
    if (i < 0) return;
    free(o->values[i]);
    o->values[i] = strdup(value);
}

static int checkObj(void *h, int kind)
{
    if (!initialized) return ERROR_NOT_INITIALIZED;
    if (!h || (kind && ((Obj *)h)->kind != kind)) return ERROR_INVALID_HANDLE;
    return SUCCESS;
}

/* ---------- library ---------- */

int FC3Initialize(const char *reserved)
{
    (void)reserved;
    initialized = 1;
    logmsg(2, "FC3Initialize");
    return SUCCESS;
}

int FC3Uninitialize(void)
{
    if (!initialized) return ERROR_NOT_INITIALIZED;
    initialized = 0;
    return SUCCESS;
}

const char *FC3GetErrorDescriptionA(int code)
{
    switch (code) {
    case SUCCESS: return "Function OK.";
    case ERROR_NOT_INITIALIZED: return "The library needs to be initialized first.";
    case ERROR_BITMAP_PTR: return "Invalid pointer to bitmap data.";
    case ERROR_BITMAP_PLANE: return "Number of planes in image data is invalid (not 1).";
    case ERROR_BITMAP_BITCOUNT: return "Bit count per pixel is not supported (8, 24 or 32).";
    case ERROR_BITMAP_DIMENSION: return "Image width or height is insufficient.";
    case ERROR_BITMAP_NO_FINGER: return "Image is blank (no finger detected).";
    case ERROR_TEMPLATE_SIZE: return "Buffer is too small; the needed size was returned.";
    case ERROR_TEMPLATE_PTR_NULL: return "Invalid pointer to template buffer.";
    case ERROR_TEMPLATE1_BAD: return "The first template is empty or unreadable.";
    case ERROR_TEMPLATE2_BAD: return "The second template is empty or unreadable.";
    case ERROR_BITMAP_COMPRESSION: return "Only uncompressed bitmaps are supported.";
    case ERROR_BITMAP_HEADERSIZE: return "Nonstandard bitmap header size.";
    case ERROR_BITMAP_UNEXPECTED_FILEHEADER: return "Unexpected image file header. Expected: 'BM'.";
    case ERROR_CORRUPT_DATA: return "Template data is corrupt.";
    case ERROR_INVALID_HANDLE: return "Invalid handle.";
    case ERROR_INVALID_PARAMETER: return "Invalid parameter.";
    case ERROR_PARAM_IS_READONLY: return "The property is read-only.";
    case ERROR_UNKNOWN_PARAMETER: return "Unknown property name.";
    default: return "Unknown error.";
    }
}

int FC3GetVersionA(char *value, size_t *size)
{
    if (!initialized) return ERROR_NOT_INITIALIZED;
    return putString("MisazoFingerCode3 stand-in 1.0.0", value, size);
}

int FC3SetLogHandler(LogFunc f)
{
    if (!initialized) return ERROR_NOT_INITIALIZED;
    logHandler = f;
    return SUCCESS;
}

int FC3SetLogLevel(int level)
{
    if (!initialized) return ERROR_NOT_INITIALIZED;
    if (level < 0 || level > 3) return ERROR_INVALID_PARAMETER;
    logLevel = level;
    logmsg(2, "log level set to %d", level);
    return SUCCESS;
}

int FC3GetLogLevel(int *level)
{
    if (!initialized) return ERROR_NOT_INITIALIZED;
    *level = logLevel;
    return SUCCESS;
}

static int create(void **h, int kind)
{
    if (!initialized) return ERROR_NOT_INITIALIZED;
    if (!h) return ERROR_INVALID_PARAMETER;
    *h = newObj(kind);
    return SUCCESS;
}

int FC3CreateEncoder(void **h) { return create(h, KIND_ENCODER); }
int FC3CreateMatcher(void **h) { return create(h, KIND_MATCHER); }
int FC3CreateTemplate(void **h) { return create(h, KIND_TEMPLATE); }

int FC3DestroyHandle(void **h)
{
    int rc, i;
    Obj *o;
    if (!h) return ERROR_INVALID_PARAMETER;
    if ((rc = checkObj(*h, 0)) != SUCCESS) return rc;
    o = *h;
    for (i = 0; i < MAXPROP; i++) free(o->values[i]);
    free(o->data);
    free(o);
    *h = NULL;
    return SUCCESS;
}

/* ---------- properties ---------- */

static int getProp(void *h, const char *name, const char **value)
{
    int rc = checkObj(h, 0), i;
    if (rc != SUCCESS) return rc;
    if ((i = findProp(h, name)) < 0) return ERROR_UNKNOWN_PARAMETER;
    *value = ((Obj *)h)->values[i];
    return SUCCESS;
}

static int setProp(void *h, const char *name, const char *value)
{
    int rc = checkObj(h, 0), i;
    if (rc != SUCCESS) return rc;
    if ((i = findProp(h, name)) < 0) return ERROR_UNKNOWN_PARAMETER;
    if (defs(h)[i].readonly) return ERROR_PARAM_IS_READONLY;
    if (!value) return ERROR_INVALID_PARAMETER;
    putProp(h, name, value);
    return SUCCESS;
}

int FC3GetPropertyA(void *h, const char *name, char *value, size_t *size)
{
    const char *v;
    int rc = getProp(h, name, &v);
    return rc != SUCCESS ? rc : putString(v, value, size);
}

int FC3SetPropertyA(void *h, const char *name, const char *value) { return setProp(h, name, value); }

int FC3GetPropertyLongA(void *h, const char *name, int *value)
{
    const char *v;
    int rc = getProp(h, name, &v);
    if (rc == SUCCESS) *value = atoi(v);
    return rc;
}

int FC3SetPropertyLongA(void *h, const char *name, int value)
{
    char buf[32];
    snprintf(buf, sizeof buf, "%d", value);
    return setProp(h, name, buf);
}

int FC3GetPropertyDoubleA(void *h, const char *name, double *value)
{
    const char *v;
    int rc = getProp(h, name, &v);
    if (rc == SUCCESS) *value = atof(v);
    return rc;
}

int FC3SetPropertyDoubleA(void *h, const char *name, double value)
{
    char buf[64];
    snprintf(buf, sizeof buf, "%.17g", value);
    return setProp(h, name, buf);
}

/* ---------- templates ---------- */

#define HDR 12

static unsigned u16(const unsigned char *p) { return p[0] | (p[1] << 8); }

/* Checks the layout described at the top; returns the entry count or -1. */
static int readTemplate(const unsigned char *d, size_t n)
{
    unsigned cols, rows, count, i;
    if (!d || n < HDR || memcmp(d, "MFC3", 4) != 0 || d[4] != 1 || d[5] > 100) return -1;
    cols = u16(d + 6); rows = u16(d + 8); count = u16(d + 10);
    if (count == 0 || n < HDR + 4 * (size_t)count) return -1;
    for (i = 0; i < count; i++) {
        const unsigned char *e = d + HDR + 4 * i;
        if (e[0] >= cols || e[1] >= rows || e[2] >= 180 || e[3] > 100) return -1;
    }
    return (int)count;
}

static void storeTemplate(Obj *t, const unsigned char *d, size_t n, const char *format)
{
    char q[8];
    free(t->data);
    t->data = malloc(n);
    memcpy(t->data, d, n);
    t->size = n;
    snprintf(q, sizeof q, "%d", d[5]);
    putProp(t, "Quality", q);
    putProp(t, "Format", format);
}

int FC3GetTemplateData(void *h, unsigned char *data, size_t *size)
{
    Obj *t = h;
    int rc = checkObj(h, KIND_TEMPLATE);
    if (rc != SUCCESS) return rc;
    if (!size) return ERROR_INVALID_PARAMETER;
    if (!data || *size < t->size) {
        *size = t->size;
        return t->size ? ERROR_TEMPLATE_SIZE : SUCCESS;
    }
    memcpy(data, t->data, t->size);
    *size = t->size;
    return SUCCESS;
}

int FC3SetTemplateData(void *h, const unsigned char *data, size_t size, const char *format)
{
    int rc = checkObj(h, KIND_TEMPLATE);
    if (rc != SUCCESS) return rc;
    if (!data) return ERROR_TEMPLATE_PTR_NULL;
    if (!format) return ERROR_INVALID_PARAMETER;
    if (readTemplate(data, size) < 0) return ERROR_CORRUPT_DATA;
    storeTemplate(h, data, size, format);
    return SUCCESS;
}

/* ---------- encoding ---------- */

int FC3EncodeSetProgressCallBack(void *h, ProgressFunc f, void *user)
{
    int rc = checkObj(h, KIND_ENCODER);
    if (rc != SUCCESS) return rc;
    ((Obj *)h)->progress = f;
    ((Obj *)h)->user = user;
    return SUCCESS;
}

int FC3Encode(void *enc, const unsigned char *image, size_t size, void *tmpl)
{
    static const char *copied[] = {"FingerPosition", "FingerPositionSet", "ImpressionType",
        "CaptureEquipmentCertification", "CaptureDeviceTypeID", "MinutiaeMinCount",
        "MinutiaeMaxCount", "MinutiaeSort", "MaxSize", NULL};
    Obj *e = enc;
    unsigned char *gray = NULL, *out;
    int rc, w, h, bs, cols, rows, c, r, count = 0, i;
    double cohSum = 0;
    if ((rc = checkObj(enc, KIND_ENCODER)) != SUCCESS) return rc;
    if ((rc = checkObj(tmpl, KIND_TEMPLATE)) != SUCCESS) return rc;
    if (e->progress) e->progress(0, e->user);
    if ((rc = readBmp(image, size, &gray, &w, &h)) != SUCCESS) {
        logmsg(0, "FC3Encode: %s", FC3GetErrorDescriptionA(rc));
        return rc;
    }
    bs = 8;
    while (w / bs > 255 || h / bs > 255) bs *= 2;
    cols = w / bs; rows = h / bs;
    out = malloc(HDR + 4 * (size_t)cols * rows);
    for (r = 0; r < rows; r++) {
        for (c = 0; c < cols; c++) {
            double sum = 0, sum2 = 0, gxx = 0, gyy = 0, gxy = 0, var, ang, coh;
            int x, y, n = 0;
            for (y = r * bs; y < (r + 1) * bs; y++)
                for (x = c * bs; x < (c + 1) * bs; x++) {
                    double v = gray[(size_t)y * w + x], gx, gy;
                    sum += v; sum2 += v * v; n++;
                    if (x == 0 || y == 0 || x == w - 1 || y == h - 1) continue;
                    gx = (double)gray[(size_t)y * w + x + 1] - gray[(size_t)y * w + x - 1];
                    gy = (double)gray[(size_t)(y + 1) * w + x] - gray[(size_t)(y - 1) * w + x];
                    gxx += gx * gx; gyy += gy * gy; gxy += gx * gy;
                }
            var = sum2 / n - (sum / n) * (sum / n);
            if (var < 200 || gxx + gyy <= 0) continue; /* no ridges here */
            /* ridge direction is perpendicular to the dominant gradient */
            ang = 0.5 * atan2(2 * gxy, gxx - gyy) * 180.0 / M_PI + 90.0;
            while (ang >= 180) ang -= 180;
            while (ang < 0) ang += 180;
            coh = sqrt((gxx - gyy) * (gxx - gyy) + 4 * gxy * gxy) / (gxx + gyy);
            out[HDR + 4 * count] = (unsigned char)c;
            out[HDR + 4 * count + 1] = (unsigned char)r;
            out[HDR + 4 * count + 2] = (unsigned char)((int)(ang + 0.5) % 180);
            out[HDR + 4 * count + 3] = (unsigned char)(coh * 100 + 0.5);
            cohSum += coh;
            count++;
        }
        if (e->progress && rows > 1 && r == rows / 2) e->progress(50, e->user);
    }
    free(gray);
    if (count == 0) {
        free(out);
        logmsg(0, "FC3Encode: no finger in a %dx%d image", w, h);
        return ERROR_BITMAP_NO_FINGER;
    }
    memcpy(out, "MFC3", 4);
    out[4] = 1;
    /* quality: share of the image covered by ridges times their mean coherence */
    out[5] = (unsigned char)(100.0 * count / (cols * rows) * (cohSum / count) + 0.5);
    out[6] = cols & 255; out[7] = cols >> 8;
    out[8] = rows & 255; out[9] = rows >> 8;
    out[10] = count & 255; out[11] = count >> 8;
    storeTemplate(tmpl, out, HDR + 4 * (size_t)count, e->values[findProp(e, "Format")]);
    for (i = 0; copied[i]; i++) putProp(tmpl, copied[i], e->values[findProp(e, copied[i])]);
    free(out);
    logmsg(2, "FC3Encode: %dx%d image, %d ridge blocks, quality %d", w, h, count, ((Obj *)tmpl)->data[5]);
    if (e->progress) e->progress(100, e->user);
    return SUCCESS;
}

/* ---------- matching ---------- */

int FC3Match(void *m, void *target, void *query, double *score)
{
    Obj *a = target, *b = query;
    int rc, na, nb, dx, dy, i, j, best = 0;
    double bestScore = 0;
    static short grid[256][256];
    if ((rc = checkObj(m, KIND_MATCHER)) != SUCCESS) return rc;
    if (checkObj(target, KIND_TEMPLATE) != SUCCESS || (na = readTemplate(a->data, a->size)) < 0) return ERROR_TEMPLATE1_BAD;
    if (checkObj(query, KIND_TEMPLATE) != SUCCESS || (nb = readTemplate(b->data, b->size)) < 0) return ERROR_TEMPLATE2_BAD;
    if (!score) return ERROR_INVALID_PARAMETER;
    memset(grid, -1, sizeof grid);
    for (i = 0; i < na; i++) {
        const unsigned char *e = a->data + HDR + 4 * i;
        grid[e[1]][e[0]] = e[2];
    }
    for (dy = -3; dy <= 3; dy++)
        for (dx = -3; dx <= 3; dx++) {
            double s = 0;
            int common = 0;
            for (j = 0; j < nb; j++) {
                const unsigned char *e = b->data + HDR + 4 * j;
                int x = e[0] + dx, y = e[1] + dy, d;
                if (x < 0 || y < 0 || x > 255 || y > 255 || grid[y][x] < 0) continue;
                d = abs(grid[y][x] - e[2]);
                if (d > 90) d = 180 - d;
                common++;
                if (d < 22) s += 1.0 - d / 22.0;
            }
            s = 100.0 * s / (na > nb ? na : nb);
            if (s > bestScore) { bestScore = s; best = common; }
        }
    *score = bestScore;
    logmsg(3, "FC3Match: %d and %d blocks, %d in common, score %.1f", na, nb, best, bestScore);
    return SUCCESS;
}
