/*
 * Prewarms pooled objects and effects when a level starts, and empties the shared prefab pools on
 * demand. Init does nothing unless m_isEnabled is set. Otherwise it first asks the
 * PrefabPoolManager singleton to build a start pool for each inspector entry. It then requests a
 * fixed series of named effects from the EffectsManager on the same GameObject, and last calls
 * CacheEffects on the game's effect controller. Clear ignores m_isEnabled and goes straight to the
 * pool manager.
 */
using System.Collections.Generic;
using UnityEngine;

namespace MatchGame
{
    public class EffectsPool : MonoBehaviour
    {
        /// <summary>
        /// Each entry pairs a prefab with its start pool size. CachePoolElement walks the list in
        /// order, so an empty list creates no pools.
        /// </summary>
        [HideInInspector] public List<PoolElements> m_PoolElements = new List<PoolElements>();
        /// <summary>
        /// Set only inside CacheEvtaNorEffects, so it stays null until Init runs with m_isEnabled
        /// true.
        /// </summary>
        private EffectsManager m_effectsManager;

        /// <summary>
        /// The flag below gates Init alone; CachePoolElement and Clear are public and run whatever
        /// it holds.
        /// </summary>
        [Header("Управление кэшированием")]
        public bool m_isEnabled = true;

        //Инициализация
        //Заполнение в момент запуска игры
        public void Init()
        {
            // A disabled component skips all three steps below, including the global effect
            // controller's caching.
            if (!this.m_isEnabled)
                return;

            this.CachePoolElement();
            this.CacheEvtaNorEffects();
            GameControllerBase.EffectController.CacheEffects();
        }

        //Очистка в момент сохранения уровня
        public void Clear()
        {            
            // Empties every pool the singleton holds, not only those built from m_PoolElements.
            MonoSingleton<PrefabPoolManager>.Instance.ClearAll();
        }

