/*
 * Moves an object in an ellipse around deltaPosition, 0.1 by 0.08 scaled by direction, starting at
 * a random phase so several copies move out of step.
 */
using UnityEngine;

namespace Map.Buildings
{
    public class WonderTower : MonoBehaviour
    {
        const float TwoPI = Mathf.PI * 2;
        public Vector3 deltaPosition;
        float f;

        public float speed = 1f;
        public Vector2 direction = Vector2.one;

        void Awake()
        {
            f = Random.Range(0, TwoPI);
        }

        void Update()
        {
            transform.localPosition = deltaPosition + new Vector3(
                direction.x * Mathf.Cos(f) * 0.1f,
                direction.y * Mathf.Sin(f) * 0.08f
            );
            f = (f + Time.deltaTime * speed) % TwoPI;
        }
    }
}
