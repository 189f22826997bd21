/*
 * Plain stand-in for the maker's native imaging library "LorriVia" (libLorriVia.so), which
 * LorriVia/src/NativeMethods.cs reaches through [DllImport("LorriVia")] with the
 * TalbeNixDll_* entry points.
 *
 * This is NOT the real imaging library and uses none: bitmaps are plain (width, height, cvType,
 * malloc'd pixels) records with OpenCV-style type codes (depth 8U=0 .. 64F=6,
 * type = depth + ((channels - 1) << 3)), rows tightly packed. Pixel work is the simple kind:
 * conversion between 8UC1/8UC3 (BGR)/8UC4 (BGRA), crop, nearest-neighbour resize, rotation by
 * quarter turns (positive degrees turn clockwise), a fixed-level threshold, a threshold surface
 * (box-blurred gray copy) and a comparison threshold against it.
 * There is no codec: DecodeBitmap, EncodeBitmap and EncodeBitmapWithParams return NULL. There is
 * no page finder: FlatPageDetect returns an empty quad array and FlatPageDewarp returns a copy.
 * Every function that returns a pointer returns a new object the caller owns (NULL on failure).
 * Functions declared bool in C# return a 4-byte int (the default bool marshalling).
 */

#include <math.h>
#include <stdlib.h>
#include <string.h>

#define EXPORT __attribute__((visibility("default")))

#define CV_CN_MAX 512
#define DEPTH_COUNT 7

typedef struct { int width, height, type; unsigned char *data; } LvBitmap;
typedef struct { int length; unsigned char *data; } LvByteArray;
typedef struct LvParam { char *name; char *value; struct LvParam *next; } LvParam;
typedef struct { LvParam *first; } LvParams;
typedef struct { double c[8]; } LvQuad;
typedef struct { int count, capacity; LvQuad *items; } LvQuadArray;

static const char *depth_names[DEPTH_COUNT] = { "8U", "8S", "16U", "16S", "32S", "32F", "64F" };
static const int depth_sizes[DEPTH_COUNT] = { 1, 1, 2, 2, 4, 4, 8 };

static int type_depth(int type) { return type & 7; }
static int type_channels(int type) { return (type >> 3) + 1; }
static int type_valid(int type)
{
    return type >= 0 && type_depth(type) < DEPTH_COUNT && type_channels(type) <= CV_CN_MAX;
}
static int pixel_size(int type) { return depth_sizes[type_depth(type)] * type_channels(type); }
static size_t row_size(const LvBitmap *b) { return (size_t)b->width * pixel_size(b->type); }

/* ---- Bitmap ---------------------------------------------------------------------------- */

EXPORT void *TalbeNixDll_CreateBitmap(int width, int height, int cvType)
{
    if (width <= 0 || height <= 0 || !type_valid(cvType))
        return NULL;
    LvBitmap *b = malloc(sizeof *b);
    if (!b)
        return NULL;
    b->width = width;
    b->height = height;
    b->type = cvType;
    b->data = calloc((size_t)height, row_size(b));
    if (!b->data) {
        free(b);
        return NULL;
    }
    return b;
}

EXPORT void TalbeNixDll_DestroyBitmap(void *bitmap)
{
    LvBitmap *b = bitmap;
    if (b) {
        free(b->data);
        free(b);
    }
}

EXPORT void TalbeNixDll_GetBitmapInfo(void *bitmap, int *width, int *height, int *cvType,
    int *cvDepth, int *channels)
{
    LvBitmap *b = bitmap;
    *width = b ? b->width : 0;
    *height = b ? b->height : 0;
    *cvType = b ? b->type : -1;
    *cvDepth = b ? type_depth(b->type) : -1;
    *channels = b ? type_channels(b->type) : -1;
}

static LvBitmap *copy_bitmap(const LvBitmap *src)
{
    LvBitmap *dst = TalbeNixDll_CreateBitmap(src->width, src->height, src->type);
    if (dst)
        memcpy(dst->data, src->data, (size_t)src->height * row_size(src));
    return dst;
}

/* Gray level of one 8-bit pixel of 1, 3 (BGR) or 4 (BGRA) channels. */
static unsigned char gray_of(const unsigned char *p, int channels)
{
    if (channels == 1)
        return p[0];
    return (unsigned char)((29 * p[0] + 150 * p[1] + 77 * p[2] + 128) >> 8);
}

