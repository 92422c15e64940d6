// Stand-in for the native QuaneRiaAPI library, which routes data within one process only (see
// QuaneRiaAPI.h): the MD2 engine and an in-process distributor. Feed adapters connect to a URL; a
// subscriber's security is routed to every publisher service of the same URL and service name,
// whatever MD2 instance holds it. A subscription that finds no publisher waits for one. Callbacks
// run on each MD2's own thread, in the order they were raised, with no lock held; the thread ends
// when it has nothing to do. Everything stays within this process.
#include "QuaneRiaAPI.h"

#include <algorithm>
#include <cctype>
#include <deque>
#include <functional>
#include <map>
#include <thread>

typedef void* H;
typedef i32 (*RefFn)(void*);
struct PubListener { RefFn addref, release; i32 (*onOpenSecurity)(H listener, H security); void (*onCloseSecurity)(H listener, H security); };
struct SecListener {
    RefFn addref, release;
    void (*onUpdate)(H listener, H security, H message, i32 isImage);
    void (*onNewState)(H listener, H security, H oldStatus, H newStatus);
    void (*onSecurityDropped)(H listener, H security, i32 dropType, S reason);
};

namespace {

// Runs an MD2 instance's callbacks one after another on a thread of its own.
struct Dispatcher {
    std::mutex mutex;
    std::deque<std::function<void()>> queue;
    bool running = false, stopped = false;

    void post(Obj* owner, std::function<void()> call)
    {
        std::lock_guard<std::mutex> lock(mutex);
        if (stopped) return;
        queue.push_back(std::move(call));
        if (running) return;
        running = true;
        addRef(owner);
        std::thread([this, owner] { run(); release(owner); }).detach();
    }

    void run()
    {
        std::unique_lock<std::mutex> lock(mutex);
        while (!queue.empty()) {
            std::function<void()> call = std::move(queue.front());
            queue.pop_front();
            lock.unlock();
            call();
            lock.lock();
        }
        running = false;
    }

