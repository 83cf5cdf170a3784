/*
 * Sends player-state changes to the Firebase Realtime Database and mirrors them into the local
 * DataManager once each write succeeds. Most request methods follow the same pattern. They read
 * current counts from DataManager and build an update packet under the user's node with absolute
 * new values (held count plus delta). They queue the packet on FirebaseManager, and the success
 * callback applies the same delta locally through the AddItem helpers, which also refresh the
 * asset UI. Sign-in chains several steps before announcing login success: server time, a provider
 * sign-in, a full user-data download and an admin-mail check. ServerTime plus GameManager's tick
 * count is the clock behind every timestamp and mail ID, and database listeners react to removed
 * mail and to GET_ALL_DT changes.
 */
using System;
using System.Collections.Generic;
using System.Text;

using Firebase.Database;

using Stores;

/// <summary>
/// Singleton reached through Instance. Its shared state is the server clock base, the login type
/// chosen at sign-in and whether the database listeners are attached.
/// </summary>
public class NetworkManager : Bratara.SingletonObject<NetworkManager>
{
    /// <summary>
    /// Epoch base from the server-time download. GetCurrentUTCTime adds GameManager's ticks to it,
    /// and ReqGetServerTime clears the tick whenever this is replaced, so the base and the tick
    /// count stay paired.
    /// </summary>
    public long ServerTime { get; set; }

    /// <summary>
    /// Kept across the asynchronous server-time call, so the provider switch in ReqSignIn and
    /// SetAutoLogin in ReqGetAll use the provider chosen at sign-in.
    /// </summary>
    private kLOGIN_TYPE m_LoginType;

    /// <summary>
    /// True while the listeners are attached. AddValueChangedNotify returns early when asked for
    /// the state it already has, and both trackers ignore events once this is false.
    /// </summary>
    private bool m_bAddValueChanged;

    public NetworkManager()
    {
    }

#region FB update meta data
    /// <summary>
    /// Writes every field of a mail as its own key under MAIL/&lt;MAIL_ID&gt;, relative to the
    /// packet's current path, so the caller must have pointed the packet at the user's node first.
    /// A null mail writes nothing, and a null reward list writes only the header fields.
    /// </summary>
    private void AddMailToPacket(Bratara.FBUpdateDBPacket _packet, Bratara.MAIL_DATA _data)
    {
        if (_data == null)
            return;

        var mailPath = $"MAIL/{_data.MAIL_ID}";
        _packet.AddValue($"{mailPath}/MAIL_ID", _data.MAIL_ID);
        _packet.AddValue($"{mailPath}/TITLE", _data.TITLE);
        _packet.AddValue($"{mailPath}/MESSAGE", _data.MESSAGE);
        _packet.AddValue($"{mailPath}/STDT", _data.STDT);
        _packet.AddValue($"{mailPath}/EDDT", _data.EDDT);
        _packet.AddValue($"{mailPath}/OPEN_DT", _data.OPEN_DT);
        _packet.AddValue($"{mailPath}/OBTAIN_DT", _data.OBTAIN_DT);
        _packet.AddValue($"{mailPath}/TYPE", _data.TYPE);
        _packet.AddValue($"{mailPath}/PAYLOAD", _data.PAYLOAD);
        _packet.AddValue($"{mailPath}/TRANSACTION_ID", _data.TRANSACTION_ID);

        if (_data.REWARD == null)
            return;

        // Rewards are written by list position. The second reward of mail 42 goes to
        // MAIL/42/REWARD/1/ITEM_CODE and MAIL/42/REWARD/1/QTY.
        for (int i = _data.REWARD.Count, ii = 0; ii < i; ++ii)
        {
            var rewardData = _data.REWARD[ii];
            var strItemCode = $"{mailPath}/REWARD/{ii}/ITEM_CODE";
            var strQty = $"{mailPath}/REWARD/{ii}/QTY";
            _packet.AddValue(strItemCode, rewardData.ITEM_CODE);
            _packet.AddValue(strQty, rewardData.QTY);
        }
    }

    /// <summary>
    /// Applies each key/value pair straight to DataManager, negated when _minus is set. Unlike the
    /// int overload it has no zero check and sends no UIAsset notification. A null dictionary does
    /// nothing.
    /// </summary>
    private void AddItem(Dictionary<int, int> _dic, bool _minus = false)
    {
        if (_dic == null)
            return;

        var enumerator = _dic.GetEnumerator();
        while (enumerator.MoveNext())
        {
            var qty = _minus ? -enumerator.Current.Value : enumerator.Current.Value;
            DataManager.Instance.AddItem(enumerator.Current.Key, qty);
        }
    }

    /// <summary>
    /// Sends each entry through the int overload, so entries with a zero code or a zero quantity
    /// are skipped and asset notifications fire. A null list does nothing.
    /// </summary>
    private void AddItem(List<Bratara.ITEM_DATA> _list)
    {
        if (_list == null)
            return;

        for (int i = _list.Count, ii = 0; ii < i; ++ii)
        {
            var itemData = _list[ii];
            this.AddItem(itemData.ITEM_CODE, itemData.QTY);
        }
    }

    /// <summary>
    /// Central local update. It changes the DataManager count by _qty, where a negative value
    /// spends, and then notifies UIAsset for the three codes that have their own display. A zero
    /// code or zero quantity returns before anything changes, so no notification fires either.
    /// </summary>
    private void AddItem(int _itemCode, int _qty)
    {
        if (_itemCode == 0 || _qty == 0)
            return;

        DataManager.Instance.AddItem(_itemCode, _qty);
        // Only these three codes refresh the asset bar, each with its own notify kind. Every other
        // code updates its count without a UI message.
        switch (_itemCode)
        {
            case 3000:
                Bratara.GameManager.Instance.Notify<UIAsset>(UIAsset.kNOTIFY.UpdateHint);
                break;
            case 5001:
                Bratara.GameManager.Instance.Notify<UIAsset>(UIAsset.kNOTIFY.UpdateRuby);
                break;
            case 4000:
                Bratara.GameManager.Instance.Notify<UIAsset>(UIAsset.kNOTIFY.UpdateTicket);
                break;
        }
    }

    /// <summary>
    /// Null-tolerant wrapper for a single reward. Success callbacks can pass optional reward
    /// parameters straight in without checking them.
    /// </summary>
    private void AddItem(Bratara.ITEM_DATA _data)
    {
        if (_data == null)
            return;

        this.AddItem(_data.ITEM_CODE, _data.QTY);
    }

    /// <summary>
    /// Forces the local count to _qty by adding the difference from the current count. Example:
    /// with 7 held and a target of 0, AddItem receives -7. When the count already equals _qty the
    /// difference is 0, and the int overload returns without notifying.
    /// </summary>
    private void SetItem(int _itemCode, int _qty)
    {
        if (_itemCode == 0)
            return;

        var totalQty = DataManager.Instance.GetItemCount(_itemCode);
        this.AddItem(_itemCode, -totalQty + _qty);
    }

    /// <summary>
    /// Adds a log entry to the same packet, holding the tag's name, key, value and current epoch,
    /// but only when ServerData.WRITE_LOG is 1. The LOG keys are fixed, so each packet carries at
    /// most one entry's worth of log fields.
    /// </summary>
    private void AddLogToPacket(Bratara.FBUpdateDBPacket _packet, System.Enum _tag, int _key, int _value)
    {
        if (DataManager.Instance.ServerData.WRITE_LOG != 1)
            return;

        _packet.AddValue($"LOG/TAG", _tag.ToString());
        _packet.AddValue($"LOG/KEY", _key);
        _packet.AddValue($"LOG/VALUE", _value);
        _packet.AddValue($"LOG/DT", this.GetCurrentUTCTime());
    }
#endregion

#region manage connection
    /// <summary>
    /// Downloads the server time as text and stores it as the new clock base. On error IsError
    /// shows a toast and hides the progress UI, and _callback is never called. long.Parse throws if
    /// the body is not a number.
    /// </summary>
    public void ReqGetServerTime(Action _callback)
    {
        var packet = new Bratara.DownloadTextPacket((_error, _json) =>
        {
            if (this.IsError(_error))
                return;

            // ClearTick has to follow the new base. Otherwise the ticks counted against the
            // previous base would be added to this one, and GetCurrentUTCTime would run ahead.
            this.ServerTime = long.Parse(_json);
            Bratara.GameManager.Instance.ClearTick();
            _callback();
        });

        packet.SetPath("https://game-functions.example/getServerTime");
        Bratara.DownloadManager.Instance.AddPacket(packet);
    }

    /// <summary>
    /// Reads the whole server node and gives the raw JSON to DataManager.SetServerData before
    /// calling back, so the callback can rely on the stored server data.
    /// </summary>
    public void ReqGetServerData(Action _callback)
    {
        var packet = new Bratara.FBGetDBPacket(this.ResError, (_json) =>
        {
            DataManager.Instance.SetServerData(_json);
            _callback();
        });

        packet.AddPath(Constants.kROOT_SERVER);
        Bratara.FirebaseManager.Instance.AddPacket(packet);
    }

