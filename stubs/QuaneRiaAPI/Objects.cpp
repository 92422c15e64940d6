// Stand-in for the native QuaneRiaAPI library, which routes data within one process only (see
// QuaneRiaAPI.h): the data model. Values, array deltas, statuses, schema databases with their
// tables and records, messages of record values, and byte buffers.
#include "QuaneRiaAPI.h"
#include "Objects.h"

#include <cstring>

std::recursive_mutex& apiLock()
{
    static std::recursive_mutex lock;
    return lock;
}

MH_API void MH_Object_addRef(Obj* o) { addRef(o); }
MH_API void MH_Object_release(Obj* o) { release(o); }

template <class T> static i32 create(T* object, void** result, E error)
{
    noError(error);
    *result = object;
    return 0;
}

// ---- Value and ArrayDelta ----

MH_API i32 MH_Value_createFromI64(i64 v, void** result, E error)
{
    Value* value = new Value(Value::Int);
    value->integer = v;
    return create(value, result, error);
}

MH_API i64 MH_Value_getI64(Value* v) { return v->integer; }

MH_API i32 MH_Value_createFromString(S s, i32 length, void** result, E error)
{
    Value* value = new Value(Value::String);
    value->text.assign(s, s + length);
    return create(value, result, error);
}

MH_API void* MH_Value_getString(Value* v, char16_t* buffer, i32* length) { return writeString(v->text, buffer, length); }

static i32 createBytes(const int8_t* data, i32 length, void** result, E error)
{
    Value* value = new Value(Value::Bytes);
    value->bytes.assign(data, data + length);
    return create(value, result, error);
}

MH_API i32 MH_Value_createFromArrI8(const int8_t* d, i32 n, void** r, E e) { return createBytes(d, n, r, e); }
MH_API i32 MH_Value_createFromArrI8Ex(const int8_t* d, i32 n, void** r, E e) { return createBytes(d, n, r, e); }
MH_API uint32_t MH_Value_getI8ArraySize(Value* v) { return static_cast<uint32_t>(v->bytes.size()); }

MH_API i32 MH_Value_getI8Array(Value* v, int8_t* out)
{
    std::copy(v->bytes.begin(), v->bytes.end(), out);
    return 0;
}

MH_API i32 MH_Value_getI8ArrayEx(Value* v, int8_t* out) { return MH_Value_getI8Array(v, out); }

MH_API i32 MH_Value_createFromDelta(ArrayDelta* delta, void** result, E error)
{
    Value* value = new Value(Value::Delta);
    value->delta = delta;
    return create(value, result, error);
}

MH_API void* MH_Value_getDelta(Value* v) { return give(v->delta); }

MH_API i32 MH_ArrDelta_createImage(void** result, uint32_t size, Value* value)
{
    ArrayDelta* delta = new ArrayDelta();
    delta->operand = size;
    delta->value = value;
    return create(delta, result, nullptr);
}

MH_API void* MH_ArrDelta_getValue(ArrayDelta* d) { return give(d->value); }
MH_API i32 MH_ArrDelta_getUpdateType(ArrayDelta*) { return 0; }
MH_API uint32_t MH_ArrDelta_getOperand(ArrayDelta* d) { return d->operand; }

// ---- Status ----

MH_API i32 MH_Status_create(i32 state, S text, void** result, E error)
{
    Status* status = new Status();
    status->state = state;
    status->text = str(text);
    return create(status, result, error);
}

MH_API i32 MH_Status_getState(Status* s) { return s->state; }

// ---- Database, Table, Record ----

MH_API i32 MH_Database_createDatabase(void** result, S guid, S name, i32 aliasCase, i32 recordCase, i32 enumCase, i32 enumDup)
{
    Database* db = new Database();
    db->guid = str(guid);
    db->displayName = str(name);
    db->flags[0] = aliasCase;
    db->flags[1] = recordCase;
    db->flags[2] = enumCase;
    db->flags[3] = enumDup;
    return create(db, result, nullptr);
}

