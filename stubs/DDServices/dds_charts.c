/*
 * Part of the stand-in for the native FF DD-services library (see ddsstandin.h): the getters of
 * charts, graphs, axes, sources, waveforms, grids and images. Each reads the keys of its item's
 * line in the .ddt (CHART type= cycle= height= width= length= members=, SOURCE members= yaxis=
 * color=, AXIS min= max= unit= scaling=, GRAPH height= width= cycle= members=, WAVEFORM type= x= y=
 * yaxis= color=, GRID vectors=, IMAGE file=); a member or axis is the item of that id in the same
 * opened block. What is built from a line once (grid vectors, waveform points, image bytes) is
 * kept for every opened copy of the description.
 */
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include "ddsstandin.h"

/* One point of a waveform, as stubs/DDServices/NativeTypes.cs declares it: a number (type 1) or
   the id of a variable of the block (type 2). */
typedef struct { unsigned short type; unsigned short flags; unsigned id; double value; } DATA_ITEM;
typedef struct { unsigned short count; unsigned short limit; DATA_ITEM *list; } DATA_ITEM_LIST;
enum { DDS_DATA_CONSTANT = 1, DDS_DATA_REFERENCE = 2 };

/* What is built once from an item's line. */
typedef struct DDS_CHARTDATA
{
    const DDS_DEF *def;
    int nvectors;                  /* GRID: vectors="Label:ids|Label:ids" */
    char **labels;
    int *counts;
    unsigned **ids;
    DATA_ITEM_LIST x, y;           /* WAVEFORM: x="v;v" y="v;v" (numbers or variable names) */
    unsigned char *image;          /* IMAGE: the bytes of file= beside the .ddt */
    unsigned imageSize;
    struct DDS_CHARTDATA *next;
} DDS_CHARTDATA;

static DDS_CHARTDATA *g_data;

static const char *g_sizes[] = { "XX_SMALL", "X_SMALL", "SMALL", "MEDIUM", "LARGE", "X_LARGE", "XX_LARGE" };
static const char *g_chartTypes[] = { "GAUGE", "HORIZ_BAR", "SCOPE", "STRIP", "SWEEP", "VERT_BAR" };
static const char *g_waveFormTypes[] = { "XY", "YT", "HORIZONTAL", "VERTICAL" };
static const char *g_scalings[] = { "LINEAR", "LOG" };

/* The 1-based position of key='s text in names (the DDS code), 0 if absent or unknown. */
static int code(const DDS_ITEM *item, const char *key, const char **names, int count)
{
    const char *text = dds_key(item->def->line, key);
    for (int i = 0; text != NULL && i < count; i++)
        if (strcmp(text, names[i]) == 0)
            return i + 1;
    return 0;
}

static double number(const DDS_ITEM *item, const char *key)
{
    double value = 0;
    dds_number(dds_key(item->def->line, key), &value);
    return value;
}

/* The item of the block that key= names by its id. */
static DDS_ITEM *linked(const DDS_ITEM *item, const char *key, int itemType)
{
    double id;
    if (!dds_number(dds_key(item->def->line, key), &id))
        return NULL;
    dds_lock();
    DDS_ITEM *target = dds_item(item->block, (unsigned)id, itemType);
    dds_unlock();
    return target;
}

/* Member index of an item's members= list, as an item of the block. */
static DDS_ITEM *member(const DDS_ITEM *item, int index, int itemType)
{
    if (index < 0 || index >= item->def->nids)
        return NULL;
    dds_lock();
    DDS_ITEM *target = dds_item(item->block, item->def->ids[index], itemType);
    dds_unlock();
    return target;
}

/* "v;v": each a number or the name of a variable of the block. */
static void parse_points(const DDS_ITEM *item, const char *key, DATA_ITEM_LIST *points)
{
    const char *text = dds_key(item->def->line, key);
    char entry[64];
    while (text != NULL && *text != '\0')
    {
        size_t n = strcspn(text, ";");
        DATA_ITEM *grown = realloc(points->list, (points->count + 1) * sizeof(DATA_ITEM));
        if (grown == NULL || n >= sizeof entry)
            break;
        points->list = grown;
        memcpy(entry, text, n);
        entry[n] = '\0';
        DATA_ITEM *point = &points->list[points->count];
        memset(point, 0, sizeof *point);
        DDS_ITEM *var = dds_item_by_name(item->block, entry, DDS_ITEM_VAR);
        if (dds_number(entry, &point->value))
            point->type = DDS_DATA_CONSTANT;
        else if (var != NULL)
            point->type = DDS_DATA_REFERENCE, point->id = var->h.ItemId;
        else
            fprintf(stderr, "ddsstandin: %s of %s: %s is no number and no variable\n", key, item->def->name, entry);
        points->count += point->type != 0;
        points->limit = points->count;
        text += n + (text[n] == ';');
    }
}