    /// <summary>
    /// Starts the sign-in chain. It shows the progress UI, fetches server time, signs in with the
    /// chosen provider and then continues in ReqGetAll. Time comes first so that mail validity
    /// checks and timestamps after login use a fresh clock.
    /// </summary>
    public void ReqSignIn(kLOGIN_TYPE _type)
    {
        m_LoginType = _type;
        Bratara.GameManager.Instance.Show<UINetworkProgress>();
        Bratara.GameManager.Instance.Notify<UINetworkProgress>(UINetworkProgress.kNOTIFY.DisconnectDownloadProgress);
        this.ReqGetServerTime(() =>
        {
            // Guest, Google, Facebook and Twitter each call their FirebaseManager sign-in. All
            // four pass ReqGetAll as the completion, which receives the success flag.
            switch (m_LoginType)
            {
                case kLOGIN_TYPE.Guest:
                    Bratara.FirebaseManager.Instance.SignInGuest(this.ReqGetAll);
                    break;

                case kLOGIN_TYPE.Google:
                    Bratara.FirebaseManager.Instance.SignInWithGoogle(this.ReqGetAll);
                    break;

                case kLOGIN_TYPE.Facebook:
                    Bratara.FirebaseManager.Instance.SignInWithFacebook(this.ReqGetAll);
                    break;

                case kLOGIN_TYPE.Twitter:
                    Bratara.FirebaseManager.Instance.SignInWithTwitter(this.ReqGetAll);
                    break;
            }
        });
    }

    /// <summary>
    /// Handles the provider sign-in result. On failure it hides progress and tells UITitle the
    /// login failed. On success it downloads all user data for this UUID, passing the system
    /// language name as COUNTRY. It then stores the data, turns on auto-login for the remembered
    /// provider, and lets the admin-mail step decide who sends LoginSuccess.
    /// </summary>
    private void ReqGetAll(bool _success)
    {
        Bratara.GameManager.Instance.Notify<UINetworkProgress>(UINetworkProgress.kNOTIFY.ConnectDownloadProgress);
        if (!_success)
        {
            Bratara.GameManager.Instance.Hide<UINetworkProgress>();
            Bratara.GameManager.Instance.Notify<UITitle>(UITitle.kNOTIFY.LoginFailur);
            return;
        }

        var packet = new Bratara.DownloadTextPacket((_error, _json) =>
        {
            // An empty body counts as a failure just like an error string. Both clear the login
            // state through SetLoginState before UITitle is told.
            if (this.IsError(_error) || string.IsNullOrEmpty(_json))
            {
                DataManager.Instance.SetLoginState(false, false, false);
                Bratara.GameManager.Instance.Notify<UITitle>(UITitle.kNOTIFY.LoginFailur);
                return;
            }

            // The guest login popup is closed only if it is on the stack, so this is harmless for
            // the other providers.
            if (Bratara.GameManager.Instance.HasKey<UIGuestLoginPopup>())
                Bratara.GameManager.Instance.Pop<UIGuestLoginPopup>();

            // SetUserData must run before CheckMailServer, which reads the loaded game data's DT
            // to filter admin mail.
            DataManager.Instance.SetAutoLogin(true, m_LoginType);
            DataManager.Instance.SetUserData(_json);
            // When admin mail is written, that packet's callback sends LoginSuccess after adding
            // the mails. Returning here means success is announced exactly once on either path.
            if (this.CheckMailServer())
                return;

            Bratara.GameManager.Instance.Notify<UITitle>(UITitle.kNOTIFY.LoginSuccess);
        });

        packet.SetPath("https://game-functions.example/getAllUserData");
        packet.AddParameter("UUID", Bratara.FirebaseManager.Instance.GetUUID());
        packet.AddParameter("COUNTRY", UnityEngine.Application.systemLanguage.ToString());
        Bratara.DownloadManager.Instance.AddPacket(packet);
    }
#endregion
#region game play
    /// <summary>
    /// Records a finished episode in one update. It advances LAST_EPISODE_INDEX and appends the
    /// episode to ENDING_LIST, writes new absolute counts for preference items, the consumed object
    /// and the reward, and stamps the random box with the current epoch. Local state changes only
    /// in the success callback, with the same deltas. Every absolute value comes from counts read
    /// now, so local counts must not change between building the packet and its completion.
    /// </summary>
    public void ReqFinishedEpisode(int _episodeIndex, Dictionary<int, int> _preferenceDegree, int _objectCode, int _rndBoxCode, Bratara.ITEM_DATA _reward, Action _callback)
    {
        // Read once before the packet is built, so the value sent to the server and the one
        // SetLastEpisodeIndex stores in the callback are the same.
        var nextEpisodeIndex = DataManager.Instance.GetNextEpisodeIndex();
        var packet = new Bratara.FBUpdateDBPacket(this.ResError, () =>
        {
            DataManager.Instance.GetGameData().RND_BOX_LIST.Add(_rndBoxCode);

            DataManager.Instance.AddFinishedEpisode(_episodeIndex);
            DataManager.Instance.SetLastEpisodeIndex(nextEpisodeIndex);
            this.AddItem(_preferenceDegree);
            this.AddItem(_objectCode, -1);
            this.AddItem(_reward);
            _callback();
        });

        packet.AddPath(Constants.kROOT_USERS);
        packet.AddPathForUUID();
        packet.AddValue($"LAST_EPISODE_INDEX", nextEpisodeIndex);
        // Episode 0 is never appended. The current finished count is the next array slot: with 3
        // finished episodes the index is written to ENDING_LIST/3.
        if (_episodeIndex != 0)
            packet.AddValue($"ENDING_LIST/{DataManager.Instance.GetFinishedEpisodeCount()}", _episodeIndex);

        if (_preferenceDegree != null)
        {
            var enumerator = _preferenceDegree.GetEnumerator();
            while (enumerator.MoveNext())
            {
                var totalQty = DataManager.Instance.GetItemCount(enumerator.Current.Key);
                // Absolute new count per preference key. Example: 10 held and a delta of 2 writes
                // 12, and the callback later adds the same 2 locally.
                packet.AddValue($"ITEM_LIST/{enumerator.Current.Key}", totalQty + enumerator.Current.Value);
            }
        }

        if (_objectCode != 0)
        {
            // One object is consumed. The server gets the held count minus one, matching
            // AddItem(_objectCode, -1) in the callback, which ignores code 0.
            var restQty = DataManager.Instance.GetItemCount(_objectCode) - 1;
            packet.AddValue($"ITEM_LIST/{_objectCode}", restQty);
        }

        if (_reward != null)
        {
            var totalQty = DataManager.Instance.GetItemCount(_reward.ITEM_CODE);
            packet.AddValue($"ITEM_LIST/{_reward.ITEM_CODE}", totalQty + _reward.QTY);
        }

        // The random box is keyed by its code and valued by the current epoch, and is skipped for
        // code 0.
        if (_rndBoxCode != 0)
            packet.AddValue($"RND_BOX_LIST/{_rndBoxCode}", this.GetCurrentUTCTime());

        Bratara.FirebaseManager.Instance.AddPacket(packet);
    }
    
    /// <summary>
    /// Works like ReqFinishedEpisode but for a critical branch. It appends to CRITICAL_LIST instead
    /// of ENDING_LIST, sets the object's count to 0 instead of consuming one, and always stamps
    /// RND_BOX_LIST for the given code. _preferenceDegree is enumerated without a null check, so a
    /// null dictionary throws here.
    /// </summary>
    public void ReqFinishedCritical(int _episodeIndex, Dictionary<int, int> _preferenceDegree, int _objectCode, int _rndBoxCode, Bratara.ITEM_DATA _reward, Action _callback)
    {
        var nextEpisodeIndex = DataManager.Instance.GetNextEpisodeIndex();
        var packet = new Bratara.FBUpdateDBPacket(this.ResError, () =>
        {
            DataManager.Instance.GetGameData().RND_BOX_LIST.Add(_rndBoxCode);

            DataManager.Instance.SetLastEpisodeIndex(nextEpisodeIndex);
            this.AddItem(_preferenceDegree);
            this.AddItem(_reward);
            // SetItem brings the local object count to 0, matching the 0 written below. Code 0 is
            // ignored by SetItem.
            this.SetItem(_objectCode, 0);
            _callback();
        });

        packet.AddPath(Constants.kROOT_USERS);
        packet.AddPathForUUID();
        packet.AddValue($"LAST_EPISODE_INDEX", nextEpisodeIndex);
        // Indexed by the current critical count, so entries are appended in order at 0, 1, 2 and
        // so on.
        packet.AddValue($"CRITICAL_LIST/{DataManager.Instance.GetFinishedCriticalCount()}", _episodeIndex);
        
        {
            var enumerator = _preferenceDegree.GetEnumerator();
            while (enumerator.MoveNext())
            {
                var totalQty = DataManager.Instance.GetItemCount(enumerator.Current.Key);
                packet.AddValue($"ITEM_LIST/{enumerator.Current.Key}", totalQty + enumerator.Current.Value);
            }
        }

        if (_objectCode != 0)
            packet.AddValue($"ITEM_LIST/{_objectCode}", 0);

        if (_reward != null)
        {
            var totalQty = DataManager.Instance.GetItemCount(_reward.ITEM_CODE);
            packet.AddValue($"ITEM_LIST/{_reward.ITEM_CODE}", totalQty + _reward.QTY);
        }

        packet.AddValue($"RND_BOX_LIST/{_rndBoxCode}", this.GetCurrentUTCTime());

        Bratara.FirebaseManager.Instance.AddPacket(packet);
    }