static int is_8u_1_3_4(int type)
{
    int ch = type_channels(type);
    return type_valid(type) && type_depth(type) == 0 && (ch == 1 || ch == 3 || ch == 4);
}

EXPORT void *TalbeNixDll_ConvertBitmapFormat(void *bitmap, int cvType)
{
    LvBitmap *src = bitmap;
    if (!src)
        return NULL;
    if (src->type == cvType)
        return copy_bitmap(src);
    if (!is_8u_1_3_4(src->type) || !is_8u_1_3_4(cvType))
        return NULL;
    LvBitmap *dst = TalbeNixDll_CreateBitmap(src->width, src->height, cvType);
    if (!dst)
        return NULL;
    int sc = type_channels(src->type), dc = type_channels(cvType);
    size_t n = (size_t)src->width * src->height;
    for (size_t i = 0; i < n; i++) {
        const unsigned char *s = src->data + i * sc;
        unsigned char *d = dst->data + i * dc;
        if (dc == 1) {
            d[0] = gray_of(s, sc);
        } else {
            d[0] = s[0];
            d[1] = sc == 1 ? s[0] : s[1];
            d[2] = sc == 1 ? s[0] : s[2];
            if (dc == 4)
                d[3] = sc == 4 ? s[3] : 255;
        }
    }
    return dst;
}

EXPORT void *TalbeNixDll_CropRect(void *bitmap, int cropLeft, int cropTop, int cropWidth, int cropHeight)
{
    LvBitmap *src = bitmap;
    if (!src || cropLeft < 0 || cropTop < 0 || cropWidth <= 0 || cropHeight <= 0
        || cropLeft > src->width - cropWidth || cropTop > src->height - cropHeight)
        return NULL;
    LvBitmap *dst = TalbeNixDll_CreateBitmap(cropWidth, cropHeight, src->type);
    if (!dst)
        return NULL;
    size_t ps = pixel_size(src->type);
    for (int y = 0; y < cropHeight; y++)
        memcpy(dst->data + y * row_size(dst),
            src->data + (size_t)(cropTop + y) * row_size(src) + cropLeft * ps, row_size(dst));
    return dst;
}

EXPORT void *TalbeNixDll_Resize(void *bitmap, int newWidth, int newHeight)
{
    LvBitmap *src = bitmap;
    if (!src)
        return NULL;
    LvBitmap *dst = TalbeNixDll_CreateBitmap(newWidth, newHeight, src->type);
    if (!dst)
        return NULL;
    size_t ps = pixel_size(src->type);
    for (int y = 0; y < newHeight; y++) {
        int sy = (int)((long long)y * src->height / newHeight);
        for (int x = 0; x < newWidth; x++) {
            int sx = (int)((long long)x * src->width / newWidth);
            memcpy(dst->data + y * row_size(dst) + x * ps,
                src->data + (size_t)sy * row_size(src) + sx * ps, ps);
        }
    }
    return dst;
}

EXPORT void *TalbeNixDll_Rotate90(void *bitmap, int degrees)
{
    LvBitmap *src = bitmap;
    if (!src)
        return NULL;
    /* Quarter turns clockwise, 0..3; a remainder below 90 degrees is dropped. */
    int turns = (((degrees % 360) + 360) % 360) / 90;
    int w = src->width, h = src->height;
    LvBitmap *dst = (turns % 2) ? TalbeNixDll_CreateBitmap(h, w, src->type)
                                : TalbeNixDll_CreateBitmap(w, h, src->type);
    if (!dst)
        return NULL;
    size_t ps = pixel_size(src->type);
    for (int y = 0; y < h; y++) {
        for (int x = 0; x < w; x++) {
            int dx, dy;
            switch (turns) {
            case 1: dx = h - 1 - y; dy = x; break;
            case 2: dx = w - 1 - x; dy = h - 1 - y; break;
            case 3: dx = y; dy = w - 1 - x; break;
            default: dx = x; dy = y; break;
            }
            memcpy(dst->data + (size_t)dy * row_size(dst) + dx * ps,
                src->data + (size_t)y * row_size(src) + x * ps, ps);
        }
    }
    return dst;
}

/* A new 8UC1 gray copy of an 8-bit 1, 3 or 4 channel bitmap, else NULL. */
static LvBitmap *gray_copy(const LvBitmap *src)
{
    if (!src || !is_8u_1_3_4(src->type))
        return NULL;
    return TalbeNixDll_ConvertBitmapFormat((void *)src, 0);
}

