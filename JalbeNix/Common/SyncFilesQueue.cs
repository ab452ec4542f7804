/*
 * Runs a fixed number of upload threads for one configuration. Each thread sleeps until Hint or
 * Stop. On a hint it pulls pending files from the database one after another and uploads each
 * through UploadManagementClass until none remain or the queue is paused, recording the queue
 * status before and after the run. Stop pauses the queue and signals the stop handle, so a worker
 * finishes its current file and then exits.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using UploadManagementHandler;
using JalbeNix.Common;

namespace JalbeNix.Common
{
	public class SyncFilesQueue
	{
		private readonly List<Thread> _ThreadPool;
		private bool _IsPaused;
		private readonly ManualResetEvent _QueueWaitHandle;
		private readonly ManualResetEvent _StopWaitHandle;
		private readonly int _IdConfig;
		private int _InProgress;
        private string _User;

		/// <summary>
		/// Guarded by a lock on the instance, since ScheduleMonitor sets it from its own thread
		/// while workers read it before each file.
		/// </summary>
		public bool IsPaused
		{
			get
			{
				lock (this)
				{
					return _IsPaused;
				}
            }
			set
			{
				
				lock (this)
				{
					_IsPaused = value;
				}
			}
		}

		public SyncFilesQueue(int poolSize,
							  int idConfig,string user)
		{
			_IdConfig = idConfig;
            _User = user;
			_QueueWaitHandle = new ManualResetEvent(initialState: false);
			_StopWaitHandle = new ManualResetEvent(initialState: false);
			_InProgress = 0;
			_ThreadPool = new List<Thread>();
			for (int i = 0; i < poolSize; i++)
			{
				string name = string.Format("Sync Files thread #{0}", i);
				var thread = new Thread(Start);
				thread.Name = name;
				_ThreadPool.Add(thread);
				thread.Start();
			}
		}

		public void Hint()
		{
            _QueueWaitHandle.Set();
		}

		private void Start()
		{
			// When stop and a hint are both signalled, WaitAny returns the lowest index, so stop
			// wins.
			while (WaitHandle.WaitAny(new WaitHandle[]
									  {
											_StopWaitHandle,
											_QueueWaitHandle
									  }) != 0)
			{
				try
				{
					// Reset before draining, so a hint arriving during the run sets it again and
					// the worker makes another pass.
					_QueueWaitHandle.Reset();
                    
                    sqlLite.FileClass item;
                        sqlLite.gestorDB gestordb = new sqlLite.gestorDB();

                        item = gestordb.NextPendingFile(_IdConfig);

                        gestordb.UpdateQueueStatus(new QueueStatus((int)StatusType.VALID,
							FolderSyncService.ServiceResources.Sync_In_Progress));


						// IsPaused is checked before every file, so pausing takes effect between
						// uploads, not during one.
						while (!IsPaused &&
							   item != null)
						{
							log.Instance.Warning("Uploading file: ", item.FullPath);
							ExecuteTask(item);
							item = gestordb.NextPendingFile(_IdConfig);
						}
						gestordb.UpdateQueueStatus(new QueueStatus((int)StatusType.INVALID,
							FolderSyncService.ServiceResources.Sync_Queue_Paused));
					
				}
				catch (Exception ex)
				{
					log.Instance.Warning("Start", ex.Message);
				}
				finally
				{
				}
			}
		}
        /// <summary>
        /// Upload failures are stored as a FAILED queue status and logged but not rethrown, so the
        /// drain loop goes on to ask for the next pending file.
        /// </summary>
        private void ExecuteTask(sqlLite.FileClass item)
        {
            sqlLite.gestorDB gestor = new sqlLite.gestorDB();
            
            try
            {
                Credentials credentials = new Credentials() { Bucketname = "machine", Uniquevalue = Guid.NewGuid().ToString() };
                if (credentials.Bucketname != null)
                {
                    var upload = new UploadManagementHandler.UploadManagementClass(_IdConfig);
                    upload.uploadFile(item, _User);
                    
                }
                else
                {
                    log.Instance.Warning(String.Format("Credential for: {0}, throws an error", _User), "Error line 92 SyncFiles");
                }
            }
            catch (Exception ex)
            {
                gestor.UpdateQueueStatus(new QueueStatus((int)StatusType.FAILED, ex.Message));
                log.Instance.Warning("ExecuteTask", ex.Message + "  --  " + ex.StackTrace);
            }
        }

		/// <summary>
		/// Pausing first makes a worker in the drain loop leave after its current file.
		/// </summary>
		public void Stop()
		{
			IsPaused = true;
			_StopWaitHandle.Set();
		}
	}
}
