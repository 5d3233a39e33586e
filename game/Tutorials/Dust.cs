/*
 * Introduces dust. It waits for the clouds, waits out any flying puzzle reward with touches
 * locked, and switches off the HUD buttons. It then sets currency to 400 and reveals the dust
 * indicator with its buttons disabled. It drops dust if none exists, waits for the collected
 * signal and hides the indicator. Finally, on the map, it waits for the dialogue to end and starts
 * the Decoration tutorial.
 */
using System.Collections;
using UnityEngine;
using Game;
using Map.Prizes;
using Map;
using Game.Windows.UnityGui;

namespace Tutorials
{
    public class Dust : Base
    {
        
        protected override int TutorialAnalyticsId { get { return 5; } }

        protected override IEnumerator Run()
        {   
            CloudsTransition cloudsTransition = Singleton<Main>.Instance.synchronizer.cloudsTransition;

            while(cloudsTransition.AreMoving)
                yield return null;

            Map.Prizes.Base flyingPuzzle = map.prizes.prizes.Find(p => p.identifier == "puzzlereward");

            TouchLocker.Lock (-1);

            // Waits for the reward's collection time plus 1.35 s.
            if (flyingPuzzle != null)
                yield return new WaitForSeconds(flyingPuzzle.m_CollectionTime + 1.35f);
            
            yield return StartCoroutine(map.m_HUD.SmoothSwitchAllHUDButtons(false));
            TouchLocker.Unlock(false);

            GameObject dustIndicatorGO = map.m_HUD.m_DustButton.transform.parent.gameObject;
            
            // Replaces the currency with 400 rather than adding to it.
            Game.State.current.GameCurrency = new SafeInt (400);

            yield return StartCoroutine(RevealNewHudElement
                             (dustIndicatorGO.GetComponent <RectTransform> (), 
                TutorialArrow.Side.Left,
                () =>
                {
                    //Appears on screen earlier than RevealNewHudElement was finished, so we activate it at first and lock after.
                    dustIndicatorGO.SetActive(true);

                    map.m_HUD.m_DustButton.AttachedButton.enabled = false;
                    map.m_HUD.m_DustPlusButton.AttachedButton.enabled = false;
                }));

            if (map.prizes.prizes.Find(p=>p.identifier == "dust") == null)
				yield return StartCoroutine (DropDust ());

            // Yielding the enumerator directly runs WaitForSignal as a nested coroutine.
            yield return WaitForSignal (Tutorial.Signal.DustRewardCollected);
            yield return new WaitForSeconds(0.3f);

            // Not awaited: Run ends while the hide animation runs on the map.
            StartCoroutine(HideHudElement
                (dustIndicatorGO.GetComponent<RectTransform>(),
                    TutorialArrow.Side.Left,
                    () =>
                    {
                        map.m_HUD.m_DustButton.AttachedButton.enabled = false;
                        map.m_HUD.m_DustPlusButton.AttachedButton.enabled = false;
                    }));

            // Started on the map, so it outlives this component once the step completes.
            map.StartCoroutine(WaitForDialogEnd());
        }

        private IEnumerator DropDust()
        {            
            MapObject house = map.MapObjectsController.FindExistingObject("b_wonderTower");

            // Offset from the tower's cell: a tower at (50, 40) puts the dust at (47, 46).
            Vector2 dustFinalCellsPosition = new Vector2(house.x - 3, house.y + 6);
            Vector2 dustFinalPosition = map.Cell2WorldPosition (dustFinalCellsPosition.x, dustFinalCellsPosition.y);
            
            Map.Prizes.Dust dust = map.prizes.CreateAndDropFromSky (dustFinalPosition, "dust") as Map.Prizes.Dust;
            dust.icon.color = new Color (dust.icon.color.r, dust.icon.color.g, dust.icon.color.b, 0);
            dust.SetCount (250);
            dust.autoCollectTime = Mathf.RoundToInt (6);
            
            yield return null;
        }

        private IEnumerator WaitForDialogEnd()
        {
            CutSceneManager cutSceneManager = Singleton<CutSceneManager>.Instance;

            while(cutSceneManager.IsDialogPlaying)
                yield return new WaitForSeconds(0.1f);

            // The quests button is disabled just before the Decoration tutorial starts 0.1 s
            // later.
            map.m_HUD.m_QuestsButton.AttachedButton.enabled = false;

            Tween.Delay(0.1f, () =>
                {
                    Tutorial.StartTutorial(Tutorial.Type.Decoration);
                }).Start();
        }
    }
}
