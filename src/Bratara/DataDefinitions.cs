using System;
using System.Collections.Generic;

namespace Bratara {
/// <summary>
/// 쿠폰 설정
/// - STDT: 시작 일시
/// - EDDT: 종료 일시
/// - TYPE: 쿠폰 타입(COUPON.SHEET 참조)
/// </summary>
public class COUPON_DATA {
    /// <summary>
    /// STDT and EDDT are long timestamps. The shown code never checks them, so whatever consumes a
    /// coupon has to compare the current time against this range.
    /// </summary>
    public long STDT;
    public long EDDT;
    public int TYPE;
    /// <summary>
    /// UUID pairs with COUPON_USE_DATA.UUID, so a redeemed coupon can be matched back to its
    /// definition.
    /// </summary>
    public string UUID;
    /// <summary>
    /// The reward list can hold several items. A null list gives nothing to grant, so readers
    /// should treat null and empty the same way.
    /// </summary>
    public List<ITEM_DATA> REWARD;
    public enum kTYPE { None = 0 }
} // end of class COUPON_DATA
} // end of namespace Bratara


namespace Bratara {
/// <summary>
/// 사용한 쿠폰 설정
/// - DT: 사용 일시
/// - CODE: 쿠폰 코드
/// - TYPE: 쿠폰 타입(COUPON.SHEET 참조)
/// </summary>
public sealed class USED_COUPON_DATA {
    /// <summary>
    /// DT holds the redemption time in the same long form as COUPON_DATA.STDT and EDDT.
    /// </summary>
    public long DT;
    public string CODE;
    /// <summary>
    /// TYPE repeats the coupon type so per-type checks can run on redeemed coupons without looking
    /// up the original coupon.
    /// </summary>
    public int TYPE;
} // end of class USED_COUPON_DATA
} // end of namespace Bratara


namespace Bratara {
/// <summary>
/// 기억 데이터
/// - CHAR_CODE: 캐릭터 코드(CHARACTER.SHEET 참조)
/// - ENABLE_1: 해금 코드_1(INDEX.SHEET 참조)
/// - ENABLE_2: 해금 코드_2(INDEX.SHEET 참조)
/// </summary>
public sealed class MEMORY_DATA {
    public int CHAR_CODE;
    public int ENABLE_1;
    public int ENABLE_2;
} // end of class MEMORY_DATA
} // end of namespace Bratara


namespace Bratara {
/// <summary>
/// 대화 로그 데이터
/// - NAME_CODE: 이름 코드(NAME.SHEET 참조)
/// - TALK: 대화 내용
/// </summary>
public sealed class TALK_LOG_DATA {
    public int NAME_CODE;
    public string TALK;
} // end of class TALK_LOG_DATA
} // end of namespace Bratara


namespace Bratara {
/// <summary>
/// 연출 시퀀스 데이터
/// - INDEX: 인덱스(EPISODE.SHEET 참조)
/// - EPISODE_NO: 에피소드 번호(0, 1, 2, 3)
/// - MAIN: 메인 여부
/// - DIRECTION_FILE: 연출 파일명
/// - SCRIPT_FILE: 스크립트 파일명
/// - CHAR_CODE: 캐릭터 코드(CHARACTER.SHEET 참조)
/// - EP_TYPE: 에피소드 타입(스입장, 순찰, 경계, 엔딩)
/// - ENDING_VALUE: 엔딩일 때 엔딩 코드, 스입장인 경우 에피소드 번호
/// </summary>
public sealed class DIRECTION_SEQ_DATA {
    public int INDEX;
    public int EPISODE_NO;
    /// <summary>
    /// MAIN is an int flag rather than a bool, to match the sheet's numeric columns.
    /// </summary>
    public int MAIN;
    public string DIRECTION_FILE;
    public string SCRIPT_FILE;
    public int CHAR_CODE;
    public int EP_TYPE;
    /// <summary>
    /// This value is read according to EP_TYPE, so changing one without the other swaps its
    /// meaning.
    /// </summary>
    public int ENDING_VALUE;
} // end of class DIRECTION_SEQ_DATA
} // end of namespace Bratara


namespace Bratara {
/// <summary>
/// 스크립트 데이터
/// - INDEX: 인덱스(0부터 순차적으로 증가)
/// - SCRIPT: 스크립트
/// </summary>
public sealed class SCRIPT_DATA {
    /// <summary>
    /// Scripts are expected in INDEX order starting from 0, so a gap or a duplicate index breaks
    /// sequential lookup.
    /// </summary>
    public int INDEX;
    public string SCRIPT;
} // end of class SCRIPT_DATA
} // end of namespace Bratara


