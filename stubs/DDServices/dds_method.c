/*
 * Stand-in for the method interpreter of the native FF DD-services library (see ddsstandin.h):
 * DeviceImageExecuteMethod runs the STEP lines of a METHOD of the description in order through
 * the driver's method UI callbacks (006 Module statics -> CCallbackDispatcher ->
 * CMethodUIProvider), with the block's handle in ENV_INFO, between ProcessMethodStarting and
 * ProcessMethodComplete. A value entered or chosen is stored in the block's variable (the range
 * and size checks of dds_value_set) and written to the device. A callback answering -1 aborts
 * the method: no further step runs.
 */
#include "ddsstandin.h"

#include <stdlib.h>
#include <string.h>

void *GetDDSWrapper(void);
unsigned char DDSWrapperWriteValue(void *wrapper, unsigned blockHandle, unsigned itemId, unsigned subindex, unsigned options);

#define DDS_MAX_CHOICES 32

/* The type and size of a variable of the block; 0 if it has none. */
static int var_type(DDS_BLOCK *block, unsigned id, EVAL_VAR_VALUE *value)
{
    dds_lock();
    DDS_ITEM *var = dds_item(block, id, DDS_ITEM_VAR);
    if (var != NULL)
    {
        value->type = (unsigned short)var->def->type;
        value->size = (unsigned short)var->def->size;
    }
    dds_unlock();
    return var != NULL;
}

/* Stores the value in the variable and writes it to the device: 0 (ok) or -1. */
static int store(DDS_BLOCK *block, unsigned id, const EVAL_VAR_VALUE *value)
{
    dds_lock();
    DDS_ITEM *var = dds_item(block, id, DDS_ITEM_VAR);
    int stored = var != NULL && dds_value_set(var, value);
    dds_unlock();
    return stored && DDSWrapperWriteValue(GetDDSWrapper(), (unsigned)block->handle, id, 0, 0) ? 0 : -1;
}

/* STEP input var= text=: the value entered for the variable. */
static int input(DDS_BLOCK *block, const DDS_LINE *step, ENV_INFO *env, unsigned id)
{
    EVAL_VAR_VALUE value;
    char text[DDS_MAX_VALUE + 1];
    P_REF ref = { 0, id, 0 };
    memset(&value, 0, sizeof value);
    memset(text, 0, sizeof text);
    if (!var_type(block, id, &value))
        return -1;
    value.val.s.str = text;
    int result = dds_callbacks.MethodUIUserInputVariableValue(dds_method_ui_provider, env, dds_key(step, "text"), &ref, &value);
    return result == 0 ? store(block, id, &value) : result;
}

/* STEP select var= text= choices="v:text;v:text": the chosen entry's v is stored. */
static int select_entry(DDS_BLOCK *block, const DDS_LINE *step, ENV_INFO *env, unsigned id)
{
    EVAL_VAR_VALUE value;
    char *texts[DDS_MAX_CHOICES];
    double numbers[DDS_MAX_CHOICES];
    SELECT_LIST list = { 0, texts };
    int selection = 0, result = -1;
    const char *choices = dds_key(step, "choices");
    char *copy = strdup(choices != NULL ? choices : ""), *next = copy;
    memset(&value, 0, sizeof value);
    while (copy != NULL && *next != '\0' && list.count < DDS_MAX_CHOICES)
    {
        char *entry = next, *colon;
        next += strcspn(next, ";");
        if (*next != '\0')
            *next++ = '\0';
        colon = strchr(entry, ':');
        if (colon == NULL)
            break;
        *colon = '\0';
        if (!dds_number(entry, &numbers[list.count]))
            break;
        texts[list.count++] = colon + 1;
    }
    if (copy != NULL && *next == '\0' && list.count > 0 && var_type(block, id, &value))
    {
        result = dds_callbacks.MethodUIUserInputSelectionList(dds_method_ui_provider, env, dds_key(step, "text"), &list, &selection);
        if (result == 0)
        {
            double number = selection >= 1 && selection <= list.count ? numbers[selection - 1] : 0;
            if (value.type == DDS_INTEGER)
                value.val.i = (int)number;
            else if (value.type == DDS_FLOAT)
                value.val.f = (float)number;
            else if (value.type == DDS_DOUBLE)
                value.val.d = number;
            else
                value.val.u = (unsigned)number;
            result = selection >= 1 && selection <= list.count ? store(block, id, &value) : -1;
        }
    }
    free(copy);
    return result;
}

unsigned char DeviceImageExecuteMethod(InterpreterDeviceImage *image, DDS_ITEM *method, int wait)
{
    DDS_BLOCK *block = image->Pool;
    ENV_INFO env = { block->handle, NULL };
    unsigned methodId = method->h.ItemId;
    int result = dds_callbacks.MethodUIProcessMethodStarting(dds_method_ui_provider, &env, methodId);
    for (int i = 0; result == 0 && i < method->def->nsteps; i++)
    {
        const DDS_LINE *step = &method->def->steps[i];
        const char *text = dds_key(step, "text");
        unsigned *ids = NULL;
        int nids = dds_key(step, "var") != NULL ? dds_parse_ids(dds_key(step, "var"), &ids) : 0;
        if (strcmp(step->word, "ack") == 0)
            result = dds_callbacks.MethodUIDisplayMsgAndAcknowledge(dds_method_ui_provider, &env, text);
        else if (strcmp(step->word, "info") == 0)
            result = dds_callbacks.MethodUIDisplayMsgAndReturnImmediately(dds_method_ui_provider, &env, text);
        else if (strcmp(step->word, "input") == 0 && nids == 1)
            result = input(block, step, &env, ids[0]);
        else if (strcmp(step->word, "select") == 0 && nids == 1)
            result = select_entry(block, step, &env, ids[0]);
        else
            result = -1;
        free(ids);
    }
    dds_callbacks.MethodUIProcessMethodComplete(dds_method_ui_provider, &env, methodId, result);
    return result == 0;
}
