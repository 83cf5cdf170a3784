/*
 * Keeps the game client's data in one singleton. It holds device settings loaded through
 * PreferenceManager, static tables read from JSON text assets in the Scripts bundle, server data,
 * and per-user game data built from server JSON. Initialization loads the settings.
 * InitializationBundle fills the quest, value and object tables. SetServerData must run before the
 * version checks, and SetUserData before any game-data accessor, because those read m_ServerData
 * and m_GameData without null checks. Server and user JSON are parsed in two stages: SimpleJSON
 * detaches the nested or map-shaped nodes, JsonUtility fills the flat fields, and helpers rebuild
 * the lists and dictionaries from the detached nodes. Random rewards use a weighted roll from 1 to
 * 1000 against each row's RATE.
 */
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using UnityEngine;

using Bratara;
using Stores;
using System;

public sealed class DataManager : SingletonObject<DataManager> 
{
	//! 데이터
	SERVER_DATA m_ServerData;
	/// <summary>
	/// Set by Initialization or lazily by GetConfigData; SetAutoLogin and SaveConfigData use it
	/// directly, so one of those must have run first.
	/// </summary>
	CONFIG_DATA m_ConfigData;
	/// <summary>
	/// Null until SetUserData gets past its JsonUtility step; every game-data accessor below
	/// dereferences it directly.
	/// </summary>
	GAME_DATA m_GameData;

	/// <summary>
	/// Not filled by InitializationBundle; GetClothesData loads it on first use.
	/// </summary>
	List<COSTUME_DATA> m_ListOfCostume = new List<COSTUME_DATA>();
	List<MEMORY_DATA> m_ListOfMemory = new List<MEMORY_DATA>();

	List<QUEST_REWARD_DATA> m_ListOfQuestReward = new List<QUEST_REWARD_DATA>();

	List<IVALUE_DATA> m_ListOfIValueData = new List<IVALUE_DATA>();
	List<OBJECT_DATA> m_ListOfObjectData = new List<OBJECT_DATA>();
	List<OBJECT_RAND_DATA> m_ListOfObjectRandData = new List<OBJECT_RAND_DATA>();

	/// <summary>
	/// Temporary coupon lookups keyed by coupon code, kept until ClearCouponData.
	/// </summary>
	Dictionary<string, COUPON_DATA> m_DicOfTempCouponData = new Dictionary<string, COUPON_DATA>();

	//! 메서드
	//=====================================================================================
	//getter
	public SERVER_DATA ServerData { get { return m_ServerData; } }
	/// <summary>
	/// A read-only view over the live list, so a later InitializationBundle reload shows through
	/// it.
	/// </summary>
	public ReadOnlyCollection<QUEST_REWARD_DATA> QuestRewardData { get { return m_ListOfQuestReward.AsReadOnly(); } }
	/// <summary>
	/// Hands out the mutable list itself, so callers can change the table.
	/// </summary>
	public List<OBJECT_DATA> ObjectData { get { return m_ListOfObjectData; } }

	//=====================================================================================
	public void Initialization()
	{
		// Config 데이터 로드
		m_ConfigData = PreferenceManager.Instance.Load<CONFIG_DATA>();

		// 자동로그인 설정 확인
		if (m_ConfigData.LOGIN_TYPE == (int)kLOGIN_TYPE.None && m_ConfigData.AUTO_LOGIN)
		{
			// When no login type is stored but auto-login is on, the type is derived with priority
			// Guest, then Facebook, then Google; e.g. IS_GUEST false and USE_FACEBOOK true gives
			// Facebook.
			if (m_ConfigData.IS_GUEST)
				m_ConfigData.LOGIN_TYPE = (int)kLOGIN_TYPE.Guest;
			else if (m_ConfigData.USE_FACEBOOK)
				m_ConfigData.LOGIN_TYPE = (int)kLOGIN_TYPE.Facebook;
			else
				m_ConfigData.LOGIN_TYPE = (int)kLOGIN_TYPE.Google;
			
			// Persisting the derived type means the next start finds LOGIN_TYPE set and skips this
			// branch.
			SaveConfigData();
		}
	}

	//=====================================================================================
	public void InitializationBundle()
	{
		//! MEMORY
		m_ListOfMemory.Clear();
		// Same pattern as ParseToData, except each element is re-serialized with ToString directly
		// rather than through AsObject.
		var json_memory = SingletonGameObject<ResourceManager>.Instance.LoadBundleResource<TextAsset>(kBUNDLE_NAME.Scripts, "Scripts/MEMORY.json");
		var json_array_memory = SimpleJSON.JSON.Parse(json_memory.text).AsArray;
		for (int i = 0, iLen = json_array_memory.Count; i < iLen; ++i)
		{
			string jsonString = json_array_memory[i].ToString();

			MEMORY_DATA data = JsonUtility.FromJson<MEMORY_DATA>(jsonString);
			m_ListOfMemory.Add(data);
		}

		// Each ParseToData call clears its list first, so running InitializationBundle again
		// reloads the tables instead of appending to them.
		ParseToData<QUEST_REWARD_DATA>(m_ListOfQuestReward, "Scripts/QUEST.json");

		ParseToData<IVALUE_DATA>(m_ListOfIValueData, "Scripts/IVALUE.json");
		ParseToData<OBJECT_DATA>(m_ListOfObjectData, "Scripts/OBJECT.json");
		ParseToData<OBJECT_RAND_DATA>(m_ListOfObjectRandData, "Scripts/OBJECT_RAND.json");
	}

	//=====================================================================================
	private SimpleJSON.JSONArray ReadJsonArray(string _fileName)
	{
		// Expects the asset's text to be a top-level JSON array; the result is only read by index.
		var _textAsset = SingletonGameObject<ResourceManager>.Instance.LoadBundleResource<TextAsset>(kBUNDLE_NAME.Scripts, _fileName);
		return SimpleJSON.JSON.Parse(_textAsset.text).AsArray;
	}

