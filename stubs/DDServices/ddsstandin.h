/*
 * Stand-in for the native FF DD-services library (the DD interpreter the device driver 006 was
 * linked against; this project does not rebuild it). It reads one plain text device description
 * (<library>/<manufacturer %06X>/<device type %04X>/<devrev %02X><ddrev %02X>.ddt, format in
 * the header of the shipped 001_DDFDTFrameWork/DDLibrary/001234/0001/0101.ddt) and keeps, per opened block and side
 * (offline/online), its own copy of the block's items and their values.
 *
 * This header is the shared model of the stand-in's files: ddsstandin.c (parser, offline
 * functions, registration of the driver's callbacks) and the files of the online side, the method
 * engine and the chart getters, which read the keys they need from the kept key=value pairs.
 * Every managed layout below mirrors stubs/DDServices/NativeTypes.cs (LP64: x86-64, Arm64).
 */
#ifndef DDSSTANDIN_H
#define DDSSTANDIN_H

#include <stdint.h>

/* ---- Layouts the managed driver reads and writes ---------------------------------------- */

/* Leading part of every item: VMVar*, VMMenu*, VMMethod*, ... all point at it. */
typedef struct { int ItemType; unsigned ItemId; } VMBlockItem;

typedef struct { intptr_t Count; void **Items; } VMItemPtrArray;

typedef struct { char *str; unsigned short len; unsigned short flags; } DDS_STRING;

/* An evaluated value: numbers in val.i/u/f/d, strings in val.s (not NUL-terminated), date and
   time types as big-endian bytes in val.ca with their count in size. */
typedef struct
{
    unsigned short type;
    unsigned short size;
    union { float f; double d; unsigned u; int i; DDS_STRING s; unsigned char ca[8]; } val;
} EVAL_VAR_VALUE;

typedef struct { int DataLength; int BufferSize; unsigned char *Data; } OFC_DeviceValue;
typedef struct { unsigned short flags; unsigned val; int subindex; } P_REF;
typedef struct { int block_handle; void *app_info; } ENV_INFO;
typedef struct { int count; char **items; } SELECT_LIST;
/* 84 bytes, allocated by the driver (Marshal.AllocHGlobal) and filled by Reset/set below. */
typedef struct { unsigned ErrorClass, ErrorCode, AdditionalCode; char text[72]; } FFErrorState;

/* The driver's delegators: the GCHandle of its callback dispatcher is at @4 (communications and
   method UI provider) or @8 (read/write listener, owned by this library). */
typedef struct { int vtable; int handle; } DDS_PROVIDER;
typedef struct { int vtable; int name; int handle; } DDS_LISTENER;

/* DDS variable type codes (VarGetType). */
enum { DDS_INTEGER = 2, DDS_UNSIGNED, DDS_FLOAT, DDS_DOUBLE, DDS_ENUMERATED, DDS_BIT_ENUMERATED,
       DDS_INDEX, DDS_ASCII, DDS_PACKED_ASCII, DDS_PASSWORD, DDS_BITSTRING, DDS_DATE, DDS_TIME,
       DDS_DATE_AND_TIME, DDS_DURATION, DDS_EUC, DDS_OCTETSTRING, DDS_VISIBLESTRING, DDS_TIME_VALUE };

/* VMBlockItem.ItemType of the keywords of the .ddt. */
enum { DDS_ITEM_VAR = 1, DDS_ITEM_MENU = 3, DDS_ITEM_METHOD = 5, DDS_ITEM_CHART = 21,
       DDS_ITEM_GRAPH = 22, DDS_ITEM_AXIS = 23, DDS_ITEM_WAVEFORM = 24, DDS_ITEM_SOURCE = 25,
       DDS_ITEM_GRID = 27, DDS_ITEM_IMAGE = 28 };

/* ---- The description as read from the .ddt (shared by every opened copy) ---------------- */

typedef struct { const char *key; const char *value; } DDS_PAIR;

/* One line: KEYWORD [word] key=value ... (word: the kind of a STEP line, else NULL). */
typedef struct
{
    const char *keyword;
    const char *word;
    int npairs;
    DDS_PAIR *pairs;
    int lineNo;
} DDS_LINE;

