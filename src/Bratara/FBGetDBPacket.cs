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
            // A failed or cancelled read has no result; it goes to the failure callback.
            m_DatabaseRef.GetValueAsync().ContinueWith(task =>
            {
                ExecuteResultCallback(task, (task.IsFaulted || task.IsCanceled) ? null : task.Result.GetRawJsonValue());
                _callback();
            });
        }

    }
}
