/*
 * Holds the settings for one client/server configuration and saves them in a fixed binary order.
 * The security mode combines two independent halves, which SetSecure and SetAuthentication change
 * one at a time. SetKeys and SetUsername replace the keys and credentials whole. The sync,
 * logging, service and message sections are shared objects that callers edit through their
 * getters. ToStream writes the mode as an int, then four PropertyItem values, then the four
 * sections, and FromStream reads them back in exactly that order.
 */
using System.IO;
using ELRARIOFile.Data.Common;
using ELRARIOFile.Enums;

namespace ELRARIOFile.Data.CSSA
{
    /// <summary>
    /// Representa the complete configuration applications need to configure the Client Server Simple API.
    /// </summary>
    public class CSSAData
    {
        /// <summary>
        /// Starts at default(ModeType), the first member NonSecure, and changes only through
        /// SetSecure, SetAuthentication or FromStream.
        /// </summary>
        private ModeType mode;
        private CSSAWizardType wizardType = CSSAWizardType.Both;
        /// <summary>
        /// The keys default to an empty literal value, while the username and password default to
        /// empty with the property flag set.
        /// </summary>
        private PropertyItem clientKey = new PropertyItem(string.Empty, false);
        private PropertyItem serverKey = new PropertyItem(string.Empty, false);
        private PropertyItem username = new PropertyItem(string.Empty, true);
        private PropertyItem password = new PropertyItem(string.Empty, true);
        private SynchronizationData dataSync = new SynchronizationData();
        private LoggingData dataLogging = new LoggingData();
        private ServiceData dataService = new ServiceData();
        private MessageData dataMessage = new MessageData();

        /// <summary>
        /// Creates a new Configuration structure for PAL.CSSA considering the WizardType.
        /// </summary>
        public CSSAData(CSSAWizardType type)
        {
            wizardType = type;
        }

        public ModeType Mode
        {
            get { return mode; }
        }

        public PropertyItem ServerKey
        {
            get { return serverKey; }
        }

        public PropertyItem ClientKey
        {
            get { return clientKey; }
        }

        public PropertyItem Username
        {
            get { return username; }
        }

        public PropertyItem Password
        {
            get { return password; }
        }

        public LoggingData DataLogging
        {
            get { return dataLogging;  }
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

        public CSSAWizardType WizardType
        {
            get { return wizardType; }
        }

        /// <summary>
        /// Flips only the security half of the mode and keeps the authentication half:
        /// NonSecureAuthentication with secure=true becomes SecureAuthentication, and a mode
        /// already on the requested side is left as it is.
        /// </summary>
        public void SetSecure(bool secure)
        {
            if (secure)
            {
                if (mode == ModeType.NonSecure)
                    mode = ModeType.Secure;
                else if (mode == ModeType.NonSecureAuthentication)
                    mode = ModeType.SecureAuthentication;
            }
            else
            {
                if (mode == ModeType.Secure)
                    mode = ModeType.NonSecure;
                else if (mode == ModeType.SecureAuthentication)
                    mode = ModeType.NonSecureAuthentication;
            }
        }

        /// <summary>
        /// Same pattern for the authentication half: Secure with authentication=true becomes
        /// SecureAuthentication, and SecureAuthentication with false becomes Secure.
        /// </summary>
        public void SetAuthentication(bool authentication)
        {
            if (authentication)
            {
                if (mode == ModeType.NonSecure)
                    mode = ModeType.NonSecureAuthentication;
                else if (mode == ModeType.Secure)
                    mode = ModeType.SecureAuthentication;
            }
            else
            {
                if (mode == ModeType.NonSecureAuthentication)
                    mode = ModeType.NonSecure;
                else if (mode == ModeType.SecureAuthentication)
                    mode = ModeType.Secure;
            }
        }

        /// <summary>
        /// Both keys are replaced together by new PropertyItem instances, so references taken
        /// earlier from ClientKey or ServerKey keep the old values.
        /// </summary>
        public void SetKeys(string client, bool clientIsProperty, string server, bool serverIsProperty)
        {
            clientKey = new PropertyItem(client, clientIsProperty);
            serverKey = new PropertyItem(server, serverIsProperty);
        }

        public void SetUsername(string user, bool userIsProperty, string pass, bool passIsProperty)
        {
            username = new PropertyItem(user, userIsProperty);
            password = new PropertyItem(pass, passIsProperty);
        }

        internal void ToStream(BinaryWriter writer)
        {
            // The mode is stored as its underlying int, so NonSecure is 0 and SecureAuthentication
            // is 3; reordering the enum members changes what saved files mean.
            writer.Write((int)mode);
            clientKey.ToStream(writer);
            serverKey.ToStream(writer);
            username.ToStream(writer);
            password.ToStream(writer);
            dataSync.ToStream(writer);
            dataLogging.ToStream(writer);
            dataService.ToStream(writer);
            dataMessage.ToStream(writer);
        }

        internal bool FromStream(BinaryReader reader)
        {
            try
            {
                // Only this read is guarded here, and the mode is assigned at once, so it stays
                // changed even if a later section fails.
                mode = (ModeType)reader.ReadInt32();
            }
            catch { return false; }
            // These are decoded into locals; a null here from truncated or malformed data does not
            // stop the section reads below and is only checked after them.
            PropertyItem client = PropertyItem.FromStream(reader);
            PropertyItem server = PropertyItem.FromStream(reader);
            PropertyItem user = PropertyItem.FromStream(reader);
            PropertyItem pass = PropertyItem.FromStream(reader);
            // If any of these return false, the key and credential fields keep what they held.
            if (!dataSync.FromStream(reader)) return false;
            if (!dataLogging.FromStream(reader)) return false;
            if (!dataService.FromStream(reader)) return false;
            if (!dataMessage.FromStream(reader)) return false;

            if (client == null || server == null || user == null || pass == null)
                return false;
            clientKey = client;
            serverKey = server;
            username = user;
            password = pass;

            return true;
        }
    }
}
