/*
 * A UI component that starts a flight to the goal panel when its light star is killed, but only
 * while the level has a light star target that is not yet complete in the logic state.
 * RequireComponent makes sure an Image is present, Awake caches it, and that image's sprite is
 * used as the trail sprite for the fly effect.
 */
using UnityEngine;
using UnityEngine.UI;

namespace MatchGame
{
    [RequireComponent(typeof(Image))]
    public class LightStarView : MonoBehaviour, IHasTrailForFlyEffect
    {
        private MoveObjectFromLampToTargetsTask m_moveObjectFromLampToTargetsTask;
        private Image m_LightStarImage;

        public MoveObjectFromLampToTargetsTask FlyLightStarTask
        {
            get { return m_moveObjectFromLampToTargetsTask; }
        }

        /// <summary>
        /// Does nothing if no light star target exists or that target is already complete in the
        /// logic state. In that case FlyLightStarTask keeps its earlier value, which is null if no
        /// task was ever made. Otherwise it creates a new task and queues it with the task manager.
        /// </summary>
        public void Kill()
        {
            TargetController.TargetType out_colorElementTargetType;
            if (IsLampObjectInTargets(out out_colorElementTargetType))
            {
                if (GameControllerBase.TargetController.IsLogicStateTargetCompleted(out_colorElementTargetType))
                {
                    return;
                }

                m_moveObjectFromLampToTargetsTask = new MoveObjectFromLampToTargetsTask(this, out_colorElementTargetType);
                GameControllerBase.TaskManager.AddTask(m_moveObjectFromLampToTargetsTask, false);
            }
        }

        /// <summary>
        /// Check is this lamp element in Targets
        /// </summary>
        public bool IsLampObjectInTargets(out TargetController.TargetType colorElementTargetType)
        {
            // Goes through every TargetType value in declaration order and stops at the first one
            // whose target is a LightStarTarget. A null target, or a target of another kind, fails
            // the as-cast and is skipped.
            var targetTypes = System.Enum.GetValues(typeof(TargetController.TargetType));
            foreach (TargetController.TargetType targetType in targetTypes)
            {
                TargetBase target = GameControllerBase.TargetController.GetTarget(targetType);
                var lightStarTarget = target as LightStarTarget;
                if (lightStarTarget != null)
                {
                    colorElementTargetType = targetType;
                    return true;
                }
            }

            // Reached only when no type matched, so the out value is TargetNone and the method
            // returns false.
            colorElementTargetType = TargetController.TargetType.TargetNone;

            return false;
        }

        private void Awake()
        {
            m_LightStarImage = GetComponent<Image>();
        }

        /// <summary>
        /// Reads the sprite again on each access, so it shows the image's current sprite. It
        /// depends on Awake having already cached the Image.
        /// </summary>
        public Sprite TrailSprite
        {
            get { return m_LightStarImage.sprite; }
        }
    }
}
