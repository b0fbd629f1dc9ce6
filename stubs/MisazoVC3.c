/*
 * Stand-in for the ZF1 fingerprint scanner and its capture driver (MisazoVC3.dll), which
 * VC3LibHandler loads with LoadLibrary and resolves by name. Own code, written from its callers.
 *
 * LoadFG serves FG_ZF1 only. StartCapture raises OnStart before it returns (so a handler that
 * freezes the scanner does so before the caller goes on), then starts a capture thread: while
 * not frozen, about ten frames a second read from the BMP file that the environment variable
 * MISAZO_ZF1_IMAGE names (no finger on the scanner when it is unset or unreadable), each handed
 * to OnImage as an 8-bit gray BITMAPINFO and, when a finger newly lies on the scanner, to
 * OnDetect; StopCapture ends the thread, which calls OnStop. Finger presence, the liveness
 * score and the contamination level are computed from the frame. The version 2 (module/unit)
 * functions exist because the loader resolves them; they answer "not supported".
 */
#include <pthread.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <math.h>
#include <unistd.h>
#include "bmp.h"

#define VC_ERR_UNSUPPORTED 1
#define VC_ERR_HANDLE 2
#define VC_ERR_PARAM 3
#define VC_ERR_RUNNING 4
#define VC_ERR_NOT_RUNNING 5
#define VC_ERR_BUFFER 6
#define VC_ERR_CAMERA 7
#define VC_ERR_MODE 8
#define VC_ERR_NOT_SUPPORTED 9
#define FG_ERR_PROPERTY 0x20000001u
#define FG_ERR_RANGE 0x20000002u
#define FG_ERR_NO_FRAME 0x20000003u
#define FG_ERR_DIALOG 0x20000004u

#define FG_ZF1 56
#define INTERN_CAMERA 8
#define GRAY_8 0
#define LIVE_IMAGE 0
#define IMAGE_FORMAT_DLG 1
#define NPROPS 33
#define BLOCK 16

typedef unsigned int uint;
typedef void (*CBStart)(int h, uint ch, void *client);
typedef void (*CBImage)(int h, uint ch, void *image, void *client);
typedef void (*CBDetect)(int h, uint ch, int type, void *image, void *client);
typedef void (*CBMessage)(int h, uint ch, const char *message, void *client);
typedef void (*CBEvent)(int h, uint ch, int id, uint type, void *client);

typedef struct { int id; uint index; char name[64]; char serial[64]; } DeviceInfo;
typedef struct { int property; uint min, max, value; } Prop;

static const int cameras[] = {INTERN_CAMERA};
static const int colorModes[] = {GRAY_8};
static const int detections[] = {LIVE_IMAGE, 1 /* PLAIN_FINGER */, 5 /* PREVIEW_IMAGE_AUTO_DETECT */};
static const int dialogs[] = {IMAGE_FORMAT_DLG};
/* brightness, contrast, max channel, fake detect, red led, green led, leds, auto detect,
   fake threshold, beep */
static const Prop propDefaults[] = {{0, 0, 255, 128}, {1, 0, 255, 128}, {3, 1, 1, 1}, {6, 0, 1, 0},
    {7, 0, 1, 0}, {8, 0, 1, 0}, {10, 0, 1, 0}, {11, 0, 1, 1}, {12, 0, 100, 50}, {20, 0, 1, 1}};
#define NDEFAULTS (sizeof propDefaults / sizeof propDefaults[0])

typedef struct {
    int used, running, mode, fingerShown;
    volatile int stop, frozen;
    pthread_t thread;
    pthread_mutex_t lock;
    uint channel;
    CBStart onStart, onStop;
    CBImage onImage;
    CBDetect onDetect;
    CBMessage onError, onWarning;
    CBEvent onEvent;
    void *client, *eventClient;
    Prop props[NDEFAULTS];
    unsigned char *frame; /* BITMAPINFO of the newest frame */
    size_t frameSize;
    int liveness;
    double contamination;
    char text[256];
    int info[2];
} Dev;

#define MAXDEV 8
static Dev devs[MAXDEV];

static Dev *dev(int h) { return h >= 1 && h <= MAXDEV && devs[h - 1].used ? &devs[h - 1] : NULL; }

static uint putList(const int *items, uint count, int *out, uint *size)
{
    if (!size) return VC_ERR_PARAM;
    if (out) {
        if (*size < count) return VC_ERR_BUFFER;
        memcpy(out, items, count * sizeof(int));
    }
    *size = count;
    return 0;
}

