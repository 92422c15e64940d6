/*
 * Holds the settings for an adapter-based module: a feed adapter choice, reconnection and
 * resubscription intervals, an event topic, and the same four shared sections as the client/server
 * configuration. Setters replace related values in groups, and callers edit the sections through
 * their getters. ToStream writes the scalars first, then the topic, then sync, logging, service
 * and message, and FromStream reads them back in that order.
 */
using System;
using System.IO;
using ELRARIOFile.Data.Common;

namespace ELRARIOFile.Data.SOA
{
    /// <summary>
    /// Configuration data to configure the Session Object Adapter module.
    /// </summary>
    public class SOAData
    {
        private PropertyItem topicName = new PropertyItem(string.Empty, false);
        private bool useDefaultAdapter = true;
        private string pathAdapter = string.Empty;
        private bool useDefaultTimeOuts = true;
        /// <summary>
        /// No unit or range is checked. The two intervals default to 0 and are stored as 64-bit
        /// values even when useDefaultTimeOuts is true.
        /// </summary>
        private long reconnectionInterval;
        private long resubscriptionInterval;
        private SynchronizationData dataSync = new SynchronizationData();
        private LoggingData dataLogging = new LoggingData();
        private ServiceData dataService = new ServiceData();
        private MessageData dataMessage = new MessageData();

        public PropertyItem TopicName
        {
            get { return topicName; }
        }

        public bool UseDefaultAdapter
        {
            get { return useDefaultAdapter; }
        }

        public string PathAdapter
        {
            get { return pathAdapter; }
        }

        public bool UseDefaultTimeOuts
        {
            get { return useDefaultTimeOuts; }
        }

        public long ReconnectionInterval
        {
            get { return reconnectionInterval; }
        }

        public long ResubscriptionInterval
        {
            get { return resubscriptionInterval; }
        }

        public LoggingData DataLogging
        {
            get { return dataLogging; }
        }

        public SynchronizationData DataSync
        {
            get { return dataSync; }
        }

        public ServiceData DataService
        {
            get { return dataService; }
        }

        public MessageData DataMessage
        {
            get { return dataMessage; }
        }

        public void SetFeedAdapter(bool useDefault, string feedAdapter)
        {
            useDefaultAdapter = useDefault;
            pathAdapter = feedAdapter;
        }

        /// <summary>
        /// All three values are set together, and passing useDefault true still stores the given
        /// intervals, which are then written to the file.
        /// </summary>
        public void SetIntervals(bool useDefault, long reconInterval, long resubInterval)
        {
            useDefaultTimeOuts = useDefault;
            reconnectionInterval = reconInterval;
            resubscriptionInterval = resubInterval;
        }

        public void SetEventTopic(string topic, bool isProperty)
        {
            topicName = new PropertyItem(topic, isProperty);
        }

        internal void ToStream(BinaryWriter writer)
        {
            // The order here is the file layout, so any change must be mirrored in FromStream or
            // saved files will be misread.
            writer.Write(useDefaultAdapter);
            writer.Write(pathAdapter);
            writer.Write(useDefaultTimeOuts);
            writer.Write(reconnectionInterval);
            writer.Write(resubscriptionInterval);
            topicName.ToStream(writer);
            dataSync.ToStream(writer);
            dataLogging.ToStream(writer);
            dataService.ToStream(writer);
            dataMessage.ToStream(writer);
        }

        /// <summary>
        /// On failure, fields read so far stay overwritten; the topic is kept unless it was read.
        /// </summary>
        internal bool FromStream(BinaryReader reader)
        {
            try
            {
                // These reads take one byte, a length-prefixed string, one byte and two eight-byte
                // values, so with an empty path they use 1 + 1 + 1 + 8 + 8 = 19 bytes before the
                // topic.
                useDefaultAdapter = reader.ReadBoolean();
                pathAdapter = reader.ReadString();
                useDefaultTimeOuts = reader.ReadBoolean();
                reconnectionInterval = reader.ReadInt64();
                resubscriptionInterval = reader.ReadInt64();
            }
            catch { return false; }

            // The topic is held in a local and checked only after all four sections succeed, so a
            // bad topic still lets the sections below be read and overwritten.
            PropertyItem topic = PropertyItem.FromStream(reader);
            if (!dataSync.FromStream(reader)) return false;
            if (!dataLogging.FromStream(reader)) return false;
            if (!dataService.FromStream(reader)) return false;
            if (!dataMessage.FromStream(reader)) return false;

            if (topic == null) return false;
            topicName = topic;

            return true;
        }
    }
}
