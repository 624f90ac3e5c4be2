/*
 * Part of the stand-in for the native FF DD-services library (see ddsstandin.h): the online side.
 * A variable of an online block is read from and written to the device through the driver's
 * communications provider, at the block's connection key with the variable's offset= and sub=
 * (the device bytes are big-endian, strings blank-padded). The driver's read/write listener is
 * told of each result: at once for a single read or write, and for the block's initial read when
 * the driver asks for the callback events, which end with the empty queue. Offline blocks and
 * local variables never reach the provider: their value is the one held.
 */
#include <string.h>
#include "ddsstandin.h"

/* DDS_ITEM.pending: a result of the initial read waiting for IssueCallbackEvents. */
enum { DDS_NOTHING_PENDING, DDS_PENDING_ENDS, DDS_PENDING_ERROR };

/* One device read (toDevice 0) or write (1) of a variable; 1 on success. */
static int transfer(DDS_ITEM *var, int toDevice)
{
    unsigned char bytes[DDS_MAX_VALUE];
    OFC_DeviceValue value = { 0, sizeof bytes, bytes };
    DDS_BLOCK *block = var->block;
    double offset, subindex = 0;
    int ok;
    if (!block->online || var->def->local)
        return 1;
    if (!dds_number(dds_key(var->def->line, "offset"), &offset))
        return 0;
    dds_number(dds_key(var->def->line, "sub"), &subindex);
    if (toDevice)
    {
        dds_lock();
        value.DataLength = dds_value_to_device(var, bytes, sizeof bytes);
        dds_unlock();
        return value.DataLength >= 0 && dds_callbacks.CommunicationsProviderWriteParameterValue(dds_comm_provider, block->key, block->tag,
            (unsigned)offset, (unsigned)subindex, &value);
    }
    if (!dds_callbacks.CommunicationsProviderReadParameterValue(dds_comm_provider, block->key, block->tag, (unsigned)offset, (unsigned)subindex, &value))
        return 0;
    dds_lock();
    ok = dds_value_from_device(var, bytes, value.DataLength);
    dds_unlock();
    return ok;
}

/* Tells the listener of the end or the error of a read (type 0) or write (type 1). */
static unsigned char report(DDS_ITEM *var, int type, int ok)
{
    (ok ? dds_callbacks.ListenerOnReadWriteEnds : dds_callbacks.ListenerOnReadWriteError)(dds_listener, var->block->handle, var->def->name, type);
    return (unsigned char)ok;
}

static unsigned char read_or_write(unsigned blockHandle, unsigned itemId, int toDevice)
{
    dds_lock();
    DDS_ITEM *var = dds_item(dds_block((int)blockHandle), itemId, DDS_ITEM_VAR);
    dds_unlock();
    return var != NULL && report(var, toDevice, transfer(var, toDevice));
}

unsigned char DDSWrapperReadValue(void *wrapper, unsigned blockHandle, unsigned itemId, unsigned subindex, unsigned options)
{
    return read_or_write(blockHandle, itemId, 0);
}

unsigned char DDSWrapperWriteValue(void *wrapper, unsigned blockHandle, unsigned itemId, unsigned subindex, unsigned options)
{
    return read_or_write(blockHandle, itemId, 1);
}

/* The value of the variable, read from the device first when asked; *changed if the read changed it. */
unsigned char VarReadValue(DDS_ITEM *var, EVAL_VAR_VALUE *value, unsigned char *changed, int fromDevice)
{
    unsigned char before[DDS_MAX_VALUE];
    dds_lock();
    int len = var->len;
    memcpy(before, var->value, len);
    dds_unlock();
    int ok = !fromDevice || transfer(var, 0);
    dds_lock();
    ok = ok && dds_value_get(var, value);
    if (changed != NULL)
        *changed = (unsigned char)(len != var->len || memcmp(before, var->value, len) != 0);
    dds_unlock();
    return (unsigned char)ok;
}

/* Reads every non-local variable of the block from the device; the results wait for their events. */
void VarReadWritePool_ReadInitialVariables(DDS_BLOCK *pool)
{
    for (int i = 0; i < pool->nitems; i++)
    {
        DDS_ITEM *var = &pool->items[i];
        if (var->h.ItemType == DDS_ITEM_VAR && !var->def->local)
        {
            int ok = transfer(var, 0);
            dds_lock();
            var->pending = ok ? DDS_PENDING_ENDS : DDS_PENDING_ERROR;
            dds_unlock();
        }
    }
}

/* Tells the listener of each waiting result, then that the block's queue is empty. */
void VarReadWritePool_IssueCallbackEvents(DDS_BLOCK *pool)
{
    for (int i = 0; i < pool->nitems; i++)
    {
        dds_lock();
        int pending = pool->items[i].pending;
        pool->items[i].pending = DDS_NOTHING_PENDING;
        dds_unlock();
        if (pending != DDS_NOTHING_PENDING)
            report(&pool->items[i], 0, pending == DDS_PENDING_ENDS);
    }
    dds_callbacks.ListenerOnReadWriteQueueEmpty(dds_listener, pool->handle);
}
