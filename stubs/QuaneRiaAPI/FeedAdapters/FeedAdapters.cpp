// Stand-in for the native feed adapter library that QuaneRiaAPI loads by path (FeedAdapterPath):
// own code written from the managed caller, QuaneRia.OTS.FeedAdapterFactory. Its factory makes
// adapters of the stand-in's own object model in libQuaneRiaAPI.so, which routes data within one
// process only.
#include <cstdint>

extern "C" {
int32_t MH_FeedAdapter_createSubscription(const char* init, void** adapter, void** error);
int32_t MH_FeedAdapter_createPublishing(const char* init, void** adapter, void** error);
}

namespace {
int32_t noReference(void*) { return 1; }

struct FactoryTable {
    int32_t (*addref)(void*);
    int32_t (*release)(void*);
    int32_t (*createSubscriptionFeedAdapter)(const char*, void**, void**);
    int32_t (*createPublishingFeedAdapter)(const char*, void**, void**);
};

FactoryTable factory = {noReference, noReference, MH_FeedAdapter_createSubscription, MH_FeedAdapter_createPublishing};
}

extern "C" __attribute__((visibility("default"))) FactoryTable* MH_FeedAdapterFactory_create()
{
    return &factory;
}
