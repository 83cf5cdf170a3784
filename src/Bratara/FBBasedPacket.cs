/*
 * Holds the completion callbacks that every database packet shares and maps a finished Firebase
 * task to either the success callback or the failure callback. A subclass starts its database call
 * in Execute and, when the task ends, calls the ExecuteResultCallback overload that matches the
 * constructor it used. The queue owner calls ExecuteTimeOut if the packet overruns and
 * DisposeObject once it is done. Each constructor fills only one of the two success fields, so the
 * other stays null.
 */
using System;
using System.Threading.Tasks;

namespace Bratara
{
    public abstract class FBBasedPacket
    {
        //!< Fall Callback
        private Action m_FailurAction;
        private Action m_SuccessAction;
        private Action<string> m_SuccessResultAction;

        private Action m_TimeOutCallback;
        //-------------------------------------------------------------------------------
        #region Constructor

        public FBBasedPacket(Action _failurCallback, Action _successCallback)
        {
            m_FailurAction = _failurCallback;
            m_SuccessAction = _successCallback;
        }

        public FBBasedPacket(Action _errorCallback, Action<string> _successResultCallback)
        {
            m_FailurAction = _errorCallback;
            m_SuccessResultAction = _successResultCallback;
        }

        #endregion

        /// <summary>
        /// Implementations must invoke _callback once the database task finishes; the queue uses it
        /// to release the packet.
        /// </summary>
        public abstract void Execute(Action _callback);

        public virtual void DisposeObject()
        {
            m_FailurAction = null;
            m_SuccessAction = null;
            m_SuccessResultAction = null;
            m_TimeOutCallback = null;
        }

        //-------------------------------------------------------------------------------
        #region Result Handling
        public void ExecuteResultCallback(Task _task)
        {
            // A task counts as success only when it completed without fault or cancellation; once
            // DisposeObject has cleared the fields, a late result invokes nothing.
            bool success = IsError(_task) ? false : true;
            if (success && m_SuccessAction != null)
            {
                m_SuccessAction();
            }
            else if (success == false && m_FailurAction != null)
            {
                m_FailurAction();
            }
        }

        public void ExecuteResultCallback(Task _task, string _snapshot)
        {
            bool success = IsError(_task) ? false : true;
            if (success && m_SuccessResultAction != null)
            {
                m_SuccessResultAction(_snapshot);
            }
            else if (m_FailurAction != null)
            {
                m_FailurAction();
            }
        }
        //-------------------------------------------------------------------------------
        //! @brief DB task error check
        private bool IsError(Task _task)
        {
            if (_task.IsCompleted && _task.IsFaulted == false && _task.IsCanceled == false)
            {
                return false;
            }
            return true;
        }
        #endregion

        //-------------------------------------------------------------------------------
        #region Time Out Callback
        //! @brief Pacekt Time Out Callback
        public void SetTimeOutCallback(Action _callback)
        {
            m_TimeOutCallback = _callback;
        }

        /// <summary>
        /// Does nothing when no timeout callback was set, or after DisposeObject has cleared it.
        /// </summary>
        public void ExecuteTimeOut()
        {
            if (m_TimeOutCallback == null)
            {
                return;
            }
            m_TimeOutCallback();
        }
        #endregion

    }
}