MH_API i32 MH_Database_getAliasNamesCase(Database* db) { return db->flags[0]; }
MH_API i32 MH_Database_getRecordNamesCase(Database* db) { return db->flags[1]; }
MH_API i32 MH_Database_getEnumDisplaysCase(Database* db) { return db->flags[2]; }
MH_API i32 MH_Database_getEnumDisplaysDuplication(Database* db) { return db->flags[3]; }
MH_API i32 MH_Database_getEnumTableCount(Database*) { return 0; }

MH_API void* MH_Database_getGuid(Database* db, char16_t* b, i32* l) { LOCK; return writeString(db->guid, b, l); }
MH_API void* MH_Database_getDisplayName(Database* db, char16_t* b, i32* l) { LOCK; return writeString(db->displayName, b, l); }
MH_API i32 MH_Database_setGuid(Database* db, S guid) { LOCK; db->guid = str(guid); return 0; }
MH_API i32 MH_Database_setDisplayName(Database* db, S name) { LOCK; db->displayName = str(name); return 0; }

// A hash of the schema: the same records and tables give the same digest.
MH_API void* MH_Database_getDigest(Database* db, char16_t* buffer, i32* length)
{
    LOCK;
    uint64_t hash = 1469598103934665603ull;
    auto mix = [&hash](uint64_t v) { hash = (hash ^ v) * 1099511628211ull; };
    for (const Ref<Record>& r : db->records) {
        mix(static_cast<uint64_t>(r->id));
        mix(static_cast<uint64_t>(r->type));
        for (char16_t c : r->name) mix(c);
    }
    for (const Ref<Table>& t : db->tables) {
        for (char16_t c : t->name) mix(c);
        for (const auto& entry : t->records) mix(static_cast<uint64_t>(entry.first->id) * 2 + entry.second);
    }
    char text[17];
    snprintf(text, sizeof text, "%016llX", static_cast<unsigned long long>(hash));
    return writeString(std::u16string(text, text + 16), buffer, length);
}

MH_API void* MH_Database_createRecord(Database*, i64 id, S name, S alias, i32 type, void*)
{
    Record* record = new Record();
    record->id = id;
    record->name = str(name);
    record->alias = str(alias);
    record->type = type;
    return record;
}

MH_API i32 MH_Database_addRecord(Database* db, Record* record)
{
    LOCK;
    record->index = static_cast<i64>(db->records.size());
    db->records.push_back(record);
    return 0;
}

MH_API i32 MH_Database_getRecordCount(Database* db) { LOCK; return static_cast<i32>(db->records.size()); }

MH_API void* MH_Database_getRecordByIndex(Database* db, i32 index)
{
    LOCK;
    return index >= 0 && index < static_cast<i32>(db->records.size()) ? give(db->records[index]) : nullptr;
}

MH_API i32 MH_Database_indexOfRecord(Database* db, i64 id)
{
    LOCK;
    for (size_t i = 0; i < db->records.size(); i++)
        if (db->records[i]->id == id) return static_cast<i32>(i);
    return -1;
}

MH_API void* MH_Database_getRecord(Database* db, S name)
{
    LOCK;
    std::u16string wanted = str(name);
    for (const Ref<Record>& r : db->records)
        if (r->name == wanted) return give(r);
    return nullptr;
}

MH_API void* MH_Database_createTable(Database* db, S name)
{
    Table* table = new Table();
    table->name = str(name);
    table->database = db;
    return table;
}

MH_API i32 MH_Database_addTable(Database* db, Table* table)
{
    LOCK;
    table->index = static_cast<i32>(db->tables.size());
    table->database = db;
    db->tables.push_back(table);
    return 0;
}

MH_API i32 MH_Database_getTableCount(Database* db) { LOCK; return static_cast<i32>(db->tables.size()); }

MH_API void* MH_Database_getTable(Database* db, i32 index)
{
    LOCK;
    return index >= 0 && index < static_cast<i32>(db->tables.size()) ? give(db->tables[index]) : nullptr;
}

