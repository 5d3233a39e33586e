/*
 * Sets this object's renderer queue and sorting order once on Start, skipping objects without a
 * renderer.
 */
using UnityEngine;

public class MaskController : MonoBehaviour
{
    public int SortOrder = 0;
    public int QueueID = 3000;

    void Start()
    {
        Renderer rend = GetComponent<Renderer>();
        if (rend == null)
            return;

        rend.material.renderQueue = QueueID;
        rend.sortingOrder = SortOrder;
    }
}