    /// <summary>
    /// Closes a run at an ending. It clears CRITICAL_LIST, NICK and GIFTS on the server and sets
    /// every kCHAR_CODE item to 0. For a non-zero ending it also records the ending and raises
    /// ROUND_OF_EPISODE by one. It then grants the reward. The callback resets CRITICAL_LIST, NICK
    /// and the character items locally and adds the reward.
    /// </summary>
    public void ReqFinishedEnding(int _episodeIndex, int _rndBoxCode, Bratara.ITEM_DATA _reward, Action _callback)
    {
        // Ending 0 leads on to episode 1, and any other ending sends the player back to index 0.
        var nextEpisodeIndex = (_episodeIndex == 0) ? 1 : 0;
        var packet = new Bratara.FBUpdateDBPacket(this.ResError, () =>
        {
            DataManager.Instance.GetGameData().RND_BOX_LIST.Add(_rndBoxCode);

            DataManager.Instance.AddFinishedEpisode(_episodeIndex);
            DataManager.Instance.SetLastEpisodeIndex(nextEpisodeIndex);
            DataManager.Instance.GetGameData().CRITICAL_LIST.Clear();
            DataManager.Instance.GetGameData().NICK = null;
            // Each kCHAR_CODE value is used as an item code. SetItem brings each one to 0 locally,
            // matching ITEM_LIST/<code> = 0 in the packet.
            var enumValues = Enum.GetValues(typeof(kCHAR_CODE));
            for (int i = enumValues.Length, ii = 0; ii < i; ++ii)
            {
                var charCode = (int)enumValues.GetValue(ii);
                this.SetItem(charCode, 0);
            }

            this.AddItem(_reward);
            _callback();
        });

        packet.AddPath(Constants.kROOT_USERS);
        packet.AddPathForUUID();
        // A null value in a Firebase update removes that child, so CRITICAL_LIST, NICK and,
        // further down, GIFTS are deleted on the server.
        packet.AddValue($"CRITICAL_LIST", null);
        packet.AddValue($"NICK", null);
        if (_episodeIndex != 0)
        {
            packet.AddValue($"ENDING_LIST/{DataManager.Instance.GetFinishedEpisodeCount()}", _episodeIndex);
            // Written as DataManager's current ROUND_OF_EPISODE plus one, and only when the ending
            // index is not 0.
            packet.AddValue($"ROUND_OF_EPISODE", DataManager.Instance.ROUND_OF_EPISODE + 1);
        }

        packet.AddValue($"LAST_EPISODE_INDEX", nextEpisodeIndex);

        {
            var enumValues = Enum.GetValues(typeof(kCHAR_CODE));
            for (int i = enumValues.Length, ii = 0; ii < i; ++ii)
            {
                var charCode = (int)enumValues.GetValue(ii);
                packet.AddValue($"ITEM_LIST/{charCode}", 0);
            }
        }

        if (_reward != null)
        {
            var totalQty = DataManager.Instance.GetItemCount(_reward.ITEM_CODE);
            packet.AddValue($"ITEM_LIST/{_reward.ITEM_CODE}", totalQty + _reward.QTY);
        }

        if (_rndBoxCode != 0)
            packet.AddValue($"RND_BOX_LIST/{_rndBoxCode}", this.GetCurrentUTCTime());

        packet.AddValue("GIFTS", null);
        Bratara.FirebaseManager.Instance.AddPacket(packet);
    }

    /// <summary>
    /// Toggles the TRUE_ENDING flag: 0 becomes 1, 1 becomes 0, and values above 1 become 1, while
    /// negative values also become 0. Whenever the result is 0, COMPLETE_TRUE_ENDING is set to 1
    /// both on the server and locally. The reward, if any, is granted the usual way.
    /// </summary>
    public void ReqEnableTrueEnding(Bratara.ITEM_DATA _reward, Action _callback)
    {
        var inValue = DataManager.Instance.GetGameData().TRUE_ENDING;
        // Worked values: inValue 0 gives 1, inValue 1 gives 0, and inValue 3 gives 1.
        var trueValue = (inValue == 0) ? 1 : (inValue > 1) ? 1 : 0;
        var packet = new Bratara.FBUpdateDBPacket(this.ResError, () =>
        {
            var data = DataManager.Instance.GetGameData();
            data.TRUE_ENDING = trueValue;
            if (trueValue == 0)
            {
                data.COMPLETE_TRUE_ENDING = 1;
            }

            this.AddItem(_reward);
            _callback();
        });

        packet.AddPath(Constants.kROOT_USERS);
        packet.AddPathForUUID();
        packet.AddValue($"TRUE_ENDING", trueValue);
        if (trueValue == 0)
            packet.AddValue($"COMPLETE_TRUE_ENDING", 1);
        if (_reward != null)
        {
            var totalQty = DataManager.Instance.GetItemCount(_reward.ITEM_CODE);
            packet.AddValue($"ITEM_LIST/{_reward.ITEM_CODE}", totalQty + _reward.QTY);
        }

        Bratara.FirebaseManager.Instance.AddPacket(packet);
    }

    /// <summary>
    /// Grants an ad reward. It writes the held count plus _itemCount, logs the event and, when
    /// _limitedAdView is set, writes LIMITED_AD_VIEW as the local value plus one. The total is
    /// captured before the packet is built, so it reflects the count at request time.
    /// </summary>
    public void ReqAdReward(int _itemCode, int _itemCount, Action _callback, bool _limitedAdView = false)
    {
        var totalQty = DataManager.Instance.GetItemCount(_itemCode);
        var packet = new Bratara.FBUpdateDBPacket(this.ResError, () =>
        {
            this.AddItem(_itemCode, _itemCount);
            _callback();
        });

        packet.AddPath(Constants.kROOT_USERS);
        packet.AddPathForUUID();
        packet.AddValue($"ITEM_LIST/{_itemCode}", totalQty + _itemCount);
        this.AddLogToPacket(packet, kLOG.ObtainAdsReward, _itemCode, _itemCount);
        if (_limitedAdView)
        {
            packet.AddValue($"LIMITED_AD_VIEW", DataManager.Instance.GetGameData().LIMITED_AD_VIEW + 1);
        }

        Bratara.FirebaseManager.Instance.AddPacket(packet);
    }

    /// <summary>
    /// Spends _itemCount of an item. The server gets the held count minus the amount, with no
    /// floor, so 2 held and 3 spent writes -1. The callback subtracts the same amount locally.
    /// </summary>
    public void ReqUseItem(int _itemCode, int _itemCount, Action _callback)
    {
        var totalQty = DataManager.Instance.GetItemCount(_itemCode);
        var packet = new Bratara.FBUpdateDBPacket(this.ResError, () =>
        {
            this.AddItem(_itemCode, -_itemCount);
            _callback();
        });

        packet.AddPath(Constants.kROOT_USERS);
        packet.AddPathForUUID();
        packet.AddValue($"ITEM_LIST/{_itemCode}", totalQty - _itemCount);
        this.AddLogToPacket(packet, kLOG.SpendItem, _itemCode, _itemCount);
        Bratara.FirebaseManager.Instance.AddPacket(packet);
    }

    /// <summary>
    /// Opens a random box. The box code is always stamped with the current epoch. When _data is not
    /// null, its item total and a log entry are added as well. Locally the box code is added to
    /// RND_BOX_LIST and the item granted.
    /// </summary>
    public void ReqObtainItem(int _rndBoxCode, Bratara.ITEM_DATA _data, Action _callback)
    {
        var packet = new Bratara.FBUpdateDBPacket(this.ResError, () =>
        {
            DataManager.Instance.GetGameData().RND_BOX_LIST.Add(_rndBoxCode);
            this.AddItem(_data);
            _callback();
        });

        packet.AddPath(Constants.kROOT_USERS);
        packet.AddPathForUUID();
        if (_data != null)
        {
            var totalQty = DataManager.Instance.GetItemCount(_data.ITEM_CODE);
            packet.AddValue($"ITEM_LIST/{_data.ITEM_CODE}", totalQty + _data.QTY);
            this.AddLogToPacket(packet, kLOG.ObtainItem, _data.ITEM_CODE, _data.QTY);
        }

        packet.AddValue($"RND_BOX_LIST/{_rndBoxCode}", this.GetCurrentUTCTime());
        Bratara.FirebaseManager.Instance.AddPacket(packet);
    }

    /// <summary>
    /// Spends one item 4000, the code whose change refreshes the ticket display, to unlock a
    /// spin-off. The new entry goes to SPINOFF/&lt;current count&gt;, so entries append in order,
    /// and the log records that slot with the chosen index.
    /// </summary>
    public void ReqBuySpinOff(int _index, Action _callback)
    {
        var totalQty = DataManager.Instance.GetItemCount(4000);
        var packet = new Bratara.FBUpdateDBPacket(this.ResError, () =>
        {
            this.AddItem(4000, -1);
            _callback();
        });

        packet.AddPath(Constants.kROOT_USERS);
        packet.AddPathForUUID();
        packet.AddValue($"ITEM_LIST/4000", totalQty - 1);
        packet.AddValue($"SPINOFF/{DataManager.Instance.GetSpinOffData().Count}", _index);
        this.AddLogToPacket(packet, kLOG.BuySpinOff, DataManager.Instance.GetSpinOffData().Count, _index);
        Bratara.FirebaseManager.Instance.AddPacket(packet);
    }