	//=====================================================================================
	private void ParseToData<T>(IList<T> _list, string _fileName)
	{
		// Clearing first makes repeated loads replace the contents instead of duplicating rows.
		_list.Clear();
		var _jsonArray = ReadJsonArray(_fileName);
		for (int i = 0, _iLen = _jsonArray.Count; i < _iLen; ++i)
		{
			// Each element is turned back into JSON text because JsonUtility parses strings,
			// matching keys to T's serializable fields by name.
			var _jsonString = _jsonArray[i].AsObject.ToString();

			var _data = JsonUtility.FromJson<T>(_jsonString);
			_list.Add(_data);
		}
	}

	//=====================================================================================
	//! 자동로그인 설정
	public void SetAutoLogin(bool _autoLogin, kLOGIN_TYPE _type = kLOGIN_TYPE.None)
	{
		// Saves through PreferenceManager directly rather than SaveConfigData, so the push flag is
		// not passed to FirebaseManager here.
		m_ConfigData.AUTO_LOGIN = _autoLogin;
		m_ConfigData.LOGIN_TYPE = (int)_type;
		PreferenceManager.Instance.Save<CONFIG_DATA>(m_ConfigData);
	}

	//=====================================================================================
	//! Config 데이터 반환
	public CONFIG_DATA GetConfigData()
	{
		// Lazy load, so callers such as SetLoginState work even before Initialization.
		if (m_ConfigData == null)	m_ConfigData = PreferenceManager.Instance.Load<CONFIG_DATA>();

		return m_ConfigData;
	}

	//=====================================================================================
	//! 로그인 정보 설정
	public void SetLoginState(bool _login, bool _guest, bool _facebook)
	{
		CONFIG_DATA _config = GetConfigData();
		_config.AUTO_LOGIN = _login;
		// On logout both platform flags are cleared whatever the arguments say.
		_config.IS_GUEST = _login ? _guest: false;
		_config.USE_FACEBOOK = _login ? _facebook : false;

		SaveConfigData();
	}

	//=====================================================================================
	//! Config 정보 저장
	public void SaveConfigData()
	{
		PreferenceManager.Instance.Save<CONFIG_DATA>(m_ConfigData);
		// Every save also passes the current PUSH setting on to FirebaseManager.
		FirebaseManager.Instance.SetPushable(m_ConfigData.PUSH);
	}

	//=====================================================================================
	//! 서버 데이터 세팅
	public void SetServerData(string _json)
	{
		// Remove hands back the detached child node; these nodes are parsed by hand below.
		var _jsonData = SimpleJSON.JSON.Parse(_json);
		var _platformNode = _jsonData.Remove("PLATFORM_DATA");
		var _mailNode = _jsonData.Remove("MAIL");

		// JsonUtility reads the original string, not the stripped tree, so the MAIL and
		// PLATFORM_DATA it produces are replaced on the next line and in ParseToPlatformData.
		m_ServerData = JsonUtility.FromJson<SERVER_DATA>(_json);
		// Starts from an empty list that ParseToMail fills; afterwards the ANDROID child of the
		// platform node becomes PLATFORM_DATA.
		m_ServerData.MAIL = new List<MAIL_DATA>();

		//! MAIL
		ParseToMail(m_ServerData.MAIL, _mailNode);

		//! BUNDLE_VERSION
		ParseToPlatformData(_platformNode.Remove("ANDROID"));
	}

	//=====================================================================================
	//! 서버 공지사항
	public void ParseToMail(List<MAIL_DATA> _list, SimpleJSON.JSONNode _node)
	{
		// A null node leaves the list unchanged.
		if (_node == null)	return;

		// Enumerating a node yields key/value pairs; only the values are deserialized, and keys
		// are ignored.
		foreach(KeyValuePair<string, SimpleJSON.JSONNode> _pair in _node)
		{
			var _data = JsonUtility.FromJson<MAIL_DATA>(_pair.Value.ToString());
			_list.Add(_data);
		}
	}

	//=====================================================================================
	//! PLATFORM DATA
	void ParseToPlatformData(SimpleJSON.JSONNode _node)
	{
		// VERSION is detached first, so the remaining node serializes to just the flat fields of
		// CLIENT_CHECK_DATA.
		var _versionNode = _node.Remove("VERSION");

		// Overwrites the PLATFORM_DATA set by the FromJson call in SetServerData.
		m_ServerData.PLATFORM_DATA = JsonUtility.FromJson<CLIENT_CHECK_DATA>(_node.ToString());
		m_ServerData.PLATFORM_DATA.VERSION = new List<VERSION_DATA>();

		foreach (KeyValuePair<string, SimpleJSON.JSONNode> _pair in _versionNode)
		{
			var _data = JsonUtility.FromJson<VERSION_DATA>(_pair.Value.ToString());
			m_ServerData.PLATFORM_DATA.VERSION.Add(_data);
		}
	}

	//=====================================================================================
	public List<MAIL_DATA> GetAdminMailData()
	{
		// Returns the live list, so changes by the caller affect m_ServerData.
		return m_ServerData.MAIL;
	}

	//=====================================================================================
	public bool IsReviewiOS()
	{
		// Counts as review mode only when the build's version code exactly equals the server's
		// REVIEW_VERSION.
		return (Constants.kVERSION_CODE == m_ServerData.PLATFORM_DATA.REVIEW_VERSION);
	}

