/*
 * Shares images to Twitter and drives three NGUI-style UI pieces used during play. Each
 * TwitterManager method first authenticates through H5Twitter; the sharing methods then write a
 * PNG named after the current UTC epoch into the persistent data path, look up a message and
 * comma-separated tags in TextManager, post them, delete the file in the post callback, and report
 * the outcome through the caller's Action<bool>, showing a failure toast on any failure.
 * UIBackground swaps background textures and turns the back button into a give-up confirmation
 * popup while an episode runs. UIAsset shows the ruby, hint and ticket counts and pops a pooled
 * UIAssetDirection showing the difference whenever a count changes after the first Show.
 */
using Bratara;
using System;
using System.IO;
using System.Text;
using UnityEngine;

public class TwitterManager : Bratara.SingletonObject<TwitterManager> {

	/// <summary>
	/// Format template for the temporary upload file; {0} is filled with
	/// ExtensionManager.ParseToEpoch(DateTime.UtcNow), so each share call writes its own file.
	/// </summary>
	readonly string kTMP_FILE_PATH = Application.persistentDataPath + "/{0}.png";

    public TwitterManager() {
    }

    /// <summary>
    /// Shares an episode screenshot whose message text depends on episode type and character. Every
    /// path ends in exactly one _callback call: false on failed authentication, on the JG ending
    /// case, or on a failed post; true only after a successful post.
    /// </summary>
    public void Tweet(int _charIndex, ScriptManager.kEPISODE_TYPE _epType, Texture2D _texture, Action<bool> _callback) {
        Bratara.SingletonObject<Bratara.H5Twitter>.Instance.Authenticate(delegate (bool _success) {
            if (_success) {
                // 조진국의 엔딩인 경우 미리 보여주지 않고 티배깅 처리
                if (_charIndex == Constants.kCHAR_INDEX_JG && _epType == ScriptManager.kEPISODE_TYPE.Ending) {
                    // Unity's int Random.Range excludes the maximum, so this picks one of 600236,
                    // 600237 or 600238.
                    int index = UnityEngine.Random.Range(600236, 600239);
                    Bratara.SingletonGameObject<Bratara.PoolManager>.Instance.Pop<Bratara.UIToast>().Show(index);
                    _callback(false);
                    return;
                }

                // The texture is encoded and written before the text lookup, so the file exists
                // only between here and the post callback that deletes it.
                string newFilePath = string.Format(kTMP_FILE_PATH, Bratara.ExtensionManager.ParseToEpoch(DateTime.UtcNow));
                File.WriteAllBytes(newFilePath, _texture.EncodeToPNG());

                // Stays 0 for any type/character pair not listed below, for example Ending with
                // character 3 or an episode type other than Patrol, Precaution or Ending; GetText
                // is then called with 0.
                int strIndex = 0;
                switch (_epType) {
                    // 순찰
                    case ScriptManager.kEPISODE_TYPE.Patrol:
                        switch (_charIndex) {
                            case 1: // 은조
                                strIndex = 600229;
                                break;
                            case 2: // 현수
                                strIndex = 600232;
                                break;
                            case 3: // 재호
                                strIndex = 600235;
                                break;
                            case 4: // 나경
                                strIndex = 600240;
                                break;
                            case 5: // 선우
                                    strIndex = 600243;
                                break;
                        }
                        break;
                    
                        // 경계
                    case ScriptManager.kEPISODE_TYPE.Precaution:
                        switch (_charIndex) {
                            case 1: // 은조
                                strIndex = 600092;
                                break;
                            case 2: // 현수
                                strIndex = 600231;
                                break;
                            case 3: // 재호
                                strIndex = 600234;
                                break;
                            case 4: // 나경
                                strIndex = 600239;
                                break;
                            case 5: // 선우
                                strIndex = 600242;
                                break;
                        }
                        break;

                        // 엔딩
                    case ScriptManager.kEPISODE_TYPE.Ending:
                        switch (_charIndex) {
                            case 1: // 은조
                                strIndex = 600230;
                                break;
                            case 2: // 현수
                                strIndex = 600233;
                                break;
                            case 4: // 나경
                                strIndex = 600241;
                                break;
                            case 5: // 선우
                                    strIndex = 600244;
                                break;
                        }
                        break;
                }

                string txt = Bratara.SingletonGameObject<TextManager>.Instance.GetText(strIndex);
                // Text 600093 holds the hashtags as one comma-separated string, so text "a,b"
                // yields the array {"a","b"}; the same tag text is used by all three share
                // methods.
                string[] tags = Bratara.SingletonGameObject<TextManager>.Instance.GetText(600093).Split(',');
                
                Bratara.SingletonObject<Bratara.H5Twitter>.Instance.Tweet(newFilePath, txt, tags, delegate (bool _tweetSuccess) {
                    // The temporary PNG is removed before the result is checked, so it is deleted
                    // whether or not the post succeeded.
                    if (File.Exists(newFilePath)) {
                        File.Delete(newFilePath);
                    }

                    if (!_tweetSuccess) {
                        ShowFailurToast();
                        _callback(false);
                        return;
                    }

                    _callback(_tweetSuccess);
                });
            } else {
                ShowFailurToast();
                _callback(false);
            }
        });
    } // end of Tweet

