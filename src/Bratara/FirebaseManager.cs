/*
 * Runs Firebase setup, sign-in and database traffic from one Unity singleton. On success, each
 * sign-in flow stores the Firebase user id in PlayerPrefs. GetUUID reads that id back, and while
 * it exists every further sign-in returns at once, until SignOut deletes it. AddPacket queues
 * database packets, and Update starts them one at a time with a timeout, while the OnConnectedDB
 * listener hears true when work begins and false when the queue drains. Initialization must run
 * before the Google flow, which casts the active social user to the Play Games type.
 */
namespace Bratara
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Threading.Tasks;
    using UnityEngine;
    using UnityEngine.Purchasing;
    using Firebase.Extensions;
    using GooglePlayGames;
    using GooglePlayGames.BasicApi;




    public sealed class FirebaseManager : SingletonGameObject<FirebaseManager>
    {
        ///////////////////////////////////////////////////////////////////////////////////////////////////

        public delegate void OnConnectedDB(bool _connected);

        ///////////////////////////////////////////////////////////////////////////////////////////////////



        public const string kUUID_KEY = "LucyDreamUUID";




        ///////////////////////////////////////////////////////////////////////////////////////////////////

        //! @brief  Packet queue
        private Queue<FBBasedPacket> m_QueueOfPacket = new Queue<FBBasedPacket>();

        /// <summary>
        /// Listener notified when network work starts and when the packet queue empties; it is set
        /// through SetOnConnectedDB.
        /// </summary>
        private OnConnectedDB m_ConnectedDB;

        /// <summary>
        /// True while a packet is executing; it stops Update from starting the next one and does
        /// not track a live connection.
        /// </summary>
        private bool m_bConnectedDB;

        private float m_fExecuteTime;

        /// <summary>
        /// Seconds of frame time a packet may run before Update times it out.
        /// </summary>
        private float m_fLimitedConnectingTime = 10.0f;

        private string m_sDatabaseURL;
        
        /// <summary>
        /// Records whether the messaging handlers are subscribed, so SetPushable never adds or
        /// removes them twice.
        /// </summary>
        private bool m_bPush = false;

        /// <summary>
        /// Frame time accumulated by the current packet; it is reset each time a packet starts.
        /// </summary>
        private float m_fConnectingTime;





        ///////////////////////////////////////////////////////////////////////////////////////////////////

        private FirebaseManager()
            : base()
        { }



        #region FirebaseManager - public Method

        public override void DisposeObject()
        { }

        public override void Initialization()
        {
            // Requests an ID token and email from Play Games, which RequestLoginGoogle later
            // reads; Activate makes Play Games the Social platform that the Google flow depends
            // on.
            PlayGamesClientConfiguration config = new PlayGamesClientConfiguration
                                                    .Builder()
                                                    .RequestServerAuthCode(false)
                                                    .RequestIdToken()
                                                    .RequestEmail()
                                                    .Build();

            PlayGamesPlatform.InitializeInstance(config);
            PlayGamesPlatform.DebugLogEnabled = true;
            PlayGamesPlatform.Activate();
        }

        public void CheckAndFixDependenciesAsync(Action<bool> _callback)
        {
            // Uses plain ContinueWith, so unlike the sign-in continuations, _callback is not moved
            // to the Unity main thread; if the check faults, task.Result throws inside the
            // continuation and _callback is not invoked.
            Firebase.FirebaseApp.CheckAndFixDependenciesAsync().ContinueWith(task =>
            {
                Firebase.DependencyStatus dependencyStatus = task.Result;
                if (dependencyStatus == Firebase.DependencyStatus.Available)
                {
                    _callback.Invoke(true);
                }
                else
                {
                    _callback.Invoke(false);
                    Debug.LogError(String.Format("Could not resolve all Firebase dependencies: {0}", dependencyStatus));
                }
            });
        }
        //--------------------------------------------------------------------------------------------------
        //! @brief Push message event registration
        public void SetPushable(bool _enable)
        {
            // When the requested state is already set, returning here avoids subscribing or
            // unsubscribing the handlers a second time.
            if (m_bPush == _enable)
            {
                return;
            }

            try
            {
                if (_enable)
                {
                    Firebase.Messaging.FirebaseMessaging.TokenReceived += OnTokenReceived;
                    Firebase.Messaging.FirebaseMessaging.MessageReceived += OnMessageReceived;
                }
                else
                {
                    Firebase.Messaging.FirebaseMessaging.TokenReceived -= OnTokenReceived;
                    Firebase.Messaging.FirebaseMessaging.MessageReceived -= OnMessageReceived;
                }
            }
            catch (Exception _e)
            {
                Debug.Log("FirebaseManager::SetPushable = " + _e.Message);
            }

            // Updated even when the try block logged an exception.
            m_bPush = _enable;
        }
        //--------------------------------------------------------------------------------------------------

        public void InitEditorDatabaseUrl(string _url)
        {
            // Only stored here; within this class it is read back solely by GetDatabaseURL.
            m_sDatabaseURL = _url;
        }
        //--------------------------------------------------------------------------------------------------

        #endregion





        #region 'MonoBehaviour'

        // network connecting packet queue
        private void Update()
        {
            // While a packet is in flight, each frame only advances its timer; after 10 seconds of
            // deltaTime (about 600 frames at 60 fps) RemovePacket(true) drops it.
            if (m_bConnectedDB)
            {
                m_fConnectingTime += Time.deltaTime;
                if (m_fConnectingTime >= m_fLimitedConnectingTime)
                {
                    RemovePacket(true);
                }
                return;
            }
            if (m_QueueOfPacket.Count == 0)
            {
                return;
            }

            // The busy flag is set before Execute, so a completion that runs RemovePacket cannot
            // be followed by this line marking the queue busy again.
            m_fConnectingTime = 0.0f;
            m_bConnectedDB = true;
            ExecuteConnectedDBCallback(true);

            m_fExecuteTime = Time.realtimeSinceStartup;
            // The packet stays at the head of the queue until it completes or times out.
            // RemovePacket then dequeues it, so the next packet cannot start early. A completion
            // that comes after its timeout finds the packet gone and removes nothing.
            FBBasedPacket packet = m_QueueOfPacket.Peek();
            packet.Execute(delegate ()
            {
                if (m_QueueOfPacket.Count > 0 && m_QueueOfPacket.Peek() == packet)
                {
                    RemovePacket(false);
                }
            });
        }

        /// <summary>
        /// This always removes the head of the queue.
        /// </summary>
        private void RemovePacket(bool _timeOut)
        {
            // The timeout callback runs before DisposeObject clears it; after disposal the
            // packet's success and failure callbacks are null, so a late database result calls
            // neither.
            FBBasedPacket packet = m_QueueOfPacket.Dequeue();
            if (_timeOut)
            {
                packet.ExecuteTimeOut();
            }
            packet.DisposeObject();
            packet = null;

            // Clearing the busy flag lets the next Update start the following packet.
            m_bConnectedDB = false;
            if (m_QueueOfPacket.Count == 0)
            {
                // The listener hears false only here, after the last queued packet has been
                // removed.
                m_ConnectedDB(false);
            }
        }
        // network connecting packet queue
        #endregion // 'MonoBehaviour'







        #region 'Firebase'

        //----------------------------------------------------------------------
        //! @brief Push TokenReceived Event
        public void OnTokenReceived(object _sender, Firebase.Messaging.TokenReceivedEventArgs _token)
        { }
        //----------------------------------------------------------------------
        //! @brief Push MessageReceived Event
        public void OnMessageReceived(object _sender, Firebase.Messaging.MessageReceivedEventArgs _e)
        { }
        //----------------------------------------------------------------------
        //! @brief Auth - Anonymously SignIn
        public void SignInGuest(Action<bool> _callback)
        {
            // A stored user id means an earlier sign-in succeeded, so success is reported at once
            // without contacting Firebase until SignOut removes the key.
            if (PlayerPrefs.HasKey(kUUID_KEY))
            {
                _callback.Invoke(true);
                return;
            }

            // ContinueWithOnMainThread brings the result back to the Unity main thread before
            // PlayerPrefs is written.
            Firebase.Auth.FirebaseAuth.DefaultInstance.SignInAnonymouslyAsync().ContinueWithOnMainThread(task =>
            {
                // GetErrorMessage returns an empty string only for a task that completed without
                // fault or cancellation, so any other text means failure.
                if (string.IsNullOrEmpty(GetErrorMessage(task)) == false)
                {
                    _callback.Invoke(false);
                    return;
                }

                // GetUUID returns this user id later, and AddPathForUUID uses it as the user's
                // database path segment.
                PlayerPrefs.SetString(kUUID_KEY, task.Result.UserId);
                _callback.Invoke(true);
            });
        }
        //----------------------------------------------------------------------
        //! @brief Auth - Facebook SignIn
        public void SignInWithFacebook(Action<bool> _callback)
        {
            if (PlayerPrefs.HasKey(kUUID_KEY))
            {
                _callback.Invoke(true);
                return;
            }

            // Tells the listener that network work has begun; the sign-in flows only ever send
            // true, and false comes from RemovePacket.
            ExecuteConnectedDBCallback(true);
            iOSManager.Instance.ReqSignInWithFacebook(delegate (string _token)
            {
                // An empty token from iOSManager counts as a failed login.
                if (string.IsNullOrEmpty(_token))
                {
                    _callback.Invoke(false);
                    return;
                }

                ExecuteConnectedDBCallback(true);
                Firebase.Auth.FirebaseAuth auth = Firebase.Auth.FirebaseAuth.DefaultInstance;
                Firebase.Auth.Credential credential = Firebase.Auth.FacebookAuthProvider.GetCredential(_token);
                auth.SignInWithCredentialAsync(credential).ContinueWithOnMainThread(task =>
                {
                    if (string.IsNullOrEmpty(GetErrorMessage(task)) == false)
                    {
                        _callback.Invoke(false);
                        return;
                    }

                    PlayerPrefs.SetString(kUUID_KEY, task.Result.UserId);
                    _callback.Invoke(true);
                });
            });
        }
        //----------------------------------------------------------------------
        //! @brief Auth - Twitter SignIn
        public void SignInWithTwitter(Action<bool> _callback)
        {
            if (PlayerPrefs.HasKey(kUUID_KEY))
            {
                _callback.Invoke(true);
                return;
            }

            ExecuteConnectedDBCallback(true);
            H5Twitter.Instance.Authenticate(delegate (bool _success)
            {
                if (_success == false)
                {
                    _callback.Invoke(false);
                    return;
                }

                ExecuteConnectedDBCallback(true);
                TwitterKit.Unity.TwitterSession session = H5Twitter.Instance.GetSession();
                Firebase.Auth.FirebaseAuth auth = Firebase.Auth.FirebaseAuth.DefaultInstance;
                // A Twitter credential needs both the session token and its secret.
                Firebase.Auth.Credential credential = Firebase.Auth.TwitterAuthProvider.GetCredential(session.authToken.token, session.authToken.secret);
                auth.SignInWithCredentialAsync(credential).ContinueWithOnMainThread(task =>
                {
                    if (string.IsNullOrEmpty(GetErrorMessage(task)) == false)
                    {
                        _callback.Invoke(false);
                        return;
                    }

                    PlayerPrefs.SetString(kUUID_KEY, task.Result.UserId);
                    _callback.Invoke(true);
                });
            });
        }
        //----------------------------------------------------------------------
        //! @brief Auth - Google SignIn
        public void SignInWithGoogle(Action<bool> _callback)
        {
            if (PlayerPrefs.HasKey(kUUID_KEY))
            {
                _callback.Invoke(true);
                return;
            }

            ExecuteConnectedDBCallback(true);
            // After Initialization has called Activate, Social.localUser is the Play Games user.
            Social.localUser.Authenticate(delegate (bool success, string result)
            {
                if (success == false)
                {
                    _callback.Invoke(false);
                    return;
                }

                // The ID token may not be ready straight after authentication, so a coroutine
                // polls for it before the Firebase credential is built.
                StartCoroutine(RequestLoginGoogle(delegate (string _token)
                {
                    if (string.IsNullOrEmpty(_token))
                    {
                        _callback.Invoke(false);
                        return;
                    }

                    SingletonGameObject<EventManager>.Instance.AddEvent(delegate ()
                    {
                        Firebase.Auth.FirebaseAuth auth = Firebase.Auth.FirebaseAuth.DefaultInstance;
                        // Only the ID token is supplied; the access token argument is null.
                        Firebase.Auth.Credential credential = Firebase.Auth.GoogleAuthProvider.GetCredential(_token, null);
                        auth.SignInWithCredentialAsync(credential).ContinueWithOnMainThread(task =>
                        {
                            if (string.IsNullOrEmpty(GetErrorMessage(task)) == false)
                            {
                                _callback.Invoke(false);
                                return;
                            }

                            PlayerPrefs.SetString(kUUID_KEY, task.Result.UserId);
                            _callback.Invoke(true);
                        });
                    });
                }));
            });
        }
        //----------------------------------------------------------------------
        //! @brief Auth - Google SignIn (Request Login Token)
        private IEnumerator RequestLoginGoogle(Action<string> _callback)
        {
            // Waits one frame before polling starts.
            yield return null;
            ExecuteConnectedDBCallback(true);

            // Poll budget in seconds of frame time; at 30 fps this allows about 300 tries.
            float time = 10.0f;
            string token = string.Empty;
            do
            {
                // The cast throws InvalidCastException unless Play Games is the active social
                // platform, so Initialization must have run first.
                token = ((PlayGamesLocalUser)Social.localUser).GetIdToken();
                if (string.IsNullOrEmpty(token))
                {
                    token = PlayGamesPlatform.Instance.GetIdToken();
                }
                yield return null;

                time -= Time.deltaTime;
                // Gives up only when the budget is spent and there is still no token: it signs out
                // of Play Games and reports an empty string, which SignInWithGoogle treats as
                // failure.
                if (time < 0.0f && string.IsNullOrEmpty(token))
                {
                    PlayGamesPlatform.Instance.SignOut();
                    _callback(string.Empty);
                    yield break;
                }
            }
            while (string.IsNullOrEmpty(token));
            _callback(token);
        }

        public void SignOut()
        {
            // Clears the Play Games session, the stored user id and Firebase auth, so the next
            // sign-in call goes back to its provider instead of returning early.
            PlayGamesPlatform.Instance.SignOut();
            PlayerPrefs.DeleteKey(kUUID_KEY);
            Firebase.Auth.FirebaseAuth.DefaultInstance.SignOut();
        }
        //----------------------------------------------------------------------
        //! @brief Database connect event callback
        public void SetOnConnectedDB(OnConnectedDB _callback)
        {
            // Replaces any previous listener; only one is kept.
            m_ConnectedDB = _callback;
        }
        //--------------------------------------------------------------------------------------------------
        //! @brief Database network packet
        public void AddPacket(FBBasedPacket _packet)
        {
            // Packets run in arrival order, one at a time, from Update, and the manager disposes
            // each one after it finishes or times out.
            m_QueueOfPacket.Enqueue(_packet);
        }
        // 'Firebase'
        #endregion







        #region 'DatabasReference'

        public void AddValueChanged(string _path, EventHandler<Firebase.Database.ValueChangedEventArgs> _callback)
        {
            // Each call builds a new reference from the root, so _path may contain several
            // slash-separated segments.
            Firebase.Database.FirebaseDatabase.DefaultInstance.RootReference.Child(_path).ValueChanged += _callback;
        }

        public void RemoveValueChanged(string _path, EventHandler<Firebase.Database.ValueChangedEventArgs> _callback)
        {
            Firebase.Database.FirebaseDatabase.DefaultInstance.RootReference.Child(_path).ValueChanged -= _callback;
        }

        public void AddValueRemoved(string _path, EventHandler<Firebase.Database.ChildChangedEventArgs> _callback)
        {
            // Fires when a direct child under _path is removed, not when the node's own value
            // changes.
            Firebase.Database.FirebaseDatabase.DefaultInstance.RootReference.Child(_path).ChildRemoved += _callback;
        }

        public void RemoveValueRemoved(string _path, EventHandler<Firebase.Database.ChildChangedEventArgs> _callback)
        {
            Firebase.Database.FirebaseDatabase.DefaultInstance.RootReference.Child(_path).ChildRemoved -= _callback;
        }

        // 'DatabasReference'
        #endregion







        #region FirebaseManager - public Method(Get)

        public string GetUUID()
        {
            // Empty until a sign-in stores the user id, and empty again after SignOut.
            return (PlayerPrefs.HasKey(kUUID_KEY) ? PlayerPrefs.GetString(kUUID_KEY) : string.Empty);
        }

        private string GetErrorMessage(Task _task)
        {
            if (_task.IsCompleted && _task.IsFaulted == false && _task.IsCanceled == false)
            {
                return string.Empty;
            }
            // This is reached only for faulted or cancelled tasks. A cancelled task has no
            // Exception.
            return (_task.IsCanceled ? "Canceled" : _task.Exception.Message.ToString());
        }

        public int GetRemainPacketCount()
        {
            // Includes the packet that is still executing, because it stays queued until
            // RemovePacket takes it out.
            return m_QueueOfPacket.Count;
        }

        public string GetDatabaseURL()
        {
            return m_sDatabaseURL;
        }

        #endregion






        #region FirebaseManager - Callback

        private void ExecuteConnectedDBCallback(bool _connected)
        {
            // Null-checked wrapper that the sign-in flows and Update use to notify the listener.
            if (m_ConnectedDB == null)
            {
                return;
            }
            m_ConnectedDB(_connected);
        }
        #endregion
    }
}
