/*
 * Stand-in for the native FF DD-services library (the DD interpreter the device driver 006 was
 * linked against; this project does not rebuild it), see ddsstandin.h: the parser of the text
 * device description (.ddt), the opened blocks with their own items and values, the functions
 * the driver calls for its offline data set and the registration of the driver's callbacks.
 * Nothing here is canned: every answer comes from the .ddt that DDSWrapperLoadDevice and
 * DDSWrapperOpenBlock read from the library path the driver set.
 */
#include "ddsstandin.h"

#include <ctype.h>
#include <dirent.h>
#include <float.h>
#include <math.h>
#include <pthread.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <strings.h>

DDS_CALLBACKS dds_callbacks;
DDS_PROVIDER *dds_comm_provider;
DDS_PROVIDER *dds_method_ui_provider;
DDS_LISTENER *dds_listener;

static pthread_mutex_t g_lock;
static pthread_once_t g_lockOnce = PTHREAD_ONCE_INIT;
static char *g_libraryPath;
static DDS_DEVICE *g_devices;
static DDS_BLOCK **g_blocks;
static int g_nblocks;
static int g_counter;              /* block handles and connection keys */
static int g_wrapper;              /* the opaque OFC_DDSWrapper */

static void lock_init(void)
{
    pthread_mutexattr_t attr;
    pthread_mutexattr_init(&attr);
    pthread_mutexattr_settype(&attr, PTHREAD_MUTEX_RECURSIVE);
    pthread_mutex_init(&g_lock, &attr);
}

void dds_lock(void)
{
    pthread_once(&g_lockOnce, lock_init);
    pthread_mutex_lock(&g_lock);
}

void dds_unlock(void)
{
    pthread_mutex_unlock(&g_lock);
}

/* ---- Text helpers --------------------------------------------------------------------------- */

const char *dds_key(const DDS_LINE *line, const char *key)
{
    for (int i = 0; line != NULL && i < line->npairs; i++)
        if (strcmp(line->pairs[i].key, key) == 0)
            return line->pairs[i].value;
    return NULL;
}

int dds_number(const char *text, double *number)
{
    char *end;
    if (text == NULL || *text == '\0' || isspace((unsigned char)*text))
        return 0;
    const char *digits = (*text == '-' || *text == '+') ? text + 1 : text;
    if (digits[0] == '0' && (digits[1] == 'x' || digits[1] == 'X'))
    {
        if (!isxdigit((unsigned char)digits[2]))
            return 0;
        *number = (double)strtoull(digits + 2, &end, 16) * (*text == '-' ? -1 : 1);
    }
    else
        *number = strtod(text, &end);
    return *end == '\0';
}

static int parse_id(const char *text, unsigned *id)
{
    double number;
    if (!dds_number(text, &number) || number < 0 || number > 0xFFFFFFFFu || number != floor(number))
        return 0;
    *id = (unsigned)number;
    return 1;
}

int dds_parse_ids(const char *text, unsigned **ids)
{
    int count = 0;
    char item[32];
    *ids = NULL;
    while (text != NULL && *text != '\0')
    {
        size_t n = strcspn(text, ",");
        unsigned *grown = realloc(*ids, (count + 1) * sizeof(unsigned));
        if (grown == NULL || n >= sizeof item)
            return free(grown != NULL ? grown : *ids), *ids = NULL, -1;
        *ids = grown;
        memcpy(item, text, n);
        item[n] = '\0';
        if (!parse_id(item, &(*ids)[count++]))
            return free(*ids), *ids = NULL, -1;
        text += n + (text[n] == ',');
    }
    return count;
}

static int fail(const char *path, int lineNo, const char *what, const char *detail)
{
    fprintf(stderr, "ddsstandin: %s:%d: %s%s%s\n", path, lineNo, what, detail ? " " : "", detail ? detail : "");
    return 0;
}

/* ---- Values --------------------------------------------------------------------------------- */

static int is_integral(int type)
{
    return type == DDS_INTEGER || type == DDS_UNSIGNED || type == DDS_ENUMERATED || type == DDS_BIT_ENUMERATED || type == DDS_INDEX;
}

static int is_number(int type)
{
    return is_integral(type) || type == DDS_FLOAT || type == DDS_DOUBLE;
}

static int is_string(int type)
{
    return type == DDS_ASCII || type == DDS_PACKED_ASCII || type == DDS_PASSWORD || type == DDS_EUC || type == DDS_OCTETSTRING || type == DDS_VISIBLESTRING;
}

/* The values a number of the type and size can hold. */
static void type_limits(int type, int size, double *low, double *high)
{
    if (type == DDS_FLOAT)
        *low = -FLT_MAX, *high = FLT_MAX;
    else if (type == DDS_DOUBLE)
        *low = -DBL_MAX, *high = DBL_MAX;
    else if (type == DDS_INTEGER)
        *low = -ldexp(1, 8 * size - 1), *high = ldexp(1, 8 * size - 1) - 1;
    else
        *low = 0, *high = ldexp(1, 8 * size) - 1;
}