    /// <summary>
    /// Same authenticate, write, post and delete sequence as the episode overload, but with the
    /// fixed message text 800038 and no character or episode checks.
    /// </summary>
    public void Tweet(Texture2D _texture, Action<bool> _callback) {
		Bratara.SingletonObject<Bratara.H5Twitter>.Instance.Authenticate(delegate (bool _success) {
			if(_success) {
				string newFilePath = string.Format(kTMP_FILE_PATH, Bratara.ExtensionManager.ParseToEpoch(DateTime.UtcNow));
				File.WriteAllBytes(newFilePath, _texture.EncodeToPNG());

				string txt = Bratara.SingletonGameObject<TextManager>.Instance.GetText(800038);
				string[] tags = Bratara.SingletonGameObject<TextManager>.Instance.GetText(600093).Split(',');

				Bratara.SingletonObject<Bratara.H5Twitter>.Instance.Tweet(newFilePath, txt, tags, delegate (bool _tweetSuccess) {
					if(File.Exists(newFilePath)) {
						File.Delete(newFilePath);
					}

					if(!_tweetSuccess) {
						ShowFailurToast();
						_callback(false);
						return;
					}

					_callback(_tweetSuccess);
				});
			} else {
				ShowFailurToast();
				_callback(false);
			}
		});
	} // end of Tweet