MH_API void* MH_Database_createMessage(Database*) { return new Message(); }

MH_API void MH_Table_addRecord(Table* table, Record* record, i32 isArray)
{
    LOCK;
    table->records.push_back(std::make_pair(Ref<Record>(record), isArray != 0));
}

MH_API i32 MH_Table_getCount(Table* table) { LOCK; return static_cast<i32>(table->records.size()); }
MH_API i32 MH_Table_getDatabaseIndex(Table* table) { return table ? table->index : -1; }

MH_API void* MH_Table_getRecord(Table* table, i32 index, i32* isArray)
{
    LOCK;
    if (index < 0 || index >= static_cast<i32>(table->records.size())) return nullptr;
    *isArray = table->records[index].second;
    return give(table->records[index].first);
}

MH_API void* MH_Table_createMessage(Table* table, i32)
{
    Message* message = new Message();
    message->table = table;
    return message;
}

MH_API i64 MH_Record_getId(Record* r) { return r->id; }
MH_API void* MH_Record_getName(Record* r, char16_t* b, i32* l) { return writeString(r->name, b, l); }
MH_API void* MH_Record_getAlias(Record* r, char16_t* b, i32* l) { return writeString(r->alias, b, l); }
MH_API i32 MH_Record_getType(Record* r) { return r->type; }
MH_API i64 MH_Record_getIndex(Record* r) { return r->index; }
MH_API void* MH_Record_getEnumTable(Record*) { return nullptr; }

// ---- RecordValue and Message ----

MH_API i32 MH_RecordValue_create(Record* record, Value* value, i32 isArrayDelta, void** result, E error)
{
    RecordValue* rv = new RecordValue();
    rv->record = record;
    rv->value = value;
    rv->isArrayDelta = isArrayDelta != 0;
    return create(rv, result, error);
}

MH_API void* MH_RecordValue_getRecord(RecordValue* rv) { return give(rv->record); }
MH_API void* MH_RecordValue_getValue(RecordValue* rv) { return give(rv->value); }
MH_API i32 MH_RecordValue_isArrayDelta(RecordValue* rv) { return rv->isArrayDelta; }

// Appends the value, or replaces the value of the record with the same id.
MH_API i32 MH_Message_addValue(Message* message, RecordValue* rv)
{
    LOCK;
    for (Ref<RecordValue>& existing : message->values) {
        if (existing->record->id == rv->record->id) {
            existing = rv;
            return 0;
        }
    }
    message->values.push_back(rv);
    return 0;
}

MH_API i32 MH_Message_getRecordCount(Message* m) { LOCK; return static_cast<i32>(m->values.size()); }

MH_API void* MH_Message_getValueAt(Message* m, i32 index)
{
    LOCK;
    return index >= 0 && index < static_cast<i32>(m->values.size()) ? give(m->values[index]) : nullptr;
}

MH_API void* MH_Message_getValue(Message* m, i64 recordId)
{
    LOCK;
    for (const Ref<RecordValue>& rv : m->values)
        if (rv->record->id == recordId) return give(rv);
    return nullptr;
}

MH_API void* MH_Message_getTable(Message* m) { LOCK; return give(m->table); }

// ---- ByteBuffer ----
// Puts append in the buffer's byte order; reads go from the read position and fail, consuming
// nothing, past the end. Arrays are raw; a string is its UTF-16 length, then its units.

MH_API i32 MH_ByteBuffer_create(i32, i32 byteOrder, void** result, E error)
{
    ByteBuffer* buffer = new ByteBuffer();
    buffer->bigEndian = byteOrder == 1;
    return create(buffer, result, error);
}

MH_API i32 MH_ByteBuffer_rewind(ByteBuffer* b) { b->position = 0; return 0; }
MH_API i32 MH_ByteBuffer_reclaim(ByteBuffer* b) { b->data.clear(); b->position = 0; return 0; }
MH_API i32 MH_ByteBuffer_remaining(ByteBuffer* b, i32* r) { *r = static_cast<i32>(b->data.size() - b->position); return 0; }