namespace Bratara {
/// <summary>
/// 캐릭터 데이터
/// - CHA_CODE: 캐릭터 코드(CHARACTER.SHEET 참조)
/// - CHA_BODY: 몸 정보
/// - CHA_FACE: 얼굴 이미지
/// - CHA_MARK: 감정 표시
/// </summary>
public class CHARACTER_DATA {
    public int CHA_CODE;
    public int CHA_BODY;
    public int CHA_FACE;
    public int CHA_MARK;
} // end of class CHARACTER_DATA
} // end of namespace Bratara


namespace Bratara {
/// <summary>
/// 에피소드 데이터
/// - INDEX: 인덱스(INDEX.SHEET 참조)
/// - SELECT_CRITICAL_TYPE: 게임오버 타입(0:게임오버 없음, 1:타이머, 2:스코어)
/// - SELECT_TYPE: 선택 타입(0:선택지 없음, 1:선택지 1개, 2:선택지 2개, 3:선택지 3개, 4:선택지 4개, 5:선택지 5개, 6:중요선택)
/// - SCRIPT_TYPE: 스크립트 타입(0:일반, 1:흰 배경 위 검은 글씨, 2:검은 배경 위 하얀 글씨)
/// - SCREEN_EFFECT: 스크린 이펙트(0:없음, 1:턱, 2:슉, 3:일렁, 4:진동)
/// - ANI_EFFECT: ani 이펙트
/// - STANDING_EFFECT: 캐릭터 입력 이펙트(0:은조, 1:현수, 2:재호, 3:JG, 4:나경, 5:액션캠, 6:선우)
/// - VIB: 진동 크기(0.0f: 진동 없음)
/// - BGM: 배경음악
/// - SOUND: 효과음(콤마로 구분, 최대 5개)
/// - BG: 배경
/// - NAME_CODE: 이름 코드(NAME.SHEET 참조)
/// - REWARD: 보상
/// </summary>
public sealed class EPISODE_DATA : CHARACTER_DATA {
    /// <summary>
    /// EPISODE_DATA inherits the character fields, so one row carries both the script step and the
    /// standing character shown with it.
    /// </summary>
    public int INDEX;
    public int SELECT_CRITICAL_TYPE;
    public int SELECT_TYPE;
    public int SCRIPT_TYPE;
    public int SCREEN_EFFECT;
    public string ANI_EFFECT;
    public int STANDING_EFFECT;
    /// <summary>
    /// A VIB of 0 means no vibration. Any other value is the strength.
    /// </summary>
    public float VIB;
    public string BGM;
    /// <summary>
    /// Up to five comma-separated sound effects. Readers should split on commas and ignore anything
    /// past the limit.
    /// </summary>
    public string SOUND;
    public string BG;
    public int NAME_CODE;
    public int REWARD;
} // end of class EPISODE_DATA
} // end of namespace Bratara


namespace Bratara {
/// <summary>
/// 선택 데이터
/// - INDEX: 인덱스(SELECT.SHEET 참조)
/// - SELECT_CODE: 선택 코드
/// - VALUE: 대성공 보상 또는 대성공 퍼즐 타겟(ORN SWITCH ON/OFF로 변수화 => ITEM.SHEET)
/// - PRICE: 가격
/// - TARGET: 타겟
/// - INDEX_BUTTON: 버튼(순서대로 1, 2, 3, 4, 5)
/// - ADVERTISEMENT: 광고 필요 여부(0:필요하지 않음, 1:필요함)
/// - TIME: 연장 가능 시간(초)
/// </summary>
public sealed class SELECT_DATA {
    public int INDEX;
    public int SELECT_CODE;
    public int VALUE;
    public int PRICE;
    public int TARGET;
    /// <summary>
    /// Buttons are numbered from 1, not 0. Convert before using this value as an array index.
    /// </summary>
    public int INDEX_BUTTON;
    public int ADVERTISEMENT;
    /// <summary>
    /// The time is in seconds.
    /// </summary>
    public int TIME;
} // end of class SELECT_DATA
} // end of namespace Bratara