    /// <summary>
    /// Buys a selection with Ruby. The selection's item count is written as 1000000 on the server
    /// and raised by 1000000 locally, while Ruby drops by PRICE on both sides.
    /// </summary>
    public void ReqBuyDistractor(Bratara.SELECT_DATA _data, Action _callback)
    {
        var packet = new Bratara.FBUpdateDBPacket(this.ResError, () =>
        {
            this.AddItem(_data.SELECT_CODE, 1000000);
            this.AddItem((int)kITEM_CODE.Ruby, -_data.PRICE);
            _callback();
        });

        packet.AddPath(Constants.kROOT_USERS);
        packet.AddPathForUUID();
        packet.AddValue($"ITEM_LIST/{_data.SELECT_CODE}", 1000000);
        packet.AddValue($"ITEM_LIST/{(int)kITEM_CODE.Ruby}", DataManager.Instance.Ruby - _data.PRICE);
        this.AddLogToPacket(packet, kLOG.BuyObjectOrSelect, _data.SELECT_CODE, _data.PRICE);
        Bratara.FirebaseManager.Instance.AddPacket(packet);
    }
#endregion
#region lucky tree
    /// <summary>
    /// Delivers a shop purchase as a mail instead of granting items directly. Up to five item slots
    /// become mail rewards. Owned costumes are turned into their Ruby price and merged with RUBY
    /// and BONUS_RUBY into one Ruby reward. A store purchase (non-empty transaction ID) records the
    /// ID and PAYLOAD, while a Ruby purchase deducts PRICE and logs it. Both record the time under
    /// PURCHASE/&lt;code&gt;/&lt;count&gt;.
    /// </summary>
    public void ReqPurchase(Action _callback, Bratara.SHOP_DATA _data, string _transactionId = "")
    {
        Bratara.MAIL_DATA newMail = new Bratara.MAIL_DATA();
        // The mail ID is the current epoch as text. CheckMailServer parses IDs of this form back
        // into numbers and compares them with the game data's DT.
        newMail.MAIL_ID = this.GetCurrentUTCTime().ToString();
        newMail.TRANSACTION_ID = _transactionId;
        newMail.TYPE = 1;
        newMail.REWARD = new List<Bratara.ITEM_DATA>();
        var packet = new Bratara.FBUpdateDBPacket(this.ResError, () =>
        {
            DataManager.Instance.AddMail(newMail);
            // Ruby is deducted locally only for Ruby purchases, matching the else branch that
            // writes the reduced Ruby total.
            if (string.IsNullOrEmpty(_transactionId))
                this.AddItem((int)kITEM_CODE.Ruby, -(int)_data.PRICE);

            _callback();
        });

        packet.AddPath(Constants.kROOT_USERS);
        packet.AddPathForUUID();

        int addRubySum = _data.RUBY + _data.BONUS_RUBY;
        // Slots 1 to 5 map to ITEM_CODE1..5 and QTY1..5. A slot with code 0 or quantity 0 is
        // treated as empty and skipped.
        for (int i = 1; i <= 5; ++i)
        {
            var itemCode = 0;
            var qty = 0;
            switch (i)
            {
                case 1:
                    itemCode = _data.ITEM_CODE1;
                    qty = _data.QTY1;
                    break;

                case 2:
                    itemCode = _data.ITEM_CODE2;
                    qty = _data.QTY2;
                    break;

                case 3:
                    itemCode = _data.ITEM_CODE3;
                    qty = _data.QTY3;
                    break;

                case 4:
                    itemCode = _data.ITEM_CODE4;
                    qty = _data.QTY4;
                    break;

                case 5:
                    itemCode = _data.ITEM_CODE5;
                    qty = _data.QTY5;
                    break;
            }

            if (itemCode == 0 || qty == 0)
                continue;

            // An owned costume is not granted twice; its PRICE is added to the Ruby sum instead.
            // Example: RUBY 100, BONUS_RUBY 20 and one owned costume priced 50 give a single Ruby
            // reward of 170.
            if (DataManager.Instance.TryGetClothesData(itemCode, out Bratara.COSTUME_DATA _costume) && DataManager.Instance.HasItem(itemCode, 1))
            {
                addRubySum += _costume.PRICE;
                continue;
            }

            Bratara.ITEM_DATA reward = new Bratara.ITEM_DATA();
            reward.ITEM_CODE = itemCode;
            reward.QTY = qty;
            newMail.REWARD.Add(reward);
        }

        if (addRubySum != 0)
        {
            // If one of the slots already granted Ruby, the sum is added to that entry, so the
            // mail never holds two Ruby rewards.
            var rubyData = newMail.REWARD.Find((Bratara.ITEM_DATA foundData) =>
            {
                return foundData.ITEM_CODE == (int)kITEM_CODE.Ruby;
            });
            if (rubyData == null)
            {
                rubyData = new Bratara.ITEM_DATA();
                rubyData.ITEM_CODE = (int)kITEM_CODE.Ruby;
                rubyData.QTY = addRubySum;
                newMail.REWARD.Add(rubyData);
            }
            else
            {
                rubyData.QTY += addRubySum;
            }
        }

        // Any non-zero REMOVE_ADS value adds exactly one Remove_Ads reward.
        if (_data.REMOVE_ADS != 0)
        {
            var removeAdsData = new Bratara.ITEM_DATA();
            removeAdsData.ITEM_CODE = (int)kITEM_CODE.Remove_Ads;
            removeAdsData.QTY = 1;
            newMail.REWARD.Add(removeAdsData);
        }

        var dic = DataManager.Instance.GetGameData().PURCHASE;
        // The purchase index is the number of earlier purchases of this code, so the first
        // purchase goes to PURCHASE/<code>/0/ and the next to PURCHASE/<code>/1/.
        var count = dic.ContainsKey(_data.CODE) ? dic[_data.CODE].Count : 0;
        var path = string.Format("PURCHASE/{0}/{1}/", _data.CODE, count);
        if (!string.IsNullOrEmpty(_transactionId))
        {
            packet.AddValue($"{path}TRANSACTION_ID", _transactionId);
            // PAYLOAD is written at the user's root with the shop code, not under the purchase
            // path.
            packet.AddValue($"PAYLOAD", _data.CODE);
        }
        else
        {
            packet.AddValue($"ITEM_LIST/{(int)kITEM_CODE.Ruby}", DataManager.Instance.Ruby - _data.PRICE);
            this.AddLogToPacket(packet, kLOG.BuyPurchase, _data.CODE, (int)_data.PRICE);
        }

        // DT here is a local date-time string from GetCurrentTimePath, unlike the epoch numbers
        // used for other timestamps.
        packet.AddValue($"{path}DT", this.GetCurrentTimePath());
        // The mail goes into the same packet, so the purchase record and the mail are sent in one
        // request.
        this.AddMailToPacket(packet, newMail);
        Bratara.FirebaseManager.Instance.AddPacket(packet);
    }

    /// <summary>
    /// Buys and equips a costume in one update. The costume count becomes 1, Ruby drops by PRICE
    /// and EQUIP_CLOTHES_CODE is set. The callback mirrors all three locally and refreshes the
    /// lobby character and the wardrobe slots.
    /// </summary>
    public void ReqBuyCostume(Bratara.COSTUME_DATA _data, Action _callback)
    {
        var packet = new Bratara.FBUpdateDBPacket(this.ResError, () =>
        {
            this.AddItem(_data.CODE, 1);
            this.AddItem((int)kITEM_CODE.Ruby, -_data.PRICE);
            DataManager.Instance.EquipClothesCode = _data.CODE;
            Bratara.GameManager.Instance.Notify<UILobbyCharacter>(UILobbyCharacter.kNOTIFY.UpdateClothes);
            Bratara.GameManager.Instance.Notify<UIWardrobe>(UIWardrobe.kNOTIFY.UpdateSlot);
            _callback();
        });

        packet.AddPath(Constants.kROOT_USERS);
        packet.AddPathForUUID();
        packet.AddValue($"ITEM_LIST/{_data.CODE}", 1);
        packet.AddValue($"ITEM_LIST/{(int)kITEM_CODE.Ruby}", DataManager.Instance.Ruby - _data.PRICE);
        packet.AddValue($"EQUIP_CLOTHES_CODE", _data.CODE);
        this.AddLogToPacket(packet, kLOG.BuyCloths, _data.CODE, _data.PRICE);
        Bratara.FirebaseManager.Instance.AddPacket(packet);
    }

    /// <summary>
    /// Writes only EQUIP_CLOTHES_CODE through a set packet on that single path. There is no caller
    /// callback, and success updates the equipped code locally and refreshes the lobby and
    /// wardrobe.
    /// </summary>
    public void ReqEquipClothes(int _code)
    {
        var packet = new Bratara.FBSetDBPacket(this.ResError, () =>
        {
            DataManager.Instance.EquipClothesCode = _code;
            Bratara.GameManager.Instance.Notify<UILobbyCharacter>(UILobbyCharacter.kNOTIFY.UpdateClothes);
            Bratara.GameManager.Instance.Notify<UIWardrobe>(UIWardrobe.kNOTIFY.UpdateSlot);
        });

        packet.AddPath(Constants.kROOT_USERS);
        packet.AddPathForUUID();
        packet.AddPath($"EQUIP_CLOTHES_CODE");
        packet.SetValue(_code);
        Bratara.FirebaseManager.Instance.AddPacket(packet);
    }

    /// <summary>
    /// Writes only EQUIP_ACC_CODE and changes nothing locally. Any local update of the equipped
    /// accessory is left to _callback.
    /// </summary>
    public void ReqEquipAcc(int _code, Action _callback)
    {
        var packet = new Bratara.FBSetDBPacket(this.ResError, _callback);
        packet.AddPath(Constants.kROOT_USERS);
        packet.AddPathForUUID();
        packet.AddPath($"EQUIP_ACC_CODE");
        packet.SetValue(_code);
        Bratara.FirebaseManager.Instance.AddPacket(packet);
    }

