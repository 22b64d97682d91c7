/* Stand-in for gdi32's GetDeviceCaps, which DPIHelper calls and Mono's libgdiplus lacks.
 * It answers from the X screen (Xvfb under the tests): HORZRES the width, VERTRES and
 * DESKTOPVERTRES the height, LOGPIXELSX/LOGPIXELSY the dots per inch; any other index gives 0.
 * Melraria.dll.config maps gdi32.dll to this library. */
#include <X11/Xlib.h>

enum { HORZRES = 8, VERTRES = 10, LOGPIXELSX = 88, LOGPIXELSY = 90, DESKTOPVERTRES = 117 };

static int dpi(int pixels, int millimetres)
{
    return millimetres > 0 ? (int)(pixels * 25.4 / millimetres + 0.5) : 96;
}

int GetDeviceCaps(void *hdc, int index)
{
    Display *display = XOpenDisplay(NULL);
    int screen, value = 0;

    (void)hdc;
    if (display == NULL)
        return 0;
    screen = DefaultScreen(display);
    switch (index) {
    case HORZRES: value = DisplayWidth(display, screen); break;
    case VERTRES:
    case DESKTOPVERTRES: value = DisplayHeight(display, screen); break;
    case LOGPIXELSX: value = dpi(DisplayWidth(display, screen), DisplayWidthMM(display, screen)); break;
    case LOGPIXELSY: value = dpi(DisplayHeight(display, screen), DisplayHeightMM(display, screen)); break;
    }
    XCloseDisplay(display);
    return value;
}