        /// <summary>
        /// Issues 39 GetEffect requests, numbered 0 to 38 in the comments, each by type and name;
        /// the returned effects are not kept, so only the call itself counts here. The
        /// EffectsManager must sit on the same GameObject: if GetComponent finds none it returns
        /// null, and the first request throws a NullReferenceException.
        /// </summary>
        private void CacheEvtaNorEffects()
        {
            this.m_effectsManager = this.GetComponent<EffectsManager>();

            //Destroy
            //0
            this.m_effectsManager.GetEffect<DestroyObjectEffect>("DestroyObjectEffect");
            //1
            this.m_effectsManager.GetEffect<DestroyObjectEffect>("DestroyObjectEffect-Wave");

            //DustFly
            //2
            this.m_effectsManager.GetEffect<DustFlyEffect>("DustFlyEffect-StarDust");
            //3
            this.m_effectsManager.GetEffect<DustFlyEffect>("DustFlyEffect-StarRays");

            //Explosion
            //4
            this.m_effectsManager.GetEffect<ExplosionEffect>("ExplosionEffect-Big");
            //5
            this.m_effectsManager.GetEffect<ExplosionEffect>("ExplosionEffect-ExtraBig");
            //6
            this.m_effectsManager.GetEffect<ExplosionEffect>("ExplosionEffect-Horizontal");
            //7
            this.m_effectsManager.GetEffect<ExplosionEffect>("ExplosionEffect-Medium");
            //8
            this.m_effectsManager.GetEffect<ExplosionEffect>("ExplosionEffect-Small");
            //9
            this.m_effectsManager.GetEffect<ExplosionEffect>("ExplosionEffect-Vertical");

            //Fly
            //10
            this.m_effectsManager.GetEffect<FlyBonusEffect>("FlyBonusEffect-Star");

            //11
            this.m_effectsManager.GetEffect<FlyEffect>("FlyEffect-Element");
            //12
            this.m_effectsManager.GetEffect<FlyEffect>("FlyEffect-Fall");
            //13
            this.m_effectsManager.GetEffect<FlyEffect>("FlyEffect-Bonus");
            //14
            this.m_effectsManager.GetEffect<FlyEffect>("FlyEffect-Particles");
            //15
            this.m_effectsManager.GetEffect<FlyEffect>("FlyEffect-Ray");
            //16
            this.m_effectsManager.GetEffect<FlyEffect>("FlyEffect-StarParticles");

            //Image
            //17
            this.m_effectsManager.GetEffect<ImageEffect>("ImageEffect-BonusAfterMerge");
            //18
            this.m_effectsManager.GetEffect<ImageEffect>("ImageEffect-CreateSuperChip");
            //19
            this.m_effectsManager.GetEffect<ImageEffect>("ImageEffect-DestroyChip");
            //20
            this.m_effectsManager.GetEffect<ImageEffect>("ImageEffect-DisplacementSmall");
            //21
            this.m_effectsManager.GetEffect<ImageEffect>("ImageEffect-HideChip");
            //22
            this.m_effectsManager.GetEffect<ImageEffect>("ImageEffect-Receive");
            //23
            this.m_effectsManager.GetEffect<ImageEffect>("ImageEffect-Spawn");
            //24
            this.m_effectsManager.GetEffect<ImageEffect>("ImageEffect-StarImageReceive");
            //25
            this.m_effectsManager.GetEffect<ImageEffect>("ImageEffect-StarSlider");
            //26
            this.m_effectsManager.GetEffect<ImageEffect>("ImageEffect-StarTargetReceive");

            //MoveLocalEffect
            //27
            this.m_effectsManager.GetEffect<MoveLocalEffect>("MoveLocalEffect-AfterFall");
            //28
            this.m_effectsManager.GetEffect<MoveLocalEffect>("MoveLocalEffect-WaveDeform");
            //29
            this.m_effectsManager.GetEffect<MoveLocalEffect>("MoveLocalEffect-WaveDestroy");

            //ReceiveEffect
            //30
            this.m_effectsManager.GetEffect<ReceiveEffect>("ReceiveEffect-Star");

            //RotateEffect
            //31
            this.m_effectsManager.GetEffect<RotateEffect>("RotateEffect-Star");

            //SuperChips
            //32
            this.m_effectsManager.GetEffect<HammerEffect>("HammerEffect");
            //33
            this.m_effectsManager.GetEffect<HintEffect>("HintEffect");
            //34
            this.m_effectsManager.GetEffect<StarEffect>("StarEffect");
            //35
            this.m_effectsManager.GetEffect<SuperStarEffect>("SuperStarEffect");
            //36
            this.m_effectsManager.GetEffect<ArrowEffect>("ArrowEffect-Down");
            //37
            this.m_effectsManager.GetEffect<BonusPanelExplosion>("BonusPanelExplosion-Star");

            //38
            this.m_effectsManager.GetEffect<CreateSuperChip>("CreateSuperChip");
        }

        /// <summary>
        /// Being public, this can be called outside Init, and it then runs even when m_isEnabled is
        /// false.
        /// </summary>
        public void CachePoolElement()
        {
            for (int i = 0; i < this.m_PoolElements.Count; i++)
            {
                // Each entry becomes one CreateStartPool call with its prefab, its count and the
                // fixed value 1000; for example an entry with m_PoolCount 10 gives
                // CreateStartPool(prefab, 10, 1000).
                MonoSingleton<PrefabPoolManager>.Instance.CreateStartPool(this.m_PoolElements[i].m_Prefab, this.m_PoolElements[i].m_PoolCount, 1000);
            }
        }

        /// <summary>
        /// Serializable lets Unity store these entries with the component even though the list is
        /// hidden in the inspector.
        /// </summary>
        [System.Serializable]
        public class PoolElements
        {
            public GameObject m_Prefab;
            public int m_PoolCount;
        }
    }
}
