/*
 * Stand-in for the gdi32.dll calls that Sounder.dll makes. CreateCompatibleDC, SelectObject,
 * DeleteDC and DeleteObject are Windows' alone: libgdiplus, where Mono maps gdi32.dll, lacks them.
 * libgdiplus has BitBlt, which does the copy here, but it leaves the destination drawing in
 * source-copy mode, so images and translucent brushes drawn after it wipe or replace the picture
 * around them; CopyBits calls it and then puts the destination's compositing mode back.
 * Sounder.dll.config maps these five here, for Sounder.dll alone.
 *
 * In libgdiplus an HDC is the GpGraphics pointer and an HBITMAP from Bitmap.GetHbitmap is a
 * GpBitmap. A memory DC here is a graphics on a bitmap of its own (its surface), as large as the
 * DC it is made compatible with; selecting a bitmap into it copies that bitmap onto the surface.
 */
#include <stdlib.h>

typedef int GpStatus;
typedef struct { float X, Y, Width, Height; } GpRectF;

#define PIXEL_FORMAT_32BPP_ARGB 0x0026200A
#define COMPOSITING_MODE_SOURCE_COPY 1

GpStatus GdipGetDC(void *graphics, void **hdc);
GpStatus GdipReleaseDC(void *graphics, void *hdc);
GpStatus GdipGetVisibleClipBounds(void *graphics, GpRectF *rect);
GpStatus GdipCreateBitmapFromScan0(int width, int height, int stride, int format, unsigned char *scan0, void **bitmap);
GpStatus GdipGetImageGraphicsContext(void *image, void **graphics);
GpStatus GdipGetImageWidth(void *image, unsigned int *width);
GpStatus GdipGetImageHeight(void *image, unsigned int *height);
GpStatus GdipDrawImageRectI(void *graphics, void *image, int x, int y, int width, int height);
GpStatus GdipGetCompositingMode(void *graphics, int *mode);
GpStatus GdipSetCompositingMode(void *graphics, int mode);
GpStatus GdipDeleteGraphics(void *graphics);
GpStatus GdipDisposeImage(void *image);
int BitBlt(void *hdc, int x, int y, int width, int height, void *hdcSrc, int xSrc, int ySrc, unsigned int rop);

/* One memory DC: its graphics (the HDC), its surface bitmap and the object selected into it. */
typedef struct MemoryDC {
	void *graphics;
	void *surface;
	void *selected;
	struct MemoryDC *next;
} MemoryDC;

static MemoryDC *memoryDCs = NULL;

static MemoryDC **FindDC(void *hdc)
{
	MemoryDC **dc = &memoryDCs;
	while (*dc != NULL && (*dc)->graphics != hdc)
		dc = &(*dc)->next;
	return dc;
}

void *CreateCompatibleDC(void *hdc)
{
	GpRectF bounds;
	MemoryDC *dc;
	void *busy;

	/* GetHdc left the given graphics busy: read its bounds between release and get. */
	if (hdc == NULL || GdipReleaseDC(hdc, hdc) != 0)
		return NULL;
	GdipGetVisibleClipBounds(hdc, &bounds);
	GdipGetDC(hdc, &busy);

	dc = calloc(1, sizeof(MemoryDC));
	if (dc == NULL)
		return NULL;
	if (GdipCreateBitmapFromScan0((int)bounds.Width, (int)bounds.Height, 0, PIXEL_FORMAT_32BPP_ARGB, NULL, &dc->surface) != 0
		|| GdipGetImageGraphicsContext(dc->surface, &dc->graphics) != 0) {
		if (dc->surface != NULL)
			GdipDisposeImage(dc->surface);
		free(dc);
		return NULL;
	}
	dc->next = memoryDCs;
	memoryDCs = dc;
	return dc->graphics;
}

void *SelectObject(void *hdc, void *hgdiobj)
{
	MemoryDC *dc = *FindDC(hdc);
	void *previous;
	unsigned int width, height;
	int mode;

	if (dc == NULL)
		return NULL;
	if (hgdiobj != NULL) {
		GdipGetImageWidth(hgdiobj, &width);
		GdipGetImageHeight(hgdiobj, &height);
		GdipGetCompositingMode(dc->graphics, &mode);
		GdipSetCompositingMode(dc->graphics, COMPOSITING_MODE_SOURCE_COPY);
		GdipDrawImageRectI(dc->graphics, hgdiobj, 0, 0, (int)width, (int)height);
		GdipSetCompositingMode(dc->graphics, mode);
	}
	previous = dc->selected;
	dc->selected = hgdiobj;
	return previous;
}

int DeleteDC(void *hdc)
{
	MemoryDC **link = FindDC(hdc);
	MemoryDC *dc = *link;

	if (dc == NULL)
		return 0;
	*link = dc->next;
	GdipDeleteGraphics(dc->graphics);
	GdipDisposeImage(dc->surface);
	free(dc);
	return 1;
}

int DeleteObject(void *hObject)
{
	return hObject != NULL && GdipDisposeImage(hObject) == 0;
}

int CopyBits(void *hdc, int x, int y, int width, int height, void *hdcSrc, int xSrc, int ySrc, unsigned int rop)
{
	int copied = BitBlt(hdc, x, y, width, height, hdcSrc, xSrc, ySrc, rop);
	int mode;
	void *busy;

	/* The destination is busy from GetHdc: set its mode again between release and get. */
	if (GdipReleaseDC(hdc, hdc) == 0) {
		GdipGetCompositingMode(hdc, &mode);
		GdipSetCompositingMode(hdc, mode);
		GdipGetDC(hdc, &busy);
	}
	return copied;
}
