// Stand-in for the native QuaneRiaAPI library, which routes data within one process only (see
// QuaneRiaAPI.h): the critical sections and events behind QuaneRia.Utils.MHMonitor and
// QuaneRia.OTS.OTSMonitor. A critical section is a recursive lock; an event is manual-reset, starts
// clear, and a set wakes every waiter.
#include "QuaneRiaAPI.h"

#include <chrono>
#include <condition_variable>
#include <mutex>

namespace {
struct Event {
    std::mutex mutex;
    std::condition_variable changed;
    bool set = false;
};
}

MH_API void* MH_createCS() { return new std::recursive_mutex(); }
MH_API void MH_intCS(void*) {}
MH_API void MH_enterCS(void* cs) { static_cast<std::recursive_mutex*>(cs)->lock(); }
MH_API void MH_leaveCS(void* cs) { static_cast<std::recursive_mutex*>(cs)->unlock(); }
MH_API void MH_deleteCS(void*) {}
MH_API void MH_freeCS(void* cs) { delete static_cast<std::recursive_mutex*>(cs); }

MH_API void* MH_createEvent() { return new Event(); }

MH_API void MH_setEvent(void* handle)
{
    Event* event = static_cast<Event*>(handle);
    std::lock_guard<std::mutex> lock(event->mutex);
    event->set = true;
    event->changed.notify_all();
}

MH_API void MH_resetEvent(void* handle)
{
    Event* event = static_cast<Event*>(handle);
    std::lock_guard<std::mutex> lock(event->mutex);
    event->set = false;
}

// Waits until the event is set or the timeout (ms) has passed; a negative timeout waits forever.
MH_API void MH_waitEvent(void* handle, i32 milliseconds)
{
    Event* event = static_cast<Event*>(handle);
    std::unique_lock<std::mutex> lock(event->mutex);
    if (milliseconds < 0) {
        event->changed.wait(lock, [event] { return event->set; });
        return;
    }
    auto deadline = std::chrono::steady_clock::now() + std::chrono::milliseconds(static_cast<i64>(milliseconds));
    event->changed.wait_until(lock, deadline, [event] { return event->set; });
}

MH_API void MH_closeEvent(void* handle) { delete static_cast<Event*>(handle); }
