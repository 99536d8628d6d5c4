/*
 * Stand-in for ppWCDB.dll, the native reader of the old (version 6) .wcf card files, which can't be
 * had. It reads no file: ppWCDB_Open returns 0, the handle of no file, and every other call finds
 * nothing.
 */
#include <stdint.h>

int ppWCDB_Open(const uint16_t *file) { return 0; }

void ppWCDB_Close(int db) { }

int64_t ppWCDB_GetTableID(int db, const uint16_t *name) { return 0; }

int64_t ppWCDB_GetRecordCount(int db, int64_t table) { return 0; }

int ppWCDB_GetRecordIDs(int db, int64_t table, int64_t *count, int64_t *ids)
{
    *count = 0;
    return 0;
}

int ppWCDB_GetRawData(int db, int64_t table, int64_t uuid, uint8_t *data, int size) { return 0; }

int ppWCDB_GetEncryptionKey(int db, int64_t table, uint16_t *key, int size)
{
    if (size > 0)
        key[0] = 0;
    return 0;
}

int ppWCDB_GetUserDefineCount(int db, int64_t table, int *count)
{
    *count = 0;
    return 0;
}

int ppWCDB_GetUserDefine(int db, int64_t table, int index, uint16_t *name, int size) { return 0; }

int ppWCDB_GetCategory(int db, int64_t table, int64_t uuid, int64_t *id, int64_t *parent,
                       uint16_t *name, int nameSize, int64_t *children, int *childCount)
{
    *childCount = 0;
    return 0;
}

int ppWCDB_GetRecord(int db, int64_t table, int64_t uuid, uint16_t *text, int size) { return 0; }