static uint putText(const char *text, char *out, uint *len)
{
    uint need = (uint)strlen(text) + 1;
    if (!len) return VC_ERR_PARAM;
    if (!out || *len < need) {
        *len = need;
        return out ? VC_ERR_BUFFER : 0;
    }
    memcpy(out, text, need);
    *len = need;
    return 0;
}

static const char *errorText(uint err)
{
    switch (err) {
    case 0: return "OK";
    case VC_ERR_UNSUPPORTED: return "The device identity is not supported by the driver.";
    case VC_ERR_HANDLE: return "Invalid frame grabber handle.";
    case VC_ERR_PARAM: return "Invalid parameter.";
    case VC_ERR_RUNNING: return "The capture is already running.";
    case VC_ERR_NOT_RUNNING: return "The capture is not running.";
    case VC_ERR_BUFFER: return "The buffer is too small.";
    case VC_ERR_CAMERA: return "The camera or color mode is not supported by the device.";
    case VC_ERR_MODE: return "The capture mode is not supported by the device.";
    case VC_ERR_NOT_SUPPORTED: return "The function is not supported by the driver.";
    case FG_ERR_PROPERTY: return "The property is not supported by the device.";
    case FG_ERR_RANGE: return "The property value is out of range.";
    case FG_ERR_NO_FRAME: return "No frame has been captured yet.";
    case FG_ERR_DIALOG: return "The dialog is not available for this device.";
    default: return "Unknown error.";
    }
}

/* ---------- frames ---------- */

/* The scanner's view: the BMP the setting names, or an empty (white) glass. */
static unsigned char *scan(int *w, int *h)
{
    const char *path = getenv("MISAZO_ZF1_IMAGE");
    unsigned char *gray = NULL;
    if (path && *path) {
        FILE *f = fopen(path, "rb");
        if (f) {
            unsigned char *file;
            long n;
            fseek(f, 0, SEEK_END);
            n = ftell(f);
            fseek(f, 0, SEEK_SET);
            file = malloc(n > 0 ? n : 1);
            if (n > 0 && fread(file, 1, n, f) == (size_t)n && readBmp(file, n, &gray, w, h) != SUCCESS) gray = NULL;
            free(file);
            fclose(f);
        }
    }
    if (!gray) {
        *w = *h = 416;
        gray = malloc(416 * 416);
        memset(gray, 255, 416 * 416);
    }
    return gray;
}

/* Finger area, liveness (ridge contrast) and contamination (dark glass outside the ridges). */
static int analyse(const unsigned char *g, int w, int h, int *liveness, double *contamination)
{
    int bx, by, ridges = 0, blocks = 0, other = 0, dirty = 0;
    double contrast = 0;
    for (by = 0; by + BLOCK <= h; by += BLOCK)
        for (bx = 0; bx + BLOCK <= w; bx += BLOCK) {
            double sum = 0, sum2 = 0, mean, var;
            int x, y;
            for (y = by; y < by + BLOCK; y++)
                for (x = bx; x < bx + BLOCK; x++) {
                    sum += g[y * w + x];
                    sum2 += (double)g[y * w + x] * g[y * w + x];
                }
            mean = sum / (BLOCK * BLOCK);
            var = sum2 / (BLOCK * BLOCK) - mean * mean;
            blocks++;
            if (var > 200) {
                ridges++;
                contrast += sqrt(var);
            } else {
                other++;
                if (mean < 200) dirty++;
            }
        }
    *liveness = ridges ? (int)fmin(100, contrast / ridges * 100 / 64) : 0;
    *contamination = other ? (double)dirty / other : 0;
    return blocks && ridges * 10 >= blocks;
}

/* An 8-bit gray bottom-up BITMAPINFO: header, 256 palette entries, pixels. */
static unsigned char *dib(const unsigned char *g, int w, int h, size_t *size)
{
    int stride = (w + 3) & ~3, y, i;
    unsigned char *b;
    uint32_t *hdr;
    *size = 40 + 1024 + (size_t)stride * h;
    b = calloc(1, *size);
    hdr = (uint32_t *)b;
    hdr[0] = 40; hdr[1] = (uint32_t)w; hdr[2] = (uint32_t)h;
    b[12] = 1; b[14] = 8;
    hdr[5] = (uint32_t)(stride * h);
    hdr[6] = hdr[7] = 19685; /* 500 dpi */
    hdr[8] = 256;
    for (i = 0; i < 256; i++) b[40 + 4 * i] = b[41 + 4 * i] = b[42 + 4 * i] = (unsigned char)i;
    for (y = 0; y < h; y++) memcpy(b + 1064 + (size_t)stride * (h - 1 - y), g + (size_t)y * w, w);
    return b;
}