namespace Bratara {
/// <summary>
/// 선택 중요도 데이터
/// - CRITICAL_CODE: 중요도 코드
/// - ITEM_CODE: 아이템 코드
/// - SUCCESS_INDEX: 대성공 인덱스
/// - FAIL_INDEX: 대실패 인덱스
/// </summary>
public sealed class SELECT_CRITICAL_DATA {
    public int CRITICAL_CODE;
    public int ITEM_CODE;
    public int SUCCESS_INDEX;
    public int FAIL_INDEX;
} // end of class SELECT_CRITICAL_DATA
} // end of namespace Bratara


namespace Bratara {
/// <summary>
/// This class is serializable so shop rows can pass through Unity's serializer.
/// </summary>
[Serializable]
public sealed class SHOP_DATA {
    public int CODE;
    public int TAB;
    public int SORT_ORDER;
    public int PAY_WAY;
    public int ACTIVE;
    /// <summary>
    /// The price is stored three ways: a generic float, a whole-number Korean price and a float
    /// English price. Which one is shown is up to the caller.
    /// </summary>
    public float PRICE;
    public int PRICE_KR;
    public float PRICE_EN;
    public int MAX_PURCHASE;
    public int PACKAGE;
    public string SPRITE_NAME;
    public string IOS_ID;
    public string ANDROID_ID;
    public int RUBY;
    public int BONUS_RUBY;
    public int REMOVE_ADS;
    /// <summary>
    /// There are five fixed item and quantity pairs rather than a list. An unused slot is expected
    /// to stay at its default of 0.
    /// </summary>
    public int ITEM_CODE1;
    public int QTY1;
    public int ITEM_CODE2;
    public int QTY2;
    public int ITEM_CODE3;
    public int QTY3;
    public int ITEM_CODE4;
    public int QTY4;
    public int ITEM_CODE5;
    public int QTY5;
} // end of class SHOP_DATA
} // end of namespace Bratara


namespace Bratara {
/// <summary>
/// 코스튬 데이터
/// - CODE: 캐릭터 코스튬 코드
/// - CRITICAL_INDEX: 게임오버 인덱스
/// - PRICE: 의상 가격
/// - ACC: 악세사리 존재 여부(0: 없음, 1: 있음)
/// - IS_SUB_ACC: Additional accessory 여부(0: No, 1: Yes)
/// </summary>
public sealed class COSTUME_DATA {
    public int CODE;
    public int CRITICAL_INDEX;
    public int PRICE;
    /// <summary>
    /// ACC and IS_SUB_ACC are 0/1 flags, not counts.
    /// </summary>
    public int ACC;
    public int IS_SUB_ACC;
} // end of class COSTUME_DATA
} // end of namespace Bratara


namespace Bratara {
/// <summary>
/// 튜토리얼 데이터
/// - DIRECTION: 연출 코드
/// - POS_X: 말풍선 X 위치
/// - POS_Y: 말풍선 Y 위치
/// - SCRIPT: 스크립트
/// - TARGET_POS_X: 타깃 X 위치
/// - TARGET_POS_Y: 타깃 Y 위치
/// </summary>
public sealed class TUTORIAL_DATA {
    public int DIRECTION;
    public float POS_X;
    public float POS_Y;
    public int SCRIPT;
    public float TARGET_POS_X;
    public float TARGET_POS_Y;
} // end of class TUTORIAL_DATA
} // end of namespace Bratara


namespace Bratara {
/// <summary>
/// 오브젝트 데이터
/// - CODE: 코드
/// - OPEN_INDEX: 오픈 인덱스(EPISODE.CELL 참조)
/// - VALUE: 값
/// - TARGET: 타겟
/// - DUP: 중복 여부(0:No, 1:Yes)
/// </summary>
public sealed class OBJECT_DATA {
    public int CODE;
    public int OPEN_INDEX;
    public int VALUE;
    public int TARGET;
    /// <summary>
    /// DUP is a 0/1 flag that says whether the object may be granted more than once.
    /// </summary>
    public int DUP;
} // end of class OBJECT_DATA
} // end of namespace Bratara


namespace Bratara {
/// <summary>
/// 오브젝트 데이터
/// - REWARD_CODE: 획득 아이템 코드
/// - ITEM_CODE: 아이템 코드
/// - QTY: 수량
/// - RATE: 확률
/// </summary>
public sealed class OBJECT_RAND_DATA {
    public int REWARD_CODE;
    public int ITEM_CODE;
    public int QTY;
    /// <summary>
    /// RATE is a weight for random selection among rows that share a REWARD_CODE. What it is
    /// measured in is defined by the sheet.
    /// </summary>
    public int RATE;
} // end of class OBJECT_RAND_DATA
} // end of namespace Bratara