    /// <summary>
    /// Grants the attendance Ruby, stamps ATTENDANCE_DT with the current epoch and resets
    /// LIMITED_AD_VIEW to 0 on the server. The count that ReqAdReward raises therefore starts again
    /// from each attendance claim.
    /// </summary>
    public void ReqGetAttendanceReward(int _qty, Action _callback)
    {
        var total = DataManager.Instance.GetItemCount((int)kITEM_CODE.Ruby);
        var packet = new Bratara.FBUpdateDBPacket(this.ResError, () =>
        {
            this.AddItem((int)kITEM_CODE.Ruby, _qty);
            _callback();
        });

        packet.AddPath(Constants.kROOT_USERS);
        packet.AddPathForUUID();
        packet.AddValue($"ITEM_LIST/{(int)kITEM_CODE.Ruby}", total + _qty);
        packet.AddValue($"ATTENDANCE_DT", this.GetCurrentUTCTime());
        packet.AddValue($"LIMITED_AD_VIEW", 0);
        this.AddLogToPacket(packet, kLOG.ObtainAttendance, (int)kITEM_CODE.Ruby, _qty);
        Bratara.FirebaseManager.Instance.AddPacket(packet);
    }

    /// <summary>
    /// Picks a new hallway quest through GetRndQuestIndex, given the current index, and writes it.
    /// When a quest is already set (INDEX not 0), the change is paid for either with Ruby (non-zero
    /// _price, which is also logged) or by an ad view, which stamps AD_DT. Replacing index 0 costs
    /// nothing. The epoch and new index are taken up front so the server and local values agree.
    /// </summary>
    public void ReqChangeHallway(int _price, Action _callback)
    {
        var epoch = this.GetCurrentUTCTime();
        var data = DataManager.Instance.GetGameData().HALLWAY_DATA;
        var index = DataManager.Instance.GetRndQuestIndex(data.INDEX);
        var packet = new Bratara.FBUpdateDBPacket(this.ResError, () =>
        {
            // data is the live HALLWAY_DATA object. INDEX still holds the old value here because
            // it is replaced only after this check, which keeps the local branch the same as the
            // one taken when the packet was built.
            if (data.INDEX != 0)
            {
                if (_price != 0)
                {
                    this.AddItem((int)kITEM_CODE.Ruby, -_price);
                    Bratara.GameManager.Instance.Notify<UIAsset>(UIAsset.kNOTIFY.UpdateRuby);
                }
                else
                {
                    data.AD_DT = epoch;
                }
            }

            data.INDEX = index;
            _callback();
        });

        packet.AddPath(Constants.kROOT_USERS);
        packet.AddPathForUUID();
        packet.AddValue($"HALLWAY_DATA/INDEX", index);

        if (data.INDEX != 0)
        {
            if (_price != 0)
            {
                packet.AddValue($"ITEM_LIST/{(int)kITEM_CODE.Ruby}", DataManager.Instance.Ruby - _price);
                this.AddLogToPacket(packet, kLOG.QuestChange, data.INDEX, _price);
            }
            else
            {
                packet.AddValue($"HALLWAY_DATA/AD_DT", epoch);
            }
        }

        Bratara.FirebaseManager.Instance.AddPacket(packet);
    }

    /// <summary>
    /// Starts the quest timer at the current epoch and resets REDUCTION_QTY and AD_DT on the
    /// server. Locally only STDT is set.
    /// </summary>
    public void ReqStartHallway(Action _callback)
    {
        var epoch = this.GetCurrentUTCTime();
        var packet = new Bratara.FBUpdateDBPacket(this.ResError, () =>
        {
            DataManager.Instance.GetGameData().HALLWAY_DATA.STDT = epoch;
            _callback();
        });

        packet.AddPath(Constants.kROOT_USERS);
        packet.AddPathForUUID();
        packet.AddValue($"HALLWAY_DATA/STDT", epoch);
        packet.AddValue($"HALLWAY_DATA/REDUCTION_QTY", 0);
        packet.AddValue($"HALLWAY_DATA/AD_DT", 0);
        Bratara.FirebaseManager.Instance.AddPacket(packet);
    }

    /// <summary>
    /// Pays Ruby to shorten the running quest. REDUCTION_QTY rises by one and Ruby falls by _price
    /// on the server, and the log key is the current quest index.
    /// </summary>
    public void ReqReductionHallway(int _price, Action _callback)
    {
        var data = DataManager.Instance.GetGameData().HALLWAY_DATA;
        var packet = new Bratara.FBUpdateDBPacket(this.ResError, () =>
        {
            this.AddItem((int)kITEM_CODE.Ruby, -_price);
            _callback();
        });

        packet.AddPath(Constants.kROOT_USERS);
        packet.AddPathForUUID();
        packet.AddValue($"HALLWAY_DATA/REDUCTION_QTY", data.REDUCTION_QTY + 1);
        packet.AddValue($"ITEM_LIST/{(int)kITEM_CODE.Ruby}", DataManager.Instance.Ruby - _price);
        this.AddLogToPacket(packet, kLOG.QuestReduction, data.INDEX, _price);
        Bratara.FirebaseManager.Instance.AddPacket(packet);
    }

    /// <summary>
    /// Completes a quest. It clears the timer, reduction count and ad fields, moves to
    /// _newQuestIndex and grants the quest reward. _reward's fields are read while building the
    /// packet, so it must not be null.
    /// </summary>
    public void ReqFinishedHallway(int _newQuestIndex, Bratara.QUEST_REWARD_DATA _reward, Action _callback)
    {
        var packet = new Bratara.FBUpdateDBPacket(this.ResError, () =>
        {
            DataManager.Instance.GetGameData().HALLWAY_DATA.STDT = 0;
            this.AddItem(_reward.ITEM_CODE, _reward.QTY);
            _callback();
        });

        packet.AddPath(Constants.kROOT_USERS);
        packet.AddPathForUUID();
        packet.AddValue($"HALLWAY_DATA/REDUCTION_QTY", 0);
        packet.AddValue($"HALLWAY_DATA/STDT", 0);
        packet.AddValue($"HALLWAY_DATA/AD_QTY", 0);
        packet.AddValue($"HALLWAY_DATA/AD_DT", 0);
        packet.AddValue($"HALLWAY_DATA/INDEX", _newQuestIndex);
        var total = DataManager.Instance.GetItemCount(_reward.ITEM_CODE);
        packet.AddValue($"ITEM_LIST/{_reward.ITEM_CODE}", total + _reward.QTY);
        this.AddLogToPacket(packet, kLOG.ObtainQuest, _reward.ITEM_CODE, _reward.QTY);
        Bratara.FirebaseManager.Instance.AddPacket(packet);
    }

    /// <summary>
    /// AD_DT uses Firebase's server timestamp placeholder, so the database fills in its own clock
    /// rather than GetCurrentUTCTime. AD_QTY is the local value plus one, and the callback is the
    /// caller's own.
    /// </summary>
    public void ReqAdViewForHallway(Action _callback)
    {
        var data = DataManager.Instance.GetGameData().HALLWAY_DATA;
        var packet = new Bratara.FBUpdateDBPacket(this.ResError, _callback);

        packet.AddPath(Constants.kROOT_USERS);
        packet.AddPathForUUID();
        packet.AddValue($"HALLWAY_DATA/AD_DT", Firebase.Database.ServerValue.Timestamp);
        packet.AddValue($"HALLWAY_DATA/AD_QTY", data.AD_QTY + 1);
        Bratara.FirebaseManager.Instance.AddPacket(packet);
    }

    /// <summary>
    /// Gives an object to a character. The object's count drops by one and the character code's
    /// item count rises by the object's VALUE. The object code is appended to
    /// GIFTS/&lt;charCode&gt;, at index 0 when the character has no gift list yet.
    /// </summary>
    public void ReqSendGift(int _charCode, Bratara.OBJECT_DATA _data, Action _callback)
    {
        var packet = new Bratara.FBUpdateDBPacket(this.ResError, () =>
        {
            this.AddItem(_data.CODE, -1);
            this.AddItem(_charCode, _data.VALUE);
            _callback();
        });

        packet.AddPath(Constants.kROOT_USERS);
        packet.AddPathForUUID();
        packet.AddValue($"ITEM_LIST/{_data.CODE}", DataManager.Instance.GetItemCount(_data.CODE) - 1);
        packet.AddValue($"ITEM_LIST/{_charCode}", DataManager.Instance.GetItemCount(_charCode) + _data.VALUE);
        this.AddLogToPacket(packet, kLOG.SendGift, _data.CODE, _data.VALUE);
        var gameData = DataManager.Instance.GetGameData();
        List<int> gifts = null;
        if (gameData.GIFTS.TryGetValue(_charCode, out gifts))
            packet.AddValue($"GIFTS/{_charCode}/{gifts.Count}", _data.CODE);
        else
            packet.AddValue($"GIFTS/{_charCode}/0", _data.CODE);

        Bratara.FirebaseManager.Instance.AddPacket(packet);
    }

    /// <summary>
    /// Replaces the NICK field with a set packet. Nothing is stored locally here.
    /// </summary>
    public void ReqSendNick(string _nick, Action _callback)
    {
        var packet = new Bratara.FBSetDBPacket(this.ResError, _callback);
        packet.AddPath(Constants.kROOT_USERS);
        packet.AddPathForUUID();
        packet.AddPath($"NICK");
        packet.SetValue(_nick);
        Bratara.FirebaseManager.Instance.AddPacket(packet);
    }

    /// <summary>
    /// Flags the account with IS_REVIEW true. The callback is the caller's own.
    /// </summary>
    public void ReqRegistReview(Action _callback)
    {
        var packet = new Bratara.FBUpdateDBPacket(this.ResError, _callback);
        packet.AddPath(Constants.kROOT_USERS);
        packet.AddPathForUUID();
        packet.AddValue("IS_REVIEW", true);
        Bratara.FirebaseManager.Instance.AddPacket(packet);
    }