	//=====================================================================================
	public bool IsEnableMemory(int _charCode)
	{
		// Find returns the first entry for the character; later entries with the same CHAR_CODE
		// are never consulted.
		var _data = m_ListOfMemory.Find(	(MEMORY_DATA findData) => 
		{
            return findData.CHAR_CODE == _charCode;
        });

		//! 해당 데이터 없으면 false
		if (_data == null)	return false;
		//! ENABLE이 둘다0이 아니면 true
		else if (_data.ENABLE_1 > 0 || _data.ENABLE_2 > 0)	return true;

		return false;
	}

    /// <summary>
    /// Index 1 or 2 picks the flag, and any other index returns false. Non-zero counts as enabled
    /// here, while the overload above needs a value greater than 0, so ENABLE_1 of -1 differs
    /// between them.
    /// </summary>
    public bool IsEnableMemory(int _charCode, int _index)
    {
        var data = m_ListOfMemory.Find((_findData) =>
        {
            return _findData.CHAR_CODE == _charCode;
        });

        if (data == null)
        {
            return false;
        }

        switch (_index)
        {
            case 1:
                return data.ENABLE_1 == 0 ? false : true;
            case 2:
                return data.ENABLE_2 == 0 ? false : true;
        }

        return false;
    }

    //=====================================================================================
    public bool IsNeedDownloadApp()
    {
        // A build under review is never sent to download a new app.
        if (IsReviewiOS())  return false;

        // E.g. version code 120 with ESSENTIAL_VERSION 118 or 120 returns false; with 121 it
        // returns true.
        if (Constants.kVERSION_CODE >= m_ServerData.PLATFORM_DATA.ESSENTIAL_VERSION)   return false;

		return true;
	}

	//=====================================================================================
	//! 유저 데이터 반환
	public void SetUserData(string _json)
	{
		try
		{
			var _jsonData = SimpleJSON.JSON.Parse(_json);
			// These nodes are detached so JsonUtility, which cannot fill Dictionary fields, only
			// sees flat data; each is rebuilt by its own helper below.
			var _itemNode = _jsonData.Remove("ITEM_LIST");
			var _mailNode = _jsonData.Remove("MAIL");
			var _giftNode = _jsonData.Remove("GIFTS");
			var _purchaseNode = _jsonData.Remove("PURCHASE");
			var _clothesNode = _jsonData.Remove("SHARED_CLOTHES");
			var _illuNode = _jsonData.Remove("SHARED_ILLU");
			var _rndboxNode = _jsonData.Remove("RND_BOX_LIST");
            var _couponNode = _jsonData.Remove("USED_COUPON_DATA");

            // Unlike SetServerData, this deserializes the stripped tree.
            m_GameData = JsonUtility.FromJson<GAME_DATA>(_jsonData.ToString());
			// Fresh collections replace whatever JsonUtility produced, and each parse helper adds
			// to them.
			m_GameData.ITEMS = new List<ITEM_DATA>();
			m_GameData.RND_BOX_LIST = new List<int>();
			m_GameData.MAIL = new List<MAIL_DATA>();

            //! 획득 기프트(아이템) 리스트
            m_GameData.GIFTS = new Dictionary<int, List<int>>();

            //! 캐릭터별 유저의 구매 현황 리스트
            m_GameData.PURCHASE = new Dictionary<int, List<PURCHASE_DATA>>();

            m_GameData.SHARED_CLOTHES = new Dictionary<int, long>();
            m_GameData.SHARED_ILLU = new Dictionary<int, long>();
            m_GameData.USED_COUPON_DATA = new List<USED_COUPON_DATA>();

            //! List 초기화 체크
            if (m_GameData.ENDING_LIST == null)		m_GameData.ENDING_LIST = new List<int>();
			if (m_GameData.CRITICAL_LIST == null)	m_GameData.CRITICAL_LIST = new List<int>();
			if (m_GameData.SPINOFF == null)			m_GameData.SPINOFF = new List<int>();

			//! ITEM
			ParseToItem(m_GameData.ITEMS, _itemNode);

			//! GIFTS
			ParseToGiftList(_giftNode);

			//! PURCHASE
			ParseToPurchase(_purchaseNode);

			//! SHARED_CLOTHES
			ParseToSharedClothes(_clothesNode);
			//! SHARED_ILLU
			ParseToSharedIllu(_illuNode);

			//! MAIL
			ParseToMail(m_GameData.MAIL, _mailNode);

			//! RND_BOX_LIST
			ParseToRndbox(_rndboxNode);

			//! USED_COUPON_DATA
			ParseToJsonData<USED_COUPON_DATA>(m_GameData.USED_COUPON_DATA, _couponNode);
		}
		catch(Exception _e)
		{
			Debug.LogError(_e.Message);
		}
	}

	//=====================================================================================
	//! 쿠폰조각 데이터 세팅
	void ParseToJsonData<T>(List<T> _list, SimpleJSON.JSONNode _node)
	{
		// Null values are skipped, and each remaining value becomes one T.
		if (_node == null) return;

		var _e = _node.GetEnumerator();
		while (_e.MoveNext())
		{
			if (_e.Current.Value.IsNull)	continue;

			var _jsonString = _e.Current.Value.ToString();

			var _data = JsonUtility.FromJson<T>(_jsonString);
			_list.Add(_data);
		}
	}

	//=====================================================================================
	//! 기프트(아이템) 리스트 데이터 세팅
	void ParseToGiftList(SimpleJSON.JSONNode _node)
	{
		if (_node == null)	return;

		var _e = _node.GetEnumerator();
		while(_e.MoveNext())
		{
			var _itemList = new List<int>();

			// Keys must be integer strings; otherwise int.Parse throws and SetUserData's catch
			// ends parsing. E.g. {"3":["101","102"]} gives GIFTS[3] = [101, 102].
			int _charCode = int.Parse(_e.Current.Key);
			var _array = _e.Current.Value.AsArray;
			for(int i = 0, _iLen = _array.Count; i < _iLen; ++i)
			{
				// Each element's string Value is parsed, so quoted and bare numbers both work.
				int _itemCode = int.Parse(_array[i].Value);
				_itemList.Add(_itemCode);
			}

			m_GameData.GIFTS.Add(_charCode, _itemList);
		}
	}

