/*
 * Writes one value to the packet's database location, replacing whatever is stored there, and
 * reports the result through the parameterless success or failure callback.
 */
using System;

namespace Bratara
{
    public sealed class FBSetDBPacket : FBBasedDBPacket
    {
        private object m_Value;

        //! @brief Set DB Reference
        public FBSetDBPacket(Action _failurCallback, Action _successCallback)
            : base(_failurCallback, _successCallback)
        {
            m_DatabaseRef = Firebase.Database.FirebaseDatabase.DefaultInstance.RootReference;
        }

        //! @brief Release
        public override void DisposeObject()
        {
            base.DisposeObject();
            m_Value = null;
        }

        //! @brief Excute Packet
        public override void Execute(Action _callback)
        {
            // m_Value is whatever SetValue last stored, so both SetValue and the AddPath calls
            // must come before the packet is queued.
            m_DatabaseRef.SetValueAsync(m_Value).ContinueWith(task =>
            {
                ExecuteResultCallback(task);
                _callback();
            });
        }

        //! @brief Value Set
        public void SetValue(object _value)
        {
            m_Value = _value;
        }

    }
}