EXPORT void *TalbeNixDll_SimpleThreshold(void *bitmap, int grayThreshold)
{
    LvBitmap *dst = gray_copy(bitmap);
    if (!dst)
        return NULL;
    size_t n = (size_t)dst->width * dst->height;
    for (size_t i = 0; i < n; i++)
        dst->data[i] = dst->data[i] > grayThreshold ? 255 : 0;
    return dst;
}

/* ---- Bitmap stream I/O: no codec in this stand-in ----------------------------------------- */

EXPORT void *TalbeNixDll_DecodeBitmap(void *byteArray)
{
    (void)byteArray;
    return NULL;
}

EXPORT void *TalbeNixDll_EncodeBitmap(void *bitmap)
{
    (void)bitmap;
    return NULL;
}

EXPORT void *TalbeNixDll_EncodeBitmapWithParams(void *bitmap, void *paramBag)
{
    (void)bitmap;
    (void)paramBag;
    return NULL;
}

/* ---- Byte arrays ------------------------------------------------------------------------ */

static LvByteArray *new_byte_array(int length)
{
    if (length < 0)
        return NULL;
    LvByteArray *a = malloc(sizeof *a);
    if (!a)
        return NULL;
    a->length = length;
    a->data = calloc(length > 0 ? (size_t)length : 1, 1);
    if (!a->data) {
        free(a);
        return NULL;
    }
    return a;
}

EXPORT void *TalbeNixDll_CreateByteArray(int length)
{
    return new_byte_array(length);
}

EXPORT void TalbeNixDll_DestroyByteArray(void *byteArray)
{
    LvByteArray *a = byteArray;
    if (a) {
        free(a->data);
        free(a);
    }
}

EXPORT int TalbeNixDll_ByteArrayGetLength(void *byteArray)
{
    LvByteArray *a = byteArray;
    return a ? a->length : -1;
}

/* True when [start, start + count) lies inside an array of the given length. */
static int range_ok(int length, int start, int count)
{
    return start >= 0 && count >= 0 && start <= length && count <= length - start;
}

EXPORT void TalbeNixDll_ByteArrayWrite(void *byteArray, int writeStart, const unsigned char *sourceData,
    int sourceStart, int copyCount)
{
    LvByteArray *a = byteArray;
    if (!a || !sourceData || sourceStart < 0 || !range_ok(a->length, writeStart, copyCount))
        return;
    memcpy(a->data + writeStart, sourceData + sourceStart, (size_t)copyCount);
}

EXPORT void TalbeNixDll_ByteArrayRead(void *byteArray, int readStart, unsigned char *destData,
    int destStart, int copyCount)
{
    LvByteArray *a = byteArray;
    if (!a || !destData || destStart < 0 || !range_ok(a->length, readStart, copyCount))
        return;
    memcpy(destData + destStart, a->data + readStart, (size_t)copyCount);
}

EXPORT void TalbeNixDll_ByteArrayCopy(void *sourceArray, int sourceStart, void *destArray, int destStart,
    int copyCount)
{
    LvByteArray *s = sourceArray, *d = destArray;
    if (!s || !d || !range_ok(s->length, sourceStart, copyCount) || !range_ok(d->length, destStart, copyCount))
        return;
    memmove(d->data + destStart, s->data + sourceStart, (size_t)copyCount);
}

/* ---- Quad and quad arrays --------------------------------------------------------------- */

EXPORT void *TalbeNixDll_CreateQuad(const double *arrCoords)
{
    if (!arrCoords)
        return NULL;
    LvQuad *q = malloc(sizeof *q);
    if (q)
        memcpy(q->c, arrCoords, sizeof q->c);
    return q;
}

EXPORT void TalbeNixDll_DestroyQuad(void *quad)
{
    free(quad);
}

EXPORT void TalbeNixDll_GetQuadCoords(void *quad, double *arrCoords)
{
    LvQuad *q = quad;
    if (q && arrCoords)
        memcpy(arrCoords, q->c, sizeof q->c);
}

/* Valid: finite corners, strictly convex (all turns one way) and an area of at least one pixel. */
EXPORT int TalbeNixDll_IsQuadValid(void *quad)
{
    LvQuad *q = quad;
    if (!q)
        return 0;
    for (int i = 0; i < 8; i++)
        if (!isfinite(q->c[i]))
            return 0;
    int positive = 0, negative = 0;
    double area2 = 0;
    for (int i = 0; i < 4; i++) {
        const double *a = q->c + 2 * i, *b = q->c + 2 * ((i + 1) % 4), *c = q->c + 2 * ((i + 2) % 4);
        double cross = (b[0] - a[0]) * (c[1] - b[1]) - (b[1] - a[1]) * (c[0] - b[0]);
        if (cross > 0) positive++;
        else if (cross < 0) negative++;
        area2 += a[0] * b[1] - b[0] * a[1];
    }
    return (positive == 4 || negative == 4) && fabs(area2) / 2 >= 1.0;
}