#define DDS_MAX_VALUE 256

typedef struct
{
    const DDS_LINE *line;          /* all key=value pairs of the item's line */
    int itemType;
    unsigned id;
    const char *name, *label, *help;
    int nids;                      /* items= (menus) or members= (charts, sources, graphs) */
    unsigned *ids;
    const DDS_LINE *steps;         /* METHOD: its STEP lines, in order */
    int nsteps;
    /* VAR */
    int type, size, readable, writable, local, dynamic, valid;
    int nenums;
    unsigned *enumValues;
    const char **enumLabels;
    const char **enumHelps;        /* NULL where the entry has no help */
    int hasMin, hasMax;
    double min, max;
    int hasValue, initLen;
    unsigned char initValue[DDS_MAX_VALUE];
} DDS_DEF;

typedef struct
{
    const DDS_LINE *line;
    const char *tag;
    unsigned root;
    int strev;
    int ndefs;
    DDS_DEF *defs;
} DDS_BLOCKDEF;

typedef struct DDS_DEVICE
{
    char *path;                    /* the .ddt it was read from */
    char *text;                    /* the file's text; every string above points into it */
    unsigned manufacturer, devtype, devrev, ddrev;
    int nlines;
    DDS_LINE *lines;
    int ndefs;
    DDS_DEF *defs;                 /* the items of all blocks; each block holds a run of them */
    int nblocks;
    DDS_BLOCKDEF *blocks;
    struct DDS_DEVICE *next;
} DDS_DEVICE;

/* ---- Opened blocks: one per DDSWrapperOpenBlock, each with its own items and values --------- */

struct DDS_BLOCK;

typedef struct
{
    VMBlockItem h;                 /* @0: what the driver reads */
    struct DDS_BLOCK *block;
    const DDS_DEF *def;
    /* VAR: the value as its device encoding (big-endian in `size` bytes, float IEEE-754, date and
       time types raw), strings without their blank padding; see dds_value_* below. */
    int hasValue, len;
    unsigned char value[DDS_MAX_VALUE];
    int pending;                   /* free for the online side (a result waiting for its event) */
} DDS_ITEM;

typedef struct DDS_BLOCK
{
    /* VMBlock as NativeTypes.cs declares it (88 bytes) */
    int RootMenuId, stRevIndex;
    struct DDS_BLOCK *variables, *menus, *methods;    /* the tables are views of the block */
    VMItemPtrArray *axis, *sources, *waveForm, *charts, *graphs, *grids, *images;
    /* the stand-in's own */
    int handle, online, key;       /* key: the connection key of an online block */
    unsigned short station;
    char *tag;
    const DDS_DEVICE *device;
    const DDS_BLOCKDEF *def;
    int nitems;
    DDS_ITEM *items;
    VMItemPtrArray arrays[7];
    void *ext;                     /* free for the online side and the method engine */
} DDS_BLOCK;

/* The device image: the driver allocates 8 bytes and reads Pool, which is the block. */
typedef struct { DDS_BLOCK *Pool; } InterpreterDeviceImage;

/* ---- The driver's callbacks (Module statics), registered by DDSWrapperRegisterCallbacks in
        this order (006 Module.Impl.cs RegisterCallbackDispatcher). Call none with the lock held. */