    // No callback after this but the one under way, which may be waiting for the caller's lock;
    // the thread ends by itself once that returns.
    void stop()
    {
        std::lock_guard<std::mutex> lock(mutex);
        stopped = true;
        queue.clear();
    }
};

struct MD2 : Obj { Dispatcher dispatcher; };

struct Adapter : Obj {
    bool publishing;
    std::string url;
    bool connected = false;
    explicit Adapter(bool p) : publishing(p) {}
};

struct Token : Obj { Ref<Adapter> adapter; };

struct Feed : Obj {
    Ref<MD2> md2;
    Ref<Adapter> adapter;
    std::string url() const { return adapter->connected ? adapter->url : std::string(); }
};

struct PublisherSecurity;
struct Security;

struct PublisherService : Obj {
    Ref<MD2> md2;
    std::u16string name;
    Ref<Obj> status;
    const PubListener* listener = nullptr;
    Ref<Feed> feed;  // the publishing feed it was added to
    std::map<std::u16string, Ref<PublisherSecurity>> securities;
};

struct PublisherSecurity : Obj {
    Ref<PublisherService> service;
    std::u16string name;
    Ref<Obj> status;
    std::vector<Security*> subscribers;
    bool routed = true;
};

struct Service : Obj {
    Ref<Feed> feed;
    std::u16string name;
    std::map<std::u16string, Ref<Security>> securities;  // created and not closed or dropped
};

struct Security : Obj {
    Ref<Service> service;
    std::u16string name;
    const SecListener* listener = nullptr;
    bool open = false;
    std::atomic<bool> closed{false};
    std::vector<Ref<PublisherSecurity>> sources;
};

struct Services : Obj { Ref<Feed> feed; };
struct PublisherServices : Obj { Ref<Feed> feed; };
struct Securities : Obj { Ref<Service> service; };

// Open subscriptions, publisher services that are on a feed, and all publisher services made.
std::vector<Ref<Security>>& subscriptions() { static std::vector<Ref<Security>> all; return all; }
std::vector<Ref<PublisherService>>& publishers() { static std::vector<Ref<PublisherService>> all; return all; }
std::vector<Ref<PublisherService>>& created() { static std::vector<Ref<PublisherService>> all; return all; }

// Host names are case-blind and a trailing '/' makes no difference.
std::string normalise(const char* url)
{
    std::string result(url ? url : "");
    std::transform(result.begin(), result.end(), result.begin(), [](unsigned char c) { return std::tolower(c); });
    while (!result.empty() && result.back() == '/') result.pop_back();
    return result;
}

template <class T> void erase(std::vector<T>& items, const T& item)
{
    items.erase(std::remove(items.begin(), items.end(), item), items.end());
}

void postOpen(const Ref<PublisherSecurity>& ps)
{
    Ref<PublisherService> service = ps->service;
    if (!service->listener) return;
    service->md2->dispatcher.post(service->md2.get(), [ps, service] {
        service->listener->onOpenSecurity(const_cast<PubListener*>(service->listener), ps.get());
    });
}

void postClose(const Ref<PublisherSecurity>& ps)
{
    Ref<PublisherService> service = ps->service;
    if (!service->listener) return;
    service->md2->dispatcher.post(service->md2.get(), [ps, service] {
        service->listener->onCloseSecurity(const_cast<PubListener*>(service->listener), ps.get());
    });
}

// Routes an open subscription to a publisher service of its URL and name.
void match(Security* sub, PublisherService* service)
{
    std::string url = sub->service->feed->url();
    if (!sub->open || sub->closed || url.empty() || !service->feed || url != service->feed->url()) return;
    if (sub->service->name != service->name) return;
    Ref<PublisherSecurity>& ps = service->securities[sub->name];
    bool created = !ps;
    if (created) {
        ps = Ref<PublisherSecurity>::adopt(new PublisherSecurity());
        ps->service = service;
        ps->name = sub->name;
    }
    if (std::find(ps->subscribers.begin(), ps->subscribers.end(), sub) != ps->subscribers.end()) return;
    ps->subscribers.push_back(sub);
    sub->sources.push_back(ps);
    if (created) postOpen(ps);
}

void matchSubscription(Security* sub)
{
    for (const Ref<PublisherService>& service : publishers()) match(sub, service.get());
}

void matchPublisher(PublisherService* service)
{
    for (const Ref<Security>& sub : subscriptions()) match(sub.get(), service);
}

// Takes a publisher's security out of routing; false when it was out already.
bool unroute(const Ref<PublisherSecurity>& ps)
{
    if (!ps->routed) return false;
    ps->routed = false;
    ps->service->securities.erase(ps->name);
    return true;
}

// Detaches a subscription from one source; the last subscriber closes the publisher's security.
void detach(Security* sub, const Ref<PublisherSecurity>& ps)
{
    erase(ps->subscribers, sub);
    if (ps->subscribers.empty() && unroute(ps)) postClose(ps);
}

void closeSubscription(Security* sub)
{
    Ref<Security> keep(sub);
    sub->closed = true;
    sub->open = false;
    sub->service->securities.erase(sub->name);
    erase(subscriptions(), keep);
    std::vector<Ref<PublisherSecurity>> sources;
    sources.swap(sub->sources);
    for (const Ref<PublisherSecurity>& ps : sources) detach(sub, ps);
}

void post(Security* sub, std::function<void(Security*)> call)
{
    Ref<Security> keep(sub);
    MD2* md2 = sub->service->feed->md2.get();
    md2->dispatcher.post(md2, [keep, call] { if (!keep->closed) call(keep.get()); });
}

} // namespace

// ---- MD2 and feeds ----

MH_API i32 MH_MD2_create(void** result, const void*, E error)
{
    noError(error);
    *result = new MD2();
    return 0;
}

MH_API void MH_MD2_stop(MD2* md2) { md2->dispatcher.stop(); }