EXPORT void *TalbeNixDll_CreateQuadArray(void)
{
    return calloc(1, sizeof(LvQuadArray));
}

EXPORT void TalbeNixDll_QuadArrayClear(void *quadArray)
{
    LvQuadArray *qa = quadArray;
    if (qa) {
        free(qa->items);
        qa->items = NULL;
        qa->count = qa->capacity = 0;
    }
}

EXPORT void TalbeNixDll_DestroyQuadArray(void *quadArray)
{
    TalbeNixDll_QuadArrayClear(quadArray);
    free(quadArray);
}

EXPORT void TalbeNixDll_QuadArrayAdd(void *quadArray, void *quad)
{
    LvQuadArray *qa = quadArray;
    if (!qa || !quad)
        return;
    if (qa->count == qa->capacity) {
        int cap = qa->capacity ? qa->capacity * 2 : 4;
        LvQuad *items = realloc(qa->items, (size_t)cap * sizeof *items);
        if (!items)
            return;
        qa->items = items;
        qa->capacity = cap;
    }
    qa->items[qa->count++] = *(LvQuad *)quad;
}

EXPORT int TalbeNixDll_QuadArrayGetCount(void *quadArray)
{
    LvQuadArray *qa = quadArray;
    return qa ? qa->count : 0;
}

EXPORT void *TalbeNixDll_QuadArrayGetItem(void *quadArray, int index)
{
    LvQuadArray *qa = quadArray;
    if (!qa || index < 0 || index >= qa->count)
        return NULL;
    return TalbeNixDll_CreateQuad(qa->items[index].c);
}

/* ---- Page detection & processing: no page finder in this stand-in ------------------------ */

EXPORT void *TalbeNixDll_FlatPageDetect(void *bitmap)
{
    if (!bitmap)
        return NULL;
    return TalbeNixDll_CreateQuadArray();
}

EXPORT void *TalbeNixDll_FlatPageDewarp(void *bitmap, void *quad)
{
    (void)quad;
    if (!bitmap)
        return NULL;
    return copy_bitmap(bitmap);
}

/* ---- Parameter bag: name -> string value ------------------------------------------------- */

static char *dup_string(const char *s)
{
    size_t n = strlen(s) + 1;
    char *r = malloc(n);
    if (r)
        memcpy(r, s, n);
    return r;
}

static LvParam *find_param(LvParams *bag, const char *name)
{
    for (LvParam *p = bag ? bag->first : NULL; p; p = p->next)
        if (strcmp(p->name, name) == 0)
            return p;
    return NULL;
}

EXPORT void *TalbeNixDll_CreateParams(void)
{
    return calloc(1, sizeof(LvParams));
}

EXPORT void TalbeNixDll_DestroyParams(void *paramPtr)
{
    LvParams *bag = paramPtr;
    if (!bag)
        return;
    for (LvParam *p = bag->first, *next; p; p = next) {
        next = p->next;
        free(p->name);
        free(p->value);
        free(p);
    }
    free(bag);
}

/* Adds the parameter or replaces its value; a NULL value is kept as an empty string. */
EXPORT void TalbeNixDll_ParamsAdd(void *paramPtr, const char *paramName, const char *paramValue)
{
    LvParams *bag = paramPtr;
    if (!bag || !paramName)
        return;
    char *value = dup_string(paramValue ? paramValue : "");
    if (!value)
        return;
    LvParam *p = find_param(bag, paramName);
    if (p) {
        free(p->value);
        p->value = value;
        return;
    }
    p = malloc(sizeof *p);
    if (!p || !(p->name = dup_string(paramName))) {
        free(p);
        free(value);
        return;
    }
    p->value = value;
    p->next = bag->first;
    bag->first = p;
}

EXPORT int TalbeNixDll_ParamsContains(void *paramPtr, const char *paramName)
{
    return paramName && find_param(paramPtr, paramName) ? 1 : 0;
}