/* "Label:ids|Label:ids". */
static void parse_vectors(DDS_CHARTDATA *data, const char *text)
{
    while (text != NULL && *text != '\0')
    {
        size_t n = strcspn(text, "|");
        const char *colon = memchr(text, ':', n);
        char *ids = colon != NULL ? strndup(colon + 1, n - (colon - text) - 1) : NULL;
        char **labels = realloc(data->labels, (data->nvectors + 1) * sizeof(char *));
        if (labels != NULL)
            data->labels = labels;
        int *counts = realloc(data->counts, (data->nvectors + 1) * sizeof(int));
        if (counts != NULL)
            data->counts = counts;
        unsigned **lists = realloc(data->ids, (data->nvectors + 1) * sizeof(unsigned *));
        if (lists != NULL)
            data->ids = lists;
        if (ids == NULL || labels == NULL || counts == NULL || lists == NULL
            || (data->counts[data->nvectors] = dds_parse_ids(ids, &data->ids[data->nvectors])) < 0)
        {
            fprintf(stderr, "ddsstandin: expected Label:ids in the vectors of a grid\n");
            free(ids);
            return;
        }
        free(ids);
        data->labels[data->nvectors++] = strndup(text, colon - text);
        text += n + (text[n] == '|');
    }
}

/* The bytes of the file beside the .ddt. */
static void read_image(DDS_CHARTDATA *data, const DDS_ITEM *item)
{
    const char *file = dds_key(item->def->line, "file");
    const char *ddt = item->block->device->path;
    const char *slash = strrchr(ddt, '/');
    char path[4096];
    if (file == NULL)
        return;
    snprintf(path, sizeof path, "%.*s%s", slash != NULL ? (int)(slash - ddt + 1) : 0, ddt, file);
    FILE *stream = fopen(path, "rb");
    long length = -1;
    if (stream != NULL && fseek(stream, 0, SEEK_END) == 0 && (length = ftell(stream)) > 0 && fseek(stream, 0, SEEK_SET) == 0
        && (data->image = malloc(length)) != NULL && fread(data->image, 1, length, stream) == (size_t)length)
        data->imageSize = (unsigned)length;
    else
        fprintf(stderr, "ddsstandin: cannot read the image %s\n", path);
    if (stream != NULL)
        fclose(stream);
}

/* What was built from the item's line, built on first use. */
static DDS_CHARTDATA *chart_data(const DDS_ITEM *item)
{
    DDS_CHARTDATA *data;
    dds_lock();
    for (data = g_data; data != NULL && data->def != item->def; data = data->next)
        ;
    if (data == NULL && (data = calloc(1, sizeof *data)) != NULL)
    {
        data->def = item->def;
        if (item->h.ItemType == DDS_ITEM_GRID)
            parse_vectors(data, dds_key(item->def->line, "vectors"));
        else if (item->h.ItemType == DDS_ITEM_WAVEFORM)
            parse_points(item, "x", &data->x), parse_points(item, "y", &data->y);
        else if (item->h.ItemType == DDS_ITEM_IMAGE)
            read_image(data, item);
        data->next = g_data;
        g_data = data;
    }
    dds_unlock();
    return data;
}

/* ---- Charts ----------------------------------------------------------------------------------- */

/* DDS chart type codes 1..6: gauge, horizontal bar, scope, strip, sweep, vertical bar. */
int ChartGetType(DDS_ITEM *chart) { return code(chart, "type", g_chartTypes, 6); }
unsigned ChartGetCycleTime(DDS_ITEM *chart) { return (unsigned)number(chart, "cycle"); }
/* Named sizes 1 (XX_SMALL) .. 7 (XX_LARGE), 0 without one. */
int ChartGetHeight(DDS_ITEM *chart) { return code(chart, "height", g_sizes, 7); }
int ChartGetWidth(DDS_ITEM *chart) { return code(chart, "width", g_sizes, 7); }
unsigned ChartGetLength(DDS_ITEM *chart) { return (unsigned)number(chart, "length"); }
int ChartGetSourceCount(DDS_ITEM *chart) { return chart->def->nids; }
DDS_ITEM *ChartGetSource(DDS_ITEM *chart, int index) { return member(chart, index, DDS_ITEM_SOURCE); }