	/// <summary>
	/// Shares a clothes illustration loaded from the Textures bundle instead of a caller-supplied
	/// texture, and records the share on the server and in the local game data.
	/// </summary>
	public void TweetForClothes(int _clothesCode, Action<bool> _callback) {
		Bratara.SingletonObject<Bratara.H5Twitter>.Instance.Authenticate(delegate (bool _success) {
			if(_success) {
                // Builds the bundle path as kBUNDLE_TEXTURE_ILLUSTRATION + "Clothes_" + code, so
                // code 1001 becomes that prefix followed by "Clothes_1001", with ".png" appended
                // at load.
                StringBuilder sb = new StringBuilder();
                sb.Append(Constants.kBUNDLE_TEXTURE_ILLUSTRATION);
                sb.Append("Clothes_");
                sb.Append(_clothesCode);

                Texture2D tex = Bratara.SingletonGameObject<Bratara.ResourceManager>.Instance.LoadBundleResource<Texture2D>(kBUNDLE_NAME.Textures, sb.ToString() + ".png");
				string newFilePath = string.Format(kTMP_FILE_PATH, Bratara.ExtensionManager.ParseToEpoch(DateTime.UtcNow));
				File.WriteAllBytes(newFilePath, tex.EncodeToPNG());

				int strIndex = 0;
				// Only codes 1000, 1001 and 1002 have a message; any other code leaves strIndex at
				// 0.
				switch(_clothesCode) {
					case 1000: // 이벤트 복장 1
						strIndex = 600267;
						break;
					case 1001: // 이벤트 복장 2
						strIndex = 600268;
						break;
					case 1002: // 이벤트 복장 3
						strIndex = 600269;
						break;
				}

				// The progress overlay covers only the post itself; it is hidden in the post
				// callback before the result is checked, so both outcomes remove it.
				Bratara.SingletonGameObject<Bratara.GameManager>.Instance.Show<UINetworkProgress>();
				string txt = Bratara.SingletonGameObject<TextManager>.Instance.GetText(strIndex);
				string[] tags = Bratara.SingletonGameObject<TextManager>.Instance.GetText(600093).Split(',');

				Bratara.SingletonObject<Bratara.H5Twitter>.Instance.Tweet(newFilePath, txt, tags, delegate (bool _tweetSuccess) {
					if(File.Exists(newFilePath)) {
						File.Delete(newFilePath);
					}

					Bratara.SingletonGameObject<Bratara.GameManager>.Instance.Hide<UINetworkProgress>();

					if(!_tweetSuccess) {
						ShowFailurToast();
						_callback(false);
						return;
					}

					// When the code is already recorded in the game data as shared, the method
					// returns here and makes no server request.
					if(Bratara.SingletonObject<DataManager>.Instance.HasSharedClothes(_clothesCode)) {
						return;
					}

					// The local SHARED_CLOTHES entry is added and true reported only after the
					// server request's callback runs; Dictionary.Add throws if the key is already
					// present, which the HasSharedClothes check above is there to prevent.
					Bratara.SingletonObject<NetworkManager>.Instance.ReqSharedClothes(_clothesCode, delegate () {
						// 공유한 clothesCode를 리스트에 추가한다.
						Bratara.SingletonObject<DataManager>.Instance.GetGameData().SHARED_CLOTHES.Add(_clothesCode, 0);
						_callback(true);
					});
				});
			} else {
				ShowFailurToast();
				_callback(false);
			}
		});
	} // end of TweetForClothes

	/// <summary>
	/// Reports whether the authenticated session's ID appears among the follower IDs returned by
	/// H5Twitter. An authentication failure or a non-empty error string both show the failure toast
	/// and report false.
	/// </summary>
	public void ReqCheckFollow(Action<bool> _callback) {
		Bratara.SingletonObject<Bratara.H5Twitter>.Instance.Authenticate(delegate (bool _success) {
			if(!_success) {
				ShowFailurToast();
				_callback(false);
				return;
			}

			Bratara.SingletonObject<Bratara.H5Twitter>.Instance.FollowerIds(delegate (string _error, string _result) {
				if(!string.IsNullOrEmpty(_error)) {
					ShowFailurToast();
					_callback(false);
					return;
				}

				string sessionID = Bratara.SingletonObject<Bratara.H5Twitter>.Instance.GetSessionID();
				// The result string is parsed with Unity's JsonUtility into FOLLOW_DATA, whose ids
				// list is searched for an exact string match with the session ID.
				var followData = JsonUtility.FromJson<Bratara.FOLLOW_DATA>(_result);
				var find = followData.ids.Find((string id) => {
					return id.Equals(sessionID);
				});

				// List.Find returns null when no element matches, so a null result means the
				// session ID was not in the list.
				bool check = find != null ? true : false;
				_callback(check);
			});
		});
	} // end of ReqCheckFollow

	/// <summary>
	/// Shared by every failure path in this class; all of them show toast text 600089.
	/// </summary>
	void ShowFailurToast() {
		Bratara.SingletonGameObject<Bratara.PoolManager>.Instance.Pop<Bratara.UIToast>().Show(600089);
	} // end of ShowFailurToast
	
} // end of class TwitterManager

/// <summary>
/// Full-screen background layer that also turns the back button into a give-up prompt while an
/// episode is playing.
/// </summary>
public sealed class UIBackground : H5Layer {
	public enum kNOTIFY {
		EnableGiveUp,  // 포기 가능하도록 전환
		DisableGiveUp, // 포기 불가능하도록 전환
		GiveUp		   // 포기하겠느냐고 물음
	}