/* A number as the big-endian encoding of the type in size bytes; 0 if the type can't hold it. */
static int encode_number(int type, int size, double number, unsigned char *bytes)
{
    double low, high;
    unsigned long long bits;
    type_limits(type, size, &low, &high);
    if (isnan(number) || number < low || number > high || (is_integral(type) && number != floor(number)))
        return 0;
    if (type == DDS_FLOAT)
    {
        float f = (float)number;
        unsigned u;
        memcpy(&u, &f, 4);
        bits = u;
    }
    else if (type == DDS_DOUBLE)
        memcpy(&bits, &number, 8);
    else
        bits = (unsigned long long)(long long)number;
    for (int i = size - 1; i >= 0; i--, bits >>= 8)
        bytes[i] = (unsigned char)bits;
    return 1;
}

static unsigned long long decode_bits(const unsigned char *bytes, int count)
{
    unsigned long long bits = 0;
    for (int i = 0; i < count; i++)
        bits = (bits << 8) | bytes[i];
    return bits;
}

/* The initial value= of a variable: a number, a text or hex: bytes. */
static int encode_text(const DDS_DEF *def, const char *text, unsigned char *bytes, int *count)
{
    double number;
    if (strncmp(text, "hex:", 4) == 0)
    {
        int n = (int)strlen(text + 4);
        if (n % 2 != 0 || n / 2 > def->size || (!is_string(def->type) && n / 2 != def->size))
            return 0;
        for (int i = 0; i < n / 2; i++)
        {
            unsigned byte;
            if (!isxdigit((unsigned char)text[4 + 2 * i]) || !isxdigit((unsigned char)text[5 + 2 * i]) || sscanf(text + 4 + 2 * i, "%2x", &byte) != 1)
                return 0;
            bytes[i] = (unsigned char)byte;
        }
        *count = n / 2;
        return 1;
    }
    if (is_string(def->type))
    {
        *count = (int)strlen(text);
        return *count <= def->size && (memcpy(bytes, text, *count), 1);
    }
    *count = def->size;
    return is_number(def->type) && dds_number(text, &number) && encode_number(def->type, def->size, number, bytes);
}

int dds_value_get(const DDS_ITEM *var, EVAL_VAR_VALUE *value)
{
    const DDS_DEF *def = var->def;
    unsigned long long bits = decode_bits(var->value, var->len);
    if (!var->hasValue)
        return 0;
    memset(value, 0, sizeof *value);
    value->type = (unsigned short)def->type;
    value->size = (unsigned short)def->size;
    if (def->type == DDS_INTEGER)
        value->val.i = (int)((long long)(bits << (64 - 8 * var->len)) >> (64 - 8 * var->len));
    else if (is_integral(def->type))
        value->val.u = (unsigned)bits;
    else if (def->type == DDS_FLOAT)
    {
        unsigned u = (unsigned)bits;
        memcpy(&value->val.f, &u, 4);
    }
    else if (def->type == DDS_DOUBLE)
        memcpy(&value->val.d, &bits, 8);
    else if (is_string(def->type))
    {
        value->val.s.str = (char *)var->value;
        value->val.s.len = (unsigned short)var->len;
    }
    else
    {
        memcpy(value->val.ca, var->value, var->len);
        value->size = (unsigned short)var->len;
    }
    return 1;
}

int dds_value_set(DDS_ITEM *var, const EVAL_VAR_VALUE *value)
{
    const DDS_DEF *def = var->def;
    double number;
    if (is_string(def->type))
    {
        if (value->val.s.len > def->size || (value->val.s.len > 0 && value->val.s.str == NULL))
            return 0;
        memcpy(var->value, value->val.s.str, value->val.s.len);
        var->len = value->val.s.len;
    }
    else if (is_number(def->type))
    {
        number = def->type == DDS_INTEGER ? value->val.i : def->type == DDS_FLOAT ? value->val.f
               : def->type == DDS_DOUBLE ? value->val.d : (double)value->val.u;
        if ((def->hasMin && number < def->min) || (def->hasMax && number > def->max)
            || !encode_number(def->type, def->size, number, var->value))
            return 0;
        var->len = def->size;
    }
    else
    {
        if (value->size != def->size || def->size > 8)
            return 0;
        memcpy(var->value, value->val.ca, def->size);
        var->len = def->size;
    }
    var->hasValue = 1;
    return 1;
}

int dds_value_to_device(const DDS_ITEM *var, unsigned char *bytes, int capacity)
{
    int size = var->def->size;
    if (!var->hasValue || capacity < size)
        return -1;
    memcpy(bytes, var->value, var->len);
    memset(bytes + var->len, ' ', size - var->len);
    return size;
}

int dds_value_from_device(DDS_ITEM *var, const unsigned char *bytes, int count)
{
    if (is_string(var->def->type) ? count > var->def->size : count != var->def->size)
        return 0;
    while (is_string(var->def->type) && count > 0 && bytes[count - 1] == ' ')
        count--;
    memcpy(var->value, bytes, count);
    var->len = count;
    var->hasValue = 1;
    return 1;
}

/* ---- The parser ------------------------------------------------------------------------------ */