MH_API i32 MH_ByteBuffer_getArray(ByteBuffer* b, uint8_t* out, i32 n)
{
    if (n < 0 || static_cast<size_t>(n) > b->data.size()) return 1;
    std::memcpy(out, b->data.data(), n);
    return 0;
}

#define BYTEBUFFER_SCALAR(NAME, TYPE) \
    MH_API i32 MH_ByteBuffer_put##NAME(ByteBuffer* b, TYPE v) { b->put(&v, sizeof v); return 0; } \
    MH_API i32 MH_ByteBuffer_read##NAME(ByteBuffer* b, TYPE* v) { return b->read(v, sizeof *v) ? 0 : 1; }
BYTEBUFFER_SCALAR(I8, int8_t)
BYTEBUFFER_SCALAR(U8, uint8_t)
BYTEBUFFER_SCALAR(I16, int16_t)
BYTEBUFFER_SCALAR(U16, uint16_t)
BYTEBUFFER_SCALAR(I32, int32_t)
BYTEBUFFER_SCALAR(U32, uint32_t)
BYTEBUFFER_SCALAR(I64, int64_t)
BYTEBUFFER_SCALAR(Float, float)
BYTEBUFFER_SCALAR(Double, double)

MH_API i32 MH_ByteBuffer_putArrayI8(ByteBuffer* b, const int8_t* d, i32 n) { b->data.insert(b->data.end(), d, d + n); return 0; }
MH_API i32 MH_ByteBuffer_putArrayU8(ByteBuffer* b, const uint8_t* d, i32 n) { b->data.insert(b->data.end(), d, d + n); return 0; }

MH_API i32 MH_ByteBuffer_readArrayU8(ByteBuffer* b, uint8_t* out, i32 n)
{
    if (n < 0 || b->position + n > b->data.size()) return 1;
    std::memcpy(out, b->data.data() + b->position, n);
    b->position += n;
    return 0;
}

MH_API i32 MH_ByteBuffer_readArrayI8(ByteBuffer* b, int8_t* out, i32 n) { return MH_ByteBuffer_readArrayU8(b, reinterpret_cast<uint8_t*>(out), n); }

MH_API i32 MH_ByteBuffer_putString(ByteBuffer* b, S s, i32 n)
{
    MH_ByteBuffer_putI32(b, n);
    for (i32 i = 0; i < n; i++) MH_ByteBuffer_putU16(b, s[i]);
    return 0;
}

MH_API i32 MH_ByteBuffer_readString(ByteBuffer* b, char16_t* buffer, i32* length)
{
    size_t start = b->position;
    i32 n = 0;
    if (!b->read(&n, sizeof n) || n < 0 || b->position + 2 * static_cast<size_t>(n) > b->data.size()) {
        b->position = start;
        return 1;
    }
    if (*length < n + 1) {
        *length = n + 1;
        b->position = start;
        return 1;
    }
    for (i32 i = 0; i < n; i++) b->read(&buffer[i], 2);
    buffer[n] = 0;
    return 0;
}

// ---- Encoding ----
// Signed numbers are zigzag variable-length integers. A serialized message is its value count,
// then per value the record id, whether it is an array delta, and the value.

MH_API i32 MH_Encoding_encodeSigned(ByteBuffer* b, i64 v)
{
    uint64_t rest = (static_cast<uint64_t>(v) << 1) ^ static_cast<uint64_t>(v >> 63);
    do {
        uint8_t byte = rest & 0x7F;
        rest >>= 7;
        if (rest) byte |= 0x80;
        b->data.push_back(byte);
    } while (rest);
    return 0;
}

MH_API i32 MH_Encoding_decodeSigned(ByteBuffer* b, i64* v)
{
    uint64_t result = 0;
    for (int shift = 0; shift < 64; shift += 7) {
        if (b->position >= b->data.size()) return 1;
        uint8_t byte = b->data[b->position++];
        result |= static_cast<uint64_t>(byte & 0x7F) << shift;
        if (!(byte & 0x80)) {
            *v = static_cast<i64>(result >> 1) ^ -static_cast<i64>(result & 1);
            return 0;
        }
    }
    return 1;
}