	//=====================================================================================
	//! 캐릭터별 유저의 구매 현황 데이터 세팅
	void ParseToPurchase(SimpleJSON.JSONNode _node)
	{
		if (_node == null)	return;

		var _e = _node.GetEnumerator();
		while(_e.MoveNext())
		{
			var _purchaseList = new List<PURCHASE_DATA>();

			int _charCode = int.Parse(_e.Current.Key);
			var _array = _e.Current.Value.AsArray;
			for(int i = 0, _iLen = _array.Count; i < _iLen; ++i)
			{
				// The element's string Value is fed to JsonUtility as JSON text, so each array
				// element is expected to be a string holding a serialized PURCHASE_DATA.
				var _data = JsonUtility.FromJson<PURCHASE_DATA>(_array[i].Value);

				_purchaseList.Add(_data);
			}

			m_GameData.PURCHASE.Add(_charCode, _purchaseList);
		}
	}

	//=====================================================================================
	//! 공유한 의상 리스트 데이터 세팅
	void ParseToSharedClothes(SimpleJSON.JSONNode _node)
	{
		if (_node == null)	return;

		var _e = _node.GetEnumerator();
		while(_e.MoveNext())
		{
			int _code = int.Parse(_e.Current.Key);
			// The node converts to its string value before parsing; e.g. {"7":"12345"} gives
			// SHARED_CLOTHES[7] = 12345.
			long _dt = long.Parse(_e.Current.Value);

			m_GameData.SHARED_CLOTHES.Add(_code, _dt);
		}
	}

	//=====================================================================================
	//! 공유한 일러스트 리스트 데이터 세팅
	void ParseToSharedIllu(SimpleJSON.JSONNode _node)
	{
		if (_node == null)	return;

		var _e = _node.GetEnumerator();
		while(_e.MoveNext())
		{
			int _code = int.Parse(_e.Current.Key);
			long _dt = long.Parse(_e.Current.Value);

			m_GameData.SHARED_ILLU.Add(_code, _dt);
		}
	}

	//=====================================================================================
	//! 아이템 데이터 세팅
	void ParseToItem(List<ITEM_DATA> _list, SimpleJSON.JSONNode _node)
	{
		if (_node == null)	return;

		var _e = _node.GetEnumerator();
		while(_e.MoveNext())
		{
			var _data = new ITEM_DATA();
			// The node is an object mapping item code to quantity; e.g. {"3000":"4"} gives
			// ITEM_CODE 3000 with QTY 4.
			_data.ITEM_CODE = int.Parse(_e.Current.Key);
			_data.QTY = int.Parse(_e.Current.Value.Value);

			_list.Add(_data);
		}
	}

	//=====================================================================================
	//! 랜덤상자 데이터 세팅
	void ParseToRndbox(SimpleJSON.JSONNode _node)
	{
		if (_node == null)	return;

		foreach(KeyValuePair<string, SimpleJSON.JSONNode> _pair in _node)
		{
			// Only the keys matter; the values are ignored.
			int _code = int.Parse(_pair.Key);
			m_GameData.RND_BOX_LIST.Add(_code);
		}
	}

	//=====================================================================================
	public string GetGameDataToJson()
	{
		// JsonUtility does not serialize Dictionary fields, so GIFTS, PURCHASE and the shared maps
		// are left out of this output.
		return JsonUtility.ToJson(m_GameData);
	}

	public GAME_DATA GetGameData()
	{
		return m_GameData;
	}

	//=====================================================================================
	public int ROUND_OF_EPISODE
	{
		get { return m_GameData.ROUND_OF_EPISODE; }
		set { m_GameData.ROUND_OF_EPISODE = value; }
	}

	//! 아이템 정보 반환
	public int Ruby { get { return GetItemCount(5001); } }
	/// <summary>
	/// Each currency getter is a GetItemCount lookup, so a missing item reads as 0.
	/// </summary>
	public int Ticket { get { return GetItemCount(4000); } }
	public int Hint { get { return GetItemCount(3000); } }

	//! 현재 착용중인 의상코드
	public int EquipClothesCode
	{
		get { return m_GameData.EQUIP_CLOTHES_CODE; }
		set { m_GameData.EQUIP_CLOTHES_CODE = value; }
	}

	//! 현재 착용중인 악세서리코드
	public int EquipAccCode
	{
		get { return m_GameData.EQUIP_ACC_CODE; }
		set { m_GameData.EQUIP_ACC_CODE = value; }
	}

	//! 트위터 팔로우 시간 (0일시 미방문)
	public long TwitterFollow
	{
		get { return m_GameData.TWITTER_FOLLOW; }
		set { m_GameData.TWITTER_FOLLOW = value; }
	}

	//! 페이스북 좋아요 시간 (0일시 미방문)
	public long FacebookLike
	{
		get { return m_GameData.FACEBOOK_LIKE; }
		set { m_GameData.FACEBOOK_LIKE = value; }
	}

	//! 스핀오프 달성 여부
	public bool HasAnSpinOff(int _index)
	{
		return m_GameData.SPINOFF.Contains(_index);
	}

	//! 엔딩 달성 여부
	public bool HasAnEnding(int _index)
	{
		return m_GameData.ENDING_LIST.Contains(_index);
	}

	//! 크리티컬 달성 여부
	public bool HasAnCritical(int _index)
	{
		return m_GameData.CRITICAL_LIST.Contains(_index);
	}