static const struct { const char *keyword; int itemType; } g_keywords[] =
{
    { "VAR", DDS_ITEM_VAR }, { "MENU", DDS_ITEM_MENU }, { "METHOD", DDS_ITEM_METHOD },
    { "CHART", DDS_ITEM_CHART }, { "GRAPH", DDS_ITEM_GRAPH }, { "AXIS", DDS_ITEM_AXIS },
    { "WAVEFORM", DDS_ITEM_WAVEFORM }, { "SOURCE", DDS_ITEM_SOURCE }, { "GRID", DDS_ITEM_GRID },
    { "IMAGE", DDS_ITEM_IMAGE },
};

static const char *g_styles[] = { "MENU", "WINDOW", "DIALOG", "PAGE", "GROUP", "TABLE" };

/* Splits one line in place into its keyword, an optional word and its key=value pairs. */
static int split_line(char *s, DDS_LINE *line, const char *path)
{
    line->keyword = s;
    while (*s && !isspace((unsigned char)*s))
        s++;
    while (*s)
    {
        *s++ = '\0';
        while (isspace((unsigned char)*s))
            s++;
        if (*s == '\0')
            break;
        char *start = s;
        while (*s && !isspace((unsigned char)*s) && *s != '=')
            s++;
        if (*s != '=')
        {
            if (line->word != NULL || line->npairs > 0)
                return fail(path, line->lineNo, "expected key=value at", start);
            line->word = start;
            continue;
        }
        *s++ = '\0';
        const char *value = s;
        if (*s == '"')
        {
            value = ++s;
            if ((s = strchr(s, '"')) == NULL)
                return fail(path, line->lineNo, "unterminated quoted value of", start);
            *s++ = '\0';
            if (*s && !isspace((unsigned char)*s))
                return fail(path, line->lineNo, "expected a blank after the quoted value of", start);
        }
        else
            while (*s && !isspace((unsigned char)*s))
                s++;
        if (*start == '\0' || dds_key(line, start) != NULL)
            return fail(path, line->lineNo, "empty or repeated key", start);
        DDS_PAIR *grown = realloc(line->pairs, (line->npairs + 1) * sizeof(DDS_PAIR));
        if (grown == NULL)
            return fail(path, line->lineNo, "out of memory", NULL);
        line->pairs = grown;
        line->pairs[line->npairs].key = start;
        line->pairs[line->npairs++].value = value;
        if (*s == '\0')
            break;
    }
    return 1;
}

static int parse_flag(const DDS_LINE *line, const char *key, const char *no, const char *yes, int fallback, int *flag)
{
    const char *text = dds_key(line, key);
    *flag = text == NULL ? fallback : strcmp(text, yes) == 0 ? 1 : strcmp(text, no) == 0 ? 0 : -1;
    return *flag >= 0;
}

/* enum="value:text[:help]|..."; the texts are copies (the line keeps its own text). */
static int parse_enums(DDS_DEF *def, const char *text, const char *path)
{
    while (text != NULL && *text != '\0')
    {
        size_t n = strcspn(text, "|");
        const char *colon = memchr(text, ':', n);
        unsigned *values = realloc(def->enumValues, (def->nenums + 1) * sizeof(unsigned));
        if (values != NULL)
            def->enumValues = values;
        const char **labels = realloc((void *)def->enumLabels, (def->nenums + 1) * sizeof(char *));
        if (labels != NULL)
            def->enumLabels = labels;
        const char **helps = realloc((void *)def->enumHelps, (def->nenums + 1) * sizeof(char *));
        if (helps != NULL)
            def->enumHelps = helps;
        char value[32];
        if (values == NULL || labels == NULL || helps == NULL || colon == NULL || (size_t)(colon - text) >= sizeof value)
            return fail(path, def->line->lineNo, "expected value:text in enum of", def->name);
        memcpy(value, text, colon - text);
        value[colon - text] = '\0';
        const char *help = memchr(colon + 1, ':', n - (colon - text) - 1);
        def->enumHelps[def->nenums] = NULL;
        if (!parse_id(value, &def->enumValues[def->nenums])
            || (def->enumLabels[def->nenums] = strndup(colon + 1, (help != NULL ? help : text + n) - colon - 1)) == NULL
            || (help != NULL && (def->enumHelps[def->nenums] = strndup(help + 1, text + n - help - 1)) == NULL))
            return fail(path, def->line->lineNo, "bad enumeration value", value);
        def->nenums++;
        text += n + (text[n] == '|');
    }
    return 1;
}

