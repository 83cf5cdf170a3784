/// <summary>
/// Shared codes, resource paths and data-table indices. Changing a value changes which asset, item
/// or table row the game refers to.
/// </summary>
public static class Constants
{
    /// <summary>
    /// 캐릭터 의상 코드 (교복)
    /// </summary>
    public const int kITEM_CLOTHES_SCHOOL_UNIFORM = 1003;
    /// <summary>
    /// 아이템 코드 (힌트)
    /// </summary>
    public const int kITEM_HINT = 3000;
    /// <summary>
    /// 아이템 코드 (입장권)
    /// </summary>
    public const int kITEM_TICKET = 4000;
    /// <summary>
    /// 아이템 코드 (루비)
    /// </summary>
    public const int kITEM_RUBY = 5001;
    /// <summary>
    /// 아이템 코드 (광고 제거)
    /// </summary>
    public const int kITEM_REMOVE_AD = 6000;

    /// <summary>
    /// 아이템 코드 (랜덤 퍼즐 상자)
    /// </summary>
    public const int kITEM_PUZZLE_RND_BOX = 9110;
    /// <summary>
    /// 아이템 코드 (랜덤 선물 상자)
    /// </summary>
    public const int kITEM_GIFT_RND_BOX = 9111;
    /// <summary>
    /// 아이템 코드 (선택 선물 상자)
    /// </summary>
    public const int kITEM_GIFT_SELECT_BOX = 9112;
    /// <summary>
    /// 아이템 코드 (퍼즐 조각 상자) MIN
    /// </summary>
    public const int kITEM_PUZZLE_RND_BOX_MIN = 9100;
    /// <summary>
    /// 아이템 코드 (퍼즐 조각 상자) MAX
    /// </summary>
    public const int kITEM_PUZZLE_RND_BOX_MAX = 9110;

    /// <summary>
    /// 버전 코드
    /// </summary>
    public static readonly int kVERSION_CODE = 3;
    /// <summary>
    /// 쿠폰 길이
    /// </summary>
    public static readonly int kCOUPON_LENGTH = 12;
    /// <summary>
    /// 이벤트 : 퍼즐 회수 이벤트
    /// </summary>
    public static readonly int kEVENT_PUZZLE = 1;
    /// <summary>
    /// 진 엔딩 조건 : Lv
    /// </summary>
    public static readonly int kTRUE_ENDING_CONDITION = 3;
    /// <summary>
    /// 빨리감기 시간
    /// </summary>
    public static readonly float kFAST_AUTO = 0.1f;
    /// <summary> 결제 난독화 payload key </summary>
    public static readonly string kPAY_LOAD = "PAYLOAD_KEY_PLACEHOLDER";

    /// <summary>
    /// 테스터의 열쇠 번들 : 스케치
    /// </summary>
    public static readonly string kBUNDLE_TEXTURE_ILLUSTRATION = "Textures/Illustration/";

