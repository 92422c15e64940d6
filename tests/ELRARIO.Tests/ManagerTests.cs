using System;
using System.IO;
using System.Runtime.Remoting.Metadata.W3cXsd2001;
using ELRARIO;
using ELRARIO.Attributes.Common;
using ELRARIO.Exceptions;
using Org.BouncyCastle.Crypto.Parameters;
using Org.BouncyCastle.Security;
using Xunit;

// Every test goes through the one ELRARIOManager of the process.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ELRARIO.Tests
{
    public class ManagerTests
    {
        private static ELRARIOManager Manager
        {
            get { return ELRARIOManager.Manager; }
        }

        [Fact]
        public void StaticConstructorRunsWithoutEmbeddedNativeLibrary()
        {
            Assert.NotNull(Manager);
            Assert.Equal(string.Empty, ELRARIO.Internal.DLLManager.LoadLibrary("ELRARIO.x64.QuaneRiaAPI.dll", "QuaneRiaAPI.dll"));
            Assert.Equal(string.Empty, ELRARIO.Internal.DefaultsAndConstants.DefaultFeedAdapterPath);
        }

        [Theory]
        [InlineData(EncryptionKeySize.e128bit)]
        [InlineData(EncryptionKeySize.e256bit)]
        [InlineData(EncryptionKeySize.e512bit)]
        [InlineData(EncryptionKeySize.e1024bit)]
        [InlineData(EncryptionKeySize.e2048bit)]
        [InlineData(EncryptionKeySize.e4096bit)]
        public void GenerateKeysMakesAMatchingPair(EncryptionKeySize size)
        {
            string clientKey, serverKey;
            ELRARIOManager.GenerateKeys(size, out clientKey, out serverKey);

            string[] client = clientKey.Split('-');
            string[] server = serverKey.Split('-');
            Assert.Equal(2, client.Length);
            Assert.Equal(2, server.Length);
            foreach (string part in new[] { client[0], client[1], server[0], server[1] })
                Assert.Matches("^[0-9A-F]+$", part);

            var serverPrivate = (RsaPrivateCrtKeyParameters)PrivateKeyFactory.CreateKey(SoapHexBinary.Parse(server[0]).Value);
            Assert.Equal((int)size, serverPrivate.Modulus.BitLength);
            byte[] clientPrivateInfo = QuaneRia.Utils.SecurityManager.DecryptASK(SoapHexBinary.Parse(client[0]).Value, serverPrivate);
            var clientPrivate = (RsaPrivateCrtKeyParameters)PrivateKeyFactory.CreateKey(clientPrivateInfo);
            var clientPublic = (RsaKeyParameters)PublicKeyFactory.CreateKey(SoapHexBinary.Parse(server[1]).Value);
            Assert.Equal(clientPublic.Modulus, clientPrivate.Modulus);
            Assert.Equal(clientPublic.Exponent, clientPrivate.PublicExponent);
            var serverPublic = (RsaKeyParameters)PublicKeyFactory.CreateKey(SoapHexBinary.Parse(client[1]).Value);
            Assert.Equal(serverPrivate.Modulus, serverPublic.Modulus);
        }

        [Fact]
        public void IntervalsRefuseZeroAndNegativesAndKeepTheOldValue()
        {
            Manager.ReconnectionInterval = 1234;
            Manager.ResubscriptionInterval = 4321;
            foreach (long wrong in new long[] { 0, -1 })
            {
                Assert.Throws<ELRARIOInvalidArgumentException>(() => Manager.ReconnectionInterval = wrong);
                Assert.Throws<ELRARIOInvalidArgumentException>(() => Manager.ResubscriptionInterval = wrong);
            }
            Assert.Equal(1234, Manager.ReconnectionInterval);
            Assert.Equal(4321, Manager.ResubscriptionInterval);
        }

        [Fact]
        public void FeedAdapterPathRefusesAMissingFile()
        {
            string before = Manager.FeedAdapterPath;
            Assert.Throws<ELRARIOInvalidArgumentException>(() => Manager.FeedAdapterPath = "/no/such/adapter.so");
            Assert.Equal(before, Manager.FeedAdapterPath);

            string adapter = Path.GetTempFileName();
            try
            {
                Manager.FeedAdapterPath = adapter;
                Assert.Equal(adapter, Manager.FeedAdapterPath);
            }
            finally
            {
                File.Delete(adapter);
            }
        }

        [Fact]
        public void LockTypeSwitchesToNativeMonitorsAndBack()
        {
            Manager.LockType = ELRARIOLockType.Native;
            Assert.Equal(ELRARIOLockType.Native, Manager.LockType);
            // Registries are walked under the stand-in's native locks.
            Manager.UnregisterServiceProvider(new object());
            Manager.UnregisterSessionClient(new object());

            Manager.LockType = ELRARIOLockType.Managed;
            Assert.Equal(ELRARIOLockType.Managed, Manager.LockType);
            Manager.UnregisterServiceConsumer(new object());
        }

        [Fact]
        public void NativeMonitorIsRecursiveAndWaitsUntilPulsedOrTimedOut()
        {
            var monitor = new ELRARIO.Internal.Monitor.NativeMonitor();
            monitor.Enter();
            monitor.Enter();
            monitor.Exit();
            var watch = System.Diagnostics.Stopwatch.StartNew();
            monitor.Wait(200);
            Assert.InRange(watch.ElapsedMilliseconds, 190, 5000);

            var pulser = new System.Threading.Thread(() => { monitor.Enter(); monitor.Pulse(); monitor.Exit(); });
            watch.Restart();
            pulser.Start();
            monitor.Wait(20000);
            long waited = watch.ElapsedMilliseconds;
            monitor.Exit();
            pulser.Join();
            monitor.Dispose();
            Assert.InRange(waited, 0, 10000);
        }

        [Fact]
        public void LoggingSettingsReachTheLogger()
        {
            string logFile = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "ComPF", "ELRARIO", "Logs", "elrario-test.log");
            if (File.Exists(logFile)) File.Delete(logFile);
            Manager.DebugLevelMin = ELRARIOLoggingLevel.Debug;
            Manager.DebugLevelMax = ELRARIOLoggingLevel.Error;
            Manager.RollerLevelMin = ELRARIOLoggingLevel.Warn;
            Manager.RollerLevelMax = ELRARIOLoggingLevel.Fatal;
            Manager.DebugLevelMin = ELRARIOLoggingLevel.NotChanged;
            Manager.LogFileName = "elrario-test.log";

            Assert.Equal(ELRARIOLoggingLevel.Debug, Manager.DebugLevelMin);
            Assert.Equal(ELRARIOLoggingLevel.Error, Manager.DebugLevelMax);
            Assert.Equal(ELRARIOLoggingLevel.Warn, Manager.RollerLevelMin);
            Assert.Equal(ELRARIOLoggingLevel.Fatal, Manager.RollerLevelMax);
            Assert.Equal("elrario-test.log", Manager.LogFileName);
            // The roller writes to the new file from now on.
            Assert.True(File.Exists(logFile));
        }
    }
}
