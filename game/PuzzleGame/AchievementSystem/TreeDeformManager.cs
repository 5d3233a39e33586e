using System.Collections.Generic;
using UnityEngine;

namespace PuzzleGame.AchievementSystem
{
    // Sways the map's trees in the wind. Trees are gathered in a list while the town is built;
    // ListToArray (called once the town is synchronized and shown) fixes them into the array the
    // sway runs over, each tree with its own phase.
    public class TreeDeformManager : Singleton<TreeDeformManager>
    {
        public List<Transform> trees = new List<Transform>();
        public float amplitude = 2f;
        public float period = 3f;

        private Transform[] m_trees = new Transform[0];
        private Quaternion[] m_rest = new Quaternion[0];

        public void ListToArray()
        {
            trees.RemoveAll(t => t == null);
            m_trees = trees.ToArray();
            m_rest = new Quaternion[m_trees.Length];
            for (int i = 0; i < m_trees.Length; i++)
                m_rest[i] = m_trees[i].localRotation;
        }

        private void Update()
        {
            if (period <= 0f)
                return;
            for (int i = 0; i < m_trees.Length; i++)
            {
                Transform tree = m_trees[i];
                if (tree == null)
                    continue;
                float phase = (Time.time / period + i * 0.37f) * Mathf.PI * 2f;
                tree.localRotation = m_rest[i] * Quaternion.Euler(0f, 0f, Mathf.Sin(phase) * amplitude);
            }
        }
    }
}
