using System.Collections.Generic;
using System;

namespace Bratara
{
    /// <summary>
    /// 구글 플레이 도전 과제를 관리하는 객체
    /// 도전 과제에 대한 정보는 서버를 통해 받는것을 권장
    /// 구글 플레이 도전 과제 코드를 코드에 적어 기관리중
    /// </summary>
    public sealed class AchievementManager : SingletonObject<AchievementManager>
    {
        private static Action<bool> pa;

        /// <summary>
        /// 도전과제에 대한 정보
        /// </summary>
        private Dictionary<string, BasedAchieveData> m_DicOfAchievementID = new Dictionary<string, BasedAchieveData>();

        /// <summary>
        /// 초기화
        /// </summary>
        /// <param name="_keys">도전 과제를 구분하기 위한 key (서버에서 받아온 정보 권장)</param>
        /// <param name="_achievementIds">구글 플레이 도전 과제 코드를 Key값과 매칭시키기 위한 정보들</param>
        public void Initialization(string[] _keys, List<string> _achievementIds)
        {
            if (_keys == null || _achievementIds == null)
            {
                UnityEngine.Debug.LogError("[ AchievementManager::Initialization ] params is null");
                return;
            }
            if (_keys.Length != _achievementIds.Count)
            {
                UnityEngine.Debug.LogError("[ AchievementManager::Initialization ] not same params length");
                return;
            }
            // If the player is not signed in, nothing is cached, so later reports find no entry.
            if (!UnityEngine.Social.localUser.authenticated)
            {
                return;
            }

            // Loading finishes asynchronously, so the dictionary stays empty until this callback
            // runs, and ReportProgress does nothing before then.
            GooglePlayGames.PlayGamesPlatform.Instance.LoadAchievements((UnityEngine.SocialPlatforms.IAchievement[] _arr) =>
            {
                int l = _arr.Length;
                for (int i = 0; i < l; ++i)
                {
                    var achievement = _arr[i];
                    var data = new BasedAchieveData();
                    data.ACHIEVEMENT_ID = achievement.id;
                    data.COMPLETE = achievement.completed;
                    data.PROGRESS = achievement.percentCompleted;
                    // Keys are paired by position: _keys[i] belongs to _achievementIds[i].
                    // Achievements missing from the list are skipped.
                    int index = _achievementIds.FindIndex((string id) => { return string.Equals(id, achievement.id); });
                    if (index < 0 || index >= _keys.Length)
                    {
                        continue;
                    }
                    // Each key can be stored only once, because Add throws on a repeated key.
                    m_DicOfAchievementID.Add(_keys[index], data);
                }
            });
        }

        public void ShowAchievementUI()
        {
            if (!UnityEngine.Social.localUser.authenticated)
            {
                // Sign in first, and open the screen only if sign-in succeeds.
                UnityEngine.Social.localUser.Authenticate((bool _success) =>
                {
                    if (!_success)
                    {
                        return;
                    }
                    UnityEngine.Social.ShowAchievementsUI();
                });
                return;
            }
            UnityEngine.Social.ShowAchievementsUI();
        }

        /// <summary>
        /// 해당 key에 매칭되는 도전과제를 완료
        /// </summary>
        public void ReportProgress(Enum _key, Action _callback = null)
        {
            if (!UnityEngine.Social.localUser.authenticated)
            {
                return;
            }
            BasedAchieveData data;
            // The lookup uses the enum member's name, so names must match the strings passed as
            // _keys.
            if (!m_DicOfAchievementID.TryGetValue(_key.ToString(), out data))
            {
                return;
            }
            if (data.COMPLETE)
            {
                return;
            }

            // 100 means fully complete. Once the report succeeds, the cached entry is marked done
            // so later calls skip the report.
            UnityEngine.Social.ReportProgress(data.ACHIEVEMENT_ID, 100, (bool _result) =>
            {
                if (_result == false)
                {
                    return;
                }
                data.COMPLETE = true;
                data.PROGRESS = 100;
            });
        }
    }

    /// <summary>
    /// Cached state for one achievement. PROGRESS is a percentage from 0 to 100.
    /// </summary>
    public class BasedAchieveData
    {
        public string ACHIEVEMENT_ID;
        public double PROGRESS;
        public bool COMPLETE;
    }
}