/* ---- Graphs, axes, sources and waveforms ------------------------------------------------------ */

int GraphGetHeight(DDS_ITEM *graph) { return code(graph, "height", g_sizes, 7); }
int GraphGetWidth(DDS_ITEM *graph) { return code(graph, "width", g_sizes, 7); }
unsigned GraphGetCycleTime(DDS_ITEM *graph) { return (unsigned)number(graph, "cycle"); }
int GraphGetWaveFormCount(DDS_ITEM *graph, int resolve) { return graph->def->nids; }
DDS_ITEM *GraphGetWaveForm(DDS_ITEM *graph, int index, int resolve) { return member(graph, index, DDS_ITEM_WAVEFORM); }

const char *AxisGetUnit(DDS_ITEM *axis) { return dds_key(axis->def->line, "unit"); }
/* 1 linear (also without scaling=), 2 logarithmic. */
int AxisGetScaling(DDS_ITEM *axis) { int scaling = code(axis, "scaling", g_scalings, 2); return scaling != 0 ? scaling : 1; }
double AxisGetMinValue(DDS_ITEM *axis) { return number(axis, "min"); }
double AxisGetMaxValue(DDS_ITEM *axis) { return number(axis, "max"); }

/* Colours as 0xRRGGBB. */
int SourceGetLineColor(DDS_ITEM *source) { return (int)number(source, "color"); }
DDS_ITEM *SourceGetYAxis(DDS_ITEM *source, int resolve) { return linked(source, "yaxis", DDS_ITEM_AXIS); }
int SourceGetMemberCount(DDS_ITEM *source, int resolve) { return source->def->nids; }
DDS_ITEM *SourceGetMember(DDS_ITEM *source, int index, int resolve) { return member(source, index, DDS_ITEM_VAR); }

/* DDS waveform type codes 1..4: XY, YT, horizontal, vertical. */
unsigned WaveFormGetType(DDS_ITEM *waveForm) { return (unsigned)code(waveForm, "type", g_waveFormTypes, 4); }
int WaveFormGetLineColor(DDS_ITEM *waveForm) { return (int)number(waveForm, "color"); }
DDS_ITEM *WaveFormGetYAxis(DDS_ITEM *waveForm, int resolve) { return linked(waveForm, "yaxis", DDS_ITEM_AXIS); }

/* The points; the list's items are the library's (never freed by the caller). */
DATA_ITEM_LIST *WaveFormGetXValues(DDS_ITEM *waveForm, DATA_ITEM_LIST *values)
{
    DDS_CHARTDATA *data = chart_data(waveForm);
    return data != NULL ? (*values = data->x, values) : NULL;
}

DATA_ITEM_LIST *WaveFormGetYValues(DDS_ITEM *waveForm, DATA_ITEM_LIST *values)
{
    DDS_CHARTDATA *data = chart_data(waveForm);
    return data != NULL ? (*values = data->y, values) : NULL;
}

/* ---- Grids and images ------------------------------------------------------------------------- */

int GridGetVectorCount(DDS_ITEM *grid)
{
    DDS_CHARTDATA *data = chart_data(grid);
    return data != NULL ? data->nvectors : 0;
}

const char *GridGetVectorLabel(DDS_ITEM *grid, int vector)
{
    DDS_CHARTDATA *data = chart_data(grid);
    return data != NULL && vector >= 0 && vector < data->nvectors ? data->labels[vector] : NULL;
}

int GridGetVectorItemCount(DDS_ITEM *grid, int vector)
{
    DDS_CHARTDATA *data = chart_data(grid);
    return data != NULL && vector >= 0 && vector < data->nvectors ? data->counts[vector] : 0;
}

DDS_ITEM *GridGetVectorItem(DDS_ITEM *grid, int vector, int index)
{
    DDS_CHARTDATA *data = chart_data(grid);
    if (data == NULL || vector < 0 || vector >= data->nvectors || index < 0 || index >= data->counts[vector])
        return NULL;
    dds_lock();
    DDS_ITEM *var = dds_item(grid->block, data->ids[vector][index], DDS_ITEM_VAR);
    dds_unlock();
    return var;
}

const unsigned char *ImageGetData(DDS_ITEM *image)
{
    DDS_CHARTDATA *data = chart_data(image);
    return data != NULL ? data->image : NULL;
}

unsigned ImageGetDataSize(DDS_ITEM *image)
{
    DDS_CHARTDATA *data = chart_data(image);
    return data != NULL ? data->imageSize : 0;
}
