/*
 * Spawns decorative eagle sprites with drop shadows in Awake, then animates and moves them every
 * frame in Update. Each bird's state is one EagleParam element of m_eagles. FindTarget gives a
 * bird a random straight path across the map, and Update flies the bird along it, choosing a new
 * path when the bird arrives. Wing frames cycle during the first five seconds of each ten-second
 * period, and the birds start at staggered times.
 */
using System;
using UnityEngine;

namespace Map
{
    public class EagleController : MonoBehaviour
    {
        private enum Direction
        {
            left2right,
            right2left
        }

        /// <summary>
        /// Mutable value type: the copy returned by FindTarget must be stored back into m_eagles,
        /// while Update edits array elements in place through the indexer.
        /// </summary>
        private struct EagleParam
        {
            public int frame;
            public float waitTime;
            public float time;
            public tk2dSprite sprite;
            public tk2dSprite shadowSprite;
            public string[] spriteName;
            public Direction direction;
            public Transform m_birdTransform;
            public float m_currentPos;
            public Vector2 m_flyTarget;
        }

        private EagleParam[] m_eagles;
        private Map map;
        private tk2dSpriteCollectionData collectionData;

        const float ANIMATION_SPEED = 10f;
        const float ANIMATION_TIME = 5f;
        const float REPEAT_TIME = 10f;

        [Tooltip("Количетсво птиц")]
        public int eaglesCount = 2;
        [Tooltip("время полета птиц")]
        public float flyTime = 40f;

        private void Awake()
        {
            map = Singleton<Game.Main>.Instance.map;
            m_eagles = new EagleParam[eaglesCount];
            collectionData = map.GetCollectionData("Environment");

            for (int i = 0; i < eaglesCount; i++)
            {
                EagleParam eagle = new EagleParam();
                // -1 matches no frame index, so the first animation step always sets a sprite.
                eagle.frame = -1;
                // Even coin flip: values 0 to 49 out of the 100 possible give left2right.
                eagle.direction = (UnityEngine.Random.Range(0, 100) < 50) ? Direction.left2right : Direction.right2left;

                eagle.spriteName = new string[3] { "eagle_0", "eagle_1", "eagle_2" };
                string sortLayerName = "Clouds";

                GameObject eaglObj = new GameObject("eagle");
                eagle.m_birdTransform = eaglObj.transform;
                eagle.m_birdTransform.SetParent(transform);
                eagle.m_birdTransform.gameObject.SetActive(false);
                eagle.m_birdTransform.gameObject.AddComponent<Eagle>();
                eagle.sprite = eagle.m_birdTransform.gameObject.AddComponent<tk2dSprite>();
                // Spreads start times evenly across flyTime; with the defaults of 2 eagles and 40
                // seconds, the second eagle waits 20 seconds.
                eagle.waitTime = i * flyTime / eaglesCount;

                GameObject shadow = new GameObject("shadow");
                shadow.transform.SetParent(eagle.m_birdTransform);
                shadow.transform.localPosition = new Vector3(-0.4f, -2.8f);
                eagle.shadowSprite = shadow.AddComponent<tk2dSprite>();

                eagle.m_birdTransform.gameObject.SetActive(true);

                eagle.sprite.SetSprite(collectionData, eagle.spriteName[0]);
                eagle.sprite.SortingOrder = 1;
                eagle.sprite.transform.localScale = new Vector3(0.58f, 0.58f, 1f);
                eagle.sprite.GetComponent<Renderer>().sortingLayerName = sortLayerName;
                // A negative x scale mirrors the sprite for birds flying the other way.
                eagle.sprite.scale = (eagle.direction == Direction.left2right) ? Vector3.one : new Vector3(-1f, 1f, 1f);

                eagle.shadowSprite.SetSprite(collectionData, eagle.spriteName[0]);
                eagle.shadowSprite.color = new Color(0f, 0f, 0f, 0.2f);
                eagle.shadowSprite.SortingOrder = 0;
                eagle.shadowSprite.GetComponent<Renderer>().sortingLayerName = sortLayerName;
                // Deriving the shadow from the bird's scale keeps it mirrored the same way, at
                // three quarters of the size.
                eagle.shadowSprite.scale = eagle.sprite.scale * 0.75f;

                eagle.m_birdTransform.gameObject.AddComponent<BoxCollider2D>();

                eagle = FindTarget(eagle);
                
                m_eagles[i] = eagle;
            }
        }

        /// <summary>
        /// Puts the bird at map cell -20 on one axis and aims it at cell 130 on the same axis, then
        /// returns the updated copy. left2right fixes the second coordinate at a random 8..90;
        /// right2left fixes the first at a random -4..100.
        /// </summary>
        private EagleParam FindTarget(EagleParam eaglel)
        {
            if (eaglel.direction == Direction.left2right)
            {
                eaglel.m_currentPos = UnityEngine.Random.Range(8f, 90f);
                eaglel.m_birdTransform.transform.localPosition = map.Cell2WorldPosition(-20, eaglel.m_currentPos);
                eaglel.m_flyTarget = map.Cell2WorldPosition(130, eaglel.m_currentPos);
            }
            else
            {
                eaglel.m_currentPos = UnityEngine.Random.Range(-4f, 100f);
                eaglel.m_birdTransform.transform.localPosition = map.Cell2WorldPosition(eaglel.m_currentPos, -20);
                eaglel.m_flyTarget = map.Cell2WorldPosition(eaglel.m_currentPos, 130);
            }
            return eaglel;
        }

        void Update()
        {
            for(int i = 0; i < m_eagles.Length; i++)
            { 
                m_eagles[i].time += Time.deltaTime;

                if (m_eagles[i].waitTime > m_eagles[i].time)
                    return;
                // Past ten seconds the timer restarts and the initial wait is cleared, so later
                // cycles begin at once.
                if (m_eagles[i].time > REPEAT_TIME)
                {
                    m_eagles[i].time = 0;
                    m_eagles[i].waitTime = 0f;
                }

                // Frames change only during the first five seconds of each cycle; for the rest of
                // the cycle the last frame set stays.
                if (m_eagles[i].time < ANIMATION_TIME)
                {
                    // Ten steps per second over a six-step cycle, folded into a 0,1,2,2,1,0 wing
                    // beat; at time 0.45 the step is 4, which becomes 5 - 4 = 1.
                    int texNum = (int)(m_eagles[i].time * ANIMATION_SPEED) % 6;
                    if (texNum >= 3)
                        texNum = 5 - texNum;

                    if (texNum != m_eagles[i].frame)
                    {
                        m_eagles[i].frame = texNum;
                        m_eagles[i].sprite.SetSprite(collectionData, m_eagles[i].spriteName[texNum]);
                        m_eagles[i].shadowSprite.SetSprite(collectionData, m_eagles[i].spriteName[texNum]);
                    }
                }

                // Moves at most Time.deltaTime units per frame, so the bird travels one unit per
                // second toward its target.
                m_eagles[i].m_birdTransform.localPosition = Vector2.MoveTowards(m_eagles[i].m_birdTransform.position, m_eagles[i].m_flyTarget, Time.deltaTime);
                if ((Vector2)m_eagles[i].m_birdTransform.localPosition == m_eagles[i].m_flyTarget)
                {
                    m_eagles[i] = FindTarget(m_eagles[i]);
                }
            }           
        }
    }
}