static int parse_var(DDS_DEF *def, const char *path)
{
    const DDS_LINE *line = def->line;
    double number;
    const char *rw = dds_key(line, "rw");
    const char *cls = dds_key(line, "class");
    const char *value = dds_key(line, "value");
    if (!dds_number(dds_key(line, "type"), &number) || number < DDS_INTEGER || number > DDS_TIME_VALUE)
        return fail(path, line->lineNo, "bad or missing type of", def->name);
    def->type = (int)number;
    if (!dds_number(dds_key(line, "size"), &number) || number < 1 || number >= DDS_MAX_VALUE
        || (is_integral(def->type) && number > 4) || (def->type == DDS_FLOAT && number != 4)
        || (def->type == DDS_DOUBLE && number != 8) || (!is_number(def->type) && !is_string(def->type) && number > 8))
        return fail(path, line->lineNo, "bad or missing size of", def->name);
    def->size = (int)number;
    if (rw == NULL || (strcmp(rw, "RW") != 0 && strcmp(rw, "RO") != 0 && strcmp(rw, "WO") != 0))
        return fail(path, line->lineNo, "rw must be RW, RO or WO:", def->name);
    def->readable = rw[0] == 'R';
    def->writable = strcmp(rw, "RO") != 0;
    if (cls != NULL && strcmp(cls, "static") != 0 && strcmp(cls, "dynamic") != 0 && strcmp(cls, "local") != 0)
        return fail(path, line->lineNo, "class must be static, dynamic or local:", def->name);
    def->local = cls != NULL && strcmp(cls, "local") == 0;
    def->dynamic = cls != NULL && strcmp(cls, "dynamic") == 0;
    if ((def->hasMin = dds_key(line, "min") != NULL) && !dds_number(dds_key(line, "min"), &def->min))
        return fail(path, line->lineNo, "bad min of", def->name);
    if ((def->hasMax = dds_key(line, "max") != NULL) && !dds_number(dds_key(line, "max"), &def->max))
        return fail(path, line->lineNo, "bad max of", def->name);
    if (!parse_enums(def, dds_key(line, "enum"), path))
        return 0;
    if ((def->hasValue = value != NULL) && !encode_text(def, value, def->initValue, &def->initLen))
        return fail(path, line->lineNo, "value does not fit the type and size of", def->name);
    return 1;
}

static int parse_def(DDS_DEF *def, const DDS_LINE *line, int itemType, const char *path)
{
    const char *ids = dds_key(line, itemType == DDS_ITEM_MENU ? "items" : "members");
    const char *style = dds_key(line, "style");
    def->line = line;
    def->itemType = itemType;
    def->name = dds_key(line, "name");
    def->label = dds_key(line, "label");
    def->help = dds_key(line, "help");
    if (line->word != NULL)
        return fail(path, line->lineNo, "expected key=value at", line->word);
    if (!parse_id(dds_key(line, "id"), &def->id))
        return fail(path, line->lineNo, "bad or missing id of a", line->keyword);
    if (def->name == NULL || *def->name == '\0')
        return fail(path, line->lineNo, "missing name of a", line->keyword);
    if (!parse_flag(line, "valid", "0", "1", 1, &def->valid))
        return fail(path, line->lineNo, "valid must be 0 or 1:", def->name);
    if ((def->nids = dds_parse_ids(ids, &def->ids)) < 0)
        return fail(path, line->lineNo, "bad id list of", def->name);
    if (itemType == DDS_ITEM_MENU && style != NULL)
    {
        int known = 0;
        for (size_t i = 0; i < sizeof g_styles / sizeof g_styles[0]; i++)
            known |= strcmp(style, g_styles[i]) == 0;
        if (!known)
            return fail(path, line->lineNo, "unknown menu style", style);
    }
    return itemType != DDS_ITEM_VAR || parse_var(def, path);
}

static void free_device(DDS_DEVICE *device)
{
    for (int i = 0; i < device->ndefs; i++)
    {
        free(device->defs[i].ids);
        free(device->defs[i].enumValues);
        for (int k = 0; k < device->defs[i].nenums; k++)
            free((void *)device->defs[i].enumLabels[k]), free((void *)device->defs[i].enumHelps[k]);
        free((void *)device->defs[i].enumLabels);
        free((void *)device->defs[i].enumHelps);
    }
    for (int i = 0; i < device->nlines; i++)
        free(device->lines[i].pairs);
    free(device->defs);
    free(device->blocks);
    free(device->lines);
    free(device->text);
    free(device->path);
    free(device);
}

/* Gives the lines their meaning: the DEVICE, its BLOCKs, their items and the methods' steps. */
static int structure(DDS_DEVICE *device)
{
    const char *path = device->path;
    DDS_BLOCKDEF *block = NULL;
    DDS_DEF *method = NULL;
    int hasDevice = 0;
    for (int i = 0; i < device->nlines; i++)
    {
        const DDS_LINE *line = &device->lines[i];
        double m, t, r, d;
        int itemType = 0;
        for (size_t k = 0; k < sizeof g_keywords / sizeof g_keywords[0]; k++)
            if (strcmp(line->keyword, g_keywords[k].keyword) == 0)
                itemType = g_keywords[k].itemType;
        if (strcmp(line->keyword, "DEVICE") == 0)
        {
            if (hasDevice || block != NULL || !dds_number(dds_key(line, "manufacturer"), &m) || !dds_number(dds_key(line, "devtype"), &t)
                || !dds_number(dds_key(line, "devrev"), &r) || !dds_number(dds_key(line, "ddrev"), &d))
                return fail(path, line->lineNo, "one DEVICE line with manufacturer, devtype, devrev and ddrev must come first", NULL);
            device->manufacturer = (unsigned)m, device->devtype = (unsigned)t, device->devrev = (unsigned)r, device->ddrev = (unsigned)d;
            hasDevice = 1;
        }
        else if (strcmp(line->keyword, "BLOCK") == 0)
        {
            double strev = 0;
            if (!hasDevice)
                return fail(path, line->lineNo, "BLOCK before the DEVICE line", NULL);
            block = &device->blocks[device->nblocks++];
            block->line = line;
            block->tag = dds_key(line, "tag");
            block->defs = &device->defs[device->ndefs];
            if (block->tag == NULL || !parse_id(dds_key(line, "root"), &block->root)
                || (dds_key(line, "strev") != NULL && !dds_number(dds_key(line, "strev"), &strev)))
                return fail(path, line->lineNo, "BLOCK needs a tag, a root menu id and a numeric strev", NULL);
            block->strev = (int)strev;
            method = NULL;
        }
        else if (strcmp(line->keyword, "STEP") == 0)
        {
            if (method == NULL || line->word == NULL)
                return fail(path, line->lineNo, "a STEP with its kind must follow a METHOD", NULL);
            if (method->nsteps++ == 0)
                method->steps = line;
        }
        else if (itemType == 0)
            return fail(path, line->lineNo, "unknown keyword", line->keyword);
        else
        {
            if (block == NULL)
                return fail(path, line->lineNo, "item before the first BLOCK", NULL);
            DDS_DEF *def = &device->defs[device->ndefs];
            if (!parse_def(def, line, itemType, path))
                return 0;
            for (int k = 0; k < block->ndefs; k++)
                if (block->defs[k].id == def->id)
                    return fail(path, line->lineNo, "repeated item id in block", block->tag);
            device->ndefs++;
            block->ndefs++;
            method = itemType == DDS_ITEM_METHOD ? def : NULL;
        }
    }
    return hasDevice || fail(path, 0, "no DEVICE line", NULL);
}