/* The value's characters (no terminating zero) in a new byte array, or NULL when absent. */
EXPORT void *TalbeNixDll_ParamsGet(void *paramPtr, const char *paramName)
{
    LvParam *p = paramName ? find_param(paramPtr, paramName) : NULL;
    if (!p)
        return NULL;
    int n = (int)strlen(p->value);
    LvByteArray *a = new_byte_array(n);
    if (a)
        memcpy(a->data, p->value, (size_t)n);
    return a;
}

EXPORT void TalbeNixDll_ParamsRemove(void *paramPtr, const char *paramName)
{
    LvParams *bag = paramPtr;
    if (!bag || !paramName)
        return;
    for (LvParam **link = &bag->first; *link; link = &(*link)->next) {
        if (strcmp((*link)->name, paramName) == 0) {
            LvParam *p = *link;
            *link = p->next;
            free(p->name);
            free(p->value);
            free(p);
            return;
        }
    }
}

/* ---- Pixel format look-ups --------------------------------------------------------------- */

EXPORT int TalbeNixDll_CvEnumGetDepthCodeFromName(const char *depthName)
{
    for (int d = 0; depthName && d < DEPTH_COUNT; d++)
        if (strcmp(depth_names[d], depthName) == 0)
            return d;
    return -1;
}

EXPORT int TalbeNixDll_CvEnumComposeTypeCode(int cvDepth, int channels)
{
    if (cvDepth < 0 || cvDepth >= DEPTH_COUNT || channels < 1 || channels > CV_CN_MAX)
        return -1;
    return cvDepth + ((channels - 1) << 3);
}

/* ---- Threshold service ------------------------------------------------------------------- */

/* 255 where the gray pixel is above the surface's gray level at the same place, else 0. */
EXPORT void *TalbeNixDll_ComparisonThreshold(void *bitmap, void *thresholdSurfaceBitmap)
{
    LvBitmap *b = bitmap, *s = thresholdSurfaceBitmap;
    if (!b || !s || b->width != s->width || b->height != s->height)
        return NULL;
    LvBitmap *dst = gray_copy(b), *surf = gray_copy(s);
    if (!dst || !surf) {
        TalbeNixDll_DestroyBitmap(dst);
        TalbeNixDll_DestroyBitmap(surf);
        return NULL;
    }
    size_t n = (size_t)dst->width * dst->height;
    for (size_t i = 0; i < n; i++)
        dst->data[i] = dst->data[i] > surf->data[i] ? 255 : 0;
    TalbeNixDll_DestroyBitmap(surf);
    return dst;
}

/* A gray copy averaged over a square window (side about 1/8 of the shorter edge, at least 3). */
EXPORT void *TalbeNixDll_ComputeThresholdSurface(void *bitmap)
{
    LvBitmap *gray = gray_copy(bitmap);
    if (!gray)
        return NULL;
    int w = gray->width, h = gray->height;
    int r = (w < h ? w : h) / 16;
    if (r < 1)
        r = 1;
    /* Summed-area table with a zero first row and column. */
    unsigned long long *sum = calloc((size_t)(w + 1) * (h + 1), sizeof *sum);
    LvBitmap *dst = TalbeNixDll_CreateBitmap(w, h, 0);
    if (!sum || !dst) {
        free(sum);
        TalbeNixDll_DestroyBitmap(dst);
        TalbeNixDll_DestroyBitmap(gray);
        return NULL;
    }
    for (int y = 0; y < h; y++)
        for (int x = 0; x < w; x++)
            sum[(size_t)(y + 1) * (w + 1) + x + 1] = gray->data[(size_t)y * w + x]
                + sum[(size_t)y * (w + 1) + x + 1] + sum[(size_t)(y + 1) * (w + 1) + x]
                - sum[(size_t)y * (w + 1) + x];
    for (int y = 0; y < h; y++) {
        int y0 = y - r < 0 ? 0 : y - r, y1 = y + r + 1 > h ? h : y + r + 1;
        for (int x = 0; x < w; x++) {
            int x0 = x - r < 0 ? 0 : x - r, x1 = x + r + 1 > w ? w : x + r + 1;
            unsigned long long total = sum[(size_t)y1 * (w + 1) + x1] - sum[(size_t)y0 * (w + 1) + x1]
                - sum[(size_t)y1 * (w + 1) + x0] + sum[(size_t)y0 * (w + 1) + x0];
            dst->data[(size_t)y * w + x] = (unsigned char)(total / ((unsigned long long)(y1 - y0) * (x1 - x0)));
        }
    }
    free(sum);
    TalbeNixDll_DestroyBitmap(gray);
    return dst;
}
