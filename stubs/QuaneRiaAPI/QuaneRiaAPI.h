// Stand-in for the native QuaneRiaAPI library, which can't be had here: own code written from the
// managed callers in 001_QuaneRia/src, built into libQuaneRiaAPI.so beside the assemblies. It
// routes data within one process only. Shared declarations of its source files.
#pragma once

#include <algorithm>
#include <atomic>
#include <cstdint>
#include <mutex>
#include <string>
#include <vector>

#define MH_API extern "C" __attribute__((visibility("default")))

typedef int32_t i32;
typedef int64_t i64;
typedef const char16_t* S;
typedef void** E;

// Every object handed to managed code. Handles returned to it carry one reference of their own,
// which it gives back once through MH_Object_release.
struct Obj {
    std::atomic<int> refs{1};
    virtual ~Obj() {}
};

inline void addRef(Obj* o) { if (o) o->refs.fetch_add(1); }
inline void release(Obj* o) { if (o && o->refs.fetch_sub(1) == 1) delete o; }

// A reference held inside the stand-in.
template <class T> class Ref {
    T* p_ = nullptr;
public:
    Ref() {}
    Ref(T* p) : p_(p) { addRef(p_); }
    Ref(const Ref& o) : p_(o.p_) { addRef(p_); }
    ~Ref() { release(p_); }
    Ref& operator=(const Ref& o) { T* old = p_; p_ = o.p_; addRef(p_); release(old); return *this; }
    // Takes over the creation reference of a new object.
    static Ref adopt(T* p) { Ref r; r.p_ = p; return r; }
    T* get() const { return p_; }
    T* operator->() const { return p_; }
    explicit operator bool() const { return p_ != nullptr; }
    bool operator==(const Ref& o) const { return p_ == o.p_; }
};

// Hands an object to managed code with a reference of its own; NULL stays NULL.
template <class T> inline void* give(const Ref<T>& r) { addRef(r.get()); return r.get(); }

// The one lock of the object model; never held while managed code is called back.
std::recursive_mutex& apiLock();
#define LOCK std::lock_guard<std::recursive_mutex> apiGuard(apiLock())

inline std::u16string str(S s) { return s ? std::u16string(s) : std::u16string(); }

// Fills a managed StringBuilder: too small a buffer gets the length needed and a NULL result.
inline void* writeString(const std::u16string& s, char16_t* buffer, i32* length)
{
    if (*length < static_cast<i32>(s.size()) + 1) {
        *length = static_cast<i32>(s.size()) + 1;
        return nullptr;
    }
    std::copy(s.begin(), s.end(), buffer);
    buffer[s.size()] = 0;
    return buffer;
}

inline void noError(E error) { if (error) *error = nullptr; }