	//! 마지막 읽은 에피소드 번호
	public void SetLastEpisodeIndex(int _index)
    {
		m_GameData.LAST_EPISODE_INDEX = _index;
    }

	//! 다음 에피소드 번호
    public int GetNextEpisodeIndex()
	{
		// E.g. LAST_EPISODE_INDEX 4 gives 5; absent from the JSON it stays 0, giving 1.
		return m_GameData.LAST_EPISODE_INDEX + 1;
    }

	//! 달성한 엔딩 수
	public int GetFinishedEpisodeCount()
	{
		return m_GameData.ENDING_LIST == null ? 0 : m_GameData.ENDING_LIST.Count;
	}

	//! 달성한 크리티컬 수
	public int GetFinishedCriticalCount()
	{
		return m_GameData.CRITICAL_LIST == null ? 0 : m_GameData.CRITICAL_LIST.Count;
	}

	//! 스핀오프 달성 데이터
	public ReadOnlyCollection<int> GetSpinOffData()
	{
		return m_GameData.SPINOFF.AsReadOnly();
	}

	//! 에피소드 엔딩 달성 데이터
	public void AddFinishedEpisode(int _endingIndex)
	{
		// 0 means no ending, and known indexes are skipped, so ENDING_LIST stays free of repeats.
		if (_endingIndex == 0)	return;

		//! 이미 달성했다면 처리 X
		if (m_GameData.ENDING_LIST.Contains(_endingIndex))	return;

		//! 처음 획득한 상황이면
		m_GameData.ENDING_LIST.Add(_endingIndex);
	}

	//! 에피소드 크리티컬 달성 데이터
	public void AddCriticalEpisode(int _index)
	{
		// Appends without a Contains check, so a repeated index is counted again by
		// GetFinishedCriticalCount.
		m_GameData.CRITICAL_LIST.Add(_index);
	}

	//! 에피소드 스핀오프 해금 데이터
	public void AddSpinOff(int _index)
	{
		// Also appends without a duplicate check.
		m_GameData.SPINOFF.Add(_index);
	}

	//! 상점 구매 확인
	public bool IsValidPurchase(SHOP_DATA _data)
	{
		// MAX_PURCHASE 0 means no limit. Otherwise, with MAX_PURCHASE 3, two records return true
		// and three return false; records are keyed by shop CODE, as in AddPurchase.
		if (_data.MAX_PURCHASE == 0)	return true;

		List<PURCHASE_DATA> _listOfPurchase = null;

		//! Dictionary가 비어있는 경우 (기록이 없으므로 구매가능)
		if (m_GameData.PURCHASE.TryGetValue(_data.CODE, out _listOfPurchase) == false)
			return true;

		//! 구매 개수가 MAX_PURCHASE값 보다 적은 경우
		if (_listOfPurchase.Count < _data.MAX_PURCHASE)
			return true;

		return false;
	}

	public System.Collections.ObjectModel.ReadOnlyCollection<COSTUME_DATA> GetClothesData()
	{
		// Loaded on first use; if the asset holds no entries the list stays empty and is re-read
		// on every call.
		if (m_ListOfCostume.Count == 0)
		{
			var _json = SingletonGameObject<ResourceManager>.Instance.LoadBundleResource<TextAsset>(kBUNDLE_NAME.Scripts, "Scripts/COSTUME.json");
			var _jsonArray = SimpleJSON.JSON.Parse(_json.text).AsArray;
			for (int i = 0, _iLen = _jsonArray.Count; i < _iLen; ++i)
			{
				string _jsonString = _jsonArray[i].ToString();

				COSTUME_DATA _data = JsonUtility.FromJson<COSTUME_DATA>(_jsonString);
				m_ListOfCostume.Add(_data);
			}
		}

		return m_ListOfCostume.AsReadOnly();
	}

	public bool TryGetClothesData(int _itemCode, out COSTUME_DATA _data)
	{
		if (m_ListOfCostume.Count == 0)
		{
			GetClothesData();
		}

		// _data is null when no costume has the code, which makes the method return false.
		_data = m_ListOfCostume.Find(( (COSTUME_DATA data) =>
		{
            return data.CODE == _itemCode;
        }));

		return (_data != null) ? true : false;
	}

	//! 공유한 옷정보인지
	public bool HasSharedClothes(int _code)
	{
		return m_GameData.SHARED_CLOTHES.ContainsKey(_code);
	}

	//! 공유한 일러스트정보인지
	public bool HasSharedIllu(int _code)
	{
		return m_GameData.SHARED_ILLU.ContainsKey(_code);
	}

	//! 우편 정보
	public void AddMail(MAIL_DATA _data)
	{
		// 이미 존재하는 정보인가?
		var _mail = m_GameData.MAIL.Find( (MAIL_DATA findData) =>
		{
			// Mail is de-duplicated by MAIL_ID, and the lobby is notified only when a new mail is
			// actually added.
			return findData.MAIL_ID == _data.MAIL_ID;
		});

		//! 이미 존재할 경우 패스
		if (_mail != null)	return;

		m_GameData.MAIL.Add(_data);
		GameManager.Instance.Notify<UILobby>(UILobby.kNOTIFY.CheckNewMail);
	}

	public void RemoveMail(MAIL_DATA _data)
	{
		m_GameData.MAIL.RemoveAll( (MAIL_DATA mail) =>
		{
			// Removes every entry with a matching MAIL_ID, not just the first.
			return (mail.MAIL_ID.Equals(_data.MAIL_ID));
		});
	}