    [SerializeField]
    UITexture m_Texture;

    public override void DisposeObject() {
    }

    // 재정의 UIManager 상의 Layer 초기화 정보를 설정할 때
    public override void Initialization() {
        base.Initialization();
        EscapeEvent = false; // 뒤로 가기 버튼
        Hide();
    } // end of Initialization

    public override void OnEscapeEvent() {
        // With no current episode type there is nothing to give up, so the back button is ignored.
        if (SingletonGameObject<ScriptManager>.Instance.GetCurrentType() == ScriptManager.kEPISODE_TYPE.None)
            return;
        Notify(kNOTIFY.GiveUp);
    } // end of OnEscapeEvent

    public override void Notify(Enum _value) {
        // EnableGiveUp and DisableGiveUp only flip EscapeEvent; GiveUp builds and shows the
        // confirmation popup.
        switch (ExtensionManager.Parse<kNOTIFY>(_value)) {
            case kNOTIFY.EnableGiveUp: {
                EscapeEvent = true; // 포기 가능하도록 전환
                break;
            }
            case kNOTIFY.DisableGiveUp: {
                EscapeEvent = false; // 포기 불가능하도록 전환
                break;
            }
            case kNOTIFY.GiveUp: {
                UIPopup popup = SingletonGameObject<GameManager>.Instance.GetObject<UIPopup>();

                popup.UpdateUI(600037); // 에피소드를 그만둘 때
                
                // Confirming on the very first run, when the next episode is the prologue and no
                // episode has been finished, restarts the game through the Initialization object
                // found by tag; otherwise ScriptManager receives GiveUp.
                popup.UpdateConfirmBtn(true, delegate() {
					// 처음 시작할 때
					if (SingletonObject<DataManager>.Instance.GetNextEpisodeIndex() == Constants.kPROL_INDEX &&
						SingletonObject<DataManager>.Instance.GetFinishedEpisodeCount() == 0) {
						Initialization initialization = SingletonObject<UtilManager>.Instance.FindObject<Initialization>(kTAG.Initialization.ToString());
						initialization.RestartGame();
					} else {
						SingletonGameObject<ScriptManager>.Instance.Notify(ScriptManager.kNOTIFY.GiveUp);
					}
				

                }, 600001);

                // Cancel passes a null action, so cancelling only closes the popup.
                popup.UpdateCancelBtn(true, null, 600002);
                popup.Show();
                break;
            }
        }
    } // end of Notify

    /// <summary>
    /// Loads "Textures/BG/&lt;name&gt;.png" from the Textures bundle; if the load returns null the
    /// current background is left as it is.
    /// </summary>
    public void UpdateUI(string _bgName) {
        Texture tex = SingletonGameObject<ResourceManager>.Instance.LoadBundleResource<Texture>(kBUNDLE_NAME.Textures, "Textures/BG/" + _bgName + ".png");

        if (tex != null) {
            m_Texture.mainTexture = null;
            m_Texture.mainTexture = tex;
        }
    } // end of UpdateUI

} // end of class UIBackground

/// <summary>
/// Currency header layer showing ruby, hint and ticket counts, plus a back button and shortcuts to
/// the shop and config.
/// </summary>
public sealed class UIAsset : H5Layer {
	public enum kNOTIFY {
		ShowLobby,
		ShowEpisode,
		UpdateRuby,
		UpdateHint,
		UpdateTicket,
		RestoreDepth,
        ApplyDepthForShop,  // UIShop will have depth with text on the left top
    }

    [SerializeField] UIPanel m_PanelOfAsset;
    [SerializeField] UILabel m_LabelRuby;
    [SerializeField] UILabel m_LabelTicket;
    [SerializeField] UILabel m_LabelHint;
    [SerializeField] GameObject m_RootOfBack;

    /// <summary>
    /// False until the first Show has filled the labels; CheckValueChange uses it so that the first
    /// fill does not play change effects.
    /// </summary>
    private bool m_bInit;

