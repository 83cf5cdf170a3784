/*
 * Draws an episode progress bar from saved game data. UpdateUI stretches a gauge sprite and moves
 * a marker in proportion to LAST_EPISODE_INDEX. It then gives each of three milestone sprites one
 * of three looks: C while the index is below the milestone index from ScriptManager, and A or B
 * after that, depending on DataManager.HasAnCritical.
 */
using UnityEngine;
using Bratara;
public sealed class UIEpisodeProgress : Bratara.H5Object
{
    [SerializeField] private UISprite m_SpriteCritical1 = null;
    [SerializeField] private UISprite m_SpriteCritical2 = null;
    [SerializeField] private UISprite m_SpriteCritical3 = null;
    [SerializeField] private UISprite m_SpriteOfGauge = null;
    [SerializeField] private UISprite m_SpriteCurrent = null;
    public UIEpisodeProgress() : base() { }
    public override void DisposeObject()
    {

    }
    public void UpdateUI()
    {
        GAME_DATA gameData = DataManager.Instance.GetGameData();

        UpdateCriticalState(m_SpriteCritical1, 1);
        UpdateCriticalState(m_SpriteCritical2, 2);
        UpdateCriticalState(m_SpriteCritical3, 3);

        // Index 31 fills the full 660. Index 15 gives 15/31 ≈ 0.484, and 660 × 0.484 ≈ 319.4,
        // which truncates to 319 for both the gauge width and the marker x.
        float fPer = gameData.LAST_EPISODE_INDEX / 31f;
        int nPosX = (int)(660f * fPer);
        m_SpriteOfGauge.SetDimensions(nPosX, 6);
        m_SpriteCurrent.cachedTransform.localPosition = new Vector3(nPosX, 0.0f);
    }
    private void UpdateCriticalState(UISprite _sprite, int _n)
    {
        int criticalCode = ScriptManager.Instance.GetCriticalIndex(_n);
        if (DataManager.Instance.GetGameData().LAST_EPISODE_INDEX < criticalCode)
        {
            _sprite.spriteName = "LOBBY_GAGE_CRITICAL_C";
        }
        else if (DataManager.Instance.HasAnCritical(criticalCode))
        {
            _sprite.spriteName = "LOBBY_GAGE_CRITICAL_A";
        }
        else
        {
            _sprite.spriteName = "LOBBY_GAGE_CRITICAL_B";
        }
    }
};