namespace Bratara {
/// <summary>
/// 이벤트 보상 데이터
/// - INDEX: 인덱스
/// - ITEM_CODE: 아이템 코드
/// - QTY: 수량
/// </summary>
public sealed class EVENT_REWARD_DATA {
    public int INDEX;
    public int ITEM_CODE;
    public int QTY;
} // end of class EVENT_REWARD_DATA
} // end of namespace Bratara


namespace Bratara {
[Serializable]
public sealed class ACHIEVEMENT_DATA {
    public int INDEX;
    public string CODE;
} // end of class ACHIEVEMENT_DATA
} // end of namespace Bratara


namespace Bratara {
[Serializable]
public class NOTICE_DATA {
    public string IMAGE_PATH;
    public string URL;
    public string ANDROID_URL;
    public string iOS_URL;
} // end of class NOTICE_DATA
} // end of namespace Bratara


namespace Bratara {
/// <summary>
/// 공지사항 파일 데이터
/// - INDEX: 인덱스(0부터 순차적으로 증가)
/// - WIDTH: 이미지 너비
/// - HEIGHT: 이미지 높이
/// - IMAGE_PATH: 이미지 파일 경로
/// </summary>
public sealed class NOTICE_FILE_DATA {
    public int INDEX;
    public int WIDTH;
    public int HEIGHT;
    public string IMAGE_PATH;
} // end of class NOTICE_FILE_DATA
} // end of namespace Bratara


namespace Bratara {
[Serializable]
public class ITEM_DATA {
    public int ITEM_CODE;
    public int QTY;
} // end of class ITEM_DATA
} // end of namespace Bratara


namespace Bratara {
[Serializable]
public sealed class ATTENDANCE_DATA {
    public ITEM_DATA FIRST_REWARD;
    public ITEM_DATA REWARD;
} // end of class ATTENDANCE_DATA
} // end of namespace Bratara


namespace Bratara {
[Serializable]
public class COUPON_USE_DATA {
    public string UUID;
    /// <summary>
    /// DT records when the coupon identified by UUID was used.
    /// </summary>
    public long DT;
} // end of class COUPON_USE_DATA
} // end of namespace Bratara


namespace Bratara {
[Serializable]
public class COUPON_REWARD_DATA {
    public List<ITEM_DATA> REWARD;
} // end of class COUPON_REWARD_DATA
} // end of namespace Bratara


namespace Bratara {
[Serializable]
public class COUPON_TYPE_DATA {
    public string PREFIX;
    public int TYPE;
} // end of class COUPON_TYPE_DATA
} // end of namespace Bratara


namespace Bratara {
/// <summary>
/// 서버 데이터
/// - ANALYTICS: 이벤트 전송 방식 (1: 바로 전송, 2: 종료 시 집계하여 한 번에 전송)
/// - VALUE_CHANGE: 재화, 레벨 변화 전송 주기 (0:사용 안 함, 1:10분(기본), 2:5분)
/// - MAIL: 우편 목록
/// - NOTICE: 공지사항 목록
/// - WRITE_LOG: 서버에 로그 쓰기 여부
/// </summary>
[Serializable]
public class SERVER_DATA {
    /// <summary>
    /// 1 sends each analytics event right away. 2 batches them and sends them together when the
    /// game exits.
    /// </summary>
    public int ANALYTICS;
    /// <summary>
    /// 0 turns off value-change reporting. 1 reports every 10 minutes and 2 every 5.
    /// </summary>
    public int VALUE_CHANGE;
    public string FAQ;
    public List<MAIL_DATA> MAIL;
    public CLIENT_CHECK_DATA PLATFORM_DATA;
    public List<NOTICE_DATA> NOTICE;
    public long EVENT_PUZZLE_EDDT;
    public int WRITE_LOG;
    public int CHECK_ABUSING;
} // end of class SERVER_DATA
} // end of namespace Bratara


namespace Bratara {
public sealed class CONFIG_DATA {
    public bool IS_GUEST = default;
    public bool AUTO_LOGIN = default;
    public bool USE_FACEBOOK = default;
    public string LANGUAGE = default;
    public int LOGIN_TYPE = default;
    /// <summary>
    /// Vibration, push notifications and both volumes default to on or full, so a fresh config
    /// starts with everything enabled.
    /// </summary>
    public bool VIBRATE = true;
    public float VOLUME_BGM = 1f;
    public float VOLUME_EFFECT = 1f;
    public bool PUSH = true; // 푸시 알림 처리
    /// <summary>
    /// BUNDLE_VERSION starts at 0, which makes a fresh install look like it has no bundle cached
    /// yet.
    /// </summary>
    public int BUNDLE_VERSION = default;
} // end of class CONFIG_DATA
} // end of namespace Bratara


