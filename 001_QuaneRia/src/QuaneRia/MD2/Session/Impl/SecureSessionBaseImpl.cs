/*
 * Shared machinery for secure sessions: it adds four byte-array records to the session database
 * and wraps outgoing messages and unwraps incoming ones. Prepare serializes a message and can sign
 * it into a holder with Sign.Payload and Sign records. It can then encrypt the result into a
 * holder with one Encrypted.Payload record. Process reverses those layers, records what it found
 * in a SecureSessionRequestHolder and calls the client or host listener method that matches the
 * protection and call type. UpdateDatabase must run before either, since both read the database
 * and record fields it sets.
 */
namespace QuaneRia.MD2.Session.Impl
{
    using System;

    using Org.BouncyCastle.Crypto;
    using Org.BouncyCastle.Crypto.Parameters;

    using QuaneRia.OTS;
    using QuaneRia.Utils;

    internal abstract class SecureSessionBaseImpl
    {
        /// <summary>
        /// First line of the handshake response; the host sends one of these two strings.
        /// </summary>
        public static readonly string successfulAuthentication = "SUCCESS";
        public static readonly string unsuccessfulAuthentication = "FAILED";

        /// <summary>
        /// Default names and ids for the four security records. UpdateDatabase replaces each with
        /// what DatabaseUtilities generates against the database being extended, and the stored
        /// names are used to look the records up again.
        /// </summary>
        protected string recordHandshakePayloadName = "Handshake.Payload";
        protected long recordHandshakePayloadId = 1;
        protected string recordEncryptedPayloadName = "Encrypted.Payload";
        protected long recordEncryptedPayloadId = 2;
        protected string recordSignPayloadName = "Sign.Payload";
        protected long recordSignPayloadId = 3;
        protected string recordSignName = "Sign";
        protected long recordSignId = 4;

        /// <summary>
        /// Null until UpdateDatabase runs; every message built or deserialized here uses this
        /// database.
        /// </summary>
        protected OTS.Database database;
        protected OTS.Record recordHandshake;
        protected OTS.Record recordEncryptedPayload;
        protected OTS.Record recordSignPayload;
        protected OTS.Record recordSign;

        protected SecureSessionBaseImpl()
        {
        }

        /// <summary>
        /// Lets the concrete session register the extended database with its inner session and
        /// return the database to keep.
        /// </summary>
        protected abstract OTS.Database SuperUpdateDatabase(OTS.Database source);

        public OTS.Database UpdateDatabase(OTS.Database source)
        {
            // Records are added to the database that RemapWithoutTables returns, and that database
            // is what the subclass receives.
            OTS.Database ret = DatabaseUtilities.RemapWithoutTables(source);

            this.recordHandshakePayloadId = DatabaseUtilities.GenRecordId(this.recordHandshakePayloadId, ret);
            this.recordHandshakePayloadName = DatabaseUtilities.GenRecordName(this.recordHandshakePayloadName, ret);
            OTS.Record recordHandshakePayload = ret.CreateRecord(this.recordHandshakePayloadId, this.recordHandshakePayloadName, this.recordHandshakePayloadName, OTS.RecordType.I8);
            ret.AddRecord(recordHandshakePayload);

            this.recordEncryptedPayloadId = DatabaseUtilities.GenRecordId(this.recordEncryptedPayloadId, ret);
            this.recordEncryptedPayloadName = DatabaseUtilities.GenRecordName(this.recordEncryptedPayloadName, ret);
            OTS.Record recordEncryptedPayload = ret.CreateRecord(this.recordEncryptedPayloadId, this.recordEncryptedPayloadName, this.recordEncryptedPayloadName, OTS.RecordType.I8);
            ret.AddRecord(recordEncryptedPayload);

            this.recordSignPayloadId = DatabaseUtilities.GenRecordId(this.recordSignPayloadId, ret);
            this.recordSignPayloadName = DatabaseUtilities.GenRecordName(this.recordSignPayloadName, ret);
            OTS.Record recordSignPayload = ret.CreateRecord(this.recordSignPayloadId, this.recordSignPayloadName, this.recordSignPayloadName, OTS.RecordType.I8);
            ret.AddRecord(recordSignPayload);

            this.recordSignId = DatabaseUtilities.GenRecordId(this.recordSignId, ret);
            this.recordSignName = DatabaseUtilities.GenRecordName(this.recordSignName, ret);
            OTS.Record recordSign = ret.CreateRecord(this.recordSignId, this.recordSignName, this.recordSignName, OTS.RecordType.I8);
            ret.AddRecord(recordSign);

            // The Guid gets an underscore and the digest read after the four records were added.
            ret.Guid = ret.Guid + "_" + ret.Digest;

            OTS.Database createdDatabase = this.SuperUpdateDatabase(ret);

            this.database = createdDatabase;
            // Records are fetched by name from the database the subclass returned, so the stored
            // record objects belong to the same database used to create messages.
            this.recordHandshake = createdDatabase.GetRecord(this.recordHandshakePayloadName);
            this.recordEncryptedPayload = createdDatabase.GetRecord(this.recordEncryptedPayloadName);
            this.recordSignPayload = createdDatabase.GetRecord(this.recordSignPayloadName);
            this.recordSign = createdDatabase.GetRecord(this.recordSignName);

            return this.database;
        }

