/*
 * Makes a visual object, plus any registered extra objects, trail behind this component's
 * transform with a spring-and-friction motion computed in each LateUpdate. A small state enum
 * decides whether the motion runs. Init sets it up on first use, and OnDisable resets it so the
 * next use initializes again. Named presets supply the spring, friction and start threshold.
 * ImpossibleSwap offsets the followed point by swapPower so the visual starts displaced and
 * springs back to the transform.
 */
using System.Collections.Generic;
using UnityEngine;

namespace MatchGame
{
    public class ElementMove : MonoBehaviour
    {
        [SerializeField] private GameObject m_object;
        List<GameObject> m_controlledObjectsList = new List<GameObject>();

        Vector3 leftRightMove; //Для движения в лево и в право
        Vector3 upDownMove; //Движения вверх и вниз
        /// <summary>
        /// Where the visual object was last placed; each frame the spring pulls it from here toward
        /// this transform's position.
        /// </summary>
        private Vector3         m_LastRootPosition = Vector3.zero;
        /// <summary>
        /// The spring's velocity, carried between frames and zeroed whenever motion restarts.
        /// </summary>
        private Vector3         v                  = Vector3.zero;
        private ElasticPreset   m_currentPreset;
        private PlayedStates    m_isPlayed;
        /// <summary>
        /// Stays false until the gap to the transform exceeds the preset threshold; while it is
        /// false the visual holds still.
        /// </summary>
        private bool            m_isMovementStarted;

        [SerializeField, Tooltip("swap Power")]
        private float swapPower = 0.17f;

        public struct ElasticPreset {
            public string name;
            [Tooltip("Нарастание скорости")]
            public float spring;
            [Tooltip("Затухание скорости")]
            public float friction;
            [Tooltip("Разность по расстоянию для \nзадержки старта опадения")]
            public float threhold;

            public bool forceResetBeforeApply;
        }

        /// <summary>
        /// SwitchPresetTo searches this list by name and takes the first match.
        /// </summary>
        public List<ElasticPreset> m_PresetsList = new List<ElasticPreset>() {
            new ElasticPreset() { name = "default",     spring = 0.21f, friction = 0.61f, threhold = 0},
            new ElasticPreset() { name = "teleportIn",  spring = 0.8f,  friction = 0.6f, threhold = 0},
            new ElasticPreset() { name = "teleportOut", spring = 0.8f,  friction = 0.6f, threhold = 0},
            new ElasticPreset() { name = "generator",   spring = 0.21f, friction = 0.61f, threhold = 0},
        };

        public List<GameObject> ControlledObjectsList
        {
            get { return m_controlledObjectsList; }
        }

        public void Stop()
        {
            m_isPlayed          = PlayedStates.Disabled;
        }

        public void ForceStop()
        {
            // Init runs first so that a preset and the swap offsets exist even when ForceStop is
            // the first call. Once the state is Disabled, StartMove no longer calls Init.
            if(m_isPlayed == PlayedStates.Unknown)
                Init();
            
            m_isPlayed = PlayedStates.Disabled;
            m_object.transform.position = transform.position;
            foreach(var item in  m_controlledObjectsList) {
                if(item != null)
                    item.transform.position = transform.position;
            }
        }

        private void Start()
        {
            // StartMove or SwitchPresetTo may already have initialized before Start; returning
            // here keeps their preset and position.
            if(m_isPlayed != PlayedStates.Unknown)
                return;

            Init();
        }

        void OnDisable()
        {
            // Unknown makes the next StartMove, ForceStop or SwitchPresetTo call Init again, which
            // resets the preset to default.
            m_isPlayed = PlayedStates.Unknown;
        }

