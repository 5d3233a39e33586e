/*
 * Presents a gun element on the match board. One of four direction roots is shown, tinted by the
 * gun's touch color, with the charge count on the visible side. Init reads the GameElementGun
 * model and registers rotating gun types with the gun controller, which can later call Rotate. A
 * same-color touch or a hit reaches TryKill, which lowers the model's charge. At zero the gun
 * fires along its facing through CreateShot, recharges, and leaves its cell until the blast task
 * completes; otherwise a ReduceGunTask only refreshes the label.
 */
using System;
using MatchGame;
using UnityEngine;
using UnityEngine.UI;

public class GameElementGunView : SuperElementBaseView
{
    /// <summary>
    /// Animator for each barrel; when the blast task starts, only the one matching the gun's
    /// rotation gets the StartShot trigger.
    /// </summary>
    [Space]
    [Tooltip("")]
    [SerializeField] private Animator _gunLeftAnimator;

    [Tooltip("")]
    [SerializeField] private Animator _gunRightAnimator;

    [Tooltip("")]
    [SerializeField] private Animator _gunTopAnimator;

    [Tooltip("")]
    [SerializeField] private Animator _gunBottomAnimator;

    /// <summary>
    /// Charge labels per side; InitCharge writes only the label of the current facing, so hidden
    /// sides may keep an older number.
    /// </summary>
    [Space]
    [Tooltip("")]
    [SerializeField] private Text _chargeRightText;

    [Tooltip("")]
    [SerializeField] private Text _chargeLeftText;

    [Tooltip("")]
    [SerializeField] private Text _chargeBottomText;

    [Tooltip("")]
    [SerializeField] private Text _chargeTopText;

    /// <summary>
    /// Body images per side, all tinted with the same main color by InitGunImage.
    /// </summary>
    [Space]
    [Tooltip("")]
    [SerializeField] private Image _bodyRightColor;

    [Tooltip("")]
    [SerializeField] private Image _bodyLeftColor;

    [Tooltip("")]
    [SerializeField] private Image _bodyBottomColor;

    [Tooltip("")]
    [SerializeField] private Image _bodyTopColor;

    /// <summary>
    /// Direction roots; InitRotate leaves exactly one of them active or throws.
    /// </summary>
    [Space]
    [Tooltip("")]
    [SerializeField] private GameObject _rightRoot;

    [Tooltip("")]
    [SerializeField] private GameObject _leftRoot;

    [Tooltip("")]
    [SerializeField] private GameObject _topRoot;

    [Tooltip("")]
    [SerializeField] private GameObject _bottomRoot;


    /// <summary>
    /// Set by Init and null before it; if ElementModel is not a GameElementGun it stays null and
    /// Init skips all setup.
    /// </summary>
    public GameElementGun GunModel { get; private set; }

    public void Init()
    {
        GunModel = ElementModel as GameElementGun;
        if(GunModel == null)
            return;
        // Rotation is set first so the correct side is visible before its label is filled;
        // InitRotate throws for rotation None, and InitCharge throws for a charge below 1.
        InitRotate(GunModel.Description.Rotate);
        InitGunImage();
        InitCharge(GunModel.Description.ChargeCount);
        // Only the two rotating types are handed to the gun controller, and only while a
        // GameControllerBase instance exists.
        if (GunModel.Description.Type == GameElementGun.GunType.RotateClockwise 
               || GunModel.Description.Type == GameElementGun.GunType.RotateAntiClockwise)
        {
            if (GameControllerBase.Instance != null)
            {
                GameControllerBase.GunController.AddRotateGun(this); 
            }
        }
    }

    /// <summary>
    /// Maps the touch color to a main body color and a label color; Yellow and White each have
    /// their own label color while the other colors share one. None or an unknown value throws
    /// before any image is changed.
    /// </summary>
    private void InitGunImage()
    {
        Color typeMain;
        Color typeSecond;
        switch (GunModel.Description.TouchColor)
        {
            case GameElementColor.Color.None:
                throw new ArgumentOutOfRangeException();
            case GameElementColor.Color.Blue:
                typeMain = new Color(0, 0.47f, 1);
                typeSecond = new Color(0.99f, 0.99f,0.82f);
                break;
            case GameElementColor.Color.Green:
                typeMain = new Color(0, 0.67f, 0);
                typeSecond = new Color(0.99f, 0.99f,0.82f);
                break;
            case GameElementColor.Color.Red:
                typeMain = new Color(1, 0, 0);
                typeSecond = new Color(0.99f, 0.99f,0.82f);
                break;
            case GameElementColor.Color.Yellow:
                typeMain = new Color(1, 0.94f, 0);
                typeSecond = new Color(0.7f, 0.4f, 0.02f);
                break;
            case GameElementColor.Color.Black:
                typeMain = new Color(0.78f, 0 , 1);
                typeSecond = new Color(0.99f, 0.99f,0.82f);
                break;
            case GameElementColor.Color.White:
                typeMain = new Color(0.9f, 0.92f, 0.94f);
                typeSecond = new Color(0.85f, 0.48f, 0.06f);
                break;
            default:
                throw new ArgumentOutOfRangeException();
        }

        _chargeRightText.color = typeSecond;
        _chargeLeftText.color = typeSecond;
        _chargeBottomText.color = typeSecond;
        _chargeTopText.color = typeSecond;

        _bodyTopColor.color = typeMain;
        _bodyBottomColor.color = typeMain;
        _bodyLeftColor.color = typeMain;
        _bodyRightColor.color = typeMain;
    }

