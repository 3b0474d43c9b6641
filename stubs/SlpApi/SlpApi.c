/*
 * Stand-in for SlpApi.dll, the native SDK of the Smart Label Printer software.
 *
 * This is not the printer's SDK. It lets SlpVisitor and SlpVisitorDesigner run on Windows where
 * the printer software is not installed. It holds exactly the functions that MelvavioSlpApi
 * calls, in the signatures of its DllImports, and does their work with Windows GDI: one printer
 * whose name says that it is this stand-in, 300 dpi, and a label of 89 x 57 mm kept as a white
 * 1-bit bitmap. Text and lines are drawn into that bitmap and measured with the same GDI fonts;
 * SlpCopyLabelToClipboard hands it over as a monochrome bitmap. Printing itself does not come here:
 * MelvavioSlpPrint sends the label to the Windows printer of the same name.
 *
 * Build: see the Makefile beside this file (32 bit, stdcall, undecorated export names).
 */
#include <windows.h>

#define SLPAPI __declspec(dllexport)

static const wchar_t PrinterName[] = L"SLP stand-in printer";
static const char Version[] = "SlpApi stand-in 1.0";

enum { Dpi = 300 };
enum { LabelWidthMM100 = 8900, LabelHeightMM100 = 5700 };
/* attribute flags of SlpCreateFont */
enum { AttrBold = 0x1, AttrItalic = 0x2, AttrUnderline = 0x4 };

static HDC LabelDC;          /* memory DC that holds the label while the printer is open */
static HBITMAP Label;         /* the label: 1 bit a dot, white is 1 */
static HGDIOBJ FirstBitmap;   /* the DC's own bitmap, put back on close */
static HWND ClipboardOwner;   /* message-only window; SetClipboardData needs an owner */

SLPAPI void WINAPI SlpClosePrinter(void);

static int LabelWidth(void)
{
    return MulDiv(LabelWidthMM100, Dpi, 2540);
}

static int LabelHeight(void)
{
    return MulDiv(LabelHeightMM100, Dpi, 2540);
}

/* maxLength counts the characters without the terminator */
SLPAPI int WINAPI SlpGetVersionEx(char *version, int maxLength)
{
    lstrcpynA(version, Version, maxLength + 1);
    return lstrlenA(Version);
}

SLPAPI int WINAPI SlpFindPrinters(BOOL allPrinters)
{
    return 1;
}

/* index runs from 1 to the count that SlpFindPrinters returns */
SLPAPI int WINAPI SlpGetPrinterName(int index, wchar_t *name, int maxLength)
{
    if (index != 1)
    {
        name[0] = L'\0';
        return 0;
    }
    lstrcpynW(name, PrinterName, maxLength + 1);
    return lstrlenW(PrinterName);
}

SLPAPI BOOL WINAPI SlpStartLabel(void)
{
    if (LabelDC == NULL)
        return FALSE;
    return PatBlt(LabelDC, 0, 0, LabelWidth(), LabelHeight(), WHITENESS);
}

/* the stand-in has one label size, whatever paper and orientation are asked for */
SLPAPI BOOL WINAPI SlpOpenPrinter(const wchar_t *name, int paperId, BOOL portrait)
{
    if (name == NULL || lstrcmpW(name, PrinterName) != 0)
        return FALSE;

    SlpClosePrinter();
    LabelDC = CreateCompatibleDC(NULL);
    Label = CreateBitmap(LabelWidth(), LabelHeight(), 1, 1, NULL);
    FirstBitmap = SelectObject(LabelDC, Label);
    SetTextColor(LabelDC, RGB(0, 0, 0));
    SetBkMode(LabelDC, TRANSPARENT);
    return SlpStartLabel();
}

SLPAPI void WINAPI SlpClosePrinter(void)
{
    if (LabelDC == NULL)
        return;
    SelectObject(LabelDC, FirstBitmap);
    DeleteObject(Label);
    DeleteDC(LabelDC);
    LabelDC = NULL;
    Label = NULL;
}

SLPAPI int WINAPI SlpGetPrinterDPI(void)
{
    return Dpi;
}