    /// <summary>
    /// 프리팹 : UI 로고
    /// </summary>
    public static readonly string kPREFAB_UI_LOGO = "Prefabs/UI/Logo/UILogo";
    /// <summary>
    /// 프리팹 : UI 네트워크 진행 표시
    /// </summary>
    public static readonly string kPREFAB_UI_NETWORK_PROGRESS = "Prefabs/UI/UINetworkProgress";
    /// <summary>
    /// 프리팹 : UI 인게임 튜토리얼
    /// </summary>
    public static readonly string kPREFAB_UI_TUTORIAL = "Prefabs/UI/UITutorial";
    /// <summary>
    /// 프리팹 : UI 팝업 : 기본형
    /// </summary>
    public static readonly string kPREFAB_UI_POPUP = "Prefabs/UI/Popup/UIPopup";
    /// <summary>
    /// 프리팹 : UI 팝업 : 서브타이틀
    /// </summary>
    public static readonly string kPREFAB_UI_SUB_TITLE_POPUP = "Prefabs/UI/Popup/UISubTitlePopup";
    /// <summary>
    /// 프리팹 : UI 팝업 : 추억회상
    /// </summary>
    public static readonly string kPREFAB_UI_MEMORY_POPUP = "Prefabs/UI/Popup/UIMemoryPopup";
    /// <summary>
    /// 프리팹 : UI 팝업 : 의상
    /// </summary>
    public static readonly string kPREFAB_UI_COSTUME_POPUP = "Prefabs/UI/Popup/UICostumePopup";
    /// <summary>
    /// 프리팹 : UI 팝업 : 출석
    /// </summary>
    public static readonly string kPREFAB_UI_ATTENDANCE_POPUP = "Prefabs/UI/Popup/UIAttendancePopup";
    /// <summary>
    /// 프리팹 : UI 팝업 : 캐릭터 체형 변화
    /// </summary>
    public static readonly string kPREFAB_UI_UPPER_BODY_POPUP = "Prefabs/UI/Popup/UIUpperBodyPopup";
    /// <summary>
    /// 프리팹 : UI 타이틀
    /// </summary>
    public static readonly string kPREFAB_UI_TITLE = "Prefabs/UI/Title/UITitle";
    /// <summary>
    /// 프리팹 : UI 환경 설정
    /// </summary>
    public static readonly string kPREFAB_UI_CONFIG = "Prefabs/UI/Config/UIConfig";
    /// <summary>
    /// 프리팹 : UI 언어 설정
    /// </summary>
    public static readonly string kPREFAB_UI_LANGUAGE = "Prefabs/UI/Config/UILanguage";
    /// <summary>
    /// 프리팹 : UI 쿠폰 입력
    /// </summary>
    public static readonly string kPREFAB_UI_COUPON = "Prefabs/UI/Coupon/UICoupon";
    /// <summary>
    /// 프리팹 : UI 계정 옵션 선택
    /// </summary>
    public static readonly string kPREFAB_UI_GUEST_LOGIN_POPUP = "Prefabs/UI/GuestLoginPopup/UIGuestLoginPopup";
    /// <summary>
    /// 프리팹 : UI 공지
    /// </summary>
    public static readonly string kPREFAB_UI_NOTICE = "Prefabs/UI/Notice/UINotice";
    /// <summary>
    /// 프리팹 : UI 공지 슬롯
    /// </summary>
    public static readonly string kPREFAB_UI_NOTICE_SLOT = "Prefabs/UI/Notice/UINoticeSlot";
    /// <summary>
    /// 프리팹 : UI 인게임 텍스트 박스
    /// </summary>
    public static readonly string kPREFAB_UI_INGAME_TALK_BOX = "Prefabs/UI/InGame/UITalkBox";
    /// <summary>
    /// 프리팹 : UI 인게임 텍스트 로그
    /// </summary>
    public static readonly string kPREFAB_UI_INGAME_TALK_LOG = "Prefabs/UI/InGame/UITalkLog";
    /// <summary>
    /// 프리팹 : UI 인게임 등장 이펙트
    /// </summary>
    public static readonly string kPREFAB_UI_INGAME_ENTRY_EFFECT = "Prefabs/UI/InGame/UIEntryEffect";
    /// <summary>
    /// 프리팹 : UI 위기 상황
    /// </summary>
    public static readonly string kPREFAB_UI_CIRITICAL_SITUATION = "Prefabs/UI/InGame/UICriticalSituation";
    /// <summary>
    /// 프리팹 : UI 화면 효과 : 기본형
    /// </summary>
    public static readonly string kPREFAB_UI_SCREEN_EFFECT = "Prefabs/UI/InGame/UIScreenEffect";
    /// <summary>
    /// 프리팹 : UI 애니매이션 이펙트
    /// </summary>
    public static readonly string kPREFAB_UI_ANI_EFFECT = "Prefabs/UI/InGame/UIAnimationEffect";
    /// <summary>
    /// 프리팹 : UI 산만스런 주의 끌기
    /// </summary>
    public static readonly string kPREFAB_UI_INGAME_DISTRACTOR = "Prefabs/UI/InGame/UIDistractor";
    /// <summary>
    /// 프리팹 : UI 닉네임 입력
    /// </summary>
    public static readonly string kPREFAB_UI_INPUT_NICKNAME = "Prefabs/UI/InGame/UIInputNickName";

    /// <summary>
    /// 프리팹 : UI BG
    /// </summary>
    public static readonly string kPREFAB_UI_BACKGROUND = "Prefabs/UI/BG/UIBackground";
    /// <summary>
    /// 프리팹 : UI 캐릭터
    /// </summary>
    public static readonly string kPREFAB_UI_CHARACTER = "Prefabs/UI/Character/UICharacter";