static void *captureThread(void *arg)
{
    Dev *d = arg;
    int h = (int)(d - devs) + 1;
    while (!d->stop) {
        if (!d->frozen) {
            int w, hh, live, finger;
            double cont;
            size_t size;
            unsigned char *gray = scan(&w, &hh), *frame, *copy;
            finger = analyse(gray, w, hh, &live, &cont);
            frame = dib(gray, w, hh, &size);
            free(gray);
            copy = malloc(size);
            memcpy(copy, frame, size);
            pthread_mutex_lock(&d->lock);
            free(d->frame);
            d->frame = frame;
            d->frameSize = size;
            d->liveness = live;
            d->contamination = cont;
            pthread_mutex_unlock(&d->lock);
            if (d->onImage) d->onImage(h, d->channel, copy, d->client);
            if (finger && !d->fingerShown && d->mode != LIVE_IMAGE && d->onDetect && !d->frozen)
                d->onDetect(h, d->channel, 1, copy, d->client);
            d->fingerShown = finger;
            free(copy);
        }
        usleep(100000);
    }
    if (d->onStop) d->onStop(h, d->channel, d->client);
    if (d->onEvent) d->onEvent(h, d->channel, FG_ZF1, 2, d->eventClient);
    return NULL;
}

/* ---------- version 1 ---------- */

uint LoadFG(uint id, int *h)
{
    int i;
    if (!h) return VC_ERR_PARAM;
    if (id != FG_ZF1) return VC_ERR_UNSUPPORTED;
    for (i = 0; i < MAXDEV; i++)
        if (!devs[i].used) {
            Dev *d = &devs[i];
            memset(d, 0, sizeof *d);
            d->used = 1;
            pthread_mutex_init(&d->lock, NULL);
            memcpy(d->props, propDefaults, sizeof propDefaults);
            *h = i + 1;
            return 0;
        }
    return VC_ERR_NOT_SUPPORTED;
}

uint GetFGInfo(int h, char *info, uint *len) { return dev(h) ? putText("ZF1 single finger scanner (stand-in)", info, len) : VC_ERR_HANDLE; }

uint AvailableFG(int *ids, uint *size)
{
    static const int fgs[] = {FG_ZF1};
    return putList(fgs, 1, ids, size);
}

uint GetVCErrorDescription(int err, char *msg, uint *len) { return putText(errorText((uint)err), msg, len); }

uint GetLastFGError(int h, char *msg, uint *len) { return dev(h) ? putText(errorText(0), msg, len) : VC_ERR_HANDLE; }

int Is_FG_Error(uint err) { return (err & 0x20000000u) != 0; }

uint StopCapture(int h, uint ch)
{
    Dev *d = dev(h);
    (void)ch;
    if (!d) return VC_ERR_HANDLE;
    if (!d->running) return VC_ERR_NOT_RUNNING;
    d->stop = 1;
    d->running = 0;
    if (pthread_equal(pthread_self(), d->thread))
        pthread_detach(d->thread);
    else
        pthread_join(d->thread, NULL);
    return 0;
}

uint UnLoadFG(int h)
{
    Dev *d = dev(h);
    if (!d) return VC_ERR_HANDLE;
    if (d->running) StopCapture(h, d->channel);
    free(d->frame);
    d->frame = NULL;
    d->used = 0;
    return 0;
}

uint GetVCVersion(char *version, int *len)
{
    uint n = len ? (uint)*len : 0, rc = putText("MisazoVC3 stand-in 1.0.0", version, &n);
    if (len) *len = (int)n;
    return rc;
}

uint AvailableDevices(int h, DeviceInfo *info, uint *count)
{
    if (!dev(h)) return VC_ERR_HANDLE;
    if (!count) return VC_ERR_PARAM;
    if (info) {
        if (*count < 1) return VC_ERR_BUFFER;
        memset(info, 0, sizeof *info);
        info->id = FG_ZF1;
        strcpy(info->name, "ZF1");
        snprintf(info->serial, sizeof info->serial, "ZF1-%04d", h);
    }
    *count = 1;
    return 0;
}