        void Init()
        {
            m_isPlayed = PlayedStates.Enabled;
            leftRightMove       = new Vector3(swapPower, 0, 0);
            upDownMove          = new Vector3(0f, swapPower);

            m_LastRootPosition  = gameObject.transform.position;
            m_isMovementStarted = false;
            v                   = Vector3.zero;

            // The state is set to Enabled above, before this call, because SwitchPresetTo calls
            // StartMove under Unknown, and StartMove would call Init again.
            SwitchPresetTo("default");
        }

        public void AddObjectToControl(GameObject obj) {
            m_controlledObjectsList.Add(obj);
        }

        public void StartMove()
        {
            if(m_isPlayed == PlayedStates.Unknown)
                Init();

            m_isPlayed = PlayedStates.Enabled;

            // Pinning the last position to the current transform leaves no gap, so nothing moves
            // until the transform does.
            m_LastRootPosition  = gameObject.transform.position;
            m_isMovementStarted = false;
            v                   = Vector3.zero;
        }

        public void ImpossibleSwap(SwapElementsController.Direction direction)
        {
            SwitchPresetTo("teleportOut");
            switch (direction)
            {
                case SwapElementsController.Direction.up:
                    // The follow point is placed swapPower away in the swipe direction; LateUpdate
                    // then sees a gap and springs the visual back onto the transform.
                    m_LastRootPosition = gameObject.transform.position + upDownMove;
                    break;
                case SwapElementsController.Direction.donw:
                    m_LastRootPosition = gameObject.transform.position - upDownMove;
                    break;
                case SwapElementsController.Direction.left:
                    m_LastRootPosition = gameObject.transform.position - leftRightMove;
                    break;
                case SwapElementsController.Direction.right:
                    m_LastRootPosition = gameObject.transform.position + leftRightMove;
                    break;
                default:
                    break;
            }
        }

        void LateUpdate()
        {
            if(m_isPlayed == PlayedStates.Disabled || m_isPlayed == PlayedStates.Unknown)
                return;

            Vector3 newPos = m_LastRootPosition;

            // diff is the gap from the visual to the transform. With the default preset, a gap of
            // 1 gives v = 1 × 0.21 × 0.61 ≈ 0.128 after the first frame, and the visual moves that
            // far toward the transform.
            var diff = gameObject.transform.position - newPos;
            if(!m_isMovementStarted && diff.magnitude > m_currentPreset.threhold) {
                m_isMovementStarted = true;
            }

            if(!m_isMovementStarted) {
                m_object.transform.position = m_LastRootPosition;
                return;
            }

            v += diff * m_currentPreset.spring;
            v *= m_currentPreset.friction;
            newPos += v;

            ChangePosition(newPos);

            // Once the velocity is about zero, motion waits again for the gap to pass the
            // threshold.
            if(m_isMovementStarted && Mathf.Approximately(v.sqrMagnitude, 0f)) {
                m_isMovementStarted = false;
            }
        }

        void ChangePosition(Vector3 newPos)
        {
            m_object.transform.position = newPos;
            // Storing the new position makes it the starting point for the next frame's gap.
            m_LastRootPosition = newPos;

            foreach(var item in m_controlledObjectsList) {
                if(item != null)
                    item.transform.position = newPos;
            }
        }

        public void SwitchPresetTo(string name, bool resetBeforeApply = false)
        {
            // Switching a preset before any start initializes first, through StartMove and Init.
            if(m_isPlayed == PlayedStates.Unknown)
                StartMove();

            for(int i = 0; i < m_PresetsList.Count; ++i) {
                if (m_PresetsList[i].name == name) {
                    m_currentPreset = m_PresetsList[i];
                    if (resetBeforeApply) {
                        // resetBeforeApply snaps every object onto the transform and restarts with
                        // zero velocity, keeping the preset just chosen.
                        ForceStop();
                        StartMove();
                    }
                    return;
                }
            }

            // An unknown name leaves the previous preset in place.
            Debug.LogError(string.Format("ElementMove.cs: can't find move preset by name '{0}'", name));
        }

        private enum PlayedStates
        {
            Unknown,
            Disabled,
            Enabled
        }
    }
}