    /// <summary>
    /// Rejects zero and negative charges, then prints the number on the facing side only; rotation
    /// None leaves every label untouched. For example, a charge of 3 on an East gun sets the right
    /// label to 3.
    /// </summary>
    private void InitCharge(int charge)
    {
        if(charge < 1)
            throw new ArgumentOutOfRangeException(nameof(charge),charge,null);
        switch (GunModel.Description.Rotate)
        {
            case GameElementGun.GunRotate.None:
                break;
            case GameElementGun.GunRotate.North:
                _chargeTopText.text = string.Format("{0}",charge);
                break;
            case GameElementGun.GunRotate.South:
                _chargeBottomText.text = string.Format("{0}", charge);
                break;
            case GameElementGun.GunRotate.East:
                _chargeRightText.text = string.Format("{0}", charge);
                break;
            case GameElementGun.GunRotate.West:
                _chargeLeftText.text = string.Format("{0}", charge);
                break;
            default:
                throw new ArgumentOutOfRangeException();
        }
    }

    /// <summary>
    /// All four roots are hidden first so that a re-run after rotation never leaves the previous
    /// side visible; None throws after this, leaving every side hidden.
    /// </summary>
    private void InitRotate(GameElementGun.GunRotate rotate)
    {
        _rightRoot.SetActive(false);
        _leftRoot.SetActive(false);
        _topRoot.SetActive(false);
        _bottomRoot.SetActive(false);
        switch (rotate)
        {
            case GameElementGun.GunRotate.None:
                throw new ArgumentOutOfRangeException(nameof(rotate), rotate, null);
            case GameElementGun.GunRotate.North:
                _topRoot.SetActive(true);
                break;
            case GameElementGun.GunRotate.South:
                _bottomRoot.SetActive(true);
                break;
            case GameElementGun.GunRotate.East:
                _rightRoot.SetActive(true);
                break;
            case GameElementGun.GunRotate.West:
                _leftRoot.SetActive(true);
                break;
            default:
                throw new ArgumentOutOfRangeException(nameof(rotate), rotate, null);
        }
    }

    /// <summary>
    /// Touches of other colors are ignored; a matching touch becomes kill parameters for the
    /// touched cell with no VisualState, so the resulting task is not suspended.
    /// </summary>
    public override void Touch(TouchController.TouchParams touchParams)
    {
        if(touchParams.Color != GunModel.Description.TouchColor)
            return;
        TryKill(new CellView.KillEnemyParams { Column = touchParams.Column, Row = touchParams.Row });
    }