static i32 addFeed(MD2* md2, Adapter* adapter, void** result, E error)
{
    LOCK;
    noError(error);
    Feed* feed = new Feed();
    feed->md2 = md2;
    feed->adapter = adapter;
    *result = feed;
    return 0;
}

MH_API i32 MH_MD2_addPubFeed(MD2* md2, Adapter* adapter, void** result, E error) { return addFeed(md2, adapter, result, error); }

MH_API i32 MH_MD2_addSubFeed(MD2* md2, Adapter* adapter, const void*, i32, i32, void** result, E error)
{
    return addFeed(md2, adapter, result, error);
}

MH_API i32 MH_MD2_createPublisherService(MD2* md2, S name, Obj*, const PubListener* listener, i32, i32, i32, i32, void** result, E error)
{
    noError(error);
    PublisherService* service = new PublisherService();
    service->md2 = md2;
    service->name = str(name);
    service->listener = listener;
    LOCK;
    created().push_back(Ref<PublisherService>::adopt(service));
    *result = give(created().back());
    return 0;
}

// ---- Feed adapters, made by the adapter library's factory ----

MH_API i32 MH_FeedAdapter_createSubscription(const char*, void** result, E error)
{
    noError(error);
    *result = new Adapter(false);
    return 0;
}

MH_API i32 MH_FeedAdapter_createPublishing(const char*, void** result, E error)
{
    noError(error);
    *result = new Adapter(true);
    return 0;
}

MH_API i32 MH_FeedAdapter_start(Adapter*, E error) { noError(error); return 0; }
MH_API void MH_FeedAdapter_stop(Adapter*) {}

static std::vector<Ref<Security>> subscriptionsOf(Adapter* adapter)
{
    std::vector<Ref<Security>> subs;
    for (const Ref<Security>& sub : subscriptions())
        if (sub->service->feed->adapter.get() == adapter) subs.push_back(sub);
    return subs;
}

// Joining a URL routes the feed's publishers and subscriptions there.
static void join(Adapter* adapter)
{
    if (adapter->publishing) {
        for (const Ref<PublisherService>& service : std::vector<Ref<PublisherService>>(publishers()))
            if (service->feed && service->feed->adapter.get() == adapter) matchPublisher(service.get());
    } else {
        for (const Ref<Security>& sub : subscriptionsOf(adapter)) matchSubscription(sub.get());
    }
}

MH_API i32 MH_FeedAdapter_connect(Adapter* adapter, const char* url, void** token, E error)
{
    LOCK;
    noError(error);
    adapter->url = normalise(url);
    adapter->connected = true;
    Token* t = new Token();
    t->adapter = adapter;
    *token = t;
    join(adapter);
    return 0;
}

MH_API i32 MH_FeedAdapter_reconnect(Adapter* adapter, Token*, E error)
{
    LOCK;
    noError(error);
    adapter->connected = true;
    join(adapter);
    return 0;
}

// A subscriber that leaves closes its subscriptions, which publishers see as closes. A publisher
// that leaves lets go of its subscribers quietly: they wait for another source.
MH_API void MH_FeedAdapter_disconnect(Adapter* adapter, Token*)
{
    LOCK;
    if (adapter->publishing) {
        for (const Ref<PublisherService>& service : std::vector<Ref<PublisherService>>(publishers())) {
            if (!service->feed || service->feed->adapter.get() != adapter) continue;
            std::map<std::u16string, Ref<PublisherSecurity>> securities;
            securities.swap(service->securities);
            for (auto& entry : securities) {
                entry.second->routed = false;
                for (Security* sub : entry.second->subscribers) erase(sub->sources, entry.second);
                entry.second->subscribers.clear();
            }
        }
    } else {
        for (const Ref<Security>& sub : subscriptionsOf(adapter)) closeSubscription(sub.get());
    }
    adapter->connected = false;
}

// ---- Publishing side ----

MH_API void* MH_PublishingFeed_getServices(Feed* feed)
{
    PublisherServices* services = new PublisherServices();
    services->feed = feed;
    return services;
}

