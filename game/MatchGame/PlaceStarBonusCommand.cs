/*
 * While the star bonus logic state is full, picks target cells and places stars there. Cells found
 * by colour near a target are preferred, with any victim as the fallback. Placement calls Play
 * again, so the command repeats until the state is no longer full or no candidate is found, then
 * finishes.
 */
using System;


namespace MatchGame
{
  public class PlaceStarBonusCommand : BaseCommand
  {
    public PlaceStarBonusCommand(bool isNeedRunTasks) : base(isNeedRunTasks) {}

    public override void Play(Action onComplete = null)
    {
      if(GameControllerBase.StarBonusController.IsLogicStateFull == false)
      {
        FinishCommand(onComplete);
        return;
      }

      bool isPlaceStarNearTarget = GameControllerBase.StarBonusController.IsPlaceStarNearTarget;

      var starCandidat = StarBonusFindCandidateController.FindVictimWithColorNear(isPlaceStarNearTarget, null);

      if(starCandidat == null || starCandidat.Count == 0)
      {
        starCandidat = StarBonusFindCandidateController.FindVictim(null);
      }

      if(starCandidat != null && starCandidat.Count > 0)
      {
        GameControllerBase.StarBonusController.PlaceStars(starCandidat,
                                                          () =>
                                                          {
                                                            Play(onComplete);
                                                          });
      }
      else
      {
        FinishCommand(onComplete);
      }
    }
  }
}