    /// <summary>
    /// Returns false in every case, including when the gun fires.
    /// </summary>
    public override bool TryKill(CellView.KillEnemyParams killEnemyParams)
    {
        // Example: if ReduceCharge leaves CurrentCharge at 2, the else branch runs and the label
        // shows 2 once its ReduceGunTask completes; if it leaves 0, the gun fires.
        GunModel.ReduceCharge();
        if (GunModel.CurrentCharge == 0)
        {
            var cell = GameControllerBase.GameFieldController.GetCellView(killEnemyParams.Row, killEnemyParams.Column);
            // The cell holds no element view while the shot is built and processed;
            // OnTaskCompleted puts the gun back into it.
            cell.ElementView = null;
            CreateShot(killEnemyParams);
            // The recharged value is captured here, so the completion callback shows this value
            // instead of reading the model later.
            GunModel.UpdateCharge();
            var level = GunModel.CurrentCharge;
            // These plain assignments replace any handlers already set on BlowUpSuperCellTask,
            // unlike the += used in the other branch.
            BlowUpSuperCellTask.OnTaskCompleted = () =>
            {
                cell.ElementView = this;
                InitCharge(level);
                // Clearing both killed-cell lists after the blast leaves them empty before the
                // gun's next shot.
                KilledElementsCells.Clear();
                KilledSuperChipsCells.Clear();
            };
            BlowUpSuperCellTask.OnTaskStart = () =>
            {
                switch (GunModel.Description.Rotate)
                {
                    case GameElementGun.GunRotate.None:
                        break;
                    case GameElementGun.GunRotate.North:
                        _gunTopAnimator.SetTrigger("StartShot");
                        break;
                    case GameElementGun.GunRotate.South:
                        _gunBottomAnimator.SetTrigger("StartShot");
                        break;
                    case GameElementGun.GunRotate.East:
                        _gunRightAnimator.SetTrigger("StartShot");
                        break;
                    case GameElementGun.GunRotate.West:
                        _gunLeftAnimator.SetTrigger("StartShot");
                        break;
                    default:
                        throw new ArgumentOutOfRangeException();
                }
                Adapters.SoundsAdapter.PlaySound("frog");
            };
            // With a VisualState the task is suspended and handed to that state's task list
            // instead of going ahead on its own.
            if (killEnemyParams.VisualState != null)
            {
                BlowUpSuperCellTask.Suspend();
                killEnemyParams.VisualState.Tasks.Add(BlowUpSuperCellTask);
            }
        }
        else
        {
            // A new task is made for each hit, so its single completion handler shows the charge
            // as it was right after this hit.
            BlowUpSuperCellTask = new ReduceGunTask();
            var level = GunModel.CurrentCharge;
            BlowUpSuperCellTask.OnTaskCompleted += () =>
            {
                InitCharge(level);
            };
            // Unlike the firing branch, this branch registers its task with TaskManager itself.
            GameControllerBase.TaskManager.AddTask(BlowUpSuperCellTask);
            if (killEnemyParams.VisualState != null)
            {
                BlowUpSuperCellTask.Suspend();
                killEnemyParams.VisualState.Tasks.Add(BlowUpSuperCellTask);
            }
        }
        return false;
    }

    /// <summary>
    /// The model must rotate first: InitRotate gets the new direction as an argument, and
    /// InitCharge reads it from the description to choose which label shows the current charge.
    /// </summary>
    public void Rotate()
    {
        GunModel.Rotate();
        InitRotate(GunModel.Description.Rotate);
        InitCharge(GunModel.CurrentCharge);
    }

    /// <summary>
    /// Records a GunShot destroy stat, then for the facing direction creates the matching explosion
    /// effect task, sets the start kill parameters and calls KillElementsInRow with 12; the
    /// collected elements and super cells are deleted afterwards. None throws after the stat is
    /// recorded but before any blast is set up.
    /// </summary>
    private void CreateShot(MatchGame.CellView.KillEnemyParams killParams)
    {
        GameControllerBase.GameFieldController.Stats.AddDestroyStat("GunShot");
        switch (GunModel.Description.Rotate)
        {
            case GameElementGun.GunRotate.None:
                throw new ArgumentOutOfRangeException();
            case GameElementGun.GunRotate.North:
                CreateBlowUpTask(ExplosionEffectType.GunTop, killParams, new System.Collections.Generic.List<UnityEngine.Vector2>());
                SetStartKillparams(killParams);
                KillElementsInRow(killParams, KillElementRowType.Top, 12);
                break;
            case GameElementGun.GunRotate.South:
                CreateBlowUpTask(ExplosionEffectType.GunBottom, killParams, new System.Collections.Generic.List<UnityEngine.Vector2>());
                SetStartKillparams(killParams);
                KillElementsInRow(killParams, KillElementRowType.Bottom, 12);
                break;
            case GameElementGun.GunRotate.East:
                CreateBlowUpTask(ExplosionEffectType.GunRight, killParams, new System.Collections.Generic.List<UnityEngine.Vector2>());
                SetStartKillparams(killParams);
                KillElementsInRow(killParams, KillElementRowType.Right, 12);
                break;
            case GameElementGun.GunRotate.West:
                CreateBlowUpTask(ExplosionEffectType.GunLeft, killParams, new System.Collections.Generic.List<UnityEngine.Vector2>());
                SetStartKillparams(killParams);
                KillElementsInRow(killParams, KillElementRowType.Left, 12);
                break;
            default:
                throw new ArgumentOutOfRangeException();
        }
        DeleteElements();
        DeleteSuperCells();
    }
	
	/// <summary>
	/// The gun contributes no star bonus points.
	/// </summary>
	public override int GetStarBonusPoints()
	{
		return 0;
	}
}