// A publisher service of the feed's MD2 becomes visible on the feed's URL.
MH_API void* MH_PublisherServices_addService(PublisherServices* services, S name)
{
    LOCK;
    std::u16string wanted = str(name);
    for (const Ref<PublisherService>& service : created()) {
        if (service->md2 == services->feed->md2 && service->name == wanted) {
            if (!service->feed) {
                service->feed = services->feed;
                publishers().push_back(service);
                matchPublisher(service.get());
            }
            return give(service);
        }
    }
    return nullptr;
}

MH_API i32 MH_PublisherService_setStatus(PublisherService* service, Obj* status) { LOCK; service->status = status; return 0; }

MH_API void MH_PublisherSecurity_setStatus(PublisherSecurity* ps, Obj* status) { LOCK; ps->status = status; }

MH_API void* MH_PublisherSecurity_getName(PublisherSecurity* ps, char16_t* b, i32* l) { return writeString(ps->name, b, l); }

// Each subscriber of the security gets the message on its own MD2's thread.
MH_API void MH_PublisherSecurity_update(PublisherSecurity* ps, Obj* message, i32 isImage)
{
    LOCK;
    Ref<Obj> keep(message);
    for (Security* sub : ps->subscribers) {
        post(sub, [keep, isImage](Security* s) {
            s->listener->onUpdate(const_cast<SecListener*>(s->listener), s, keep.get(), isImage);
        });
    }
}

// The source stops serving its subscribers; one that no other source serves is dropped.
MH_API void MH_PublisherSecurity_drop(PublisherSecurity* ps, i32 dropType, S reason)
{
    LOCK;
    Ref<PublisherSecurity> keep(ps);
    std::u16string why = str(reason);
    unroute(ps);
    std::vector<Security*> subs;
    subs.swap(ps->subscribers);
    for (Security* sub : subs) {
        erase(sub->sources, keep);
        if (!sub->sources.empty()) continue;
        sub->open = false;
        sub->service->securities.erase(sub->name);
        erase(subscriptions(), Ref<Security>(sub));
        post(sub, [dropType, why](Security* s) {
            s->listener->onSecurityDropped(const_cast<SecListener*>(s->listener), s, dropType, why.c_str());
        });
    }
}

// ---- Subscribing side ----

MH_API void* MH_SubscriptionFeed_getServices(Feed* feed)
{
    Services* services = new Services();
    services->feed = feed;
    return services;
}

MH_API void* MH_Services_openService(Services* services, S name, i32, i32)
{
    LOCK;
    Service* service = new Service();
    service->feed = services->feed;
    service->name = str(name);
    return service;
}

MH_API void* MH_Service_getName(Service* service, char16_t* b, i32* l) { return writeString(service->name, b, l); }

MH_API void* MH_Service_getOpenSecurities(Service* service)
{
    Securities* securities = new Securities();
    securities->service = service;
    return securities;
}

MH_API void* MH_Securities_getSecurity(Securities* securities, S name)
{
    LOCK;
    auto found = securities->service->securities.find(str(name));
    return found == securities->service->securities.end() ? nullptr : give(found->second);
}

MH_API void* MH_Service_createSecurity(Service* service, S name, const SecListener* listener, i32, i32)
{
    LOCK;
    Security* sub = new Security();
    sub->service = service;
    sub->name = str(name);
    sub->listener = listener;
    service->securities[sub->name] = sub;
    return sub;
}

MH_API void* MH_Security_getName(Security* sub, char16_t* b, i32* l) { return writeString(sub->name, b, l); }

// Asks every publisher of the name; with none, the subscription waits for one.
MH_API void MH_Security_open(Security* sub)
{
    LOCK;
    if (sub->open || sub->closed) return;
    sub->open = true;
    subscriptions().push_back(sub);
    matchSubscription(sub);
}

MH_API void MH_Security_close(Security* sub)
{
    LOCK;
    if (!sub->closed) closeSubscription(sub);
}