uint SetCallbacks(int h, uint ch, CBStart onStart, CBStart onStop)
{
    Dev *d = dev(h);
    if (!d) return VC_ERR_HANDLE;
    d->channel = ch;
    d->onStart = onStart;
    d->onStop = onStop;
    return 0;
}

static int listed(const int *items, size_t n, int value)
{
    size_t i;
    for (i = 0; i < n; i++)
        if (items[i] == value) return 1;
    return 0;
}

uint StartCapture(int h, uint ch, int mode, CBImage onImage, CBDetect onDetect, CBMessage onError,
                  CBMessage onWarning, void *client)
{
    Dev *d = dev(h);
    if (!d) return VC_ERR_HANDLE;
    if (d->running) return VC_ERR_RUNNING;
    if (!listed(detections, 3, mode)) return VC_ERR_MODE;
    d->channel = ch;
    d->mode = mode;
    d->onImage = onImage;
    d->onDetect = onDetect;
    d->onError = onError;
    d->onWarning = onWarning;
    d->client = client;
    d->stop = 0;
    d->fingerShown = 0;
    d->running = 1;
    if (d->onStart) d->onStart(h, ch, client);
    if (d->onEvent) d->onEvent(h, ch, FG_ZF1, 1, d->eventClient);
    if (pthread_create(&d->thread, NULL, captureThread, d) != 0) {
        d->running = 0;
        return VC_ERR_NOT_SUPPORTED;
    }
    return 0;
}

uint AvailableFGProperties(int h, int *props, uint *size)
{
    int ids[NDEFAULTS];
    size_t i;
    if (!dev(h)) return VC_ERR_HANDLE;
    for (i = 0; i < NDEFAULTS; i++) ids[i] = propDefaults[i].property;
    return putList(ids, NDEFAULTS, props, size);
}

static Prop *prop(Dev *d, int property)
{
    size_t i;
    for (i = 0; i < NDEFAULTS; i++)
        if (d->props[i].property == property) return &d->props[i];
    return NULL;
}

uint SetFGProperty(int h, int property, uint value)
{
    Dev *d = dev(h);
    Prop *p;
    if (!d) return VC_ERR_HANDLE;
    if (!(p = prop(d, property))) return FG_ERR_PROPERTY;
    if (value < p->min || value > p->max) return FG_ERR_RANGE;
    p->value = value;
    return 0;
}

uint GetFGProperty(int h, int property, uint *value)
{
    Dev *d = dev(h);
    Prop *p;
    if (!d) return VC_ERR_HANDLE;
    if (!value) return VC_ERR_PARAM;
    if (!(p = prop(d, property))) return FG_ERR_PROPERTY;
    *value = p->value;
    return 0;
}

uint AvailableCameras(int h, int *list, uint *size) { return dev(h) ? putList(cameras, 1, list, size) : VC_ERR_HANDLE; }

uint SetCamera(int h, uint ch, int camera, int colorMode)
{
    (void)ch;
    if (!dev(h)) return VC_ERR_HANDLE;
    return listed(cameras, 1, camera) && listed(colorModes, 1, colorMode) ? 0 : VC_ERR_CAMERA;
}

uint AvailableColorModes(int h, int *list, uint *size) { return dev(h) ? putList(colorModes, 1, list, size) : VC_ERR_HANDLE; }

uint AvailableDetections(int h, int *list, uint *size) { return dev(h) ? putList(detections, 3, list, size) : VC_ERR_HANDLE; }

uint Freeze(int h, uint ch, int enable)
{
    Dev *d = dev(h);
    (void)ch;
    if (!d) return VC_ERR_HANDLE;
    if (!enable && d->frozen) d->fingerShown = 0; /* a finger still lying there is detected anew */
    d->frozen = enable;
    return 0;
}

uint ContaminationDetection(int h, uint ch, double *level)
{
    Dev *d = dev(h);
    (void)ch;
    if (!d) return VC_ERR_HANDLE;
    if (!level) return VC_ERR_PARAM;
    if (!d->frame) return FG_ERR_NO_FRAME;
    *level = d->contamination;
    return 0;
}

uint EnableFGEvents(int h, uint ch, CBEvent onEvent, void *client)
{
    Dev *d = dev(h);
    (void)ch;
    if (!d) return VC_ERR_HANDLE;
    d->onEvent = onEvent;
    d->eventClient = client;
    return 0;
}

