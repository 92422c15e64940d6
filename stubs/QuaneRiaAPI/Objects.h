// Stand-in for the native QuaneRiaAPI library, which routes data within one process only (see
// QuaneRiaAPI.h): the objects of the data model.
#pragma once

#include "QuaneRiaAPI.h"

#include <cstring>
#include <utility>

struct ArrayDelta;

struct Value : Obj {
    enum Kind { Int, String, Bytes, Delta } kind;
    i64 integer = 0;
    std::u16string text;
    std::vector<int8_t> bytes;
    Ref<ArrayDelta> delta;
    explicit Value(Kind k) : kind(k) {}
};

struct ArrayDelta : Obj {
    uint32_t operand = 0;
    Ref<Value> value;
};

struct Status : Obj {
    i32 state = 0;
    std::u16string text;
};

struct Record : Obj {
    i64 id = 0;
    std::u16string name, alias;
    i32 type = 0;
    i64 index = -1;
};

struct Database;

struct Table : Obj {
    std::u16string name;
    Database* database = nullptr;
    i32 index = -1;
    std::vector<std::pair<Ref<Record>, bool>> records;
};

struct Database : Obj {
    std::u16string guid, displayName;
    i32 flags[4] = {1, 1, 1, 1};
    std::vector<Ref<Record>> records;
    std::vector<Ref<Table>> tables;
};

struct RecordValue : Obj {
    Ref<Record> record;
    Ref<Value> value;
    bool isArrayDelta = false;
};

struct Message : Obj {
    std::vector<Ref<RecordValue>> values;
    Ref<Table> table;
};

struct ByteBuffer : Obj {
    std::vector<uint8_t> data;
    size_t position = 0;
    bool bigEndian = false;

    void put(const void* value, size_t size)
    {
        const uint8_t* bytes = static_cast<const uint8_t*>(value);
        for (size_t i = 0; i < size; i++) data.push_back(bytes[bigEndian ? size - 1 - i : i]);
    }

    bool read(void* value, size_t size)
    {
        if (position + size > data.size()) return false;
        uint8_t* bytes = static_cast<uint8_t*>(value);
        for (size_t i = 0; i < size; i++) bytes[bigEndian ? size - 1 - i : i] = data[position + i];
        position += size;
        return true;
    }
};
