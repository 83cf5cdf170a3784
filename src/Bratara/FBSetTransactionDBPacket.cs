/*
 * Inserts one string under a given key among the children of the packet's location, using a
 * database transaction so that an existing key is never overwritten. The transaction handler reads
 * the current children and aborts if the key is present. Otherwise it writes the children back
 * with the new entry. Completion then goes to the base callbacks and to the queue's callback.
 */
using System;
using System.Collections.Generic;
using Firebase.Database;

namespace Bratara
{
    public sealed class FBSetTransactionDBPacket : FBBasedDBPacket
    {
        private string m_Value;

        private string m_TransactionKey;
        //-------------------------------------------------------------------------------
        #region Constructor

        public FBSetTransactionDBPacket(string _transactionKey, Action _failurCallback, Action _successCallback)
            : base(_failurCallback, _successCallback)
        {
            m_TransactionKey = _transactionKey;
        }
        #endregion

        //! @brief Release
        public override void DisposeObject()
        {
            base.DisposeObject();
        }

        //! @brief Excute Packet
        public override void Execute(Action _callback)
        {
            // Firebase can run this handler more than once as the data it sees changes, so the
            // dictionary is rebuilt from mutableData on every run.
            m_DatabaseRef.RunTransaction(mutableData =>
            {
                Dictionary<string, object> value = (mutableData.Value as Dictionary<string, object>);
                if (value != null)
                {
                    Dictionary<string, object>.Enumerator enumerator = value.GetEnumerator();
                    while (enumerator.MoveNext())
                    {
                        if (string.Equals(m_TransactionKey, enumerator.Current.Key))
                        {
                            return TransactionResult.Abort();
                        }
                    }
                }
                else
                {
                    // When the location has no children, or holds a value that isn't a map, the
                    // handler starts an empty map, so the key becomes the only child.
                    value = new Dictionary<string, object>();
                }
                value.Add(m_TransactionKey, m_Value);

                mutableData.Value = value;
                return TransactionResult.Success(mutableData);
            }).ContinueWith(task =>
            {
                ExecuteResultCallback(task);
                _callback();
            });
        }

        //! @brief Value Set
        public void SetValue(string _value)
        {
            m_Value = _value;
        }

    }
}
