/*
 * Collects child paths and values and sends them as one multi-path update, changing only the
 * listed children of the packet's location. The AddValue overloads treat duplicates differently:
 * integer values add up, other objects keep the first value, and integer keys throw.
 */
using System;
using System.Collections.Generic;

namespace Bratara
{
    public sealed class FBUpdateDBPacket : FBBasedDBPacket
    {
        private Dictionary<string, object> m_Value = new Dictionary<string, object>();

        //-------------------------------------------------------------------------------
        #region Constructor
        //! @brief Update DB Reference
        public FBUpdateDBPacket(Action _failurCallback, Action _successCallback)
            : base(_failurCallback, _successCallback)
        {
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
            m_DatabaseRef.UpdateChildrenAsync(m_Value).ContinueWith(task =>
            {
                ExecuteResultCallback(task);
                _callback();
            });
        }

        //-------------------------------------------------------------------------------
        //! @brief Value Set
        public void AddValue(string _key, int _value)
        {
            object retValue;
            if (m_Value.TryGetValue(_key, out retValue))
            {
                // Repeated integer adds are summed, so AddValue(k, 3) then AddValue(k, 2) sends 5;
                // if k already holds a non-int object, the unboxing cast throws
                // InvalidCastException.
                m_Value[_key] = (int)retValue + _value;
            }
            else
            {
                m_Value.Add(_key, _value);
            }
        }

        public void AddValue(string _key, object _value)
        {
            if (m_Value.ContainsKey(_key))
            {
                // The first value stored for a key wins, and later values are ignored without any
                // error.
                return;
            }
            m_Value.Add(_key, _value);
        }

        public void AddValue(int _key, object _value)
        {
            // Uses Add, so a key that is already present throws ArgumentException.
            m_Value.Add(_key.ToString(), _value);
        }
    }
}
