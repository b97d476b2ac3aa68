/* Stand-in for the native drawing reader that dllProxy loads (dllProxy.exe dxfreader.dll). It
 * reads the ENTITIES section of an ASCII DXF file into one text record per entity, each ending
 * with ',', and fits the drawing's extents into a rectangle. Built as a shared object under the
 * Windows name, so the viewer passes the same name everywhere. */
#define _GNU_SOURCE
#include <locale.h>
#include <math.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>

static char **records;
static int count, current;
static double minX, minY, maxX, maxY;
static char scaleDelta[128];

/* The entity being read: its type and the group values gathered so far. */
static char type[64];
static double *xs, *ys;
static int nx, ny, cap;
static double x11, y11, radius, startAngle, endAngle;
static int flags, degree;

/* Numbers are read and printed in the C locale; returns the locale to restore. */
static locale_t useCLocale(void)
{
    static locale_t c;
    if (!c)
        c = newlocale(LC_NUMERIC_MASK, "C", (locale_t)0);
    return uselocale(c);
}

static void extend(double x, double y)
{
    if (x < minX) minX = x;
    if (x > maxX) maxX = x;
    if (y < minY) minY = y;
    if (y > maxY) maxY = y;
}

static void store(int code, const char *value)
{
    double v = atof(value);
    if ((code == 10 || code == 20) && (nx == cap || ny == cap)) {
        cap = cap ? cap * 2 : 16;
        xs = realloc(xs, cap * sizeof *xs);
        ys = realloc(ys, cap * sizeof *ys);
    }
    switch (code) {
    case 10: xs[nx++] = v; break;
    case 20: ys[ny++] = v; break;
    case 11: x11 = v; break;
    case 21: y11 = v; break;
    case 40: radius = v; break;
    case 50: startAngle = v; break;
    case 51: endAngle = v; break;
    case 70: flags = (int)v; break;
    case 71: degree = (int)v; break;
    }
}

/* Turns the entity just read into its record; other entity types give none. */
static void emit(void)
{
    int n = nx < ny ? nx : ny;
    char *text;
    size_t size;
    FILE *out = open_memstream(&text, &size);
    if (!strcmp(type, "LINE") && n >= 1) {
        fprintf(out, "Line,%.10g,%.10g,%.10g,%.10g,", xs[0], ys[0], x11, y11);
        extend(xs[0], ys[0]);
        extend(x11, y11);
    } else if (!strcmp(type, "LWPOLYLINE") && n >= 2) {
        fprintf(out, "Polyline,");
        for (int i = 0; i < n; i++) {
            fprintf(out, "%.10g,%.10g,", xs[i], ys[i]);
            extend(xs[i], ys[i]);
        }
        if (flags & 1)
            fprintf(out, "%.10g,%.10g,", xs[0], ys[0]);
    } else if ((!strcmp(type, "CIRCLE") || !strcmp(type, "ARC")) && n >= 1) {
        if (type[0] == 'C')
            fprintf(out, "Circle,%.10g,%.10g,%.10g,", xs[0], ys[0], radius);
        else
            fprintf(out, "Arc,%.10g,%.10g,%.10g,%.10g,%.10g,", startAngle, endAngle, radius, xs[0], ys[0]);
        extend(xs[0] - radius, ys[0] - radius);
        extend(xs[0] + radius, ys[0] + radius);
    } else if (!strcmp(type, "SPLINE") && degree == 3 && n == 4) {
        fprintf(out, "Bezier,");
        for (int i = 0; i < 4; i++) {
            fprintf(out, "%.10g,%.10g,", xs[i], ys[i]);
            extend(xs[i], ys[i]);
        }
    }
    fclose(out);
    if (size > 0) {
        records = realloc(records, (count + 1) * sizeof *records);
        records[count++] = text;
    } else
        free(text);
}

/* Frees the records of the last file; its extents stay for returnScaleDelta. */
void *cleanUp(void)
{
    for (int i = 0; i < count; i++)
        free(records[i]);
    free(records);
    records = NULL;
    count = current = 0;
    return NULL;
}

int buildEntities(char *path)
{
    char code[256], value[4096];
    int inEntities = 0, sectionStarts = 0;
    FILE *file = fopen(path, "r");
    if (!file)
        return 0;
    locale_t previous = useCLocale();
    cleanUp();
    minX = minY = INFINITY;
    maxX = maxY = -INFINITY;
    type[0] = 0;
    while (fgets(code, sizeof code, file) && fgets(value, sizeof value, file)) {
        int groupCode = atoi(code);
        value[strcspn(value, "\r\n")] = 0;
        char *v = value + strspn(value, " \t");
        if (groupCode == 0) {
            if (type[0])
                emit();
            type[0] = 0;
            sectionStarts = !strcmp(v, "SECTION");
            if (!strcmp(v, "ENDSEC"))
                inEntities = 0;
            else if (inEntities) {
                snprintf(type, sizeof type, "%s", v);
                nx = ny = flags = degree = 0;
            }
        } else if (groupCode == 2 && sectionStarts)
            inEntities = !strcmp(v, "ENTITIES");
        else if (type[0])
            store(groupCode, v);
    }
    if (type[0])
        emit();
    fclose(file);
    uselocale(previous);
    return 1;
}

const char *returnEntity(void)
{
    return current < count ? records[current] : "";
}

int getNextEntity(void)
{
    if (current + 1 >= count)
        return 0;
    current++;
    return 1;
}

/* "scale,deltaX,deltaY" that fits the last file's extents into the rectangle's pixels: the
 * leftmost point on column left, the rightmost at most on right - 1, and, in Draw's flipped rows
 * (height - y * scale - deltaY, height being top + bottom), the lowest point on row bottom - 1
 * and the highest at least on row top. */
const char *returnScaleDelta(double left, double top, double right, double bottom)
{
    double scaleX = (right - left - 1) / (maxX - minX);
    double scaleY = (bottom - top - 1) / (maxY - minY);
    double scale = scaleX < scaleY ? scaleX : scaleY;
    locale_t previous = useCLocale();
    snprintf(scaleDelta, sizeof scaleDelta, "%.10g,%.10g,%.10g", scale, left - minX * scale, top + 1 - minY * scale);
    uselocale(previous);
    return scaleDelta;
}