    public override void DisposeObject() {
    }

	// 재정의 UIManager 상의 Layer 초기화 정보를 설정할 때
	public override void Initialization() {
		base.Initialization();
		TopCheckable = false;
        Hide();
    } // end of Initialization

    /// <summary>
    /// The three updates run before m_bInit is set, so the first Show only writes the labels; later
    /// Shows and update notifications compare against the label text and show the difference.
    /// </summary>
    public override void Show() {
        // 재화 갱신 확인
        Notify(kNOTIFY.UpdateRuby);
        Notify(kNOTIFY.UpdateHint);
        Notify(kNOTIFY.UpdateTicket);

        m_bInit = true;

        base.Show();
    }

    public override void Notify(Enum _value) {
        switch (ExtensionManager.Parse<kNOTIFY>(_value)) {
            case kNOTIFY.ShowLobby: {
                m_RootOfBack.SetActive(false);
                break;
            }
            case kNOTIFY.ShowEpisode: {
                m_RootOfBack.SetActive(true);
                break;
            }
            case kNOTIFY.UpdateRuby: {
                // CheckValueChange must run before the label is overwritten, because it reads the
                // old count from the label text.
                CheckValueChange(5001, m_LabelRuby, SingletonObject<DataManager>.Instance.Ruby);
                m_LabelRuby.text = SingletonObject<DataManager>.Instance.Ruby.ToString();
                break;
            }
            case kNOTIFY.UpdateTicket: {
                CheckValueChange(4000, m_LabelTicket, SingletonObject<DataManager>.Instance.Ticket);
                m_LabelTicket.text = SingletonObject<DataManager>.Instance.Ticket.ToString();
                break;
            }
            case kNOTIFY.UpdateHint: {
                CheckValueChange(3000, m_LabelHint, SingletonObject<DataManager>.Instance.Hint);
                m_LabelHint.text = SingletonObject<DataManager>.Instance.Hint.ToString();
                break;
            }
            case kNOTIFY.RestoreDepth: {
				// Places the asset panel one depth above this layer's own depth, undoing
				// ApplyDepthForShop.
				m_PanelOfAsset.depth = Depth + 1;
                break;
            }
            case kNOTIFY.ApplyDepthForShop: {
                UpdateDepthForShop();
                break;
            }
        }
    } // end of Notify

    /// <summary>
    /// Gives the asset panel the same depth as UIShop, if a UIShop object exists, so the counts
    /// stay visible while the shop is open; otherwise the depth is left unchanged.
    /// </summary>
    private void UpdateDepthForShop() {
        UIShop uiShop;
        if (SingletonGameObject<GameManager>.Instance.TryGetObject(out uiShop)) {
            m_PanelOfAsset.depth = uiShop.Depth;
        }
    } // end of UpdateDepthForShop

    // 설정 버튼을 눌렀을 때
    public void OnBtnConfig() {
        SingletonGameObject<SoundManager>.Instance.PlayEffect(kSOUND_EFFECT.Touch_01, false);
        SingletonGameObject<GameManager>.Instance.Push<UIConfig>(Constants.kPREFAB_UI_CONFIG);
    } // end of OnBtnConfig

    // 루비 구매 버튼을 눌렀을 때
    public void OnBtnBuyRuby() {
		SingletonGameObject<SoundManager>.Instance.PlayEffect(kSOUND_EFFECT.Touch_01, false);
		OnBtnShop(UIShop.kNOTIFY.ShowRubyTab);
	} // end of OnBtnBuyRuby

	// 힌트 구매 버튼을 눌렀을 때
	public void OnBtnBuyHint() {
		SingletonGameObject<SoundManager>.Instance.PlayEffect(kSOUND_EFFECT.Touch_01, false);
        OnBtnShop(UIShop.kNOTIFY.ShowItemTab);
    } // end of OnBtnBuyHint