	//! 유효기간이 지난 메일 정리
	public void CleanMail()
	{
		// Iterates backwards so RemoveAt does not shift entries not yet visited.
		long _currentDt = NetworkManager.Instance.GetCurrentUTCTime();

		int _count = m_GameData.MAIL.Count;
		for(int i = _count-1; i >= 0; --i)
		{
			var _data = m_GameData.MAIL[i];

			// Mail with both bounds 0 has no validity window and is kept; mail with only one bound
			// 0 still goes through IsValidTime, unlike in IsNewMail.
			if (_data.STDT == 0 && _data.EDDT == 0)	continue;

			if (UtilManager.Instance.IsValidTime(_data.STDT, _currentDt, _data.EDDT))	continue;

			m_GameData.MAIL.RemoveAt(i);
		}
	}

	//! 안 읽은 우편 상태인지 체크
	public bool IsNewMail()
	{
		long _currentDt = NetworkManager.Instance.GetCurrentUTCTime();

		int _count = m_GameData.MAIL.Count;
		for (int i = 0; i < _count; ++i)
		{
			var _data = m_GameData.MAIL[i];

			//! 만료된 메일은 체크하지 않는다.
			if (_data.STDT != 0 && _data.EDDT != 0)
			{
				// Only mail with both bounds set is checked for expiry; the first remaining mail
				// with OPEN_DT 0 makes this return true.
				if (!UtilManager.Instance.IsValidTime(_data.STDT, _currentDt, _data.EDDT))		continue;
			}

			//! 오픈 정보가 없을 경우 리턴
			if (_data.OPEN_DT == 0)		return true;
		}

		return false;
	}

	//! 출석 확인이 필요한지 체크
	public bool IsNewAttendance()
	{
		// An ATTENDANCE_DT of 0 means no attendance has been recorded, which needs a check.
		if (m_GameData.ATTENDANCE_DT == 0)	return true;

		//! 서버에 저장된 출석시간과 체크시간을 비교
		long _currentDt = NetworkManager.Instance.GetCurrentUTCTime();
		return UtilManager.Instance.IsDifferentDay(_currentDt, m_GameData.ATTENDANCE_DT);
	}

	//! 아이템 보유 확인
	public bool HasItem(int _itemCode, int _qty = 1)
	{
		var _data = m_GameData.ITEMS.Find( (ITEM_DATA data) =>
		{
            return data.ITEM_CODE == _itemCode;
        });

		if (_data == null)	return false;

		// E.g. QTY 2 with _qty 3 returns false.
		return (_data.QTY >= _qty) ? true : false;
	}

	//! 랜덤상자 보유 확인
	public bool HasRndbox(int _code)
	{
		return m_GameData.RND_BOX_LIST.Contains(_code);
	}

	//! 아이템 개수 확인
	public int GetItemCount(int _itemCode)
	{
		if (_itemCode == 0)		return 0;

		var _data = m_GameData.ITEMS.Find( (ITEM_DATA data) =>
		{
            return data.ITEM_CODE == _itemCode;
        });

		if (_data == null)		return 0;

		return _data.QTY;
	}

	//! 아이템 추가
	public void AddItem(int _itemCode, int _qty)
	{
		// A zero code or quantity is ignored; a negative quantity subtracts.
		if (_itemCode == 0 || _qty == 0)	return;

		var _data = m_GameData.ITEMS.Find( (ITEM_DATA data) =>
		{
            return data.ITEM_CODE == _itemCode;
        });

		//! 해당 플레이어 기록이 없을 때
		if (_data == null)
		{
			_data = new ITEM_DATA();
			_data.ITEM_CODE = _itemCode;
			_data.QTY = _qty;
			m_GameData.ITEMS.Add(_data);
		}
		//! 해당 기록 보유일 때
		else
		{
			// E.g. QTY 5 plus -8 gives -3, which the clamp below raises to 0. A new entry with a
			// negative quantity is also stored with QTY 0, so zero-quantity records can exist.
			_data.QTY += _qty;
		}

		// 수량차감으로 0개 이하면 0으로 설정
		_data.QTY = Mathf.Max(0, _data.QTY);
	}

	//! 상점 구매 데이터
	public void AddPurchase(int _code)
	{
		List<PURCHASE_DATA> _listOfPurchase = null;

		//! Dictionary가 비어있는 경우
		if (m_GameData.PURCHASE.TryGetValue(_code, out _listOfPurchase) == false)
		{
			_listOfPurchase = new List<PURCHASE_DATA>();
			m_GameData.PURCHASE.Add(_code, _listOfPurchase);
		}

		// Only the number of records matters to IsValidPurchase, so an empty PURCHASE_DATA is
		// stored.
		_listOfPurchase.Add(new PURCHASE_DATA());
	}

	//! 루비 검사
	public bool HasRuby(int _ruby, bool _showPopup = false)
	{
		// With enough ruby it returns true without showing anything.
		if (Ruby >= _ruby)	return true;

		UIPopup _ui = null;
		// The popup appears only when asked for and when a UIPopup can be obtained; the result is
		// false either way. Confirming runs ResultGoRubyShopPopup.
		if (_showPopup && GameManager.Instance.TryGetObject<UIPopup>(out _ui))
		{
			_ui.UpdateUI(600041);
			_ui.UpdateConfirmBtn(true, ResultGoRubyShopPopup, 600001);
			_ui.UpdateCancelBtn(true, null, 600002);
			_ui.Show();
		}

		return false;
	}

	//! 광고제거 여부
	public bool IsRemoveAd()
	{
		return HasItem(6000);
	}

	//! 루비샵팝업 호출
	void ResultGoRubyShopPopup()
	{
		GameManager.Instance.Notify<UIAsset>(UIAsset.kNOTIFY.ApplyDepthForShop);
		GameManager.Instance.Notify<UIShop>(UIShop.kNOTIFY.ShowRubyTab);
	}

