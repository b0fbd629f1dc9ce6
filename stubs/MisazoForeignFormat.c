/*
 * Stand-in for the maker's native template converter (MisazoForeignFormat.dll) behind
 * MisazoForeignFormatWrapper's DFF* imports. Own code, written from the wrapper's calls.
 *
 * The foreign layout is this stand-in's own:
 *   "FR", version 1, quality, cols (u8), rows (u8), count (u16 big-endian),
 *   then count entries of 4 bytes: row, col, orientation (0..179), coherence (0..100);
 *   any number of trailing zero bytes may follow (a card keeps it in a fixed-size slot).
 * The Misazo layout is the one the FingerCode3 stand-in reads (see MisazoFingerCode3.c).
 * Export keeps at most ExportSize bytes (0: no limit) by leaving out the least coherent
 * entries; Moved then reads 1.
 */
#include <stdio.h>
#include <stdlib.h>
#include <string.h>

#define SUCCESS 0
#define ERROR_NOT_INITIALIZED -2
#define ERROR_TEMPLATE_SIZE -21
#define ERROR_TEMPLATE_PTR_NULL -23
#define ERROR_PARAM_OUT_OF_RANGE -35
#define ERROR_CORRUPT_DATA -39
#define ERROR_INVALID_HANDLE -43
#define ERROR_INVALID_PARAMETER -44
#define ERROR_PARAM_IS_READONLY -47
#define ERROR_UNKNOWN_PARAMETER -206
#include "putstring.h"

typedef struct { const char *name; const char *def; int readonly; } PropDef;
static const PropDef props[] = {
    {"Version", "1.0.0", 1}, {"Moved", "0", 1}, {"ImageWidth", "0", 0}, {"ImageHeight", "0", 0},
    {"ImagePelsX", "196.85", 0}, {"ImagePelsY", "196.85", 0}, {"Scale", "1", 0},
    {"ExportSize", "0", 0}, {"FingerPosition", "0", 0}, {"FingerPositionSet", "0", 0},
    {"ImpressionType", "0", 0}, {"CaptureEquipmentCertification", "0", 0},
    {"CaptureDeviceTypeID", "0", 0}, {NULL, NULL, 0}};
#define NPROPS (sizeof props / sizeof props[0] - 1)

typedef struct { char *values[NPROPS]; } Obj;

static int initialized = 0;

const char *DFFGetErrorDescriptionA(int code)
{
    switch (code) {
    case SUCCESS: return "Function OK.";
    case ERROR_NOT_INITIALIZED: return "The library needs to be initialized first.";
    case ERROR_TEMPLATE_SIZE: return "Buffer is too small; the needed size was returned.";
    case ERROR_TEMPLATE_PTR_NULL: return "Invalid pointer to template buffer.";
    case ERROR_PARAM_OUT_OF_RANGE: return "ExportSize is too small for any template.";
    case ERROR_CORRUPT_DATA: return "Template data is corrupt.";
    case ERROR_INVALID_HANDLE: return "Invalid handle.";
    case ERROR_INVALID_PARAMETER: return "Invalid parameter.";
    case ERROR_PARAM_IS_READONLY: return "The property is read-only.";
    case ERROR_UNKNOWN_PARAMETER: return "Unknown property name.";
    default: return "Unknown error.";
    }
}

int DFFInitialize(const char *reserved)
{
    (void)reserved;
    initialized = 1;
    return SUCCESS;
}

int DFFGetVersionA(char *value, size_t *size)
{
    if (!initialized) return ERROR_NOT_INITIALIZED;
    return putString("MisazoForeignFormat stand-in 1.0.0", value, size);
}

int DFFCreateFormatForeign(void **h)
{
    Obj *o;
    size_t i;
    if (!initialized) return ERROR_NOT_INITIALIZED;
    if (!h) return ERROR_INVALID_PARAMETER;
    o = calloc(1, sizeof(Obj));
    for (i = 0; i < NPROPS; i++) o->values[i] = strdup(props[i].def);
    *h = o;
    return SUCCESS;
}

int DFFDestroyHandle(void **h)
{
    size_t i;
    if (!initialized) return ERROR_NOT_INITIALIZED;
    if (!h || !*h) return ERROR_INVALID_HANDLE;
    for (i = 0; i < NPROPS; i++) free(((Obj *)*h)->values[i]);
    free(*h);
    *h = NULL;
    return SUCCESS;
}

static int find(void *h, const char *name)
{
    int i;
    if (!initialized) return ERROR_NOT_INITIALIZED;
    if (!h) return ERROR_INVALID_HANDLE;
    for (i = 0; props[i].name; i++)
        if (name && strcmp(props[i].name, name) == 0) return i;
    return ERROR_UNKNOWN_PARAMETER;
}

static void put(Obj *o, int i, const char *value)
{
    free(o->values[i]);
    o->values[i] = strdup(value);
}

static int setProp(void *h, const char *name, const char *value)
{
    int i = find(h, name);
    if (i < 0) return i;
    if (props[i].readonly) return ERROR_PARAM_IS_READONLY;
    if (!value) return ERROR_INVALID_PARAMETER;
    put(h, i, value);
    return SUCCESS;
}

