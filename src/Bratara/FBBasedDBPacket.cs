/*
 * Points a packet at a Firebase Realtime Database location before it runs, starting at the
 * database root. Each AddPath call replaces the reference with a child of the current one, so path
 * segments accumulate in call order until Execute uses the result; DisposeObject drops the
 * reference.
 */
using System;

namespace Bratara
{
    public abstract class FBBasedDBPacket : FBBasedPacket
    {
        //! @brief Database reference
        protected Firebase.Database.DatabaseReference m_DatabaseRef;

        //-------------------------------------------------------------------------------
        #region Constructor

        public FBBasedDBPacket(Action _failurCallback, Action _successCallback)
            : base(_failurCallback, _successCallback)
        {
            m_DatabaseRef = Firebase.Database.FirebaseDatabase.DefaultInstance.RootReference;
        }

        public FBBasedDBPacket(Action _failurCallback, Action<string> _successCallback)
            : base(_failurCallback, _successCallback)
        {
            m_DatabaseRef = Firebase.Database.FirebaseDatabase.DefaultInstance.RootReference;
        }

        #endregion

        public override void DisposeObject()
        {
            base.DisposeObject();
            m_DatabaseRef = null;
        }

        public virtual void AddPath(string _childName)
        {
            // Appends one child segment, so AddPath("A") followed by AddPath("B") leaves the
            // reference at A/B.
            m_DatabaseRef = m_DatabaseRef.Child(_childName);
        }

        //-------------------------------------------------------------------------------
        //! @brief Init Database Path
        public void AddPath()
        {
            // Moves the reference onto a newly generated push child, so a later GetPushPath
            // returns that generated key.
            m_DatabaseRef = m_DatabaseRef.Push();
        }

        public string GetPushPath()
        {
            return m_DatabaseRef.Key;
        }
        
        //-------------------------------------------------------------------------------
        //! @brief Init Database Path For UUID
        public void AddPathForUUID()
        {
            // Uses the user id a sign-in stored; AddPath is virtual, so an override also applies
            // here.
            string uuid = FirebaseManager.Instance.GetUUID();
            AddPath(uuid);
        }

        public string GetRandomPath()
        {
            // Generates a push key without moving m_DatabaseRef, unlike the parameterless AddPath.
            return m_DatabaseRef.Push().Key;
        }

    }

}
