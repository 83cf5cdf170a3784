/*
 * Writes a map of values under a transaction key inside the packet's location, but only when that
 * key is not already a child there. Callers fill the map with AddValue before execution. The
 * transaction handler then checks the current children and either aborts or stores the map as the
 * new child. Completion flows to the base callbacks and to the queue's callback.
 */
using System;
using System.Collections.Generic;
using Firebase.Database;

namespace Bratara
{
    public sealed class FBTransactionDBPacket : FBBasedDBPacket
    {
        private Dictionary<string, object> m_Value = new Dictionary<string, object>();

        //! @brief Transaction key
        private string m_TransactionKey;

        //-------------------------------------------------------------------------------
        #region Constructor

        public FBTransactionDBPacket(string _transactionKey, Action _failurCallback, Action _successCallback)
            : base(_failurCallback, _successCallback)
        {
            m_TransactionKey = _transactionKey;
        }
        #endregion

        //! @brief Release
        public override void DisposeObject()
        {
            base.DisposeObject();
            m_Value.Clear();
            m_Value = null;
        }

        //! @brief Excute Packet
        public override void Execute(Action _callback)
        {
            m_DatabaseRef.RunTransaction(mutableData =>
            {
                Dictionary<string, object> value = (mutableData.Value as Dictionary<string, object>);
                if (value != null)
                {
                    Dictionary<string, object>.Enumerator enumerator = value.GetEnumerator();
                    while(enumerator.MoveNext())
                    {
                        // A linear scan over the current children; any match on the key aborts, so
                        // an existing entry is never replaced.
                        if (string.Equals(m_TransactionKey, enumerator.Current.Key))
                        {
                            return TransactionResult.Abort();
                        }
                    }
                }
                else
                {
                    value = new Dictionary<string, object>();
                }
                // For example, with key K and AddValue("a", 1), existing children {J: ...} become
                // {J: ..., K: {a: 1}}.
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
        public void AddValue(string _key, object _value)
        {
            m_Value.Add(_key, _value);
        }

        public void AddValue(int _key, object _value)
        {
            // Integer keys become strings, so 1 and "1" collide; a repeated key in either form
            // throws ArgumentException from Dictionary.Add.
            m_Value.Add(_key.ToString(), _value);
        }
    }
}