int DFFGetPropertyA(void *h, const char *name, char *value, size_t *size)
{
    int i = find(h, name);
    return i < 0 ? i : putString(((Obj *)h)->values[i], value, size);
}

int DFFSetPropertyA(void *h, const char *name, const char *value) { return setProp(h, name, value); }

int DFFGetPropertyLongA(void *h, const char *name, int *value)
{
    int i = find(h, name);
    if (i < 0) return i;
    *value = atoi(((Obj *)h)->values[i]);
    return SUCCESS;
}

int DFFSetPropertyLongA(void *h, const char *name, int value)
{
    char buf[32];
    snprintf(buf, sizeof buf, "%d", value);
    return setProp(h, name, buf);
}

int DFFGetPropertyDoubleA(void *h, const char *name, double *value)
{
    int i = find(h, name);
    if (i < 0) return i;
    *value = atof(((Obj *)h)->values[i]);
    return SUCCESS;
}

int DFFSetPropertyDoubleA(void *h, const char *name, double value)
{
    char buf[64];
    snprintf(buf, sizeof buf, "%.17g", value);
    return setProp(h, name, buf);
}

/* Hands over the result with the two-pass size protocol. */
static int deliver(unsigned char *res, size_t n, unsigned char *data, size_t *size)
{
    int rc = SUCCESS;
    if (!data || *size < n)
        rc = ERROR_TEMPLATE_SIZE;
    else
        memcpy(data, res, n);
    *size = n;
    free(res);
    return rc;
}

int DFFImport(void *h, const unsigned char *in, size_t n, unsigned char *data, size_t *size)
{
    unsigned count, i, cols, rows;
    unsigned char *out;
    if (find(h, "Moved") < 0) return find(h, "Moved");
    if (!in || !size) return ERROR_TEMPLATE_PTR_NULL;
    if (n < 8 || in[0] != 'F' || in[1] != 'R' || in[2] != 1 || in[3] > 100) return ERROR_CORRUPT_DATA;
    cols = in[4]; rows = in[5]; count = (in[6] << 8) | in[7];
    if (count == 0 || n < 8 + 4 * (size_t)count) return ERROR_CORRUPT_DATA;
    for (i = 8 + 4 * count; i < n; i++)
        if (in[i] != 0) return ERROR_CORRUPT_DATA;
    out = malloc(12 + 4 * (size_t)count);
    memcpy(out, "MFC3", 4);
    out[4] = 1; out[5] = in[3];
    out[6] = cols; out[7] = 0; out[8] = rows; out[9] = 0;
    out[10] = count & 255; out[11] = count >> 8;
    for (i = 0; i < count; i++) {
        const unsigned char *e = in + 8 + 4 * i;
        if (e[0] >= rows || e[1] >= cols || e[2] >= 180 || e[3] > 100) { free(out); return ERROR_CORRUPT_DATA; }
        out[12 + 4 * i] = e[1]; out[13 + 4 * i] = e[0];
        out[14 + 4 * i] = e[2]; out[15 + 4 * i] = e[3];
    }
    put(h, 1, "0");
    return deliver(out, 12 + 4 * (size_t)count, data, size);
}

int DFFExport(void *h, const unsigned char *in, size_t n, unsigned char *data, size_t *size)
{
    unsigned count, i, kept, cols, rows, limit;
    unsigned char *out;
    int minCoh;
    if (find(h, "Moved") < 0) return find(h, "Moved");
    if (!in || !size) return ERROR_TEMPLATE_PTR_NULL;
    if (n < 12 || memcmp(in, "MFC3", 4) != 0 || in[4] != 1) return ERROR_CORRUPT_DATA;
    cols = in[6] | (in[7] << 8); rows = in[8] | (in[9] << 8); count = in[10] | (in[11] << 8);
    if (count == 0 || cols > 255 || rows > 255 || n < 12 + 4 * (size_t)count) return ERROR_CORRUPT_DATA;
    limit = (unsigned)atoi(((Obj *)h)->values[7]);
    kept = count;
    /* leave out the least coherent entries until the result fits ExportSize */
    for (minCoh = 0; limit && 8 + 4 * kept > limit && minCoh <= 100; minCoh++)
        for (i = 0, kept = 0; i < count; i++)
            if (in[15 + 4 * i] > minCoh) kept++;
    if (limit && 8 + 4 * kept > limit) return ERROR_PARAM_OUT_OF_RANGE;
    out = calloc(1, 8 + 4 * (size_t)kept);
    out[0] = 'F'; out[1] = 'R'; out[2] = 1; out[3] = in[5];
    out[4] = cols; out[5] = rows; out[6] = kept >> 8; out[7] = kept & 255;
    for (i = 0, kept = 0; i < count; i++) {
        const unsigned char *e = in + 12 + 4 * i;
        if (minCoh > 0 && e[3] <= minCoh - 1) continue;
        out[8 + 4 * kept] = e[1]; out[9 + 4 * kept] = e[0];
        out[10 + 4 * kept] = e[2]; out[11 + 4 * kept] = e[3];
        kept++;
    }
    put(h, 1, kept < count ? "1" : "0");
    return deliver(out, 8 + 4 * (size_t)kept, data, size);
}
