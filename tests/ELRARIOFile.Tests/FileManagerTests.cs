using System;
using System.IO;
using System.Linq;
using ELRARIOFile;
using ELRARIOFile.Data.Common;
using ELRARIOFile.Data.CSSA;
using ELRARIOFile.Data.SOA;
using ELRARIOFile.Enums;
using Xunit;

namespace ELRARIOFile.Tests
{
    public class FileManagerTests : IDisposable
    {
        private readonly string path = Path.Combine(Path.GetTempPath(), "elrariofile-" + Guid.NewGuid().ToString("N") + ".dat");

        public void Dispose()
        {
            if (File.Exists(path)) File.Delete(path);
        }

        private static void Fill(SynchronizationData sync, LoggingData logging, ServiceData service, MessageData message)
        {
            sync.SetType(true);
            logging.SetDebugLevels(LoggingLevel.Debug, LoggingLevel.Error);
            logging.SetRollingLevels(LoggingLevel.Trace, LoggingLevel.Critical, "roll.log");
            service.SetServiceAndURL("Quotes", false, "ServiceUrl", true);
            message.Add("Price", "price", "double", true);
            message.Add("Symbol", "symbol", "string", false);
        }

        private static void AssertSame(SynchronizationData sync, LoggingData logging, ServiceData service, MessageData message)
        {
            Assert.True(sync.IsNative);
            Assert.Equal(LoggingLevel.Debug, logging.DebugMin);
            Assert.Equal(LoggingLevel.Error, logging.DebugMax);
            Assert.Equal(LoggingLevel.Trace, logging.RollingMin);
            Assert.Equal(LoggingLevel.Critical, logging.RollingMax);
            Assert.Equal("roll.log", logging.RollingFileName);
            Assert.Equal("Quotes", service.ServiceName.Value);
            Assert.False(service.ServiceName.IsProperty);
            Assert.Equal("ServiceUrl", service.ServiceURL.Value);
            Assert.True(service.ServiceURL.IsProperty);
            DataPropertyInfo[] data = message.Data;
            Assert.Equal(2, data.Length);
            Assert.Equal(new object[] { "Price", "price", "double", true },
                new object[] { data[0].PropertyName, data[0].DataName, data[0].DataType, data[0].IsProperty });
            Assert.Equal(new object[] { "Symbol", "symbol", "string", false },
                new object[] { data[1].PropertyName, data[1].DataName, data[1].DataType, data[1].IsProperty });
        }

        [Fact]
        public void CSSADataRoundTripsEverySection()
        {
            CSSAData saved = new CSSAData(CSSAWizardType.Both);
            saved.SetSecure(true);
            saved.SetAuthentication(true);
            saved.SetKeys("CLIENT-KEY", true, "SERVER-KEY", false);
            saved.SetUsername("alice", false, "secret", true);
            Fill(saved.DataSync, saved.DataLogging, saved.DataService, saved.DataMessage);
            Assert.True(FileManager.DumpToFile(path, saved));

            CSSAData loaded = new CSSAData(CSSAWizardType.Both);
            Assert.True(FileManager.GetFromFile(path, loaded));

            Assert.Equal(ModeType.SecureAuthentication, loaded.Mode);
            Assert.Equal("CLIENT-KEY", loaded.ClientKey.Value);
            Assert.True(loaded.ClientKey.IsProperty);
            Assert.Equal("SERVER-KEY", loaded.ServerKey.Value);
            Assert.False(loaded.ServerKey.IsProperty);
            Assert.Equal("alice", loaded.Username.Value);
            Assert.False(loaded.Username.IsProperty);
            Assert.Equal("secret", loaded.Password.Value);
            Assert.True(loaded.Password.IsProperty);
            AssertSame(loaded.DataSync, loaded.DataLogging, loaded.DataService, loaded.DataMessage);
        }

        [Fact]
        public void SOADataRoundTripsEverySection()
        {
            SOAData saved = new SOAData();
            saved.SetEventTopic("Topic", true);
            saved.SetFeedAdapter(false, "/opt/adapter.so");
            saved.SetIntervals(false, 1500, 2500);
            Fill(saved.DataSync, saved.DataLogging, saved.DataService, saved.DataMessage);
            Assert.True(FileManager.DumpToFile(path, saved));

            SOAData loaded = new SOAData();
            Assert.True(FileManager.GetFromFile(path, loaded));

            Assert.Equal("Topic", loaded.TopicName.Value);
            Assert.True(loaded.TopicName.IsProperty);
            Assert.False(loaded.UseDefaultAdapter);
            Assert.Equal("/opt/adapter.so", loaded.PathAdapter);
            Assert.False(loaded.UseDefaultTimeOuts);
            Assert.Equal(1500, loaded.ReconnectionInterval);
            Assert.Equal(2500, loaded.ResubscriptionInterval);
            AssertSame(loaded.DataSync, loaded.DataLogging, loaded.DataService, loaded.DataMessage);
        }

        [Fact]
        public void MissingOrTruncatedFilesAreRefused()
        {
            Assert.False(FileManager.GetFromFile(path, new CSSAData(CSSAWizardType.Client)));
            Assert.False(FileManager.GetFromFile(path, new SOAData()));

            CSSAData cssa = new CSSAData(CSSAWizardType.Server);
            Fill(cssa.DataSync, cssa.DataLogging, cssa.DataService, cssa.DataMessage);
            Assert.True(FileManager.DumpToFile(path, cssa));
            byte[] bytes = File.ReadAllBytes(path);
            File.WriteAllBytes(path, bytes.Take(bytes.Length - 3).ToArray());
            Assert.False(FileManager.GetFromFile(path, new CSSAData(CSSAWizardType.Server)));

            SOAData soa = new SOAData();
            Fill(soa.DataSync, soa.DataLogging, soa.DataService, soa.DataMessage);
            Assert.True(FileManager.DumpToFile(path, soa));
            bytes = File.ReadAllBytes(path);
            File.WriteAllBytes(path, bytes.Take(10).ToArray());
            Assert.False(FileManager.GetFromFile(path, new SOAData()));
        }
    }
}
