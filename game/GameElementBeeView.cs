/*
 * Shows a bee element whose sprite is picked once at Start from six serialized colour sprites,
 * according to the model's BeeColor. The bee ignores touches, its TryKill answers false and its
 * Kill does nothing, so damage passed through this view does not remove it.
 */
using MatchGame;
using UnityEngine;

public class GameElementBeeView : GameElementBaseView
{
    #region Fields

    [SerializeField, Tooltip("Sprite for green bee")]
    private Sprite _greenBee;

    [SerializeField, Tooltip("Sprite for red bee")]
    private Sprite _redBee;

    [SerializeField, Tooltip("Sprite for blue bee")]
    private Sprite _blueBee;

    [SerializeField, Tooltip("Sprite for black bee")]
    private Sprite _blackBee;

    [SerializeField, Tooltip("Sprite for yellow bee")]
    private Sprite _yellowBee;

    [SerializeField, Tooltip("Sprite for white bee")]
    private Sprite _whiteBee;

    #endregion

    #region Properties

    /// <summary>
    /// Null whenever ElementModel is not a GameElementBee, since the as-cast yields null. Start
    /// reads BeeColor through it, so the model must be assigned before Start runs.
    /// </summary>
    public GameElementBee BeeModel  { get { return ElementModel as GameElementBee; } }

    #endregion

    #region IStart

    private void Start()
    {
        // If any one of the six sprites is unassigned, no colour is applied at all and the
        // background keeps its prefab sprite.
        if (_greenBee == null || _redBee == null || _blueBee == null
                              || _blackBee == null || _yellowBee == null || _whiteBee == null)
        {
            return;
        }

        InitColor(BeeModel.BeeColor);
    }

    #endregion

    #region Drag/Touch/Drop

    public override void Touch(TouchController.TouchParams touchParams)
    {
    }

    #endregion

    #region Kill

    /// <summary>
    /// Refuses every time, so callers that check TryKill before calling Kill leave the bee in
    /// place.
    /// </summary>
    public override bool TryKill(CellView.KillEnemyParams killEnemyParams)
    {
        return false;
    }

    public override void Kill(CellView.KillEnemyParams killEnemyParams)
    {
    }

    #endregion

    #region Init

    private void InitColor(GameElementColor.Color beeColor)
    {
        // None and any value outside the six listed colours throw, so a bee model must carry one
        // of Blue, Green, Red, Yellow, Black or White.
        switch (beeColor)
        {
            case GameElementColor.Color.None:
                throw new System.ArgumentOutOfRangeException("beeColor", beeColor, null);

            case GameElementColor.Color.Blue:
                m_Background.sprite = _blueBee;
                break;

            case GameElementColor.Color.Green:
                m_Background.sprite = _greenBee;
                break;

            case GameElementColor.Color.Red:
                m_Background.sprite = _redBee;
                break;

            case GameElementColor.Color.Yellow:
                m_Background.sprite = _yellowBee;
                break;

            case GameElementColor.Color.Black:
                m_Background.sprite = _blackBee;
                break;

            case GameElementColor.Color.White:
                m_Background.sprite = _whiteBee;
                break;

            default:
                throw new System.ArgumentOutOfRangeException("beeColor", beeColor, null);
        }
    }

    #endregion
}
