/*
 * Plays the visual end of a reward: one overload shrinks the quest reward window onto the screen
 * position of a world point, and the other spawns an effect prefab sized to a numeric size at that
 * point. Both are coroutines that end after a fixed 0.5 s wait. The four effect prefabs are loaded
 * from Resources on first use and shared through static fields by every caller of the second
 * overload.
 */
using System;
using System.Collections;
using DG.Tweening;
using Map;
using Quests;
using UnityEngine;

namespace Game.Cutscenes
{
    public abstract class AbstractRewardScene
    {
        /// <summary>
        /// Each prefab is loaded only the first time its size bucket is used and then stays cached
        /// here; every call still instantiates a new copy from it.
        /// </summary>
        private static GameObject _effectOneToOne = null;
        private static GameObject _effectTwoToTwo = null;
        private static GameObject _effectThreeToThree = null;
        private static GameObject _effectFourToFour = null;

        /// <summary>
        /// The coroutine starts the tween and then only waits 0.5 s with WaitForSeconds, so it ends
        /// on its own timer rather than on the tween's completion callback.
        /// </summary>
        protected static IEnumerator SqueezeRewardWindow(Vector3 targetCellWorldPosition, Action onWindowHide=null)
        {
            Main main = Main.Instance;
            Map.Map map = Map.Map.Instance;

            WindowAnimationController fsm = DialogsManager.GetWindowFSMUnityUI("QuestRewardWindow");
            var rewardWindow = fsm.GetComponentInChildren<QuestRewardWindow>(true);

            // The target is projected to the screen by the 3D camera and converted into the
            // window's anchored space, which becomes the window's end position.
            var rect = rewardWindow.GetComponent<RectTransform>();
            var startPosition = rect.anchoredPosition;
            Vector2 screenPoint = main.camera3D.WorldToScreenPoint(targetCellWorldPosition);
            Vector2 localPoint;
            RectTransformUtility.ScreenPointToLocalPointInRectangle(rect.parent as RectTransform, screenPoint, main.cameraUGUI, out localPoint);
            // anchoredPosition and localPosition differ by a fixed offset set by the anchors, so
            // adding the parent-local target and subtracting localPosition gives the target in
            // anchoredPosition space.
            var viewportPosition = startPosition + localPoint - (Vector2)rect.localPosition;

            Tween.Value(0.5f, 0f)
                .From(0f)
                .To(1f)
                .OnUpdate(
                    (float v) => {
                        // Raising v to the fourth power eases in: at v = 0.5, d = 0.0625, so the
                        // window has covered 6.25% of its path and is still at 93.75% scale; at v
                        // = 1 it sits on the target with scale 0.
                        float d = v * v * v * v;
                        Vector2 pos = new Vector2(Mathf.Lerp(startPosition.x, viewportPosition.x, d), Mathf.Lerp(startPosition.y, viewportPosition.y, d));
                        rect.anchoredPosition = pos;
                        rect.localScale = Vector3.one * (1 - d);
                    }
                )
                .OnComplete(
                    () =>
                    {
                        // The window is hidden only once the tween completes, and onWindowHide
                        // runs after that hide.
                        fsm.Hide(false, true);
                        if (onWindowHide != null)
                            onWindowHide();
                    }
                )
                .RealTime
                .Start();

            yield return new WaitForSeconds(0.5f);
        }

        /// <summary>
        /// This overload leaves the reward window alone and only plays an effect. size is bucketed
        /// by the thresholds 1, 4 and 9: for example size 6 fails the &lt;= 4 test and passes &lt;=
        /// 9, so the 3x3 effect is used, and anything above 9 gets the 4x4 one.
        /// </summary>
        protected static IEnumerator SqueezeRewardWindow(Vector3 targetCellWorldPosition, float size)
        {
            // Every effect is placed at z = -1, whatever depth was passed; the Vector3 parameter
            // is a copy, so the caller's vector is unchanged.
            targetCellWorldPosition.z = -1;
            if (size <= 1) {
                if (_effectOneToOne == null) {
                    _effectOneToOne = UnityEngine.Resources.Load<GameObject>("decoration_upgrade_effect_1x1");
                }

                var effect = UnityEngine.Object.Instantiate(_effectOneToOne, targetCellWorldPosition, Quaternion.identity);
                effect.SetActive(true);
            } else if (size <= 4) {
                if (_effectTwoToTwo == null) {
                    _effectTwoToTwo = UnityEngine.Resources.Load<GameObject>("decoration_upgrade_effect_2x2");
                }

                var effect = UnityEngine.Object.Instantiate(_effectTwoToTwo, targetCellWorldPosition, Quaternion.identity);
                effect.SetActive(true);
            } else if (size <= 9) {
                if (_effectThreeToThree == null) {
                    _effectThreeToThree = UnityEngine.Resources.Load<GameObject>("decoration_upgrade_effect_3x3");
                }

                var effect = UnityEngine.Object.Instantiate(_effectThreeToThree, targetCellWorldPosition, Quaternion.identity);
                effect.SetActive(true);
            } else {
                if (_effectFourToFour == null) {
                    _effectFourToFour = UnityEngine.Resources.Load<GameObject>("decoration_upgrade_effect_4x4");
                }

                var effect = UnityEngine.Object.Instantiate(_effectFourToFour, targetCellWorldPosition, Quaternion.identity);
                effect.SetActive(true);
            }

            // The spawned effect object is not destroyed or tracked here.
            yield return new WaitForSeconds(0.5f);
        }
    }
}