typedef struct
{
    unsigned char (*CommunicationsProviderInitialiseDeviceConnection)(DDS_PROVIDER *d, int key, void *route, unsigned short station);
    unsigned char (*CommunicationsProviderReadParameterValue)(DDS_PROVIDER *d, int key, const char *tag, unsigned offset, unsigned subindex, OFC_DeviceValue *value);
    unsigned char (*CommunicationsProviderWriteParameterValue)(DDS_PROVIDER *d, int key, const char *tag, unsigned offset, unsigned subindex, OFC_DeviceValue *value);
    FFErrorState *(*CommunicationsProviderGetLastCommResult)(DDS_PROVIDER *d, int key);
    unsigned (*iDTM_get_last_response_code_for_block)(int blockHandle);
    void (*ListenerOnReadWriteEnds)(DDS_LISTENER *l, int blockHandle, const char *ddsName, int type);
    void (*ListenerOnReadWriteError)(DDS_LISTENER *l, int blockHandle, const char *ddsName, int type);
    void (*ListenerOnReadWriteQueueEmpty)(DDS_LISTENER *l, int blockHandle);
    int (*MethodUIProcessMethodStarting)(DDS_PROVIDER *d, ENV_INFO *env, unsigned methodId);
    int (*MethodUIProcessMethodComplete)(DDS_PROVIDER *d, ENV_INFO *env, unsigned methodId, int result);
    int (*MethodUIDisplayMsgAndAcknowledge)(DDS_PROVIDER *d, ENV_INFO *env, const char *text);
    int (*MethodUIDisplayMsgAndReturnImmediately)(DDS_PROVIDER *d, ENV_INFO *env, const char *text);
    int (*MethodUIUserInputVariableValue)(DDS_PROVIDER *d, ENV_INFO *env, const char *text, P_REF *ref, EVAL_VAR_VALUE *value);
    int (*MethodUIUserInputSelectionList)(DDS_PROVIDER *d, ENV_INFO *env, const char *text, SELECT_LIST *list, int *selection);
} DDS_CALLBACKS;

extern DDS_CALLBACKS dds_callbacks;
extern DDS_PROVIDER *dds_comm_provider;     /* first argument of the communications callbacks */
extern DDS_PROVIDER *dds_method_ui_provider; /* first argument of the method UI callbacks */
extern DDS_LISTENER *dds_listener;          /* first argument of the listener callbacks */

/* ---- Helpers for the stand-in's files ------------------------------------------------------ */

/* One recursive lock around the model. */
void dds_lock(void);
void dds_unlock(void);

/* The text of key= of a line, NULL if absent. */
const char *dds_key(const DDS_LINE *line, const char *key);
/* A number (decimal, may be negative or have a fraction, or 0x hex); 0 if the text is none. */
int dds_number(const char *text, double *number);
/* A comma-separated id list into *ids (malloc'd); the count, -1 if malformed. */
int dds_parse_ids(const char *text, unsigned **ids);

/* Opened blocks and their items (under the lock). */
DDS_BLOCK *dds_block(int handle);
DDS_ITEM *dds_item(DDS_BLOCK *block, unsigned id, int itemType);   /* itemType 0: any kind */
DDS_ITEM *dds_item_by_name(DDS_BLOCK *block, const char *name, int itemType);

/* Values of variables (under the lock). */
int dds_value_get(const DDS_ITEM *var, EVAL_VAR_VALUE *value);  /* 0 if it has none */
int dds_value_set(DDS_ITEM *var, const EVAL_VAR_VALUE *value);  /* 0: out of range or too long */
/* The device bytes (big-endian, strings blank-padded to the size); their count, -1 if none. */
int dds_value_to_device(const DDS_ITEM *var, unsigned char *bytes, int capacity);
/* Stores device bytes as the value (trailing blanks of strings dropped); 0 if they don't fit. */
int dds_value_from_device(DDS_ITEM *var, const unsigned char *bytes, int count);

/* Exports of the other files, as 006 binds them (lazily, by name):
   dds_online.c  unsigned char DDSWrapperReadValue(void *wrapper, unsigned blockHandle, unsigned itemId, unsigned subindex, unsigned options);
                 unsigned char DDSWrapperWriteValue(void *wrapper, unsigned blockHandle, unsigned itemId, unsigned subindex, unsigned options);
                 unsigned char VarReadValue(DDS_ITEM *var, EVAL_VAR_VALUE *value, unsigned char *changed, int fromDevice);
                 void VarReadWritePool_ReadInitialVariables(DDS_BLOCK *pool);
                 void VarReadWritePool_IssueCallbackEvents(DDS_BLOCK *pool);
   dds_method.c  unsigned char DeviceImageExecuteMethod(InterpreterDeviceImage *image, DDS_ITEM *method, int wait);
   dds_charts.c  the Chart*, Graph*, Grid*, Axis*, Source*, WaveForm* and Image* getters (BlockGet<kind>
                 and the item texts are in ddsstandin.c). */

#endif
