using System;
using System.Collections;
using UnityEngine;

namespace Map.Prizes
{
    /// <summary>
    /// A reward on the town map or in a window. It is collected by a tap, by selecting the building
    /// it dropped from, or automatically after a delay; collecting grants it at once, then it flies
    /// to its target and leaves the map's prize list when it lands.
    /// </summary>
    public class Base : MonoBehaviour
    {
        const float DefaultAutocollectDelay = 1f;

        public string identifier;
        public float m_CollectionTime = 0.8f;
        public float m_DropTime = 0.5f;
        // Height of the arc a flight bulges by; 0 flies straight.
        public float m_FlightArc;
        public GameObject m_Arrow;
        public GameObject m_CollectEffect;

        [NonSerialized] public bool m_IsTutorial;
        [NonSerialized] public Map map;
        [NonSerialized] public MapObject mapObject;

        public Action complete;

        protected int m_Count = 1;
        protected Transform m_Target;
        protected Transform m_EffectRoot;

        float m_AutoCollectDelay = -1f;
        bool m_Collected;
        bool m_Moving;
        Vector3 m_From, m_To;
        float m_MoveTime, m_MoveDuration;

        public int Count { get { return m_Count; } }
        public bool IsCollected { get { return m_Collected; } }

        /// <summary>Seconds until the prize collects itself; 0 or less turns auto-collect off.</summary>
        public int autoCollectTime
        {
            get { return m_AutoCollectDelay < 0 ? 0 : Mathf.CeilToInt(m_AutoCollectDelay); }
            set { m_AutoCollectDelay = value > 0 ? value : -1f; }
        }

        public void SetupAutocollect(float delay) { m_AutoCollectDelay = delay; }

        /// <summary>Types with a static Autocollect flag collect new prizes by themselves while it is on.</summary>
        protected virtual bool AutocollectOn { get { return false; } }

        public void SetTarget(Transform target, Transform effectRoot)
        {
            m_Target = target;
            m_EffectRoot = effectRoot;
        }

        /// <summary>Where the prize flies when collected when no target was set; null lands in place.</summary>
        protected virtual Transform DefaultTarget { get { return null; } }

        public virtual void ShowArrow()
        {
            if (m_Arrow != null) m_Arrow.SetActive(true);
        }

        protected virtual void Start()
        {
            // Tutorial prizes wait for the player unless a delay was set explicitly.
            if (m_AutoCollectDelay < 0 && !m_IsTutorial && AutocollectOn)
                m_AutoCollectDelay = DefaultAutocollectDelay;
        }

        protected virtual void Update()
        {
            if (m_Moving)
            {
                m_MoveTime += Time.deltaTime;
                float t = m_MoveDuration > 0 ? Mathf.Clamp01(m_MoveTime / m_MoveDuration) : 1f;
                transform.position = Vector3.Lerp(m_From, m_To, t) + Vector3.up * (m_FlightArc * Mathf.Sin(t * Mathf.PI));
                OnMoveStep(t);
                if (t < 1f) return;
                m_Moving = false;
                if (m_Collected) Land();
                return;
            }
            if (!m_Collected && m_AutoCollectDelay >= 0)
            {
                m_AutoCollectDelay -= Time.deltaTime;
                if (m_AutoCollectDelay <= 0) Collect();
            }
        }

        void OnMouseUpAsButton() { Collect(); }

        /// <summary>Grants the prize once, then sends it flying to its target.</summary>
        public virtual void Collect()
        {
            if (m_Collected) return;
            m_Collected = true;
            if (m_Arrow != null) m_Arrow.SetActive(false);
            Give();
            if (map != null) map.Dirty = true;
            OnCollected();
            Transform target = m_Target != null ? m_Target : DefaultTarget;
            MoveTo(transform.position, target != null ? target.position : transform.position, m_CollectionTime);
        }

        /// <summary>Adds the prize to the player's resources; display-only prizes add nothing.</summary>
        protected virtual void Give() { }

        protected virtual void OnCollected()
        {
            if (identifier == "scrollreward") Tutorial.Trigger(Tutorial.Signal.ScrollRewardCollected);
        }

        protected virtual void OnMoveStep(float t) { }

        public void MoveTo(Vector3 from, Vector3 to, float duration)
        {
            m_From = from;
            m_To = to;
            m_MoveTime = 0;
            m_MoveDuration = duration;
            m_Moving = true;
            transform.position = from;
        }

        void Land()
        {
            if (map != null) map.prizes.prizes.Remove(this);
            if (m_CollectEffect != null)
            {
                Transform root = m_EffectRoot != null ? m_EffectRoot : m_Target;
                if (root != null) Instantiate(m_CollectEffect, root.position, Quaternion.identity, root);
            }
            if (complete != null) complete();
            Destroy(gameObject);
        }

        public virtual Hashtable ToHashtable()
        {
            Vector3 p = transform.localPosition;
            var t = new Hashtable { { "identifier", identifier }, { "x", p.x }, { "y", p.y }, { "z", p.z }, { "count", m_Count } };
            if (mapObject != null)
            {
                t["objectX"] = mapObject.x;
                t["objectY"] = mapObject.y;
            }
            return t;
        }

        public virtual void FromHashtable(Hashtable t)
        {
            if (t["count"] != null) m_Count = Convert.ToInt32(t["count"]);
        }
    }
}