uint ShowDialog(int h, int dialog, uint index)
{
    if (!dev(h)) return VC_ERR_HANDLE;
    /* the stand-in has no settings window; an available dialog closes at once */
    return index == 0 && listed(dialogs, 1, dialog) ? 0 : FG_ERR_DIALOG;
}

uint AvailableDialogs(int h, uint index, int *list, uint *size)
{
    if (!dev(h)) return VC_ERR_HANDLE;
    return index == 0 ? putList(dialogs, 1, list, size) : VC_ERR_PARAM;
}

uint GetImage(int h, uint ch, void **image)
{
    Dev *d = dev(h);
    (void)ch;
    if (!d) return VC_ERR_HANDLE;
    if (!image) return VC_ERR_PARAM;
    pthread_mutex_lock(&d->lock);
    if (d->frame) {
        *image = malloc(d->frameSize);
        memcpy(*image, d->frame, d->frameSize);
    }
    pthread_mutex_unlock(&d->lock);
    return d->frame ? 0 : FG_ERR_NO_FRAME;
}

uint FreeImage(int h, void *image)
{
    if (!dev(h)) return VC_ERR_HANDLE;
    free(image);
    return 0;
}

uint CurrentFrameInfo(int h, uint ch, int type, void **info)
{
    Dev *d = dev(h);
    (void)ch;
    if (!d) return VC_ERR_HANDLE;
    if (!info || type < 0 || type > 1) return VC_ERR_PARAM;
    if (!d->frame) return FG_ERR_NO_FRAME;
    d->info[type] = d->liveness;
    *info = &d->info[type];
    return 0;
}

uint GetActiveDevice(int h, uint *index)
{
    if (!dev(h)) return VC_ERR_HANDLE;
    if (!index) return VC_ERR_PARAM;
    *index = 0;
    return 0;
}

uint SetDisplayText(int h, const char *text, int len)
{
    Dev *d = dev(h);
    if (!d) return VC_ERR_HANDLE;
    if (!text || len < 0) return VC_ERR_PARAM;
    snprintf(d->text, sizeof d->text, "%.*s", len, text);
    return 0;
}

uint SetActiveDevice(int h, uint index)
{
    if (!dev(h)) return VC_ERR_HANDLE;
    return index == 0 ? 0 : VC_ERR_PARAM;
}

/* ---------- version 2 (module/unit): not served by this driver ---------- */

uint EnumVC3Modules(void **modules, uint *n) { (void)modules; if (n) *n = 0; return VC_ERR_NOT_SUPPORTED; }
uint LoadVC3Module(uint id, void *events, void *client, void *schema) { (void)id; (void)events; (void)client; (void)schema; return VC_ERR_NOT_SUPPORTED; }
uint UnLoadVC3Module(void *schema) { (void)schema; return VC_ERR_NOT_SUPPORTED; }
uint EnumVC3Units(void *module, void **units, uint *n) { (void)module; (void)units; if (n) *n = 0; return VC_ERR_NOT_SUPPORTED; }
uint AttachVC3Unit(void *module, uint id, uint *uh) { (void)module; (void)id; (void)uh; return VC_ERR_NOT_SUPPORTED; }
uint DetachVC3Unit(void *module, uint uh) { (void)module; (void)uh; return VC_ERR_NOT_SUPPORTED; }
uint FreeVC3Mem(void *p) { free(p); return 0; }
uint VC3UnitCapture(void *module, uint uh, void *data, void *payload) { (void)module; (void)uh; (void)data; (void)payload; return VC_ERR_NOT_SUPPORTED; }
uint VC3BeginCapture(void *module, uint uh, void *handler, void *client) { (void)module; (void)uh; (void)handler; (void)client; return VC_ERR_NOT_SUPPORTED; }
uint VC3EndCapture(void *module, uint uh) { (void)module; (void)uh; return VC_ERR_NOT_SUPPORTED; }
uint VC3PauseCapture(void *module, uint uh, unsigned char stop) { (void)module; (void)uh; (void)stop; return VC_ERR_NOT_SUPPORTED; }
uint EnumVC3UnitFeatures(void *module, uint uh, void **features, uint *n) { (void)module; (void)uh; (void)features; if (n) *n = 0; return VC_ERR_NOT_SUPPORTED; }
uint GetVC3Feature(void *module, uint uh, void *feature) { (void)module; (void)uh; (void)feature; return VC_ERR_NOT_SUPPORTED; }
uint SetVC3Feature(void *module, uint uh, void *feature) { (void)module; (void)uh; (void)feature; return VC_ERR_NOT_SUPPORTED; }
