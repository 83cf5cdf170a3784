// Stand-in for Firebase Realtime Database: references, reads, writes and transactions over the server stand-in's REST protocol.
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;

namespace Firebase.Database
{
	public sealed class FirebaseDatabase
	{
		private static readonly FirebaseDatabase s_Instance = new FirebaseDatabase();

		public static FirebaseDatabase DefaultInstance
		{
			get { return s_Instance; }
		}

		public DatabaseReference RootReference
		{
			get { return new DatabaseReference(string.Empty); }
		}

		public DatabaseReference GetReference(string _path)
		{
			return RootReference.Child(_path);
		}
	}

	public static class ServerValue
	{
		public static readonly object Timestamp = new Dictionary<string, object> { { ".sv", "timestamp" } };
	}

	public sealed class DatabaseError
	{ }

	public sealed class DataSnapshot
	{
		private readonly string m_sRawJson;

		internal DataSnapshot(string _rawJson)
		{
			m_sRawJson = _rawJson;
		}

		public string GetRawJsonValue()
		{
			return m_sRawJson;
		}
	}

	public sealed class ValueChangedEventArgs : EventArgs
	{
		internal ValueChangedEventArgs(DataSnapshot _snapshot)
		{
			Snapshot = _snapshot;
		}

		public DataSnapshot Snapshot { get; private set; }
		public DatabaseError DatabaseError { get; private set; }
	}

	public sealed class ChildChangedEventArgs : EventArgs
	{
		internal ChildChangedEventArgs(DataSnapshot _snapshot)
		{
			Snapshot = _snapshot;
		}

		public DataSnapshot Snapshot { get; private set; }
		public DatabaseError DatabaseError { get; private set; }
	}

	public sealed class MutableData
	{
		internal MutableData(object _value)
		{
			Value = _value;
		}

		public object Value { get; set; }
	}

	public sealed class TransactionResult
	{
		internal readonly MutableData m_Data;

		private TransactionResult(MutableData _data)
		{
			m_Data = _data;
		}

		public static TransactionResult Success(MutableData _data)
		{
			return new TransactionResult(_data);
		}

		public static TransactionResult Abort()
		{
			return new TransactionResult(null);
		}
	}

	public sealed class DatabaseReference
	{
		private const int kTRANSACTION_TRIES = 5;

		private readonly string m_sPath;

		internal DatabaseReference(string _path)
		{
			m_sPath = _path;
		}

		public string Key
		{
			get { return m_sPath.Length == 0 ? null : m_sPath.Substring(m_sPath.LastIndexOf('/') + 1); }
		}

		public DatabaseReference Child(string _path)
		{
			List<string> segments = new List<string>(m_sPath.Split('/', StringSplitOptions.RemoveEmptyEntries));
			segments.AddRange(_path.Split('/', StringSplitOptions.RemoveEmptyEntries));
			return new DatabaseReference(string.Join("/", segments));
		}

		public DatabaseReference Push()
		{
			// Keys are random 32-hex-digit GUIDs, so sorting children by key does not follow
			// creation order as Firebase's time-based push keys do.
			return Child(Guid.NewGuid().ToString("N"));
		}

		/// <summary>
		/// Listeners are kept by path and handler, so any reference to the same path removes them.
		/// </summary>
		public event EventHandler<ValueChangedEventArgs> ValueChanged
		{
			// Handlers are fed by polling the path every half second of game time, not by updates
			// pushed as in Firebase, so several changes between two polls give one event.
			add { DatabaseListener.Add(m_sPath, value); }
			remove { DatabaseListener.Remove(m_sPath, value); }
		}

		public event EventHandler<ChildChangedEventArgs> ChildRemoved
		{
			add { DatabaseListener.Add(m_sPath, value); }
			remove { DatabaseListener.Remove(m_sPath, value); }
		}

		public Task<DataSnapshot> GetValueAsync()
		{
			return Task.Run(async () =>
			{
				DatabaseResponse response = await DatabaseServer.Send(HttpMethod.Get, m_sPath, null, null);
				return new DataSnapshot(DatabaseServer.ToRawJson(response.m_sBody));
			});
		}

		public Task SetValueAsync(object _value)
		{
			if (_value == null)
			{
				return Task.Run(() => DatabaseServer.Send(HttpMethod.Delete, m_sPath, null, null));
			}
			return Task.Run(() => DatabaseServer.Send(HttpMethod.Put, m_sPath, DatabaseServer.ToJson(_value), null));
		}

		public Task UpdateChildrenAsync(IDictionary<string, object> _update)
		{
			return Task.Run(() => DatabaseServer.Send(HttpMethod.Patch, m_sPath, DatabaseServer.ToJson(_update), null));
		}

		/// <summary>
		/// Reads the node with its ETag, runs the function on it and writes the result with If-Match;
		/// a node changed in between (412) is read and tried again. An abort faults the task.
		/// </summary>
		public Task<DataSnapshot> RunTransaction(Func<MutableData, TransactionResult> _transaction)
		{
			return Task.Run(async () =>
			{
				// Unlike Firebase, which first runs the function on its local cached value, each
				// try reads the server's value before calling it, and only five tries are made.
				for (int i = 0; i < kTRANSACTION_TRIES; ++i)
				{
					DatabaseResponse current = await DatabaseServer.Send(HttpMethod.Get, m_sPath, null, null);
					MutableData data = new MutableData(DatabaseServer.ToValue(DatabaseServer.ToRawJson(current.m_sBody)));
					TransactionResult result = _transaction(data);
					if (result.m_Data == null)
					{
						throw new InvalidOperationException("Transaction at " + m_sPath + " aborted");
					}

					string json = DatabaseServer.ToJson(result.m_Data.Value);
					DatabaseResponse written = await DatabaseServer.Send(HttpMethod.Put, m_sPath, json, current.m_sETag);
					if (written.m_nStatus != 412)
					{
						return new DataSnapshot(DatabaseServer.ToRawJson(written.m_sBody));
					}
				}
				throw new InvalidOperationException("Transaction at " + m_sPath + " kept conflicting");
			});
		}
	}
}
