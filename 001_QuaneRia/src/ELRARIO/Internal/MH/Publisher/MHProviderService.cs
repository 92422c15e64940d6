/*
 * Publishes topics under one named MD2 publisher service and pairs local providers with remote
 * subscribers, one topic at a time. AddSecurity and RemoveSecurity keep providers in securities,
 * keyed by topic. The service goes Live with the first topic and Stale when the last topic leaves.
 * OpenSecurity and CloseSecurity are listener callbacks from the service. Under the shared
 * monitor, they record subscriptions in requested, so that a provider added later can pick up a
 * subscription that already exists. Dispose closes the service.
 */
using System;
using System.Collections.Generic;
using log4net;
using QuaneRia.OTS;
using QuaneRia.MD2;
using ELRARIO.Internal.Logging;
using ELRARIO.Internal.Monitor;
using ELRARIO.Internal.SOA;
using ELRARIO.Internal.MH.Common;

namespace ELRARIO.Internal.MH.Publisher
{
  internal class MHProviderService : IPublisherServiceListener, IDisposable
  {
    private void Start()
    {
      // Called from AddSecurity only when securities grows from zero entries to one.
      this.service.Status = Status.Create(State.Live, "The service is Live");
    }

    private void Stop()
    {
      this.service.Status = Status.Create(State.Stale, "The service is Stale");
    }
    internal MHProviderService(string url, string name, MDWithReconnection md, IMonitor mon, Logger log)
    {
      this.serviceName = name;
      this.serviceUrl = url;
      this.database = DatabaseManager.CreateDatabase();
      // This instance is passed as the listener, so subscribe and unsubscribe calls for the
      // service come back to OpenSecurity and CloseSecurity.
      this.service = md.MD2.CreatePublisherService(this.serviceName, this.database, this, ServiceType.MultiSource, false, -1, false);
      this.monitor = mon;
      this.logger = log;
    }

    internal void AddSecurity(ProviderValidationStorage storage, RefererenceWrapper objectRef)
    {
      MHProviderSecurity provider = null;
      if (!this.securities.TryGetValue(storage.EventTopic, out provider))
      {
        PublisherSecurity existingSecurity = null;
        // existingSecurity stays null when no subscriber has opened this topic yet;
        // MHProviderSecurity accepts either case.
        this.requested.TryGetValue(storage.EventTopic, out existingSecurity);
        provider = new MHProviderSecurity(existingSecurity, this.database, this.serviceUrl, this.serviceName, storage.EventTopic, this.monitor, this.logger);
        this.securities.Add(storage.EventTopic, provider);
        // The count is checked right after Add, so only the first topic of the service starts it.
        if (this.securities.Count == 1)
        {
          this.Start();
        }
        ILog logLevel = this.logger.Get();
        if (logLevel.IsInfoEnabled)
        {
          logLevel.Info("Created topic with URL: " + storage.ServiceURL + " ServiceName: " + storage.ServiceName + " Topic: " + storage.EventTopic);
        }
      }
      // Runs for both new and existing topics, so several providers can share one topic.
      provider.AddProvider(storage, objectRef);
    }

    internal int RemoveSecurity(ProviderValidationStorage storage)
    {
      MHProviderSecurity provider = null;
      if (this.securities.TryGetValue(storage.EventTopic, out provider))
      {
        // RemoveProvider returns the number of providers left on the topic. At zero, the topic is
        // disposed and dropped, and the service goes Stale once no topics remain.
        int count = provider.RemoveProvider(storage);
        if (count == 0)
        {
          provider.Dispose();
          ILog logLevel = this.logger.Get();
          if (logLevel.IsInfoEnabled)
          {
            logLevel.Info("Removed topic with URL: " + storage.ServiceURL + " ServiceName: " + storage.ServiceName + " Topic: " + storage.EventTopic);
          }
          this.securities.Remove(storage.EventTopic);
          if (this.securities.Count == 0)
          {
            this.Stop();
          }
        }
      }
      // Returns the number of topics still held, including when the topic was not found.
      return this.securities.Count;
    }

    public void Dispose()
    {
      this.service.Close();
      this.service.Dispose();
      this.service = null;
    }

    public bool OpenSecurity(PublisherSecurity security)
    {
      security.Status = Status.Create(State.Live, "Topic now live.");
      this.monitor.Enter();
      try
      {
        // Dictionary.Add throws ArgumentException if this name is already recorded; the finally
        // block still releases the monitor.
        this.requested.Add(security.Name, security);
        MHProviderSecurity provider = null;
        if (this.securities.TryGetValue(security.Name, out provider))
        {
          provider.AddConsumer(security);
        }
        // Every provider is told a consumer arrived, not only the one for this topic; each gets
        // the topic name.
        foreach (KeyValuePair<string, MHProviderSecurity> p in this.securities)
        {
          p.Value.CallNewConsumer(security.Name);
        }
        ILog logLevel = this.logger.Get();
        if (logLevel.IsInfoEnabled)
        {
          logLevel.Info("Received subscription for topic with URL: " + this.serviceUrl + " ServiceName: " + this.serviceName + " Topic: " + security.Name);
        }
      }
      finally
      {
        this.monitor.Exit();
      }
      // Every subscription request is accepted.
      return true;
    }

    public void CloseSecurity(PublisherSecurity security)
    {
      this.monitor.Enter();
      try
      {
        // Removing a name that was never recorded does nothing.
        this.requested.Remove(security.Name);
        MHProviderSecurity provider = null;
        if (this.securities.TryGetValue(security.Name, out provider))
        {
          provider.RemoveConsumer();
        }
        ILog logLevel = this.logger.Get();
        if (logLevel.IsInfoEnabled)
        {
          logLevel.Info("Received unsubscribe for topic with URL: " + this.serviceUrl + " ServiceName: " + this.serviceName + " Topic: " + security.Name);
        }
      }
      finally
      {
        this.monitor.Exit();
      }
    }

    private Database database;
    private PublisherService service;
    private IMonitor monitor;
    private Logger logger;
    /// <summary>
    /// Topic name to the provider side of that topic.
    /// </summary>
    private Dictionary<string, MHProviderSecurity> securities = new Dictionary<string, MHProviderSecurity>();
    /// <summary>
    /// Topic name to the subscription the service opened for it, kept even when no provider exists
    /// yet.
    /// </summary>
    private Dictionary<string, PublisherSecurity> requested = new Dictionary<string, PublisherSecurity>();
    private string serviceName = string.Empty;
    private string serviceUrl = string.Empty;
  }
}