    /// <summary>
    /// Restores Remove_Ads by writing a count of 1 on the server and adding 1 through DataManager
    /// directly, which skips the notify helper.
    /// </summary>
    public void ReqRestorePurchaseForRemoveAds()
    {
        var packet = new Bratara.FBUpdateDBPacket(null, () =>
        {
            DataManager.Instance.AddItem((int)kITEM_CODE.Remove_Ads, 1);
        });

        packet.AddPath(Constants.kROOT_USERS);
        packet.AddPathForUUID();
        packet.AddValue($"ITEM_LIST/{(int)kITEM_CODE.Remove_Ads}", 1);
        Bratara.FirebaseManager.Instance.AddPacket(packet);
    }

    /// <summary>
    /// Restores an owned costume by writing its count as 1 and adding one locally through the int
    /// AddItem overload.
    /// </summary>
    public void ReqRestorePurchaseForClothes(Bratara.COSTUME_DATA _data)
    {
        var packet = new Bratara.FBUpdateDBPacket(null, () =>
        {
            this.AddItem(_data.CODE, 1);
        });

        packet.AddPath(Constants.kROOT_USERS);
        packet.AddPathForUUID();
        packet.AddValue($"ITEM_LIST/{_data.CODE}", 1);
        Bratara.FirebaseManager.Instance.AddPacket(packet);
    }
#endregion
#region quest
    /// <summary>
    /// Grants the shop entry's RUBY amount and stamps the time under TWITTER_FOLLOW for Twitter,
    /// and under FACEBOOK_LIKE for every other pay way.
    /// </summary>
    public void ReqSNSReward(Bratara.SHOP_DATA _data, kPAY_WAY _payWay, Action _callback)
    {
        var totalQty = DataManager.Instance.GetItemCount((int)kITEM_CODE.Ruby);

        var packet = new Bratara.FBUpdateDBPacket(this.ResError, () =>
        {
            this.AddItem((int)kITEM_CODE.Ruby, _data.RUBY);
            _callback();
        });

        packet.AddPath(Constants.kROOT_USERS);
        packet.AddPathForUUID();
        packet.AddValue($"ITEM_LIST/{(int)kITEM_CODE.Ruby}", totalQty + _data.RUBY);
        packet.AddValue(_payWay == kPAY_WAY.Twitter ? "TWITTER_FOLLOW" : "FACEBOOK_LIKE", this.GetCurrentUTCTime());

        Bratara.FirebaseManager.Instance.AddPacket(packet);
    }
    
    /// <summary>
    /// The reward amount is read from DataManager's integer values at call time. The share is
    /// stamped under SHARED_ILLU/&lt;ending&gt; with the server timestamp placeholder, while Ruby
    /// uses the locally read total.
    /// </summary>
    public void ReqSharedIllu(int _endingIndex, Action _callback)
    {
        var reward = DataManager.Instance.GetIValue(Constants.kIVALUE_SHARED_ILLU_REWARD);
        var totalQty = DataManager.Instance.GetItemCount((int)kITEM_CODE.Ruby);
        var packet = new Bratara.FBUpdateDBPacket(this.ResError, () =>
        {
            this.AddItem((int)kITEM_CODE.Ruby, reward);
            _callback();
        });

        packet.AddPath(Constants.kROOT_USERS);
        packet.AddPathForUUID();
        packet.AddValue($"SHARED_ILLU/{_endingIndex}", Firebase.Database.ServerValue.Timestamp);
        packet.AddValue($"ITEM_LIST/{(int)kITEM_CODE.Ruby}", totalQty + reward);
        Bratara.FirebaseManager.Instance.AddPacket(packet);
    }

    /// <summary>
    /// Same flow as ReqSharedIllu, with its own reward key and a single SHARED_PUZZLE field stamped
    /// with the local epoch.
    /// </summary>
    public void ReqSharedPuzzleIllu(Action _callback)
    {
        var reward = DataManager.Instance.GetIValue(Constants.kIVALUE_SHARED_PUZZLE_REWARD);
        var totalQty = DataManager.Instance.GetItemCount((int)kITEM_CODE.Ruby);
        var packet = new Bratara.FBUpdateDBPacket(this.ResError, () =>
        {
            this.AddItem((int)kITEM_CODE.Ruby, reward);
            _callback();
        });

        packet.AddPath(Constants.kROOT_USERS);
        packet.AddPathForUUID();
        packet.AddValue($"SHARED_PUZZLE", this.GetCurrentUTCTime());
        packet.AddValue($"ITEM_LIST/{(int)kITEM_CODE.Ruby}", totalQty + reward);
        Bratara.FirebaseManager.Instance.AddPacket(packet);
    }

    /// <summary>
    /// Same flow as ReqSharedIllu, keyed per costume under SHARED_CLOTHES/&lt;code&gt; with the
    /// server timestamp placeholder.
    /// </summary>
    public void ReqSharedClothes(int _clothesCode, Action _callback)
    {
        var reward = DataManager.Instance.GetIValue(Constants.kIVALUE_SHARED_CLOTHES_REWARD);
        var totalQty = DataManager.Instance.GetItemCount((int)kITEM_CODE.Ruby);
        var packet = new Bratara.FBUpdateDBPacket(this.ResError, () =>
        {
            this.AddItem((int)kITEM_CODE.Ruby, reward);
            _callback();
        });

        packet.AddPath(Constants.kROOT_USERS);
        packet.AddPathForUUID();
        packet.AddValue($"SHARED_CLOTHES/{_clothesCode}", Firebase.Database.ServerValue.Timestamp);
        packet.AddValue($"ITEM_LIST/{(int)kITEM_CODE.Ruby}", totalQty + reward);
        Bratara.FirebaseManager.Instance.AddPacket(packet);
    }
#endregion
#region mail
    /// <summary>
    /// Mail that is already open (OPEN_DT not 0) calls back at once without a write. Otherwise
    /// OPEN_DT is set to the current epoch on the server. This method does not change the local
    /// OPEN_DT.
    /// </summary>
    public void ReqOpenMail(Bratara.MAIL_DATA _data, Action _callback)
    {
        if (_data.OPEN_DT != 0)
        {
            _callback();
            return;
        }

        var packet = new Bratara.FBSetDBPacket(this.ResError, _callback);
        packet.AddPath(Constants.kROOT_USERS);
        packet.AddPathForUUID();
        packet.AddPath($"MAIL");
        packet.AddPath($"{_data.MAIL_ID}");
        packet.AddPath($"OPEN_DT");
        packet.SetValue(this.GetCurrentUTCTime());
        Bratara.FirebaseManager.Instance.AddPacket(packet);
    }

    /// <summary>
    /// Stamps OBTAIN_DT on the mail and writes a new ITEM_LIST total for each reward. The callback
    /// adds the rewards through the list overload, which skips zero codes and zero quantities.
    /// </summary>
    public void ReqObtainMail(Bratara.MAIL_DATA _data, List<Bratara.ITEM_DATA> _rewardList, Action _callback)
    {
        var packet = new Bratara.FBUpdateDBPacket(this.ResError, () =>
        {
            this.AddItem(_rewardList);
            _callback();
        });

        packet.AddPath(Constants.kROOT_USERS);
        packet.AddPathForUUID();
        packet.AddValue($"MAIL/{_data.MAIL_ID}/OBTAIN_DT", this.GetCurrentUTCTime());
        if (_rewardList != null)
        {
            for (int i = _rewardList.Count, ii = 0; ii < i; ++ii)
            {
                var data = _rewardList[ii];
                var total = _rewardList.FindIndex(_item => _item.ITEM_CODE == data.ITEM_CODE) < ii ? 0 : DataManager.Instance.GetItemCount(data.ITEM_CODE);
                packet.AddValue($"ITEM_LIST/{data.ITEM_CODE}", total + data.QTY);
            }
        }

        Bratara.FirebaseManager.Instance.AddPacket(packet);
    }

    /// <summary>
    /// Sets the mail node to null, which deletes it. On success it removes the mail locally, closes
    /// the mail popup and refreshes the mail list. When listeners are attached,
    /// TrackerOfRemovedMail also sees this deletion.
    /// </summary>
    public void ReqRemoveMail(Bratara.MAIL_DATA _data)
    {
        var packet = new Bratara.FBSetDBPacket(this.ResError, () =>
        {
            DataManager.Instance.RemoveMail(_data);
            Bratara.GameManager.Instance.Pop<UIMailPopup>();
            Bratara.GameManager.Instance.Notify<UIMail>(UIMail.kNOTIFY.Refresh);
        });

        packet.AddPath(Constants.kROOT_USERS);
        packet.AddPathForUUID();
        packet.AddPath($"MAIL");
        packet.AddPath($"{_data.MAIL_ID}");
        packet.SetValue(null);
        Bratara.FirebaseManager.Instance.AddPacket(packet);
    }

    /// <summary>
    /// Deletes every mail whose validity window has passed, in one update under MAIL. Mail with
    /// both STDT and EDDT at 0 never expires. If nothing needs removing, _callback runs at once.
    /// The local list is not changed here; TrackerOfRemovedMail removes entries locally when it is
    /// attached.
    /// </summary>
    public void ReqCleanMail(Action _callback)
    {
        Bratara.FBUpdateDBPacket packet = null;
        var listMail = DataManager.Instance.GetGameData().MAIL;
        for (int i = listMail.Count, ii = 0; ii < i; ++ii)
        {
            var data = listMail[ii];
            if (data.STDT == 0 && data.EDDT == 0)
                continue;

            else if (Bratara.UtilManager.Instance.IsValidTime(data.STDT, this.GetCurrentUTCTime(), data.EDDT))
                continue;

            // Created lazily on the first expired mail, so no write is sent when nothing has
            // expired.
            if (packet == null)
            {
                packet = new Bratara.FBUpdateDBPacket(this.ResError, _callback);
                packet.AddPath(Constants.kROOT_USERS);
                packet.AddPathForUUID();
                packet.AddPath($"MAIL");
            }

            packet.AddValue($"{data.MAIL_ID}", null);
        }

        if (packet != null)
            Bratara.FirebaseManager.Instance.AddPacket(packet);

        else
            _callback();
    }