namespace Bratara {
[Serializable]
public class ACCOUNT_DATA {
    public long STDT;
    public long EDDT;
    public int CONNECTION_COUNT;
} // end of class ACCOUNT_DATA
} // end of namespace Bratara


namespace Bratara {
[Serializable]
public class HALLWAY_CLIENT_DATA {
    public int INDEX;
    public long STDT;
    public int REDUCTION_QTY;
    public long AD_DT;
    public int AD_QTY;
} // end of class HALLWAY_CLIENT_DATA
} // end of namespace Bratara


namespace Bratara {
/// <summary>
/// 게임 데이터
/// - DT: 최종 접속 일시
/// - ENDING_LIST: 엔딩 CG 리스트
/// - CRITICAL_LIST: 게임오버 CG 리스트
/// - LAST_EPISODE_INDEX: 최종 에피소드 인덱스
/// - IS_REVIEW: 리뷰 확인 여부
/// - ITEMS: 재화 리스트
/// - GIFTS: 선물 보상 리스트(이미 획득한 방탈출]
/// - EQUIP_CLOTHES_CODE: 장착한 복장
/// - EQUIP_ACC_CODE: 장착한 악세사리
/// - ATTENDANCE_DT: 마지막 출석 일시
/// - LIMITED_AD_VIEW: 제한된 광고 시청 개수(계산용)
/// - COMPLETE_TRUE_ENDING: 진엔딩 클리어 여부(0: Not Clear, 1: Clear)
/// </summary>
[Serializable]
public sealed class GAME_DATA {
    public long DT;
    public long GET_ALL_DT;
    public List<int> ENDING_LIST;
    public List<int> CRITICAL_LIST;
    public int LAST_EPISODE_INDEX;
    public bool IS_REVIEW;
    public List<ITEM_DATA> ITEMS;
    public List<int> RND_BOX_LIST;
    /// <summary>
    /// GIFTS maps a key to the list of reward codes already claimed under it. Adding a code here
    /// marks that reward as taken.
    /// </summary>
    public Dictionary<int, List<int>> GIFTS;
    public int EQUIP_CLOTHES_CODE;
    public int EQUIP_ACC_CODE;
    public long ATTENDANCE_DT;
    public int LIMITED_AD_VIEW;

    public HALLWAY_CLIENT_DATA HALLWAY_DATA;

    public string NICK;
    /// <summary>
    /// Purchase records are grouped by a key that presumably matches SHOP_DATA.CODE.
    /// </summary>
    public Dictionary<int, List<PURCHASE_DATA>> PURCHASE;
    public List<int> SPINOFF; // 2, 3, 4, 5(탈출자)
    public int ROUND_OF_EPISODE;
    /// <summary>
    /// This maps a shared clothes code to a long value. The presence of the key alone marks the
    /// item as shared (TweetForClothes stores 0).
    /// </summary>
    public Dictionary<int, long> SHARED_CLOTHES;
    public Dictionary<int, long> SHARED_ILLU;
    public List<USED_COUPON_DATA> USED_COUPON_DATA;
    public long TWITTER_FOLLOW;
    public long FACEBOOK_LIKE;
    public List<MAIL_DATA> MAIL;
    public int TRUE_ENDING;
    /// <summary>
    /// 0 means the true ending is not cleared, 1 means it is cleared.
    /// </summary>
    public int COMPLETE_TRUE_ENDING;
    public long REWARD_PUZZLE;
    public long SHARED_PUZZLE;
} // end of class GAME_DATA
} // end of namespace Bratara


namespace Bratara {
public sealed class MAIL_DATA : BASED_MAIL_DATA {
} // end of class MAIL_DATA
} // end of namespace Bratara


namespace Bratara {
[Serializable]
public sealed class IVALUE_DATA {
    public int INDEX;
    public int VALUE;
} // end of class IVALUE_DATA
} // end of namespace Bratara


namespace Bratara {
[Serializable]
public sealed class QUEST_REWARD_DATA : ITEM_DATA {
    public int QUEST_INDEX;
    public int RATE;
} // end of class QUEST_REWARD_DATA
} // end of namespace Bratara