/* in dots */
SLPAPI int WINAPI SlpGetLabelWidth(void)
{
    return LabelWidth();
}

SLPAPI int WINAPI SlpGetLabelHeight(void)
{
    return LabelHeight();
}

SLPAPI HFONT WINAPI SlpCreateFont(const wchar_t *name, int points, int attributes)
{
    return CreateFontW(-MulDiv(points, Dpi, 72), 0, 0, 0,
                       (attributes & AttrBold) ? FW_BOLD : FW_NORMAL,
                       (attributes & AttrItalic) != 0,
                       (attributes & AttrUnderline) != 0,
                       FALSE, DEFAULT_CHARSET, OUT_DEFAULT_PRECIS, CLIP_DEFAULT_PRECIS,
                       NONANTIALIASED_QUALITY, DEFAULT_PITCH | FF_DONTCARE, name);
}

SLPAPI int WINAPI SlpDeleteFont(HFONT font)
{
    return DeleteObject(font);
}

/* measured in the label's DC, so with the fonts that draw */
static SIZE TextSize(HFONT font, const wchar_t *text)
{
    SIZE size = { 0, 0 };
    HGDIOBJ previous;

    if (LabelDC == NULL || text == NULL)
        return size;
    previous = SelectObject(LabelDC, font);
    GetTextExtentPoint32W(LabelDC, text, lstrlenW(text), &size);
    SelectObject(LabelDC, previous);
    return size;
}

SLPAPI int WINAPI SlpGetTextWidth(HFONT font, const wchar_t *text)
{
    return TextSize(font, text).cx;
}

SLPAPI int WINAPI SlpGetTextHeight(HFONT font, const wchar_t *text)
{
    return TextSize(font, text).cy;
}

/* x and y are the text's top left corner in dots */
SLPAPI BOOL WINAPI SlpDrawTextXY(int x, int y, HFONT font, const wchar_t *text)
{
    HGDIOBJ previous;
    BOOL done;

    if (LabelDC == NULL || text == NULL)
        return FALSE;
    previous = SelectObject(LabelDC, font);
    done = TextOutW(LabelDC, x, y, text, lstrlenW(text));
    SelectObject(LabelDC, previous);
    return done;
}

SLPAPI BOOL WINAPI SlpDrawLine(int xStart, int yStart, int xEnd, int yEnd, int thickness)
{
    HPEN pen;
    HGDIOBJ previous;
    BOOL done;

    if (LabelDC == NULL)
        return FALSE;
    pen = CreatePen(PS_SOLID, thickness, RGB(0, 0, 0));
    previous = SelectObject(LabelDC, pen);
    done = MoveToEx(LabelDC, xStart, yStart, NULL) && LineTo(LabelDC, xEnd, yEnd);
    SelectObject(LabelDC, previous);
    DeleteObject(pen);
    return done;
}

/* the clipboard gets a monochrome copy of the label and owns it from then on */
SLPAPI void WINAPI SlpCopyLabelToClipboard(void)
{
    HDC copyDC;
    HBITMAP copy;
    HGDIOBJ previous;

    if (LabelDC == NULL)
        return;

    copyDC = CreateCompatibleDC(NULL);
    copy = CreateBitmap(LabelWidth(), LabelHeight(), 1, 1, NULL);
    previous = SelectObject(copyDC, copy);
    BitBlt(copyDC, 0, 0, LabelWidth(), LabelHeight(), LabelDC, 0, 0, SRCCOPY);
    SelectObject(copyDC, previous);
    DeleteDC(copyDC);

    if (ClipboardOwner == NULL)
        ClipboardOwner = CreateWindowExW(0, L"STATIC", L"", 0, 0, 0, 0, 0, HWND_MESSAGE, NULL, NULL, NULL);
    if (OpenClipboard(ClipboardOwner))
    {
        EmptyClipboard();
        if (SetClipboardData(CF_BITMAP, copy) != NULL)
            copy = NULL;
        CloseClipboard();
    }
    if (copy != NULL)
        DeleteObject(copy);
}
