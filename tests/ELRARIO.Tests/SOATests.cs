using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using ELRARIO;
using ELRARIO.Attributes.Common;
using ELRARIO.Attributes.Data;
using ELRARIO.Attributes.SOA;
using ELRARIO.Exceptions;
using Xunit;

namespace ELRARIO.Tests.SOA
{
    [ELRARIOEnum]
    public enum Side { Buy, Sell }

    [ELRARIOData]
    public class Quote
    {
        [ELRARIOProperty] public int Count;
        [ELRARIOProperty] public long Volume;
        [ELRARIOProperty] public double Price;
        [ELRARIOProperty] public bool Firm;
        [ELRARIOProperty] public DateTime Time;
        [ELRARIOProperty] public string Symbol { get; set; }
        [ELRARIOProperty] public byte[] Raw;
        [ELRARIOProperty] public Side Side;
    }

    public delegate void QuoteHandler(Quote quote);
    public delegate void ConsumerHandler(string topic);

    [ELRARIOProvider(ELRARIOServiceName = "Quotes", ELRARIOUrl = "tcp://127.0.0.1:9100")]
    public class QuoteProvider
    {
        [ELRARIOEvent(ELRARIOTopicName = "Prices")]
        public event QuoteHandler Publish;

        [ELRARIONewConsumerEvent]
        public event ConsumerHandler NewConsumer;

        public readonly BlockingCollection<string> Consumers = new BlockingCollection<string>();

        public QuoteProvider()
        {
            NewConsumer += topic => Consumers.Add(topic);
        }

        public void Send(Quote quote) { Publish(quote); }
    }

    [ELRARIOConsumer(ELRARIOServiceName = "Quotes", ELRARIOUrl = "tcp://127.0.0.1:9100")]
    public class QuoteConsumer
    {
        [ELRARIOEvent(ELRARIOTopicName = "Prices")]
        public event QuoteHandler Received;

        public readonly BlockingCollection<Quote> Quotes = new BlockingCollection<Quote>();

        public QuoteConsumer() { Received += quote => Quotes.Add(quote); }
    }

    /// <summary>A provider whose topic is a member, set per instance.</summary>
    [ELRARIOProvider(ELRARIOServiceName = "Topics", ELRARIOUrl = "tcp://127.0.0.1:9101")]
    public class TopicProvider
    {
        [ELRARIOEventTopic] public string Topic;

        [ELRARIOEvent] public event QuoteHandler Publish;

        [ELRARIONewConsumerEvent] public event ConsumerHandler NewConsumer;

        public readonly BlockingCollection<string> Consumers = new BlockingCollection<string>();

        public TopicProvider(string topic)
        {
            Topic = topic;
            NewConsumer += t => Consumers.Add(t);
        }

        public void Send(Quote quote) { Publish(quote); }
    }

    [ELRARIOConsumer(ELRARIOServiceName = "Topics", ELRARIOUrl = "tcp://127.0.0.1:9101")]
    public class TopicConsumer
    {
        [ELRARIOEventTopic] public string Topic;

        [ELRARIOEvent] public event QuoteHandler Received;

        public readonly BlockingCollection<Quote> Quotes = new BlockingCollection<Quote>();

        public TopicConsumer(string topic)
        {
            Topic = topic;
            Received += quote => Quotes.Add(quote);
        }
    }

    public class NotAProvider
    {
        public event QuoteHandler Publish;
    }

    public class SOATests : IDisposable
    {
        private static ELRARIOManager Manager { get { return ELRARIOManager.Manager; } }

        public SOATests()
        {
            Manager.FeedAdapterPath = Path.Combine(Path.GetDirectoryName(typeof(SOATests).Assembly.Location), "QuaneRiaFeedAdapters.dll");
        }

        public void Dispose()
        {
            Manager.DataConvertionType = ELRARIODataConversionType.Managed;
            Manager.LockType = ELRARIOLockType.Managed;
            Manager.UseCompression = false;
        }

        private static Quote MakeQuote(int i)
        {
            return new Quote
            {
                Count = i, Volume = 10000000000L * i, Price = 1.25 * i, Firm = i % 2 == 0,
                Time = new DateTime(2026, 12, 13, 10, 0, i, DateTimeKind.Utc), Symbol = "Q" + i,
                Raw = new byte[] { (byte)i, 0, 255 }, Side = i % 2 == 0 ? Side.Buy : Side.Sell,
            };
        }

        private static Quote Take(BlockingCollection<Quote> quotes)
        {
            Quote quote;
            Assert.True(quotes.TryTake(out quote, 10000), "no data arrived");
            return quote;
        }

        private static void AssertSame(Quote expected, Quote actual)
        {
            Assert.Equal(expected.Count, actual.Count);
            Assert.Equal(expected.Volume, actual.Volume);
            Assert.Equal(expected.Price, actual.Price);
            Assert.Equal(expected.Firm, actual.Firm);
            Assert.Equal(expected.Time, actual.Time.ToUniversalTime());
            Assert.Equal(expected.Symbol, actual.Symbol);
            Assert.Equal(expected.Raw, actual.Raw);
            Assert.Equal(expected.Side, actual.Side);
        }