    // 열쇠 구매 버튼을 눌렀을 때
    public void OnBtnBuyTicket() {
		SingletonGameObject<SoundManager>.Instance.PlayEffect(kSOUND_EFFECT.Touch_01, false);
		OnBtnShop(UIShop.kNOTIFY.ShowItemTab);
	} // end of OnBtnBuyTicket

	// 뒤로 가기 버튼을 눌렀을 때
	public void OnBtnBack() {
		// Three outcomes: story playing with the lobby open hides the lobby and shows
		// UICriticalSituation; story playing elsewhere asks UIBackground for the give-up popup; no
		// story tells the lobby to change the spin-off character.
		SingletonGameObject<SoundManager>.Instance.PlayEffect(kSOUND_EFFECT.Touch_01, false);

        // 진행 중인 스토리가 있을 경우
		if (SingletonGameObject<ScriptManager>.Instance.IsPlay()) {
            if (SingletonGameObject<GameManager>.Instance.IsActive<UILobby>()) {
                // NOTE: 로비에서는 스토리 중단이 아니라 그냥 진행한 것 
                SingletonGameObject<GameManager>.Instance.Hide<UILobby>();
                SingletonGameObject<GameManager>.Instance.Show<UICriticalSituation>();
            } else { 
                // 진행 중인 스토리를 그만두고 로비로 갈 지 물어봄
                SingletonGameObject<GameManager>.Instance.Notify<UIBackground>(UIBackground.kNOTIFY.GiveUp);
            }
		} else { // 진행 중인 스토리가 없을 경우
			SingletonGameObject<GameManager>.Instance.Notify<UILobby>(UILobby.kNOTIFY.ChangeSpinOffChar);
        }
	} // end of OnBtnBack

    // 힌트 구매 등 UIShop을 호출했을 때
    private void OnBtnShop(UIShop.kNOTIFY _noti) {
        // The depth is adjusted before the shop is notified, so the header is already layered to
        // match the shop when it opens.
        UpdateDepthForShop();
		SingletonGameObject<GameManager>.Instance.Notify<UIShop>(_noti);
	} // end of OnBtnShop

	/// <summary>
	/// Shows a pooled effect with the signed difference between the label's current number and the
	/// new count. Example: label "10" and new count 15 gives +5, new count 7 gives -3, and an equal
	/// count shows nothing. The label text must parse as an int, since int.Parse throws otherwise.
	/// </summary>
	private void CheckValueChange(int _itemCode, UILabel _before, int _afterQty) {
        if (!m_bInit) {
            return;
        }

        int qty = int.Parse(_before.text);

        if (qty == _afterQty) {
            return;
        }

        // The effect is popped as a child of the label's transform, so it appears at that label.
        UIAssetDirection asset = SingletonGameObject<PoolManager>.Instance.Pop<UIAssetDirection>(_before.cachedTransform);
        asset.UpdateUI(_itemCode, _afterQty - qty);
    } // end of CheckValueChange

} // end of class UIAsset 

/// <summary>
/// Pooled popup showing an item icon and a quantity change; it is created by
/// UIAsset.CheckValueChange.
/// </summary>
public sealed class UIAssetDirection : H5Object {

	[SerializeField] private UISprite m_SpriteIcon;

    [SerializeField] private UILabel m_LabelQTY;

    public override void DisposeObject() {
		// Disposing returns this object to the PoolManager pool instead of destroying it.
		SingletonGameObject<PoolManager>.Instance.Push<UIAssetDirection>(CacheGameObject);
	} // end of DisposeObject

    /// <summary>
    /// The icon sprite name is "ITEM_" plus the item code, for example 3000 becomes "ITEM_3000",
    /// and MakePixelPerfect sizes it to the sprite; the quantity is shown as passed, so a drop
    /// shows with its minus sign.
    /// </summary>
    public void UpdateUI(int _itemCode, int _qty) {
        m_SpriteIcon.spriteName = "ITEM_" + _itemCode.ToString();
        m_SpriteIcon.MakePixelPerfect();

        m_LabelQTY.text = _qty.ToString();

        Show();
    } // end of UpdateUI

} // end of class UIAssetDirection 
