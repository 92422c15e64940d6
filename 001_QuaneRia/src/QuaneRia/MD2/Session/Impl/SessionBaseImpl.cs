/*
 * Base for sessions. It owns the transport, the database with an added I64 UUID record, and a
 * background thread that drains a delay queue. Start and Stop are serialized by thisMonitor. Start
 * may succeed only once; it starts the delay thread and then the transport. Stop stops the
 * transport, enqueues a SessionResponseHolderImpl to end the loop, and joins the thread.
 * UpdateDatabase must run before addUUIDToMessage, because it sets uuidRecord.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using QuaneRia.MD2.Transport;
using QuaneRia.OTS;
using QuaneRia.Utils;

namespace QuaneRia.MD2.Session.Impl
{
	internal class SessionBaseImpl
	{
		protected static log4net.ILog logger = Logger.GetLog();
		/// <summary>
		/// The three fixed values 0, 1 and 2 sit below the counter's starting value of 100.
		/// </summary>
		protected static readonly long uuidAsyncMessage = 0L;
		protected static readonly long uuidAsyncRequest = 1L;
		protected static readonly long uuidSyncRequest = 2L;

		protected Record uuidRecord;
		protected Database database;
		protected QuaneRia.MD2.Transport.Base transport;
		protected long syncTimeout = 60000; // milliseconds
		protected long cleanupTimeout = 120000; // milliseconds
		protected string uuidRecordName = "Session.UUID";
		protected long uuidRecordId = 1L;

		protected readonly AtomicLong uuid = new AtomicLong(100);
		protected Dictionary<long, SessionResponseHolderImpl> callbacks =
                        new Dictionary<long, SessionResponseHolderImpl>();
		protected readonly MHMonitor callbackMonitor = new MHMonitor();
		protected readonly DelayBlockingQueue delayQueue = new DelayBlockingQueue();
		protected readonly MHMonitor thisMonitor = new MHMonitor();
		private bool startedOnce = false;
		private Thread delayThread;

		#region public methods

		public void run()
		{
			while (true)
			{
				try
				{
					// The cast needs every queued item to be a DelayRunnableImpl. A failed cast or
					// a throwing run is logged, and the loop goes on.
					DelayRunnableImpl runnable = (DelayRunnableImpl)delayQueue.Dequeue();
					runnable.run();
					// The loop exits only when an item asks to terminate, as the holder enqueued
					// by Stop does.
					if (runnable.requestToTerminate())
						break;
				}
				catch(Exception e)
				{
					logger.Error("Error: ", e);
				}
			}
		}

		public void Stop()
		{
			thisMonitor.Enter();
			try
			{
				transport.stop();
				SessionResponseHolderImpl SessionResponseHolder = new SessionResponseHolderImpl();
				/* create a nop runnable to terminate the delay thread. */
				this.delayQueue.Enqueue(SessionResponseHolder);
				if(delayThread != null)
				{
					// Waits for the loop to end while still holding thisMonitor.
					delayThread.Join();
				}
			}
			catch (Exception e)
			{
				logger.Error("Error: ", e);
			}
			finally
			{
				thisMonitor.Exit();
			}
		}

		public void Start()
		{
			thisMonitor.Enter();
			try
			{
				// Start throws on any second call, even after Stop.
				if (startedOnce)
				{
					throw new Exception("Session already started once and cannot be started again.");
				}

				startedOnce = true;
				if(delayThread == null)
				{
					delayThread = new Thread(run);
				}
				delayThread.IsBackground = true;
				delayThread.Start();
				transport.start();
			}
			finally
			{
				thisMonitor.Exit();
			}
		}

        public void SetFeedAdaptersPath(string feedAdaptersPath)
        {
            transport.SetFeedAdaptersPath(feedAdaptersPath);
        }

		public Database UpdateDatabase(Database database)
		{
			// The remapped database drops tables. The UUID record's id and name are then derived
			// from their current values and the remapped database.
			Database remappedDatabase = DatabaseUtilities.RemapWithoutTables(database);
			this.uuidRecordId = DatabaseUtilities.GenRecordId(uuidRecordId, remappedDatabase);
			this.uuidRecordName = DatabaseUtilities.GenRecordName(uuidRecordName, remappedDatabase);
			Record uuidRecord = remappedDatabase.CreateRecord(uuidRecordId, uuidRecordName, uuidRecordName, RecordType.I64);
			remappedDatabase.AddRecord(uuidRecord);
			// For example, a Guid "g" with Digest "d" becomes "g_d". The digest is read after the
			// UUID record is added.
			remappedDatabase.Guid = remappedDatabase.Guid + "_" + remappedDatabase.Digest;
			Database updatedDatabase = transport.updateDatabase(remappedDatabase);
			this.database = updatedDatabase;
			// uuidRecord is looked up by name in the database the transport returns, not in the
			// one built above.
			this.uuidRecord = updatedDatabase.GetRecord(uuidRecordName);
			return updatedDatabase;
		}

		protected internal Message addUUIDToMessage(Message message, long uuid)
		{
			// The result is a new message from the same database: the UUID value first, then every
			// original record value in its original order.
			Message result = message.Database.CreateMessage();
			result.AddValue(RecordValue.Create(uuidRecord, Value.Create(uuid), false));
			// copying orginal message
			for (int i = 0; i < message.RecordCount; i++)
			{
				RecordValue v = message[i];
				result.AddValue(v);
			}

			return result;
		}
		#endregion
	}
}