/* Reads and parses a .ddt; NULL (the reason on stderr) if it can't be read or is malformed. */
static DDS_DEVICE *load(const char *path)
{
    DDS_DEVICE *device = calloc(1, sizeof *device);
    FILE *file = fopen(path, "rb");
    long length = -1;
    int lineNo = 0, ok = device != NULL && file != NULL;
    if (ok && fseek(file, 0, SEEK_END) == 0 && (length = ftell(file)) >= 0 && fseek(file, 0, SEEK_SET) == 0)
        ok = (device->text = malloc(length + 1)) != NULL && fread(device->text, 1, length, file) == (size_t)length;
    if (file != NULL)
        fclose(file);
    if (!ok || length < 0 || (device->path = strdup(path)) == NULL)
    {
        fprintf(stderr, "ddsstandin: cannot read %s\n", path);
        if (device != NULL)
            free(device->text), free(device);
        return NULL;
    }
    device->text[length] = '\0';
    for (char *s = device->text; s != NULL && *s; lineNo++)
    {
        char *next = strchr(s, '\n');
        if (next != NULL)
            *next++ = '\0';
        s[strcspn(s, "\r")] = '\0';
        while (isspace((unsigned char)*s))
            s++;
        if (*s != '\0' && *s != '#')
        {
            DDS_LINE *grown = realloc(device->lines, (device->nlines + 1) * sizeof(DDS_LINE));
            if (grown == NULL)
                return free_device(device), NULL;
            device->lines = grown;
            memset(&device->lines[device->nlines], 0, sizeof(DDS_LINE));
            device->lines[device->nlines].lineNo = lineNo + 1;
            if (!split_line(s, &device->lines[device->nlines++], path))
                return free_device(device), NULL;
        }
        s = next;
    }
    device->defs = calloc(device->nlines + 1, sizeof(DDS_DEF));
    device->blocks = calloc(device->nlines + 1, sizeof(DDS_BLOCKDEF));
    if (device->defs == NULL || device->blocks == NULL || !structure(device))
        return free_device(device), NULL;
    return device;
}

/* The loaded description of a device, read from <library>/%06X/%04X/%02X%02X.ddt on first use. */
static DDS_DEVICE *find_device(unsigned manufacturer, unsigned deviceType, unsigned deviceRevision, unsigned ddRevision)
{
    char path[4096];
    DDS_DEVICE *device;
    for (device = g_devices; device != NULL; device = device->next)
        if (device->manufacturer == manufacturer && device->devtype == deviceType && device->devrev == deviceRevision && device->ddrev == ddRevision)
            return device;
    snprintf(path, sizeof path, "%s/%06X/%04X/%02X%02X.ddt", g_libraryPath ? g_libraryPath : ".", manufacturer, deviceType, deviceRevision, ddRevision);
    if ((device = load(path)) == NULL)
        return NULL;
    if (device->manufacturer != manufacturer || device->devtype != deviceType || device->devrev != deviceRevision || device->ddrev != ddRevision)
    {
        fprintf(stderr, "ddsstandin: %s describes another device\n", path);
        free_device(device);
        return NULL;
    }
    device->next = g_devices;
    return g_devices = device;
}

/* ---- Opened blocks ---------------------------------------------------------------------------- */

DDS_BLOCK *dds_block(int handle)
{
    for (int i = 0; i < g_nblocks; i++)
        if (g_blocks[i]->handle == handle)
            return g_blocks[i];
    return NULL;
}

DDS_ITEM *dds_item(DDS_BLOCK *block, unsigned id, int itemType)
{
    for (int i = 0; block != NULL && i < block->nitems; i++)
        if (block->items[i].h.ItemId == id && (itemType == 0 || block->items[i].h.ItemType == itemType))
            return &block->items[i];
    return NULL;
}