        protected OTS.Message Deserialize(byte[] payload)
        {
            OTS.ByteBuffer payloadByteBuffer = OTS.ByteBuffer.Create();
            payloadByteBuffer.PutArrayU8(payload);
            payloadByteBuffer.Rewind();
            // Skips the leading signed integer that Serialize writes before the message body.
            OTS.Encoding.DecodeSigned(payloadByteBuffer);
            OTS.Message ret = OTS.Encoding.Deserialize(payloadByteBuffer, this.database);
            return ret;
        }

        protected byte[] Serialize(OTS.Message message)
        {
            OTS.ByteBuffer serializedMessageByteBuffer = OTS.ByteBuffer.Create();
            // A zero is written first as a prefix; Deserialize reads and discards it, so the two
            // methods must stay paired.
            OTS.Encoding.EncodeSigned(serializedMessageByteBuffer, 0);
            OTS.Encoding.Serialize(serializedMessageByteBuffer, message, 0);
            serializedMessageByteBuffer.Rewind();

            // After Rewind, Remaining is the full length written, so the array holds the whole
            // serialized form.
            byte[] payload = new byte[serializedMessageByteBuffer.Remaining];
            serializedMessageByteBuffer.ReadArrayU8(payload);

            return payload;
        }

        /**
         * Common handling for Async Message / Async Request / Sync Request
         */
        protected OTS.Message Process(OTS.Message message, AsymmetricKeyParameter pubKey, AsymmetricKeyParameter privKey, KeyParameter secretKey, ClientSecureSessionListener clientListener, HostSecureSessionListener hostListener, SessionId sessionId, SecureSessionRequestHolder secureSessionRequestHolder, CallBackType type)
        {
            // Unwrapping runs in the reverse order of Prepare: encryption comes off first, then
            // the signature. For example, a signed and encrypted message holds one
            // Encrypted.Payload record. Decrypting and deserializing it yields a message with Sign
            // and Sign.Payload, and verifying that yields the original.
            bool encryptedMessage = false;
            bool signedMessage = false;

            OTS.RecordValue recordValue = (OTS.RecordValue)SecureSessionBaseImpl.GetValueByRecord(message, recordEncryptedPayload);

            if (recordValue != null)
            {
                encryptedMessage = true;
                byte[] encryptedPayload = recordValue.Value.ArrayDelta.Value.ArrI8AsU8;
                // Decrypted with the symmetric key, then deserialized against this session's
                // database.
                byte[] payload = SecurityManager.DecryptSK(encryptedPayload, secretKey);
                message = this.Deserialize(payload);
            }
            recordValue = (OTS.RecordValue)SecureSessionBaseImpl.GetValueByRecord(message, recordSign);
            if (recordValue != null)
            {
                signedMessage = true;

                byte[] sign = recordValue.Value.ArrayDelta.Value.ArrI8AsU8;
                recordValue = (OTS.RecordValue)SecureSessionBaseImpl.GetValueByRecord(message, recordSignPayload);
                byte[] signedPayload = recordValue.Value.ArrayDelta.Value.ArrI8AsU8;
                // The signature is checked over the exact serialized bytes before they are
                // deserialized.
                bool isValidSign = SecurityManager.ChkSign(signedPayload, sign, pubKey);
                if (!isValidSign)
                {
                    // A bad signature returns null without calling any listener or filling the
                    // holder.
                    return null;
                }
                message = this.Deserialize(signedPayload);
            }

            // The holder remembers how the incoming message was protected and which keys apply, so
            // a reply prepared from it uses the same flags.
            secureSessionRequestHolder.setEncryptedMessage(encryptedMessage);
            secureSessionRequestHolder.setSignedMessage(signedMessage);
            secureSessionRequestHolder.setSecretKey(secretKey);
            secureSessionRequestHolder.setPrivateKey(privKey);

            // Each protection combination has its own listener methods. Async message and async
            // request cases call the listener and reach the final null. Sync request cases return
            // the listener's reply. AsyncResponse skips listeners and returns the unwrapped
            // message, and any other type returns null.
            if (encryptedMessage)
            {
                if (signedMessage)
                {
                    switch (type)
                    {
                        case CallBackType.ClientAsyncMessage:
                            clientListener.AsyncSignedSecureMessageArrived(message);
                            break;
                        case CallBackType.ClientAsyncRequest:
                            clientListener.AsyncSignedSecureRequestArrived(message, secureSessionRequestHolder);
                            break;
                        case CallBackType.ClientSyncRequest:
                            return clientListener.SyncSignedSecureRequestArrived(message);
                        case CallBackType.HostAsyncMessage:
                            hostListener.AsyncSignedSecureMessageArrived(message, sessionId);
                            break;
                        case CallBackType.HostAsyncRequest:
                            hostListener.AsyncSignedSecureRequestArrived(message, sessionId, secureSessionRequestHolder);
                            break;
                        case CallBackType.HostSyncRequest:
                            return hostListener.SyncSignedSecureRequestArrived(message, sessionId);
                        case CallBackType.AsyncResponse:
                            return message;
                        default:
                            return null;
                    }
                }
                else
                {
                    switch (type)
                    {
                        case CallBackType.ClientAsyncMessage:
                            clientListener.AsyncSecureMessageArrived(message);
                            break;
                        case CallBackType.ClientAsyncRequest:
                            clientListener.AsyncSecureRequestArrived(message, secureSessionRequestHolder);
                            break;
                        case CallBackType.ClientSyncRequest:
                            return clientListener.SyncSecureRequestArrived(message);
                        case CallBackType.HostAsyncMessage:
                            hostListener.AsyncSecureMessageArrived(message, sessionId);
                            break;
                        case CallBackType.HostAsyncRequest:
                            hostListener.AsyncSecureRequestArrived(message, sessionId, secureSessionRequestHolder);
                            break;
                        case CallBackType.HostSyncRequest:
                            return hostListener.SyncSecureRequestArrived(message, sessionId);
                        case CallBackType.AsyncResponse:
                            return message;
                        default:
                            return null;
                    }
                }
            }
            else if (signedMessage)
            {
                switch (type)
                {
                    case CallBackType.ClientAsyncMessage:
                        clientListener.AsyncSignedMessageArrived(message);
                        break;
                    case CallBackType.ClientAsyncRequest:
                        clientListener.AsyncSignedRequestArrived(message, secureSessionRequestHolder);
                        break;
                    case CallBackType.ClientSyncRequest:
                        return clientListener.SyncSignedRequestArrived(message);
                    case CallBackType.HostAsyncMessage:
                        hostListener.AsyncSignedMessageArrived(message, sessionId);
                        break;
                    case CallBackType.HostAsyncRequest:
                        hostListener.AsyncSignedRequestArrived(message, sessionId, secureSessionRequestHolder);
                        break;
                    case CallBackType.HostSyncRequest:
                        return hostListener.SyncSignedRequestArrived(message, sessionId);
                    case CallBackType.AsyncResponse:
                        return message;
                    default:
                        return null;
                }
            }
            else
            {
                switch (type)
                {
                    case CallBackType.ClientAsyncMessage:
                        clientListener.AsyncMessageArrived(message);
                        break;
                    case CallBackType.ClientAsyncRequest:
                        clientListener.AsyncRequestArrived(message, secureSessionRequestHolder);
                        break;
                    case CallBackType.ClientSyncRequest:
                        return clientListener.SyncRequestArrived(message);
                    case CallBackType.HostAsyncMessage:
                        hostListener.AsyncMessageArrived(message, sessionId);
                        break;
                    case CallBackType.HostAsyncRequest:
                        hostListener.AsyncRequestArrived(message, sessionId, secureSessionRequestHolder);
                        break;
                    case CallBackType.HostSyncRequest:
                        return hostListener.SyncRequestArrived(message, sessionId);
                    case CallBackType.AsyncResponse:
                        return message;
                    default:
                        return null;
                }
            }

            // Reached by the async cases, which give no reply message.
            return null;
        }

