/*
 * Clicking the left mouse button calls shatter() on this object's SpriteShatter.Shatter component,
 * and clicking the right button calls reset().
 */
using UnityEngine;

public class Circus : MonoBehaviour
{

    void Start()
    {

    }

    void Update()
    {
        // Left click is checked first, so if both buttons go down in the same frame, only
        // shatter() runs.
        if (Input.GetMouseButtonDown(0))
        {
            GetComponent<SpriteShatter.Shatter>().shatter();
        }
        else if (Input.GetMouseButtonDown(1))
        {
            GetComponent<SpriteShatter.Shatter>().reset();
        }
    }
}