	//! 복원 상품 아이디
	public void RestoreProduct(string _restoreProductID)
	{
		// Shop.json is parsed again on every call and is not cached.
		var json = SingletonGameObject<ResourceManager>.Instance.LoadBundleResource<TextAsset>(kBUNDLE_NAME.Scripts, "Scripts/Shop.json");
		var json_array = SimpleJSON.JSON.Parse(json.text).AsArray;
		for (int i = 0, iLen = json_array.Count; i < iLen; ++i)
		{
			string jsonString = json_array[i].ToString();

			SHOP_DATA data = JsonUtility.FromJson<SHOP_DATA>(jsonString);

			string _productKey = string.Empty;
			// Products are matched only by ANDROID_ID.
			_productKey = data.ANDROID_ID;
			
			//! restoreProductID값과 일치하지 않는 상품이면 continue
			if (string.Equals(_productKey, _restoreProductID) == false)
				continue;

			//! 광고 제거 권한을 구매했으나 가지고 있지 않을경우
			if (data.REMOVE_ADS == (int)kBoolean.Y && HasItem(6000) == false)
			{
				// The remove-ads restore is requested only when the product grants it and item
				// 6000 is not held.
				NetworkManager.Instance.ReqRestorePurchaseForRemoveAds();
			}

			COSTUME_DATA costumeData;
			// Each of the five item slots is checked the same way: a code found in the costume
			// table that is not yet held triggers a clothes restore request, and other codes are
			// skipped.
			if (TryGetClothesData(data.ITEM_CODE1, out costumeData) && !HasItem(costumeData.CODE, 1))
			{
				NetworkManager.Instance.ReqRestorePurchaseForClothes(costumeData);
			}

			if (TryGetClothesData(data.ITEM_CODE2, out costumeData) && !HasItem(costumeData.CODE, 1))
			{
				NetworkManager.Instance.ReqRestorePurchaseForClothes(costumeData);
			}

			if (TryGetClothesData(data.ITEM_CODE3, out costumeData) && !HasItem(costumeData.CODE, 1))
			{
				NetworkManager.Instance.ReqRestorePurchaseForClothes(costumeData);
			}

			if (TryGetClothesData(data.ITEM_CODE4, out costumeData) && !HasItem(costumeData.CODE, 1))
			{
				NetworkManager.Instance.ReqRestorePurchaseForClothes(costumeData);
			}

			if (TryGetClothesData(data.ITEM_CODE5, out costumeData) && !HasItem(costumeData.CODE, 1))
			{
				NetworkManager.Instance.ReqRestorePurchaseForClothes(costumeData);
			}

			// Only the first product with a matching ID is handled.
			break;
		}

		return;
	}

	//=====================================================================================
	//! 트루엔딩 체크
	public bool CheckTrueEnding()
	{
		// Counts characters in kCHAR_CODE whose ending index is in ENDING_LIST; e.g. with
		// kTRUE_ENDING_CONDITION 3, endings for three characters return true.
		int _count = 0;

		var _array = Enum.GetValues(typeof(kCHAR_CODE));
		for (int i = 0, _iLen = _array.Length; i < _iLen; ++i)
        {
            int _charCode = (int)_array.GetValue(i);
            int _index = ScriptManager.Instance.GetEndingIndex(_charCode, ScriptManager.kEPISODE_TYPE.Ending);

			bool _complete = HasAnEnding(_index);
			if (_complete == false)		continue;

			++_count;
        }

		//! 캐릭터별 엔딩 달성 수 체크
		return (_count >= Constants.kTRUE_ENDING_CONDITION) ? true : false;
	}

	//=====================================================================================
	public int GetIValue(int _index)
	{
		// Returns 0 for a missing index, which cannot be told apart from a stored 0.
		var _data = m_ListOfIValueData.Find( ( (IVALUE_DATA data) => 
		{
            return data.INDEX == _index;
        }));

		if (_data == null)	return 0;

		return _data.VALUE;
	}

	//! 쿼스트 데이터
	public float GetFValue(int _index)
	{
		// An integer widened to float, so the values never have a fractional part.
		return GetIValue(_index);
	}

	//! 쿼스트 남은 쿨타임 반환 초단위임
	public bool TryGetQuestRemainTime(out float _remainTime)
	{
		var _hallwayClientData = m_GameData.HALLWAY_DATA;

		// 최초 쿼스트를 시작하지 않음
		if (_hallwayClientData.STDT == 0)
		{
			// An STDT of 0 means no quest has started, so there is no cooldown to report.
			_remainTime = 0f;
			return false;
		}

		float _defaultCoolTimeSec = GetFValue(Constants.kIVALUE_QUEST_LEAD_SEC); // 기본 시간
		float _quantityOfRubyQuestCooltimeReduction = _hallwayClientData.REDUCTION_QTY; // 루비로 감소된 횟수
		float _timeOfRubyQuestCooltimeReduction = _quantityOfRubyQuestCooltimeReduction * GetFValue(Constants.kIVALUE_QUEST_REDUCTION_SEC_FOR_RUBY); // 루비로 줄여진 시간
		float _timeOfAdQuestCooltimeReduction = _hallwayClientData.AD_QTY * GetFValue(Constants.kIVALUE_QUEST_REDUCTION_SEC_FOR_AD); // 광고보고 줄여진 시간

		// 서버 시간 기준으로 체크한다.
		float _elapsedPlayTime = (float)UtilManager.Instance.GetDifferentSec(NetworkManager.Instance.GetCurrentUTCTime(), _hallwayClientData.STDT);
		// Remaining time is lead time minus elapsed time minus the reductions. E.g. lead 3600,
		// elapsed 1000, 2 ruby uses at 600 and 1 ad at 300 give 3600-1000-1200-300 = 1100. The
		// result is not clamped and goes negative once the cooldown has passed.
		_remainTime = _defaultCoolTimeSec - _elapsedPlayTime - _timeOfRubyQuestCooltimeReduction - _timeOfAdQuestCooltimeReduction;

		return true;
	}