    /// <summary>
    /// 프리팹 : UI 로비
    /// </summary>
    public static readonly string kPREFAB_UI_LOBBY = "Prefabs/UI/Lobby/UILobby";
    /// <summary>
    /// 프리팹 : UI 로비 캐릭터
    /// </summary>
    public static readonly string kPREFAB_UI_LOBBY_CHARACTER = "Prefabs/UI/Lobby/UILobbyCharacter";
    /// <summary>
    /// 프리팹 : UI 의상장
    /// </summary>
    public static readonly string kPREFAB_UI_LOBBY_WARDROBE = "Prefabs/UI/Lobby/UIWardrobe";
    /// <summary>
    /// 프리팹 : UI 로비 아이템의 독백
    /// </summary>
    public static readonly string kPREFAB_UI_LOBBY_MONOLOGUE = "Prefabs/UI/Lobby/UIMonologue";

    /// <summary>
    /// 프리팹 : UI 복도
    /// </summary>
    public static readonly string kPREFAB_UI_HALL_WAY = "Prefabs/UI/Hallway/UIHallWay";
    /// <summary>
    /// 프리팹 : UI 선물 목록
    /// </summary>
    public static readonly string kPREFAB_UI_GIFT_LIST = "Prefabs/UI/Hallway/UIGiftList";
    /// <summary>
    /// 프리팹 : UI 호감도 상승 연출
    /// </summary>
    public static readonly string kPREFAB_UI_PREFERENCE_DEGREE_EFFECT = "Prefabs/UI/Hallway/UIPreferenceDegreeEffect";
    /// <summary>
    /// 프리팹 : UI 복도 보상
    /// </summary>
    public static readonly string kPREFAB_UI_HALL_WAY_REWARD = "Prefabs/UI/Hallway/UIHallwayReward";
    /// <summary>
    /// 프리팹 : UI 복도 교체
    /// </summary>
    public static readonly string kPREFAB_UI_HALL_WAY_CHANGE = "Prefabs/UI/Hallway/UIHallwayChange";

    /// <summary>
    /// 프리팹 : UI 보관실
    /// </summary>
    public static readonly string kPREFAB_UI_SHOP = "Prefabs/UI/Shop/UIShop";
    /// <summary>
    /// 프리팹 : UI 상점 상세 팝업
    /// </summary>
    public static readonly string kPREFAB_UI_SHOP_DETAIL_POPUP = "Prefabs/UI/Shop/UIShopDetailPopup";

    /// <summary>
    /// 프리팹 : UI 공통 재화
    /// </summary>
    public static readonly string kPREFAB_UI_ASSET = "Prefabs/UI/Common/UIAsset";

    /// <summary>
    /// 프리팹 : UI 자료집
    /// </summary>
    public static readonly string kPREFAB_UI_DIARY = "Prefabs/UI/Diary/UIDiary";
    /// <summary>
    /// 프리팹 : UI 비밀의 자료
    /// </summary>
    public static readonly string kPREFAB_UI_DIARY_ILLUSTRATION = "Prefabs/UI/Diary/UIDiaryIllustration";

    /// <summary>
    /// 프리팹 : UI 우편함
    /// </summary>
    public static readonly string kPREFAB_UI_MAIL = "Prefabs/UI/Mail/UIMail";
    /// <summary>
    /// 프리팹 : UI 우편 읽기
    /// </summary>
    public static readonly string kPREFAB_UI_MAIL_POPUP = "Prefabs/UI/Mail/UIMailPopup";
    /// <summary>
    /// 프리팹 : UI 우편 선택
    /// </summary>
    public static readonly string kPREFAB_UI_MAIL_SELECT = "Prefabs/UI/Mail/UIMailSelect";

    /// <summary>
    /// 프리팹 : UI 엔딩 선택
    /// </summary>
    public static readonly string kPREFAB_UI_ENDING_SELECTOR = "Prefabs/UI/Ending/UIEndingSelector";
    /// <summary>
    /// 프리팹 : UI 엔딩 비쥬얼
    /// </summary>
    public static readonly string kPREFAB_UI_FINISHED_ENDING = "Prefabs/UI/Ending/UIFinishedEnding";

