/*
 * Shows one fence on the board. Initialize stores the FenceModel, Start then picks the background
 * sprite from its type, and Kill hands removal to the shared task manager as a KillFenceTask.
 * Initialize, or the public setter, has to run before Start, because Start reads FenceModel.Type.
 */
using System;
using MatchGame;
using UnityEngine;
using UnityEngine.UI;

public class FenceView : MonoBehaviour
{
    [SerializeField] private Sprite _destructibleImage;

    [SerializeField] private Sprite _indestructibleImage;

    [SerializeField] private Image _backgroundImage;

    public Image BackgroundImage { get { return _backgroundImage; } }

    public FenceModel FenceModel { get; set; }

    private KillFenceTask m_killFenceTask;

    protected void Start()
    {
        switch (FenceModel.Type)
        {
            // None and any unlisted value throw, so the model must be Destructible or
            // Indestructible by the time the view starts.
            case FenceModel.FenceType.None:
                throw new ArgumentOutOfRangeException();
            case FenceModel.FenceType.Destructible:
                _backgroundImage.sprite = _destructibleImage;
                break;
            case FenceModel.FenceType.Indestructible:
                _backgroundImage.sprite = _indestructibleImage;
                break;
            default:
                throw new ArgumentOutOfRangeException();
        }
    }

    public virtual void Kill(CellView.KillEnemyParams killEnemyParams)
    {
        // The kill parameters are not used here; the queued task receives only this view.
        m_killFenceTask = new KillFenceTask(this);
        GameControllerBase.TaskManager.AddTask(m_killFenceTask, false);
    }

    public virtual void Initialize(FenceModel fenceModel)
    {
        if(fenceModel == null) {
            throw new NullReferenceException("Model fence can't be null.");
        }

        FenceModel = fenceModel;
    }
}