DDS_ITEM *dds_item_by_name(DDS_BLOCK *block, const char *name, int itemType)
{
    for (int i = 0; block != NULL && name != NULL && i < block->nitems; i++)
        if (strcmp(block->items[i].def->name, name) == 0 && (itemType == 0 || block->items[i].h.ItemType == itemType))
            return &block->items[i];
    return NULL;
}

/* A new copy of a block of the description, with its own items and values. */
static DDS_BLOCK *open_block(const DDS_DEVICE *device, const DDS_BLOCKDEF *def, const char *tag)
{
    static const int arrayTypes[7] = { DDS_ITEM_AXIS, DDS_ITEM_SOURCE, DDS_ITEM_WAVEFORM, DDS_ITEM_CHART, DDS_ITEM_GRAPH, DDS_ITEM_GRID, DDS_ITEM_IMAGE };
    DDS_BLOCK *block = calloc(1, sizeof *block);
    DDS_BLOCK **grown = realloc(g_blocks, (g_nblocks + 1) * sizeof(DDS_BLOCK *));
    if (grown != NULL)
        g_blocks = grown;
    if (block == NULL || grown == NULL || (block->items = calloc(def->ndefs + 1, sizeof(DDS_ITEM))) == NULL || (block->tag = strdup(tag)) == NULL)
        return NULL;
    block->RootMenuId = (int)def->root;
    block->stRevIndex = def->strev;
    block->variables = block->menus = block->methods = block;
    block->device = device;
    block->def = def;
    block->nitems = def->ndefs;
    for (int i = 0; i < def->ndefs; i++)
    {
        DDS_ITEM *item = &block->items[i];
        item->h.ItemType = def->defs[i].itemType;
        item->h.ItemId = def->defs[i].id;
        item->block = block;
        item->def = &def->defs[i];
        item->hasValue = def->defs[i].hasValue;
        item->len = def->defs[i].initLen;
        memcpy(item->value, def->defs[i].initValue, item->len);
    }
    VMItemPtrArray **arrays[7] = { &block->axis, &block->sources, &block->waveForm, &block->charts, &block->graphs, &block->grids, &block->images };
    for (int a = 0; a < 7; a++)
    {
        *arrays[a] = &block->arrays[a];
        block->arrays[a].Items = calloc(def->ndefs + 1, sizeof(void *));
        for (int i = 0; block->arrays[a].Items != NULL && i < def->ndefs; i++)
            if (block->items[i].h.ItemType == arrayTypes[a])
                block->arrays[a].Items[block->arrays[a].Count++] = &block->items[i];
    }
    block->handle = ++g_counter;
    return g_blocks[g_nblocks++] = block;
}

/* ---- The DD-services wrapper ------------------------------------------------------------------ */

void *dds_new(unsigned size)
{
    return calloc(1, size);
}

void dds_delete(void *pointer)
{
    free(pointer);
}

void *GetDDSWrapper(void)
{
    return &g_wrapper;
}

unsigned char DDSWrapperInitialise(void *wrapper)
{
    return 1;
}

unsigned char DDSWrapperSetLibraryPath(void *wrapper, const char *path)
{
    dds_lock();
    free(g_libraryPath);
    g_libraryPath = strdup(path);
    dds_unlock();
    return g_libraryPath != NULL;
}

/* The listener delegator is this library's: it calls the same dispatcher as the provider. */
unsigned char DDSWrapperSetCommunicationsProvider(void *wrapper, DDS_PROVIDER *provider)
{
    dds_lock();
    dds_comm_provider = provider;
    if (dds_listener == NULL)
        dds_listener = calloc(1, sizeof *dds_listener);
    if (dds_listener != NULL && provider != NULL)
        dds_listener->handle = provider->handle;
    dds_unlock();
    return 1;
}

unsigned char DDSWrapperSetMethodUIProvider(void *wrapper, DDS_PROVIDER *provider)
{
    dds_method_ui_provider = provider;
    return 1;
}

/* The function pointers of the driver's callbacks, in the order of DDS_CALLBACKS. */
void DDSWrapperRegisterCallbacks(void **functions, int count)
{
    int max = (int)(sizeof dds_callbacks / sizeof(void *));
    dds_lock();
    memcpy(&dds_callbacks, functions, (count < max ? count : max) * sizeof(void *));
    dds_unlock();
}

/* Loads the newest DD revision of the device revision. */
unsigned char DDSWrapperLoadDevice(void *wrapper, unsigned manufacturer, unsigned short deviceType, unsigned short deviceRevision)
{
    char folder[4096];
    struct dirent *entry;
    int ddRevision = -1;
    DDS_DEVICE *device = NULL;
    dds_lock();
    snprintf(folder, sizeof folder, "%s/%06X/%04X", g_libraryPath ? g_libraryPath : ".", manufacturer, deviceType);
    DIR *dir = opendir(folder);
    while (dir != NULL && (entry = readdir(dir)) != NULL)
    {
        const char *name = entry->d_name;
        if (strlen(name) == 8 && strcasecmp(name + 4, ".ddt") == 0 && isxdigit((unsigned char)name[0]) && isxdigit((unsigned char)name[1])
            && isxdigit((unsigned char)name[2]) && isxdigit((unsigned char)name[3]))
        {
            char hex[5] = { name[0], name[1], name[2], name[3], 0 };
            unsigned revisions = (unsigned)strtoul(hex, NULL, 16);
            if (revisions >> 8 == deviceRevision && (int)(revisions & 0xFF) > ddRevision)
                ddRevision = (int)(revisions & 0xFF);
        }
    }
    if (dir != NULL)
        closedir(dir);
    if (ddRevision >= 0)
        device = find_device(manufacturer, deviceType, deviceRevision, (unsigned)ddRevision);
    else
        fprintf(stderr, "ddsstandin: no description of device revision %u in %s\n", deviceRevision, folder);
    dds_unlock();
    return device != NULL;
}

