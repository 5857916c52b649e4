/* Stand-in for the Windows DLLs psapi, Gdi32.dll, user32.dll and kernel32.dll under Mono.
 * The program's <dllmap> entries (src/App.config) point those names at this library on Linux.
 * Working sets are the kernel's business there, so trimming only reports success for a real handle;
 * CreateRoundRectRgn builds a real rounded-rectangle region with libgdiplus. */
#include <stddef.h>

typedef struct GpPath GpPath;
typedef struct GpRegion GpRegion;
int GdipCreatePath(int fillMode, GpPath **path);
int GdipAddPathArcI(GpPath *path, int x, int y, int width, int height, float startAngle, float sweepAngle);
int GdipClosePathFigure(GpPath *path);
int GdipCreateRegionPath(GpPath *path, GpRegion **region);
int GdipDeletePath(GpPath *path);

int EmptyWorkingSet(void *process)
{
    return process != NULL;
}

int SetProcessWorkingSetSize(void *process, int minimumSize, int maximumSize)
{
    return process != NULL;
}

/* Nothing holds the mouse capture and nothing handles the message: Windows answers TRUE and 0. */
int ReleaseCapture(void)
{
    return 1;
}

int SendMessage(void *window, int message, int wParam, int lParam)
{
    return 0;
}

/* The rectangle (left, top)-(right, bottom) whose corners are quarters of a width x height ellipse. */
void *CreateRoundRectRgn(int left, int top, int right, int bottom, int width, int height)
{
    GpPath *path = NULL;
    GpRegion *region = NULL;
    if (GdipCreatePath(0, &path) != 0)
        return NULL;
    GdipAddPathArcI(path, left, top, width, height, 180, 90);
    GdipAddPathArcI(path, right - width, top, width, height, 270, 90);
    GdipAddPathArcI(path, right - width, bottom - height, width, height, 0, 90);
    GdipAddPathArcI(path, left, bottom - height, width, height, 90, 90);
    GdipClosePathFigure(path);
    GdipCreateRegionPath(path, &region);
    GdipDeletePath(path);
    return region;
}
