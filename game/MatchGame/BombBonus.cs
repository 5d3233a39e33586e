/*
 * Hammer-style bomb bonus. Activate turns each cell it may strike into a tutorial click region,
 * and Do then spends one charge on the tapped cell, plays the hammer effect and hands the cell to
 * MatchLogic.BombActivate when the animation ends. The charge count lives in m_count and is
 * mirrored to the saved player state, while isRunning and the swap lock keep a second strike from
 * starting during one.
 */
using static MatchGame.GameObjectsFactory;
using UnityEngine;


namespace MatchGame
{
    public class BombBonus : BonusBase
    {
        public string Message = "match3.bonuses.bomb_bonus.msg";
        public string Name = "match3.bonuses.bomb_bonus.name";
        /// <summary>
        /// Set when Do starts a strike and cleared only in the hammer animation's completion
        /// callback; while it is set, Do returns at once.
        /// </summary>
        private bool isRunning = false;

        public override void SetCountTakenFromGameState()
        {
            m_count = new SecureInt(Game.State.player.BombBonusCount.Val);
            base.SetCountTakenFromGameState();
        }

        public override void SetCountToGameState()
        {
            Game.State.player.BombBonusCount = m_count.GetValue();
            base.SetCountToGameState();
        }


        /// <summary>
        /// Toggles: a press while active turns the bonus off; otherwise it does nothing if a match
        /// is resolving or all logic-state targets are already complete.
        /// </summary>
        public override void Activate()
        {
            if (MatchLogic.Instance.IsActive) return;
            if (IsActive())
                Deactivate();
            else
            {
                if(GameControllerBase.TargetController.IsLogicStatesTargetsCompleted())
                {
                    return;
                }
                base.Activate();

                if (IsAvailable())
                {
                    int w = 0;
                    int h = 0;
                    GameControllerBase.GameFieldController.GetLevelDimensions(ref w, ref h);

                    // GetLevelDimensions gives the rows, then the columns, so w counts rows and h
                    // columns; GetCellView takes the row first, so j walks the rows and i the columns.
                    for(int i = 0; i < h; i++)
                    {
                        for(int j = 0; j < w; j++)
                        {
                            // The carpet test comes first, so a carpet cell gets a click region
                            // even with no element on it; only empty cells without carpet are
                            // skipped.
                            if(GameControllerBase.GameFieldController.GetCellView(j, i).IsCellHasCarpet())
                            {
                                GameControllerBase.TutorialController.CreateClickRegionForBombBonus(GameControllerBase.GameFieldController.GetCellView(j, i));
                            }
                            else if (GameControllerBase.GameFieldController.GetCellView(j, i).IsCellEmpty)
                            {
                                continue;
                            }
                            else
                            {
                                GameControllerBase.TutorialController.CreateClickRegionForBombBonus(GameControllerBase.GameFieldController.GetCellView(j, i));
                            }
                        }
                    }
                    // Shows the tutorial animation and fade overlay; during the BombBonus tutorial
                    // step it draws tutorial-cell borders and ends that step, otherwise it draws
                    // the regular bomb border.
                    GameControllerBase.TutorialController.PlayAnimator(true);
                    GameControllerBase.TutorialController.ImageFadeEnable();
                    if (GameControllerBase.TutorialController.StepType == TutorialGameStepElementModel.TutorialGameStepElementHighlightedObjectType.BombBonus)
                    {
                        GameControllerBase.BordersController.CreateBorders(BordersController.CellType.TutorialCell);
                        GameControllerBase.TutorialController.FinishTutorialStep();
                    }
                    else
                    {
                        GameControllerBase.TutorialController.CreateBombBonusBorder();
                    }
                }

            }
        }

        public override void Deactivate()
        {
            GameControllerBase.TutorialController.ClearBombEffect();
            GameControllerBase.TutorialController.PlayAnimator(false);
            base.Deactivate();
        }

        public override void Do(CellView cell)
        {
            // Ignores the tap if the cell has neither element nor carpet, a strike is already
            // running, a match is resolving, or swaps are locked.
            if ((cell.IsCellEmpty && cell.CarpetView == null) || isRunning || MatchLogic.Instance.IsActive || GameControllerBase.SwapElementsController.isLocked()) return;
            // An occupied cell passes only if its element can be destroyed by the hammer; an empty
            // carpet cell skips this check.
            if (!cell.IsCellEmpty && !cell.ElementView.ElementModel.IsHammerDestroy()) { return; }
            isRunning = true;
            GameControllerBase.SwapElementsController.Lock();

            // The charge is spent and saved when the strike starts, not when it lands.
            m_count--;
            SetCountToGameState();
            TestAdapter.OnBombActiviate(cell);

            RectTransform rt = cell.transform as RectTransform;
            GameControllerBase.EffectManager.GetEffect<HammerEffect>().Configuration(rt, cell.CellModel.m_column, cell.CellModel.m_row, (xx, yy, power, isDestroy) =>
            {
                Adapters.SoundsAdapter.PlaySound("BonusHammer");
                GameControllerBase.EffectManager.GetEffect<MoveLocalEffect>("MoveLocalEffect-WaveDeform").
                Configuration(cell.transform.position, power, new RectTransform[] { rt }).
                Play(null, null);
            }).Play(null, delegate
            {
                Deactivate();
                GameControllerBase.SwapElementsController.Lock();
                MatchLogic.Instance.BombActivate(cell);
                isRunning = false;
            });
        }

        /// <summary>
        /// Makes the icon's particle emission follow m_IsActive; without an effect it only logs an
        /// error.
        /// </summary>
        public override void ParticleEmission()
        {
            if (m_IconEffect == null)
            {
                Debug.LogError("Hammer does not contain prefab with effect");
                return;
            }

            ParticleSystem.EmissionModule emission = m_IconEffect.emission;
            emission.enabled = m_IsActive;
        }

        public override string NameKey()
        {
            return Name;
        }
    }
}