/* Opens a copy of the block with the tag; an online block is connected to its station first. */
unsigned char DDSWrapperOpenBlock(void *wrapper, const char *tag, unsigned manufacturer, unsigned deviceType, unsigned short deviceRevision,
    unsigned char ddRevision, unsigned char cffRevision, unsigned short stationAddress, unsigned short options, int *blockHandle, int *status, unsigned flags)
{
    DDS_BLOCK *block = NULL;
    dds_lock();
    DDS_DEVICE *device = find_device(manufacturer, deviceType, deviceRevision, ddRevision);
    for (int i = 0; device != NULL && tag != NULL && block == NULL && i < device->nblocks; i++)
        if (strcmp(device->blocks[i].tag, tag) == 0)
            block = open_block(device, &device->blocks[i], tag);
    if (block != NULL)
    {
        block->online = options & 1;
        block->station = stationAddress;
        block->key = block->online ? ++g_counter : 0;
        *blockHandle = block->handle;
    }
    *status = block != NULL ? 0 : 1;
    dds_unlock();
    if (block != NULL && block->online && dds_callbacks.CommunicationsProviderInitialiseDeviceConnection != NULL
        && !dds_callbacks.CommunicationsProviderInitialiseDeviceConnection(dds_comm_provider, block->key, NULL, stationAddress))
        return *status = 2, 0;
    return block != NULL;
}

DDS_BLOCK *DDSWrapperGetBlock(void *wrapper, int blockHandle)
{
    dds_lock();
    DDS_BLOCK *block = dds_block(blockHandle);
    dds_unlock();
    return block;
}

InterpreterDeviceImage *ConstructDeviceImage(InterpreterDeviceImage *image, int blockHandle, short mode, int online, void *items)
{
    image->Pool = DDSWrapperGetBlock(NULL, blockHandle);
    return image;
}

/* ---- Items of a block ------------------------------------------------------------------------- */

static DDS_ITEM *locked_item(DDS_BLOCK *block, unsigned id, int itemType, const char *name)
{
    dds_lock();
    DDS_ITEM *item = name != NULL ? dds_item_by_name(block, name, itemType) : dds_item(block, id, itemType);
    dds_unlock();
    return item;
}

const char *VMBlockItem_GetAlias(DDS_ITEM *item) { return item->def->name; }
DDS_ITEM *VMVarTable_GetByDDSName(DDS_BLOCK *table, const char *name) { return locked_item(table, 0, DDS_ITEM_VAR, name); }
DDS_ITEM *VMVarTable_Get(DDS_BLOCK *table, unsigned id, int subindex) { return locked_item(table, id, DDS_ITEM_VAR, NULL); }
DDS_ITEM *VMMenuTable_GetByDDSName(DDS_BLOCK *table, const char *name) { return locked_item(table, 0, DDS_ITEM_MENU, name); }
DDS_ITEM *VMMenuTable_Get(DDS_BLOCK *table, unsigned id) { return locked_item(table, id, DDS_ITEM_MENU, NULL); }
DDS_ITEM *VMMethodTable_GetByDDSName(DDS_BLOCK *table, const char *name) { return locked_item(table, 0, DDS_ITEM_METHOD, name); }

DDS_ITEM *BlockGetVariable(DDS_BLOCK *block, unsigned id, int subindex) { return locked_item(block, id, DDS_ITEM_VAR, NULL); }
DDS_ITEM *BlockGetParameter(DDS_BLOCK *block, unsigned id) { return locked_item(block, id, DDS_ITEM_VAR, NULL); }
DDS_ITEM *BlockGetMenu(DDS_BLOCK *block, unsigned id) { return locked_item(block, id, DDS_ITEM_MENU, NULL); }
DDS_ITEM *BlockGetMethod(DDS_BLOCK *block, unsigned id) { return locked_item(block, id, DDS_ITEM_METHOD, NULL); }
DDS_ITEM *BlockGetChart(DDS_BLOCK *block, unsigned id) { return locked_item(block, id, DDS_ITEM_CHART, NULL); }
DDS_ITEM *BlockGetGraph(DDS_BLOCK *block, unsigned id) { return locked_item(block, id, DDS_ITEM_GRAPH, NULL); }
DDS_ITEM *BlockGetAxis(DDS_BLOCK *block, unsigned id) { return locked_item(block, id, DDS_ITEM_AXIS, NULL); }
DDS_ITEM *BlockGetWaveForm(DDS_BLOCK *block, unsigned id) { return locked_item(block, id, DDS_ITEM_WAVEFORM, NULL); }
DDS_ITEM *BlockGetSource(DDS_BLOCK *block, unsigned id) { return locked_item(block, id, DDS_ITEM_SOURCE, NULL); }
DDS_ITEM *BlockGetGrid(DDS_BLOCK *block, unsigned id) { return locked_item(block, id, DDS_ITEM_GRID, NULL); }
DDS_ITEM *BlockGetImage(DDS_BLOCK *block, unsigned id) { return locked_item(block, id, DDS_ITEM_IMAGE, NULL); }

