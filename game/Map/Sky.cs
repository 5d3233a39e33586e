/*
 * Creates cloudsCount cloud sprites with shadows once. On each enable it loops them across the map
 * along random rows, and on disable it puts them back at cell (0,0).
 */
using UnityEngine;

namespace Map
{
    public class Sky : MonoBehaviour
    {
        public int cloudsCount = 3;

        private GameObject[] clouds;
        private Tween.Base[] cloudsTweens;

        private Vector3 cloudInitialPosition;

        private void Awake()
        {
            var map = Singleton<Game.Main>.Instance.map;
            cloudInitialPosition = map.Cell2WorldPosition(0, 0);
        }

        private void OnEnable()
        {
            var map = Singleton<Game.Main>.Instance.map;
            // Clouds are built only on the first enable; later enables reuse them and only restart
            // the tweens.
            if (clouds == null)
            {
                clouds = new GameObject[cloudsCount];
                cloudsTweens = new Tween.Base[clouds.Length];

                for (int i = 0; i < clouds.Length; i++)
                {
                    GameObject cloud = new GameObject("cloud");
                    cloud.transform.SetParent(transform);
                    cloud.transform.localPosition = cloudInitialPosition;

                    tk2dSprite sprite = cloud.AddComponent<tk2dSprite>();
                    sprite.SetSprite(map.GetCollectionData("Environment"), "cloud");
                    sprite.SortingOrder = 2;
                    sprite.GetComponent<Renderer>().sortingLayerName = "Clouds";

                    GameObject shadow = new GameObject("shadow");
                    shadow.transform.SetParent(cloud.transform);
                    // The shadow sits offset below its cloud, black at 20% alpha and 1.25 times
                    // larger, and is sorted beneath it (order 0 against 2).
                    shadow.transform.localPosition = new Vector3(0.25f, -1.5f);
                    sprite = shadow.AddComponent<tk2dSprite>();

                    sprite.SetSprite(map.GetCollectionData("Environment"), "cloud");
                    sprite.color = new Color(0f, 0f, 0f, 0.2f);
                    sprite.SortingOrder = 0;
                    sprite.GetComponent<Renderer>().sortingLayerName = "Clouds";
                    sprite.scale = Vector3.one * 1.25f;

                    clouds[i] = cloud;
                }
            }
            
            for (int i = 0; i < clouds.Length; i++)
            {
                // Even-indexed clouds take rows 8 to 24 and odd ones rows 66 to 85, which keeps
                // neighbouring clouds apart.
                float randVal = ((i % 2 == 0) ? UnityEngine.Random.Range(8f, 24f) : UnityEngine.Random.Range(66f, 85f));

                // Each cloud runs from cell x = randVal - 84 to randVal + 84 on row randVal, so
                // randVal 10 gives (-74,10) to (94,10). The second argument spreads the start
                // offsets: with 3 clouds they are 0, 26.7 and 53.3.
                cloudsTweens[i] = Tween.Move(clouds[i], 80, 80f * i / cloudsCount)
                    .From(map.Cell2WorldPosition(-6f + randVal - 22f - 56f, randVal))
                    .To(map.Cell2WorldPosition(24f + randVal + 4 + 56f, randVal))
                    .Loop.Ease(Tween.Ease.linear).Start();
            }
        }

        private void OnDisable()
        {
            for (int i = 0; i < cloudsTweens.Length; i++)
            {
                if(clouds[i] != null)
                {
                    // Resetting the position before stopping leaves the clouds at the spot Awake
                    // cached.
                    clouds[i].transform.localPosition = cloudInitialPosition;
                    cloudsTweens[i].Stop();
                }                
            }
        }
    }
}