	//! 쿼스트 랜덤 값 반환
	public int GetRndQuestIndex(int _ignoreIndex = -1)
	{
		// Keeps the first row of each QUEST_INDEX group, giving one entry per distinct quest.
		List<QUEST_REWARD_DATA> _list = QuestRewardData.GroupBy(foundData =>
		{
			return foundData.QUEST_INDEX;
		}).Select(group =>
		{
			return group.FirstOrDefault();
		}).ToList();

		_list.RemoveAll((QUEST_REWARD_DATA foundData) => {
			return foundData.QUEST_INDEX == _ignoreIndex;
		});

		// The integer Range excludes its upper bound, so it yields 0 to Count-1; if every quest
		// was removed, Count is 0 and indexing _list[0] throws.
		int _randValue = UnityEngine.Random.Range(0, _list.Count);

		return _list[_randValue].QUEST_INDEX;
	}

	//! 쿼스트 보상 리스트
	public QUEST_REWARD_DATA GetQuestReward(int _index)
	{
		// Weighted draw: a roll from 1 to 1000 is reduced by each row's RATE in list order, and
		// the row that takes it to 0 or below wins. E.g. rates 600, 300, 100 with roll 750 give
		// 150, then -150, so the second row. If the rates sum to less than 1000, high rolls return
		// null.
		int _rand = UnityEngine.Random.Range(1, 1001);

		List<QUEST_REWARD_DATA> _list = m_ListOfQuestReward.FindAll( (QUEST_REWARD_DATA foundData) =>
		{
            return foundData.QUEST_INDEX == _index;
        });

		int _loopCount = _list.Count;
		for(int i = 0; i < _loopCount; ++i)
		{
			var _data = _list[i];

			_rand -= _data.RATE;
			if (_rand > 0)	continue;

			return _data;
		}

		return null;
	}

	//! 획득할 상품 데이터
	public OBJECT_DATA GetObtainObjectData(int _code)
	{
		var _data = m_ListOfObjectData.Find( (OBJECT_DATA foundData) =>
		{
            return foundData.CODE == _code;
        });

		// With DUP 0 the object is always returned; otherwise it is returned only while its code
		// is absent from RND_BOX_LIST.
		if (_data != null)
		{
			//! DUP가 0일때는 그냥 패스
			if (_data.DUP == 0)		return _data;
			
			// DUP가 1일때는 보유하지 않은 랜덤상자만 반환
			if (!HasRndbox(_code))	return _data;
		}

		return null;
	}

	//! 랜덤 오브젝트 보상
	public OBJECT_RAND_DATA GetObjectRandData(int _code)
	{
		// Same weighted draw as GetQuestReward, over the rows whose REWARD_CODE matches.
		int _rand = UnityEngine.Random.Range(1, 1001);
		
		List<OBJECT_RAND_DATA> _list = m_ListOfObjectRandData.FindAll( (OBJECT_RAND_DATA foundData) =>
		{
            return foundData.REWARD_CODE == _code;
        });

		int _loopCount = _list.Count;
		for(int i = 0; i < _loopCount; ++i)
		{
			var _data = _list[i];
			
			_rand -= _data.RATE;
			if (_rand > 0)	continue;

			return _data;
		}

		return null;
	}

	//! 사용한 쿠폰인지 체크
	public bool HasUsedCoupon(string _code, COUPON_DATA _data = null)
	{
		//! 이미 해당 유저가 입력 이력이 존재할 경우 리턴
		var _findData = m_GameData.USED_COUPON_DATA.Find((USED_COUPON_DATA foundData) => {
			return string.Equals(foundData.CODE, _code);
		});

		// A coupon whose exact code is already recorded counts as used.
		if (_findData != null)		return true;

		// Without coupon data, or with TYPE None, only the exact code is checked.
		if (_data == null || _data.TYPE == (int)COUPON_DATA.kTYPE.None)		return false;

		//! 이미 해당 유저가 입력 이력이 존재할 경우 리턴
		_findData = m_GameData.USED_COUPON_DATA.Find((USED_COUPON_DATA foundData) => {
			// Otherwise any used coupon with the same non-None TYPE also blocks it, allowing one
			// coupon per type.
			return foundData.TYPE != (int)COUPON_DATA.kTYPE.None && foundData.TYPE == _data.TYPE;
		});

		if (_findData != null)		return true;

		return false;
	}

	//! 쿠폰 정보 일시 저장
	public void AddCouponData(string _couponCode, COUPON_DATA _data)
	{
		// Dictionary.Add throws if the same code is added twice before ClearCouponData.
		m_DicOfTempCouponData.Add(_couponCode, _data);
	}

	//! 쿠폰 정보 반환
	public COUPON_DATA GetCouponData(string _couponCode)
	{
		if (!m_DicOfTempCouponData.ContainsKey(_couponCode))	return null;

		return m_DicOfTempCouponData[_couponCode];
	}

	//! 쿠폰 정보 초기화
	public void ClearCouponData()
	{
		m_DicOfTempCouponData.Clear();
	}

	//! 쿠폰 파싱
	public COUPON_DATA ParseToCoupon(string _couponJson)
	{
		var _jsonData = SimpleJSON.JSON.Parse(_couponJson);
		// REWARD is detached so JsonUtility gets only flat fields; the detached node is a
		// code-to-quantity map that ParseToItem turns into ITEM_DATA entries.
		var _rewardNode = _jsonData.Remove("REWARD");

		COUPON_DATA _data = JsonUtility.FromJson<COUPON_DATA>(_jsonData.ToString());
		_data.REWARD = new List<ITEM_DATA>();

		ParseToItem(_data.REWARD, _rewardNode);

		return _data;
	}
}
