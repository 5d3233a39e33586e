/*
 * Keeps two parallel lists, one transform and one velocity per piece at the same index. shatter
 * fills them, Update moves the pieces every frame, and reset empties them. The m_shattered flag
 * makes a second shatter do nothing until reset. The object's own SpriteRenderer is hidden while
 * pieces exist and shown again on reset.
 */
using System.Collections.Generic;
using UnityEngine;

namespace SpriteShatter
{
    // Breaks the object's sprite into a grid of pieces that fly apart and fall, and puts it back
    // whole on reset. The pieces are children carrying the same sprite.
    public class Shatter : MonoBehaviour
    {
        public int horizontalPieces = 4;
        public int verticalPieces = 4;
        public float explodeSpeed = 2f;
        public float gravity = 4f;

        private readonly List<Transform> m_pieces = new List<Transform>();
        private readonly List<Vector3> m_velocities = new List<Vector3>();
        private bool m_shattered;

        public void shatter()
        {
            if (m_shattered)
                return;
            SpriteRenderer whole = GetComponent<SpriteRenderer>();
            if (whole == null)
                return;
            m_shattered = true;
            Vector3 size = whole.bounds.size;
            // Counts below 1 are treated as 1.
            int columns = Mathf.Max(1, horizontalPieces), rows = Mathf.Max(1, verticalPieces);
            for (int c = 0; c < columns; c++)
            {
                for (int r = 0; r < rows; r++)
                {
                    GameObject piece = new GameObject(name + " piece " + c + "," + r);
                    piece.transform.SetParent(transform, false);
                    // The centre of cell (c, r) relative to the sprite centre: with 4 columns and
                    // a sprite 2 units wide, column 0 sits at (0.125 - 0.5) * 2 = -0.75.
                    Vector3 offset = new Vector3(((c + 0.5f) / columns - 0.5f) * size.x, ((r + 0.5f) / rows - 0.5f) * size.y, 0f);
                    piece.transform.localPosition = offset;
                    // Each piece draws the whole sprite shrunk to one cell's size.
                    piece.transform.localScale = new Vector3(1f / columns, 1f / rows, 1f);
                    SpriteRenderer renderer = piece.AddComponent<SpriteRenderer>();
                    renderer.sprite = whole.sprite;
                    renderer.color = whole.color;
                    renderer.sortingOrder = whole.sortingOrder;
                    m_pieces.Add(piece.transform);
                    // Pieces fly out from the centre; a piece exactly at the centre, possible with
                    // odd counts, goes straight up.
                    Vector3 direction = offset.sqrMagnitude > 0f ? offset.normalized : Vector3.up;
                    // Speed varies from half to one and a half times explodeSpeed.
                    m_velocities.Add(direction * explodeSpeed * Random.Range(0.5f, 1.5f));
                }
            }
            whole.enabled = false;
        }

        public void reset()
        {
            foreach (Transform piece in m_pieces)
                if (piece != null)
                    Destroy(piece.gameObject);
            m_pieces.Clear();
            m_velocities.Clear();
            SpriteRenderer whole = GetComponent<SpriteRenderer>();
            if (whole != null)
                whole.enabled = true;
            m_shattered = false;
        }

        private void Update()
        {
            float dt = Time.deltaTime;
            for (int i = 0; i < m_pieces.Count; i++)
            {
                // Destroyed pieces are skipped; velocities stay matched to pieces by index.
                if (m_pieces[i] == null)
                    continue;
                // Velocity is updated before position, so gravity already acts in the first frame.
                m_velocities[i] += Vector3.down * gravity * dt;
                m_pieces[i].localPosition += m_velocities[i] * dt;
            }
        }
    }
}