        public OTS.Message Prepare(OTS.Message message, AsymmetricKeyParameter privateKey, KeyParameter secretKey, bool encryptedMessage, bool signedMessage)
        {
            // Signing happens before encryption, so when both flags are set the signature ends up
            // inside the encrypted payload. With neither flag the message is returned unchanged.
            if (signedMessage)
            {
                byte[] payload = Serialize(message);
                // The signature covers the serialized bytes. Those bytes are stored beside it, so
                // the receiver verifies exactly what it deserializes.
                byte[] signedPayload = SecurityManager.GenSign(payload, privateKey);

                OTS.Message signedMessageHolder = this.database.CreateMessage();
                signedMessageHolder.AddValue(OTS.RecordValue.Create(this.recordSignPayload, OTS.Value.Create(OTS.ArrayDelta.CreateImage(payload.Length, OTS.Value.CreateI8ArrFromU8(payload))), true));
                signedMessageHolder.AddValue(OTS.RecordValue.Create(this.recordSign, OTS.Value.Create(OTS.ArrayDelta.CreateImage(signedPayload.Length, OTS.Value.CreateI8ArrFromU8(signedPayload))), true));

                message = signedMessageHolder;
            }

            if (encryptedMessage)
            {
                // When signing ran, this serializes the signed holder, not the original message.
                byte[] payload = Serialize(message);
                byte[] encryptedPayload = SecurityManager.EncryptSK(payload, secretKey);

                OTS.Message encryptedMessageHolder = this.database.CreateMessage();
                encryptedMessageHolder.AddValue(OTS.RecordValue.Create(this.recordEncryptedPayload, OTS.Value.Create(OTS.ArrayDelta.CreateImage(encryptedPayload.Length, OTS.Value.CreateI8ArrFromU8(encryptedPayload))), true));

                message = encryptedMessageHolder;
            }

            return message;
        }

        public static object GetValueByRecord(OTS.Message message, OTS.Record record)
        {
            // A linear scan that compares record indexes. It returns the first match, or null when
            // the message has no value for that record. The result is typed object, so callers
            // cast it to RecordValue.
            System.Collections.Generic.IEnumerator<OTS.RecordValue> records = message.GetEnumerator();
            while (records.MoveNext())
            {
                OTS.RecordValue recordIt = records.Current;
                if (record.Index == recordIt.Record.Index)
                {
                    return recordIt;
                }
            }
            return null;
        }

        public ResponseMessage Decode(ResponseMessage resultMsg, AsymmetricKeyParameter pubKey, KeyParameter secKey)
        {
            // A response without a message is passed back unchanged.
            if (resultMsg.GetMsg() == null)
            {
                return resultMsg;
            }

            SecureSessionRequestHolder secureSessionRequestHolder = new SecureSessionRequestHolder();
            // AsyncResponse makes Process only unwrap, with no listeners. A failed signature check
            // yields a response built from null.
            OTS.Message message = this.Process(resultMsg.GetMsg(), pubKey, null, secKey, null, null, null, secureSessionRequestHolder, CallBackType.AsyncResponse);

            return new ResponseMessageImpl(message);
        }
    }
}