    /// <summary>
    /// Delivers puzzle rewards as a type-2 mail and stamps REWARD_PUZZLE with the current epoch on
    /// the server. Locally REWARD_PUZZLE is set to 1 and the mail added.
    /// </summary>
    public void ReqObtainPuzzleReward(List<Bratara.ITEM_DATA> _rewardList, Action _callback)
    {
        Bratara.MAIL_DATA newMail = new Bratara.MAIL_DATA();
        newMail.MAIL_ID = GetCurrentUTCTime().ToString();
        newMail.TYPE = 2;
        // The mail holds the caller's list object itself, so later changes to that list also
        // change the mail's rewards.
        newMail.REWARD = _rewardList;

        var packet = new Bratara.FBUpdateDBPacket(this.ResError, () =>
        {
            DataManager.Instance.GetGameData().REWARD_PUZZLE = 1;
            DataManager.Instance.AddMail(newMail);
            _callback();
        });

        packet.AddPath(Constants.kROOT_USERS);
        packet.AddPathForUUID();
        packet.AddValue($"REWARD_PUZZLE", this.GetCurrentUTCTime());
        this.AddMailToPacket(packet, newMail);
        Bratara.FirebaseManager.Instance.AddPacket(packet);
    }

    /// <summary>
    /// Trades puzzle pieces for the Ruby amount read from DataManager's integer values. Ruby rises
    /// by that amount, and each dictionary key's item falls by its value, on both sides.
    /// _exchangeDic is enumerated while building the packet, so it must not be null.
    /// </summary>
    public void ReqExchangePuzzlePiece(Dictionary<int, int> _exchangeDic, Action _callback)
    {
        var rewardRuby = DataManager.Instance.GetIValue(Constants.kIVALUE_PUZZLE_CHANGE_REWARD);
        var packet = new Bratara.FBUpdateDBPacket(this.ResError, () =>
        {
            this.AddItem((int)kITEM_CODE.Ruby, rewardRuby);
            this.AddItem(_exchangeDic, _minus: true);
            _callback();
        });

        packet.AddPath(Constants.kROOT_USERS);
        packet.AddPathForUUID();
        packet.AddValue($"ITEM_LIST/{(int)kITEM_CODE.Ruby}", DataManager.Instance.Ruby + rewardRuby);
        this.AddLogToPacket(packet, kLOG.ExchangePuzzle, (int)kITEM_CODE.Ruby, rewardRuby);
        {
            var enumerator = _exchangeDic.GetEnumerator();
            while (enumerator.MoveNext())
            {
                var totalQty = DataManager.Instance.GetItemCount(enumerator.Current.Key);
                packet.AddValue($"ITEM_LIST/{enumerator.Current.Key}", totalQty - enumerator.Current.Value);
            }
        }

        Bratara.FirebaseManager.Instance.AddPacket(packet);
    }
#endregion
#region coupon
    /// <summary>
    /// Uses DataManager's cached coupon when there is one. Otherwise it reads the coupon under
    /// COUPON/&lt;first four characters&gt;/&lt;code&gt;, caches it and validates it in
    /// ResGetCouponData. A code shorter than four characters makes Substring throw. An empty result
    /// shows a toast and stops.
    /// </summary>
    public void ReqGetCouponData(string _couponCode)
    {
        var data = DataManager.Instance.GetCouponData(_couponCode);
        if (data != null)
        {
            this.ResGetCouponData(_couponCode, data);
            return;
        }

        var couponPrefix = _couponCode.Substring(0, 4);
        var packet = new Bratara.FBGetDBPacket(this.ResError, (_result) =>
        {
            if (string.IsNullOrEmpty(_result))
            {
                Bratara.PoolManager.Instance.Pop<Bratara.UIToast>().Show(900023);
                return;
            }

            data = DataManager.Instance.ParseToCoupon(_result);
            DataManager.Instance.AddCouponData(_couponCode, data);
            this.ResGetCouponData(_couponCode, data);
        });

        packet.AddPath(Constants.kROOT_COUPON);
        packet.AddPath(couponPrefix);
        packet.AddPath(_couponCode);
        Bratara.FirebaseManager.Instance.AddPacket(packet);
    }

    /// <summary>
    /// Redeems a coupon by copying its rewards into a type-3 mail and recording the use under
    /// USED_COUPON_DATA/&lt;count&gt; with time, code and type. On success the use is appended
    /// locally, the mail added and a toast shown; there is no caller callback.
    /// </summary>
    public void ReqUseCouponTypeZero(string _couponCode, Bratara.COUPON_DATA _data)
    {
        var epoch = this.GetCurrentUTCTime();
        Bratara.MAIL_DATA newMail = new Bratara.MAIL_DATA();
        newMail.MAIL_ID = epoch.ToString();
        newMail.TYPE = 3;
        newMail.REWARD = new List<Bratara.ITEM_DATA>();
        for (int i = _data.REWARD.Count, ii = 0; ii < i; ++ii)
        {
            var reward = _data.REWARD[ii];
            newMail.REWARD.Add(reward);
        }

        // The same list object gives the slot index now and receives the append later, so the
        // server slot matches the local position.
        var usedCouponData = DataManager.Instance.GetGameData().USED_COUPON_DATA;
        var packet = new Bratara.FBUpdateDBPacket(this.ResError, () =>
        {
            var usedCoupon = new Bratara.USED_COUPON_DATA();
            usedCoupon.TYPE = _data.TYPE;
            usedCoupon.CODE = _couponCode;
            usedCouponData.Add(usedCoupon);
            DataManager.Instance.AddMail(newMail);
            Bratara.PoolManager.Instance.Pop<Bratara.UIToast>().Show(900019);
        });

        packet.AddPath(Constants.kROOT_USERS);
        packet.AddPathForUUID();
        var path = $"USED_COUPON_DATA/{usedCouponData.Count}";
        packet.AddValue($"{path}/DT", epoch);
        packet.AddValue($"{path}/CODE", _couponCode);
        packet.AddValue($"{path}/TYPE", _data.TYPE);
        this.AddMailToPacket(packet, newMail);
        Bratara.FirebaseManager.Instance.AddPacket(packet);
    }

    /// <summary>
    /// Handles coupons of non-zero type. A transaction packet on the coupon node sets its UUID
    /// field to this user's UUID. On success the rewards are delivered through ReqUseCouponTypeZero
    /// with the same code and data.
    /// </summary>
    public void ReqUseCouponTypeNotZero(string _couponCode, Bratara.COUPON_DATA _data)
    {
        var couponPrefix = _couponCode.Substring(0, 4);
        var packet = new Bratara.FBSetTransactionDBPacket("UUID", this.ResError, () => this.ReqUseCouponTypeZero(_couponCode, _data));
        packet.AddPath(Constants.kROOT_COUPON);
        packet.AddPath(couponPrefix);
        packet.AddPath(_couponCode);
        packet.SetValue(Bratara.FirebaseManager.Instance.GetUUID());
        Bratara.FirebaseManager.Instance.AddPacket(packet);
    }
#endregion
#region callback
    /// <summary>
    /// Shared error handler passed to packets. It does nothing, and local state is changed only in
    /// success callbacks.
    /// </summary>
    private void ResError() { }

    private void ResCommon(string _error)
    {
        if (!this.IsError(_error))
            return;
    }

    /// <summary>
    /// Validates a coupon in a fixed order, each failure with its own toast. The coupon must be
    /// within its STDT–EDDT window and not already used by this user. Coupons of non-zero type must
    /// also not be claimed by any UUID yet. Type 0 is redeemed directly, and the other types go
    /// through the transaction first.
    /// </summary>
    private void ResGetCouponData(string _couponCode, Bratara.COUPON_DATA _data)
    {
        var epoch = NetworkManager.Instance.GetCurrentUTCTime();
        if (!Bratara.UtilManager.Instance.IsValidTime(_data.STDT, epoch, _data.EDDT))
        {
            Bratara.PoolManager.Instance.Pop<Bratara.UIToast>().Show(900024);
            return;
        }

        if (DataManager.Instance.HasUsedCoupon(_couponCode, _data))
        {
            Bratara.PoolManager.Instance.Pop<Bratara.UIToast>().Show(900028);
            return;
        }

        if (_data.TYPE != 0)
        {
            if (!string.IsNullOrEmpty(_data.UUID))
            {
                Bratara.PoolManager.Instance.Pop<Bratara.UIToast>().Show(900025);
                return;
            }

            NetworkManager.Instance.ReqUseCouponTypeNotZero(_couponCode, _data);
            return;
        }

        NetworkManager.Instance.ReqUseCouponTypeZero(_couponCode, _data);
    }