    /// <summary>
    /// 프리팹 : UI 유효성 정보
    /// </summary>
    public static readonly string kPREFAB_UI_VALID_CLIENT = "Prefabs/UI/ValidClient/UIValidClient";

    /// <summary>
    /// 프리팹 : UI 주의 끌기 소품 슬롯
    /// </summary>
    public static readonly string kPREFAB_UI_DISTRACTOR_SLOT = "Prefabs/UI/InGame/UIDistractorSlot";
    /// <summary>
    /// 프리팹 : UI 의상 슬롯
    /// </summary>
    public static readonly string kPREFAB_UI_WARDROBE_SLOT = "Prefabs/UI/Lobby/UIWardrobeSlot";
    /// <summary>
    /// 프리팹 : UI 획득 알림
    /// </summary>
    public static readonly string kPREFAB_UI_TOAST = "Prefabs/UI/Common/UIToast";
    /// <summary>
    /// 프리팹 : UI 재화 획득 연출
    /// </summary>
    public static readonly string kPREFAB_UI_ASSET_DIRECTION = "Prefabs/UI/Common/UIAssetDirection";
    /// <summary>
    /// 프리팹 : UI 현재 보유 재화 슬롯
    /// </summary>
    public static readonly string kPREFAB_UI_SHOP_SLOT = "Prefabs/UI/Shop/UIShopSlot";

    /// <summary>
    /// 프리팹 : UI 항목 선물
    /// </summary>
    public static readonly string kPREFAB_UI_GIFT = "Prefabs/UI/Hallway/UIGift";

    /// <summary>
    /// 프리팹 : UI 대화 로그 슬롯
    /// </summary>
    public static readonly string kPREFAB_UI_TALK_LOG_SLOT = "Prefabs/UI/InGame/UITalkLogSlot";

    /// <summary>
    /// 프리팹 : 우편함에서 쓰이는 개체 슬롯
    /// </summary>
    public static readonly string kPREFAB_UI_ITEM_SLOT = "Prefabs/UI/Mail/UIItemSlot";
    /// <summary>
    /// 프리팹 : 우편함에서 쓰이는 목록 슬롯
    /// </summary>
    public static readonly string kPREFAB_UI_MAIL_SLOT = "Prefabs/UI/Mail/UIMailSlot";

    /// <summary>
    /// 연출 타입 : 심리스
    /// </summary>
    public static readonly int kSCRIPT_TYPE_CRITICAL = 9;

    /// <summary>
    /// 화술 인덱스 : 프롤로그
    /// </summary>
    public static readonly int kPROL_INDEX = 1;
    /// <summary>
    /// 닉네임 입력 방향 인덱스
    /// </summary>
    public static readonly int kNICK_INPUT_DIRECTION_INDEX = 2;
    /// <summary>
    /// 닉네임 입력 화술 인덱스
    /// </summary>
    public static readonly int kNICK_INPUT_SCRIPT_INDEX = 66;
    /// <summary>
    /// 닉네임 치환
    /// </summary>
    public static readonly int kREPLACE_USER_NICK = 18;
    /// <summary>
    /// 캐릭터 인덱스
    /// </summary>
    public static readonly int kCHAR_INDEX_JG = 3;

    /// <summary>
    /// 공지사항
    /// </summary>
    public static readonly string kROOT_NOTICES = "NOTICES";
    /// <summary>
    /// 서버
    /// </summary>
    public static readonly string kROOT_SERVER = "SERVER_DATA";
    /// <summary>
    /// 유저
    /// </summary>
    public static readonly string kROOT_USERS = "USERS";
    /// <summary>
    /// 쿠폰
    /// </summary>
    public static readonly string kROOT_COUPON = "COUPON";
    /// <summary>
    /// 구매 목록
    /// </summary>
    public static readonly string kROOT_PURCHASE_LOG = "PURCHASE_LOG";
    /// <summary>
    /// Nested paths: each ad network's log sits under a shared parent node.
    /// </summary>
    public static readonly string kROOT_TNK_LOG = "FREE_CHARGE_LOG/TNK";
    public static readonly string kROOT_METAPS_LOG = "FREE_CHARGE_LOG/METAPS";
    public static readonly string kROOT_ADPOPCORN_LOG = "FREE_CHARGE_LOG/AD_POP_CORN";
    public static readonly string kROOT_TAPJOY_LOG = "FREE_CHARGE_LOG/TAPJOY";