/* Menu items: each item's trail is its entry in the menu's id list. */
unsigned *MenuGetItem(DDS_ITEM *menu, int index)
{
    return index >= 0 && index < menu->def->nids ? &menu->def->ids[index] : NULL;
}

unsigned *MenuGetItemTrail(DDS_ITEM *menu, int index)
{
    return MenuGetItem(menu, index);
}

unsigned char DDSWrapperResolveTrail(void *wrapper, int blockHandle, const unsigned *trail, unsigned *itemId, int *subindex, unsigned short *index)
{
    if (trail == NULL)
        return 0;
    *itemId = *trail;
    *subindex = 0;
    *index = 0;
    return 1;
}

const char *ItemGetLabel(DDS_ITEM *item) { return item->def->label; }
const char *ItemGetHelp(DDS_ITEM *item) { return item->def->help; }
const char *ItemGetName(DDS_ITEM *item) { return item->def->name; }
unsigned char ItemIsValid(DDS_ITEM *item) { return (unsigned char)item->def->valid; }

const char *MenuGetStyle(DDS_ITEM *menu)
{
    const char *style = dds_key(menu->def->line, "style");
    return style != NULL ? style : "MENU";
}

/* ---- Variables ------------------------------------------------------------------------------------ */

int VarGetType(DDS_ITEM *var) { return var->def->type; }
int VarGetSize(DDS_ITEM *var) { return var->def->size; }
const char *VarGetLabel(DDS_ITEM *var) { return var->def->label; }
const char *VarGetHelp(DDS_ITEM *var) { return var->def->help; }
const char *VarGetUnit(DDS_ITEM *var) { return dds_key(var->def->line, "unit"); }
const char *VarGetDisplayFormat(DDS_ITEM *var) { return dds_key(var->def->line, "fmt"); }
const char *VarGetEditFormat(DDS_ITEM *var) { return dds_key(var->def->line, "edit"); }
unsigned char VarIsReadable(DDS_ITEM *var) { return (unsigned char)var->def->readable; }
unsigned char VarIsWritable(DDS_ITEM *var) { return (unsigned char)var->def->writable; }
unsigned char VarIsLocal(DDS_ITEM *var) { return (unsigned char)var->def->local; }
unsigned char VarIsDynamic(DDS_ITEM *var) { return (unsigned char)var->def->dynamic; }
unsigned char VarIsValid(DDS_ITEM *var) { return (unsigned char)var->def->valid; }
int VarGetEnumCount(DDS_ITEM *var) { return var->def->nenums; }
unsigned VarGetEnumValue(DDS_ITEM *var, int index) { return index >= 0 && index < var->def->nenums ? var->def->enumValues[index] : 0; }
const char *VarGetEnumLabel(DDS_ITEM *var, int index) { return index >= 0 && index < var->def->nenums ? var->def->enumLabels[index] : NULL; }
const char *VarGetEnumHelp(DDS_ITEM *var, int index) { return index >= 0 && index < var->def->nenums ? var->def->enumHelps[index] : NULL; }

/* One min/max pair for a number with a min= or max=; a missing bound is the type's own. */
int VarGetRangeCount(DDS_ITEM *var)
{
    return is_number(var->def->type) && (var->def->hasMin || var->def->hasMax);
}

double VarGetRangeMin(DDS_ITEM *var, int index)
{
    double low, high;
    type_limits(var->def->type, var->def->size, &low, &high);
    return var->def->hasMin ? var->def->min : low;
}

double VarGetRangeMax(DDS_ITEM *var, int index)
{
    double low, high;
    type_limits(var->def->type, var->def->size, &low, &high);
    return var->def->hasMax ? var->def->max : high;
}

unsigned char VarGetValue(DDS_ITEM *var, EVAL_VAR_VALUE *value, int fromDevice)
{
    dds_lock();
    int ok = dds_value_get(var, value);
    dds_unlock();
    return (unsigned char)ok;
}

/* Refuses a number outside the range or the type, and a string longer than the size. */
unsigned char VarSetValue(DDS_ITEM *var, EVAL_VAR_VALUE *value)
{
    dds_lock();
    int ok = dds_value_set(var, value);
    dds_unlock();
    return (unsigned char)ok;
}

/* ---- FFErrorState (84 bytes the driver allocates) ------------------------------------------------ */

void FFErrorState_Reset(FFErrorState *state)
{
    memset(state, 0, sizeof *state);
}

void FFErrorState_set(FFErrorState *state, unsigned errorClass, unsigned errorCode, unsigned additionalCode, const char *text)
{
    state->ErrorClass = errorClass;
    state->ErrorCode = errorCode;
    state->AdditionalCode = additionalCode;
    snprintf(state->text, sizeof state->text, "%s", text != NULL ? text : "");
}