    /// <summary>
    /// A null or empty error string means success and returns false. Otherwise it shows an error
    /// toast, hides the progress UI unless told not to, and returns true so the caller stops.
    /// </summary>
    private bool IsError(string _error, bool _hideProgressIfInError = true)
    {
        if (string.IsNullOrEmpty(_error))
            return false;

        Bratara.PoolManager.Instance.Pop<Bratara.UIToast>().Show(600089);
        if (_hideProgressIfInError)
            Bratara.GameManager.Instance.Hide<UINetworkProgress>();

        return true;
    }
#endregion
#region value change event
    /// <summary>
    /// Attaches or detaches this user's database listeners. ChildRemoved on MAIL is always
    /// attached, and ValueChanged on GET_ALL_DT only when ServerData.CHECK_ABUSING is 1. Asking for
    /// the current state does nothing, so handlers are not added twice. The UUID is part of both
    /// paths, so it must be available before this is called.
    /// </summary>
    public void AddValueChangedNotify(bool _enable)
    {
        if (m_bAddValueChanged == _enable)
            return;

        m_bAddValueChanged = _enable;

        var stb = new StringBuilder();
        stb.Append(Constants.kROOT_USERS);
        stb.Append("/");
        stb.Append(Bratara.FirebaseManager.Instance.GetUUID());
        stb.Append("/MAIL");
        if (_enable)
        {
            FirebaseDatabase.DefaultInstance.GetReference(stb.ToString()).ChildRemoved += this.TrackerOfRemovedMail;
        }
        else
        {
            FirebaseDatabase.DefaultInstance.GetReference(stb.ToString()).ChildRemoved -= this.TrackerOfRemovedMail;
        }

        // The builder is cleared so the second path is built from empty rather than appended to
        // the MAIL path.
        Bratara.ExtensionManager.Clear(stb);
        // CHECK_ABUSING is read again on disable, so the GET_ALL_DT handler is detached only if
        // the setting is still 1 at that time.
        if (DataManager.Instance.ServerData.CHECK_ABUSING == 1)
        {
            stb.Append(Constants.kROOT_USERS);
            stb.Append("/");
            stb.Append(Bratara.FirebaseManager.Instance.GetUUID());
            stb.Append("/GET_ALL_DT");
            if (_enable)
            {
                FirebaseDatabase.DefaultInstance.GetReference(stb.ToString()).ValueChanged += this.TrackerOfSignInDT;
            }
            else
            {
                FirebaseDatabase.DefaultInstance.GetReference(stb.ToString()).ValueChanged -= this.TrackerOfSignInDT;
            }

            Bratara.ExtensionManager.Clear(stb);
        }
    }

    /// <summary>
    /// Compares GET_ALL_DT on the server with the game data's DT. Events with an error, no snapshot
    /// or an empty value are ignored. A different value opens a popup whose cancel and confirm
    /// buttons both call SignOut.
    /// </summary>
    private void TrackerOfSignInDT(object _sender, ValueChangedEventArgs _args)
    {
        if (!m_bAddValueChanged)
            return;

        else if (_args.DatabaseError != null)
            return;

        else if (_args.Snapshot == null)
            return;

        else if (string.IsNullOrEmpty(_args.Snapshot.GetRawJsonValue()))
            return;

        var currentDT = DataManager.Instance.GetGameData().DT;
        // The raw JSON of a number is its digits, so long.Parse reads it directly; a non-numeric
        // value throws.
        var inDT = long.Parse(_args.Snapshot.GetRawJsonValue());
        if (currentDT == inDT)
            return;

        var popup = Bratara.GameManager.Instance.GetObject<UIPopup>();
        popup.UpdateUI(911012);
        popup.UpdateCancelBtn(false, this.SignOut);
        popup.UpdateConfirmBtn(true, this.SignOut, 600001);
        popup.Show();
    }

    /// <summary>
    /// Clears the login state, signs out of Firebase and restarts the game through the
    /// Initialization object found by its tag.
    /// </summary>
    private void SignOut()
    {
        DataManager.Instance.SetLoginState(false, false, false);
        Bratara.FirebaseManager.Instance.SignOut();
        var manager = Bratara.UtilManager.Instance.FindObject<Initialization>(kTAG.Initialization.ToString());
        manager.RestartGame();
    }

    /// <summary>
    /// Mirrors a server-side mail deletion locally. It parses the removed child's JSON into
    /// MAIL_DATA and removes it from DataManager, closes the mail popup if it is active, and
    /// refreshes the mail list. A database error goes to ResError.
    /// </summary>
    private void TrackerOfRemovedMail(object _sender, ChildChangedEventArgs _args)
    {
        if (!m_bAddValueChanged)
            return;

        if (_args.DatabaseError != null)
        {
            this.ResError();
            return;
        }

        else if (_args.Snapshot == null)
            return;

        var json = _args.Snapshot.GetRawJsonValue();
        var data = UnityEngine.JsonUtility.FromJson<Bratara.MAIL_DATA>(json);
        DataManager.Instance.RemoveMail(data);
        if (Bratara.GameManager.Instance.IsActive<UIMailPopup>())
            Bratara.GameManager.Instance.Pop<UIMailPopup>();

        Bratara.GameManager.Instance.Notify<UIMail>(UIMail.kNOTIFY.Refresh);
    }

    private bool CheckValueChangedError(ValueChangedEventArgs _args)
    {
        if (_args.DatabaseError != null)
            return true;

        else if (_args.Snapshot == null)
            return true;

        return false;
    }
#endregion

    /// <summary>
    /// Formats the current local date as year-month-day with no zero padding, so month 3 and day 5
    /// end in -3-5.
    /// </summary>
    public string GetTodayPath()
    {
        var dt = Bratara.UtilManager.Instance.ParseToLocalTime(this.GetCurrentUTCTime());
        var stb = new StringBuilder();
        stb.Append(dt.Year);
        stb.Append("-");
        stb.Append(dt.Month);
        stb.Append("-");
        stb.Append(dt.Day);
        return stb.ToString();
    }

    /// <summary>
    /// Same date followed by hour:minute:second, also unpadded, so 9:05:07 is written as 9:5:7.
    /// </summary>
    public string GetCurrentTimePath()
    {
        var dt = Bratara.UtilManager.Instance.ParseToLocalTime(this.GetCurrentUTCTime());
        var stb = new StringBuilder();
        stb.Append(dt.Year);
        stb.Append("-");
        stb.Append(dt.Month);
        stb.Append("-");
        stb.Append(dt.Day);
        stb.Append(" ");

        stb.Append(dt.Hour);
        stb.Append(":");
        stb.Append(dt.Minute);
        stb.Append(":");
        stb.Append(dt.Second);
        return stb.ToString();
    }

    /// <summary>
    /// Copies admin mails into the user's MAIL node. It skips mails outside their validity window
    /// and mails for which GetDifferentSec(DT, MAIL_ID) is positive. Returns true only when a write
    /// was queued; that packet's callback adds the mails locally and sends LoginSuccess. A null
    /// admin list returns false.
    /// </summary>
    private bool CheckMailServer()
    {
        var listSvrMail = DataManager.Instance.GetAdminMailData();
        if (listSvrMail == null)
            return false;

        var currentDT = DataManager.Instance.GetGameData().DT;
        Bratara.FBUpdateDBPacket packet = null;
        var newMails = new List<Bratara.MAIL_DATA>();
        for (int i = listSvrMail.Count, ii = 0; ii < i; ++ii)
        {
            var data = listSvrMail[ii];
            if(!Bratara.UtilManager.Instance.IsValidTime(data.STDT, this.GetCurrentUTCTime(), data.EDDT))
                continue;

            // MAIL_ID is parsed as an epoch number, so a non-numeric ID throws here.
            if(Bratara.UtilManager.Instance.GetDifferentSec(currentDT, long.Parse(data.MAIL_ID)) > 0)
                continue;

            if (packet == null)
            {
                packet = new Bratara.FBUpdateDBPacket(this.ResError, () =>
                {
                    for (int k = newMails.Count, kk = 0; kk < k; ++kk)
                        DataManager.Instance.AddMail(newMails[kk]);

                    Bratara.GameManager.Instance.Notify<UITitle>(UITitle.kNOTIFY.LoginSuccess);
                });

                packet.AddPath(Constants.kROOT_USERS);
                packet.AddPathForUUID();
                packet.AddPath($"MAIL");
            }

            newMails.Add(data);
            // Only the window, ID, title, message and rewards are copied. Unlike AddMailToPacket,
            // TYPE, PAYLOAD and the open and obtain times are not written.
            packet.AddValue($"{data.MAIL_ID}/STDT", data.STDT);
            packet.AddValue($"{data.MAIL_ID}/EDDT", data.EDDT);
            packet.AddValue($"{data.MAIL_ID}/MAIL_ID", data.MAIL_ID);
            packet.AddValue($"{data.MAIL_ID}/TITLE", data.TITLE);
            packet.AddValue($"{data.MAIL_ID}/MESSAGE", data.MESSAGE);
            if (data.REWARD != null)
            {
                string keyStr = "{0}/REWARD/{1}/{2}";
                for (int j = data.REWARD.Count, jj = 0; jj < j; ++jj)
                {
                    var item = data.REWARD[jj];
                    var itemCodePath = string.Format(keyStr, data.MAIL_ID, jj, "ITEM_CODE");
                    var qtyPath = string.Format(keyStr, data.MAIL_ID, jj, "QTY");
                    packet.AddValue(itemCodePath, item.ITEM_CODE);
                    packet.AddValue(qtyPath, item.QTY);
                }
            }
        }

        if (packet == null)
            return false;

        Bratara.FirebaseManager.Instance.AddPacket(packet);
        return true;
    }

    /// <summary>
    /// Current time as an epoch value. ServerTime is converted with ParseToLocalTime, the ticks
    /// GameManager counted since ClearTick are added as seconds, and the result goes back through
    /// ParseToEpoch. Example: base T with 90 ticks gives T plus 90 seconds before conversion.
    /// </summary>
    public long GetCurrentUTCTime()
    {
        var tick = Bratara.GameManager.Instance.GetTick();
        return Bratara.ExtensionManager.ParseToEpoch(Bratara.UtilManager.Instance.ParseToLocalTime(this.ServerTime).AddSeconds(tick));
    }
}