    // texts
    /// <summary>
    /// 텍스트 : [확인]
    /// </summary>
    public static readonly int kTEXT_CONFIRM = 600001;
    /// <summary>
    /// 텍스트 : [취소]
    /// </summary>
    public static readonly int kTEXT_CANCEL = 600002;

    // integer_values
    /// <summary>
    /// 정수형 : 첫 출석 보상
    /// </summary>
    public static readonly int kIVALUE_FIRST_ATTENDANCE = 1;
    /// <summary>
    /// 정수형 : 기본 출석 보상
    /// </summary>
    public static readonly int kIVALUE_DEFAULT_ATTENDANCE = 2;
    /// <summary>
    /// 정수형 : 광고 보상 루비 증가량
    /// </summary>
    public static readonly int kIVALUE_ADS_REWARD_RUBY = 10;
    /// <summary>
    /// 정수형 : 광고 보상 최대 회수
    /// </summary>
    public static readonly int kIVALUE_DAILY_ADS_COUNT = 11;
    /// <summary>
    /// 정수형 : 전면 광고 출력 시작 횟수
    /// </summary>
    public static readonly int kIVALUE_START_INTERSTITIAL_AD = 12;
    /// <summary>
    /// 정수형 : 전면 광고 출력 반복 여부
    /// </summary>
    public static readonly int kIVALUE_RATE_INTERSTITIAL_AD = 13;

    /// <summary>
    /// 정수형 : 표준 등교 시간
    /// </summary>
    public static readonly int kIVALUE_QUEST_LEAD_SEC = 20;
    /// <summary>
    /// 정수형 : 루비 구입당 퀘스트 시간 감소량
    /// </summary>
    public static readonly int kIVALUE_QUEST_REDUCTION_SEC_FOR_RUBY = 21;
    /// <summary>
    /// 정수형 : 루비 1당 가격 (초)
    /// </summary>
    public static readonly int kIVALUE_QUEST_REDUCTION_PRICE = 22;
    /// <summary>
    /// 정수형 : 광고 구매시
    /// </summary>
    public static readonly int kIVALUE_QUEST_REDUCTION_SEC_FOR_AD = 23;
    /// <summary>
    /// 정수형 : 퀘스트 완료시 광고  보기까지 걸리는 시간
    /// </summary>
    public static readonly int kIVALUE_QUEST_AD_VIEW_DELAY = 24;
    /// <summary>
    /// 정수형 : 루비 구매 시간
    /// </summary>
    public static readonly int kIVALUE_QUEST_CHANGE_PRICE = 25;
    /// <summary>
    /// 정수형 : 광고 시청 시간
    /// </summary>
    public static readonly int kIVALUE_QUEST_CHANGE_AD_VIEW_DELAY = 26;

    /// <summary>
    /// 정수형 : 체형 변화 수집품 협찬
    /// </summary>
    public static readonly int kIVALUE_SHARED_CLOTHES_REWARD = 30;
    /// <summary>
    /// 정수형 : 일러스트 수집품 협찬
    /// </summary>
    public static readonly int kIVALUE_SHARED_ILLU_REWARD = 31;
    /// <summary>
    /// 정수형 : 퍼즐 협찬
    /// </summary>
    public static readonly int kIVALUE_SHARED_PUZZLE_REWARD = 44;

    /// <summary>
    /// 정수형 : 감시원 주의 끌기 분노
    /// </summary>
    public static readonly int kIVALUE_PATROL_APPEAL = 40;
    /// <summary>
    /// 정수형 : 양호선생님 주의 끌기 매력
    /// </summary>
    public static readonly int kIVALUE_PRECAUTION_APPEAL = 41;
    /// <summary>
    /// 정수형 : (테스트용) 진 엔딩을 보기 위해 필요한 퍼즐 수
    /// </summary>
    public static readonly int kIVALUE_PUZZLE_NEED_QTY = 42;
    /// <summary>
    /// 정수형 : 퍼즐을 모음으로써 받게되는 퍼즐 (원래 복사 본엔딩 해금)
    /// </summary>
    public static readonly int kIVALUE_PUZZLE_CHANGE_REWARD = 43;
}
