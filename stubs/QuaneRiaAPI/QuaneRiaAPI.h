// Stand-in for the native QuaneRiaAPI library, which can't be had here: own code written from the
// managed callers in 001_QuaneRia/src, built into libQuaneRiaAPI.so beside the assemblies.
// Shared declarations of its source files.
#pragma once

#include <cstdint>

#define MH_API extern "C" __attribute__((visibility("default")))

typedef int32_t i32;
typedef int64_t i64;
typedef const char16_t* S;