        private static void WaitForConsumer(BlockingCollection<string> consumers, string topic)
        {
            string seen;
            Assert.True(consumers.TryTake(out seen, 10000), "the provider saw no consumer");
            Assert.Equal(topic, seen);
        }

        [Theory]
        [InlineData(ELRARIODataConversionType.Managed, ELRARIOLockType.Managed, false)]
        [InlineData(ELRARIODataConversionType.Native, ELRARIOLockType.Native, false)]
        [InlineData(ELRARIODataConversionType.Managed, ELRARIOLockType.Managed, true)]
        public void ConsumerReceivesWhatTheProviderPublishesInOrder(ELRARIODataConversionType conversion, ELRARIOLockType lockType, bool compression)
        {
            Manager.DataConvertionType = conversion;
            Manager.LockType = lockType;
            Manager.UseCompression = compression;
            QuoteProvider provider = new QuoteProvider();
            QuoteConsumer consumer = new QuoteConsumer();
            Manager.RegisterServiceProvider(provider);
            Manager.RegisterServiceConsumer(consumer);
            try
            {
                WaitForConsumer(provider.Consumers, "Prices");
                for (int i = 1; i <= 5; i++)
                    provider.Send(MakeQuote(i));
                for (int i = 1; i <= 5; i++)
                    AssertSame(MakeQuote(i), Take(consumer.Quotes));
            }
            finally
            {
                Manager.UnregisterServiceConsumer(consumer);
                Manager.UnregisterServiceProvider(provider);
            }
        }

        [Fact]
        public void TopicsRouteDataOnlyToTheirConsumers()
        {
            TopicProvider red = new TopicProvider("Red"), blue = new TopicProvider("Blue");
            TopicConsumer redConsumer = new TopicConsumer("Red"), blueConsumer = new TopicConsumer("Blue");
            Manager.RegisterServiceProvider(red);
            Manager.RegisterServiceProvider(blue);
            Manager.RegisterServiceConsumer(redConsumer);
            Manager.RegisterServiceConsumer(blueConsumer);
            try
            {
                // Each provider hears of every new consumer of its service, whatever the topic.
                Assert.Equal(new[] { "Blue", "Red" }, new[] { red.Consumers.Take(), red.Consumers.Take() }.OrderBy(t => t));
                Assert.Equal(new[] { "Blue", "Red" }, new[] { blue.Consumers.Take(), blue.Consumers.Take() }.OrderBy(t => t));
                red.Send(MakeQuote(1));
                blue.Send(MakeQuote(2));
                red.Send(MakeQuote(3));
                Assert.Equal(1, Take(redConsumer.Quotes).Count);
                Assert.Equal(3, Take(redConsumer.Quotes).Count);
                Assert.Equal(2, Take(blueConsumer.Quotes).Count);
                Quote extra;
                Assert.False(blueConsumer.Quotes.TryTake(out extra, 300));
                Assert.False(redConsumer.Quotes.TryTake(out extra, 10));
            }
            finally
            {
                Manager.UnregisterServiceConsumer(redConsumer);
                Manager.UnregisterServiceConsumer(blueConsumer);
                Manager.UnregisterServiceProvider(red);
                Manager.UnregisterServiceProvider(blue);
            }
        }

        [Fact]
        public void UnregisteringStopsDeliveryAndReleasesProviders()
        {
            QuoteProvider provider = new QuoteProvider();
            QuoteConsumer stays = new QuoteConsumer(), leaves = new QuoteConsumer();
            Manager.RegisterServiceProvider(provider);
            Manager.RegisterServiceConsumer(stays);
            Manager.RegisterServiceConsumer(leaves);
            WaitForConsumer(provider.Consumers, "Prices");
            provider.Send(MakeQuote(1));
            Assert.Equal(1, Take(leaves.Quotes).Count);
            Assert.Equal(1, Take(stays.Quotes).Count);

            Manager.UnregisterServiceConsumer(leaves);
            provider.Send(MakeQuote(2));
            Assert.Equal(2, Take(stays.Quotes).Count);
            Quote extra;
            Assert.False(leaves.Quotes.TryTake(out extra, 300));

            Manager.UnregisterServiceConsumer(stays);
            Manager.UnregisterServiceProvider(provider);

            // A provider whose topic never had a consumer unregisters too.
            TopicProvider lonely = new TopicProvider("Nobody");
            Manager.RegisterServiceProvider(lonely);
            Manager.UnregisterServiceProvider(lonely);
        }

        [Fact]
        public void RegistrationMistakesAreRefused()
        {
            Assert.Throws<ArgumentNullException>(() => Manager.RegisterServiceProvider(null));
            Assert.Throws<ArgumentNullException>(() => Manager.RegisterServiceConsumer(null));
            Assert.Throws<ELRARIOValidateException>(() => Manager.RegisterServiceProvider(new NotAProvider()));

            TopicProvider provider = new TopicProvider("Twice");
            Manager.RegisterServiceProvider(provider);
            try
            {
                Assert.Throws<ArgumentException>(() => Manager.RegisterServiceProvider(provider));
            }
            finally
            {
                Manager.UnregisterServiceProvider(provider);
            }
        }
    }
}
