/*
 * Part of the native stand-ins (see MisazoFingerCode3.c, MisazoVC3.c): reads a BMP file
 * (8-bit paletted, 24 or 32-bit, either row order) into 8-bit gray, top row first.
 */
#ifndef STUB_BMP_H
#define STUB_BMP_H
#include <stdint.h>
#include <stdlib.h>

#define SUCCESS 0
#define ERROR_BITMAP_PTR -10
#define ERROR_BITMAP_PLANE -11
#define ERROR_BITMAP_BITCOUNT -12
#define ERROR_BITMAP_DIMENSION -14
#define ERROR_BITMAP_COMPRESSION -31
#define ERROR_BITMAP_HEADERSIZE -32
#define ERROR_BITMAP_UNEXPECTED_FILEHEADER -36

static int32_t s32(const unsigned char *p) { return (int32_t)(p[0] | (p[1] << 8) | (p[2] << 16) | ((uint32_t)p[3] << 24)); }

/* Reads the BMP file into a gray image (top row first). */
static int readBmp(const unsigned char *b, size_t n, unsigned char **gray, int *w, int *h)
{
    uint32_t off, hsize, comp, colors;
    int32_t width, height;
    int bits, planes, x, y, stride, topDown;
    const unsigned char *pal;
    if (!b) return ERROR_BITMAP_PTR;
    if (n < 54 || b[0] != 'B' || b[1] != 'M') return ERROR_BITMAP_UNEXPECTED_FILEHEADER;
    off = (uint32_t)s32(b + 10);
    hsize = (uint32_t)s32(b + 14);
    if (hsize < 40 || 14 + hsize > n) return ERROR_BITMAP_HEADERSIZE;
    width = s32(b + 18); height = s32(b + 22);
    planes = b[26] | (b[27] << 8); bits = b[28] | (b[29] << 8);
    comp = (uint32_t)s32(b + 30); colors = (uint32_t)s32(b + 46);
    if (planes != 1) return ERROR_BITMAP_PLANE;
    if (bits != 8 && bits != 24 && bits != 32) return ERROR_BITMAP_BITCOUNT;
    if (comp != 0 && !(comp == 3 && bits == 32)) return ERROR_BITMAP_COMPRESSION;
    topDown = height < 0;
    if (topDown) height = -height;
    if (width < 32 || height < 32 || width > 4096 || height > 4096) return ERROR_BITMAP_DIMENSION;
    stride = ((width * bits + 31) / 32) * 4;
    if (off > n || (size_t)stride * height > n - off) return ERROR_BITMAP_DIMENSION;
    if (bits == 8 && (colors == 0 || colors > 256)) colors = 256;
    pal = b + 14 + hsize + (comp == 3 && hsize == 40 ? 12 : 0);
    if (bits == 8 && pal + 4 * colors > b + off) return ERROR_BITMAP_HEADERSIZE;
    *gray = malloc((size_t)width * height);
    for (y = 0; y < height; y++) {
        const unsigned char *row = b + off + (size_t)stride * (topDown ? y : height - 1 - y);
        for (x = 0; x < width; x++) {
            const unsigned char *p;
            if (bits == 8) {
                unsigned i = row[x] < colors ? row[x] : 0;
                p = pal + 4 * i;
            } else
                p = row + x * (bits / 8);
            (*gray)[(size_t)y * width + x] = (unsigned char)((p[0] * 114 + p[1] * 587 + p[2] * 299) / 1000);
        }
    }
    *w = width; *h = height;
    return SUCCESS;
}

#endif
