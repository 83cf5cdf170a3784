using System;
using Firebase.Database;

namespace Bratara
{
    public sealed class FBGetDBPacket : FBBasedDBPacket
    {
        //! @brief Get DB Reference
        public FBGetDBPacket(Action _failurCallback, Action<string> _successCallback)
            : base(_failurCallback, _successCallback)
        {
        }
        
        //! @brief Excute Packet
        public override void Execute(Action _callback)
        {
            // task.Result is read before the fault is checked. A failed read throws here, and then
            // neither the result nor _callback runs, so the queue clears it only through the
            // timeout.
            m_DatabaseRef.GetValueAsync().ContinueWith(task =>
            {
                ExecuteResultCallback(task, task.Result.GetRawJsonValue());
                _callback();
            });
        }

    }
}
