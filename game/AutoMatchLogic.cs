/*
 * Resolves matches on the board without player input, looping until the board settles. Each found
 * match is deleted, and turned into a super when its pattern rewards one, then the search runs
 * again. When no match remains, elements fall and the check repeats. Once stable, end-of-cascade
 * commands run. The logic then shuffles the field, or moves the lily platform and restarts, or
 * finishes by calling the stored callback.
 */
using MatchGame;

public class AutoMatchLogic : BasePartLogic
{
    /// <summary>
    /// Stored because OnPlay and CheckFinishAutomatch re-enter OnPlay through callbacks and must
    /// keep passing the same completion along.
    /// </summary>
    private System.Action m_onComplite;

    public AutoMatchLogic()
    {
    }

    protected override void OnPlay(System.Action onComplete)
    {
        m_onComplite = onComplete;

        Matcher.MatchResult mathResult = Matcher.FindMatch();

        if (mathResult != null)
        {
            LogicCommands.Enqueue(new FreeBearCommand(true));

            // With a super reward, the delete command gets false as its third argument and
            // CreateSuperByElementsCommand builds the super from the match. Otherwise the delete
            // gets true.
            if (mathResult.PatternDescription.m_SuperSellReward != GameElementSuper.SuperElementType.None)
            {
                LogicCommands.Enqueue(new DeleteElementsCommand(mathResult.PattenrMatchResult.MatchedCells, true, false));
                LogicCommands.Enqueue(new CreateSuperByElementsCommand(mathResult,true, null));
            }
            else
            {
                LogicCommands.Enqueue(new DeleteElementsCommand(mathResult.PattenrMatchResult.MatchedCells, true, true));
            }

            RunCommands(() =>
            {
                // The deleted-super list is cleared before the next search, so each round starts
                // with it empty.
                SuperElementBaseView.ClearDeletedSuperCellsList(); OnPlay(m_onComplite);
            });
        }
        else
        {
            // The bear and fall commands are queued only when the task manager processes this
            // callback.
            GameControllerBase.TaskManager.ProcessTask(() =>
            {
                LogicCommands.Enqueue(new FreeBearCommand(true));
                LogicCommands.Enqueue(new FallElementsCommand(true));
                RunCommands(CheckFinishAutomatch);
            });
        }
    }

    private void CheckFinishAutomatch()
    {
        Matcher.MatchResult mathResult = Matcher.FindMatch();

        if (mathResult != null)
        {
            // A fall can form new matches, so the whole cycle starts again from OnPlay.
            OnPlay(m_onComplite);
        }
        else
        {
            LogicCommands.Enqueue(new GenerateSandCommand(true));
            LogicCommands.Enqueue(new LampUpgradeCommand(true));
            LogicCommands.Enqueue(new FreeBearCommand(true));
            LogicCommands.Enqueue(new PlaceStarBonusCommand(true));
            LogicCommands.Enqueue(new GunRotateCommand(true));
            RunCommands(() =>
            {
                // The field is shuffled only when no move is possible, the targets are not met and
                // TurnsLeftLogic is nonzero.
                if (!GameControllerBase.PossibleMatchController.HasPossibleMatches() && !GameControllerBase.TargetController.IsLogicStatesTargetsCompleted()
                && GameControllerBase.Instance.TurnsLeftLogic != 0)
                {
                    GameControllerBase.GameFieldController.ShuffleField();
                }
                else if (GameControllerBase.TransporterController.CanMovePlatform)
                {
                    // Moving the lilies changes the board, so OnPlay runs again afterwards.
                    GameControllerBase.TransporterController.MoveLilies(() => { OnPlay(m_onComplite); });
                }
                else
                {
                    if (!GameControllerBase.TargetController.IsLogicStatesTargetsCompleted() && GameControllerBase.Instance.TurnsLeftLogic != 0)
                    {
                        GameControllerBase.TutorialController.TryUpdate();
                    }

                    if (m_onComplite != null)
                        m_onComplite();
                }
            });
        }
    }
}