static void writeValue(ByteBuffer* b, const Value* v)
{
    uint8_t kind = static_cast<uint8_t>(v->kind);
    b->put(&kind, 1);
    switch (v->kind) {
    case Value::Int: b->put(&v->integer, sizeof v->integer); break;
    case Value::String: MH_ByteBuffer_putString(b, v->text.data(), static_cast<i32>(v->text.size())); break;
    case Value::Bytes: {
        i32 n = static_cast<i32>(v->bytes.size());
        b->put(&n, sizeof n);
        b->data.insert(b->data.end(), v->bytes.begin(), v->bytes.end());
        break;
    }
    case Value::Delta:
        b->put(&v->delta->operand, sizeof v->delta->operand);
        writeValue(b, v->delta->value.get());
        break;
    }
}

static Ref<Value> readValue(ByteBuffer* b)
{
    uint8_t kind = 0;
    if (!b->read(&kind, 1) || kind > Value::Delta) return Ref<Value>();
    Ref<Value> v = Ref<Value>::adopt(new Value(static_cast<Value::Kind>(kind)));
    switch (v->kind) {
    case Value::Int:
        if (!b->read(&v->integer, sizeof v->integer)) return Ref<Value>();
        break;
    case Value::String: {
        i32 n = 0;
        if (!b->read(&n, sizeof n) || n < 0) return Ref<Value>();
        for (i32 i = 0; i < n; i++) {
            char16_t c;
            if (!b->read(&c, 2)) return Ref<Value>();
            v->text.push_back(c);
        }
        break;
    }
    case Value::Bytes: {
        i32 n = 0;
        if (!b->read(&n, sizeof n) || n < 0 || b->position + n > b->data.size()) return Ref<Value>();
        v->bytes.assign(b->data.begin() + b->position, b->data.begin() + b->position + n);
        b->position += n;
        break;
    }
    case Value::Delta: {
        Ref<ArrayDelta> delta = Ref<ArrayDelta>::adopt(new ArrayDelta());
        if (!b->read(&delta->operand, sizeof delta->operand)) return Ref<Value>();
        delta->value = readValue(b);
        if (!delta->value) return Ref<Value>();
        v->delta = delta;
        break;
    }
    }
    return v;
}

MH_API i32 MH_Encoding_serialize(ByteBuffer* b, Message* m, i64)
{
    LOCK;
    i32 count = static_cast<i32>(m->values.size());
    b->put(&count, sizeof count);
    for (const Ref<RecordValue>& rv : m->values) {
        uint8_t isDelta = rv->isArrayDelta;
        b->put(&rv->record->id, sizeof rv->record->id);
        b->put(&isDelta, 1);
        writeValue(b, rv->value.get());
    }
    return 0;
}

// The records are those of the database with the same ids; NULL when the data doesn't fit it.
MH_API void* MH_Encoding_deserialize(ByteBuffer* b, Database* db)
{
    LOCK;
    i32 count = 0;
    if (!b->read(&count, sizeof count) || count < 0) return nullptr;
    Ref<Message> message = Ref<Message>::adopt(new Message());
    for (i32 i = 0; i < count; i++) {
        i64 id = 0;
        uint8_t isDelta = 0;
        if (!b->read(&id, sizeof id) || !b->read(&isDelta, 1)) return nullptr;
        i32 index = MH_Database_indexOfRecord(db, id);
        Ref<Value> value = readValue(b);
        if (index < 0 || !value) return nullptr;
        Ref<RecordValue> rv = Ref<RecordValue>::adopt(new RecordValue());
        rv->record = db->records[index];
        rv->value = value;
        rv->isArrayDelta = isDelta != 0;
        message->values.push_back(rv);
    }
    return give(message);
}
