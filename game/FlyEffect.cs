/*
 * Flies a set of UI items toward a target point, each along its own curved move with scale, and
 * optionally with shadows, fading, particles and a sprite trail. Configuration must run before
 * Play. It stores the items, target and callback and computes a flight time for each item, either
 * interpolated between two configured distances or from distance and speed, and records which item
 * flies longest. OnPlay then starts shadows and alpha from those times and launches one move per
 * item. Each arrival releases that item's attached objects and calls the reach callback, and the
 * longest item's arrival also reports the effect finished.
 */
using DG.Tweening;
using GameServices;
using System;
using System.CodeDom;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class FlyEffect : BaseEffect
{
  /// <summary>
  /// Items to fly, set by Configuration; every per-item array in this class is indexed in the same
  /// order.
  /// </summary>
  private RectTransform[] m_Items;
  private Vector3 m_Target;
  private Action<RectTransform> m_onReachTarget;
  /// <summary>
  /// Flight time in seconds for each item, parallel to m_Items; filled by Configuration and read by
  /// the shadows, the alpha fade and the move launch.
  /// </summary>
  private float[] m_durations;
  /// <summary>
  /// Fade delay from the Duration branch of Configuration: the item's time minus
  /// m_MainAlpha.Radius, e.g. 1.5 s with Radius 0.3 gives 1.2 s. Each item overwrites it, so the
  /// last item's value remains.
  /// </summary>
  float m_delayAlpha;
  /// <summary>
  /// Index of the item with the longest time; only its arrival calls effectFinished. On a tie the
  /// earlier index is kept because the comparison is strict.
  /// </summary>
  int m_maxDuration;

  [SerializeField, Tooltip("Тип полёта. По времени или по скорости")]
  private FlyType m_flyType;

  /// <summary>
  /// The two min fields are a cell converted by FromCellPosToXYpos; its distance from the target
  /// becomes distanceMin, which maps to m_MinDistanceTimeMove. The max fields give distanceMax the
  /// same way.
  /// </summary>
  [SerializeField, Space(10), Tooltip("Указываем минимальное ячейку и максимальную ячейку")]
  private int m_distanceCellMinFirst;

  [SerializeField]
  private int m_distanceCellMinTwo;

  [SerializeField, Space(10)]
  private int m_distanceCellMaxFirst;

  [SerializeField]
  private int m_distanceCellMaxTwo;
  /// <summary>
  /// Flight seconds at or below distanceMin and at or above distanceMax in the Duration fly type;
  /// distances in between are interpolated linearly.
  /// </summary>
  [Space(10)]
  public float m_MinDistanceTimeMove = 1f;

  public float m_MaxDistanceTimeMove = 2f;

  /// <summary>
  /// Units per second in the speed fly type; time is distance divided by this, so it must be
  /// positive to give finite times.
  /// </summary>
  [SerializeField, Tooltip("Скорость полёта")]
  private float m_Speed;

  [Tooltip("Настройки перемещения к цели")]
  public CurveMoveEffectActionSettings m_moveSettings;

  [Tooltip("Настройки изменения размера объекта во время полёта")]
  public CurveScaleEffectActionSettings m_scaleSettings;

  /// <summary>
  /// Added to each item's world position before it moves and to each shadow's start point, so an
  /// item and its shadow leave from the same shifted spot.
  /// </summary>
  [Tooltip("Offest for start fly position")]
  public Vector2 _StartFlyOffset = new Vector2();
  // Инициализация тени
  [Header("Тень"), Tooltip("Добавить тень или нет")]
  public bool m_shadowEnable;
  [Header("Alpha"), Tooltip("add Alpha Effect")]
  public bool m_AlphaEnable;
  [Header("Alpha Child"), Tooltip("Обязательно должен присутствовать canvasGroup")]
  public bool m_AlphaChilds;

  [Tooltip("Префаб тени"), Space(10)]
  public Image m_shadowPrefab;

  [Tooltip("Настройки следования тени за объектом")]
  public CurveMoveEffectActionSettings m_moveShadowSettings;

  [Tooltip("Настройки изменения размера тени")]
  public CurveScaleEffectActionSettings m_scaleShadowSettings;

  [Tooltip("Настройки изменения прозрачности тени")]
  public CurveAlphaEffectActionSettings m_alphaShadowSettings;

  [Tooltip("Настройки изменения прозрачности")]
  public CurveAlphaEffectActionSettings m_MainAlpha;

  // Инициализация частиц
  [Header("Частицы"), Tooltip("Добавить шлейф при движении или нет")]
  public bool m_enableTrail;

  [Tooltip("Шлейф объекта")]
  public ParticleSystem m_trailPrefab;

  [Tooltip("Добавить частицы при движении")]
  public bool m_enableParticles;

  [Tooltip("Шлейф частиц")]
  public ParticleSystem m_particlesPrefab;

    /// <summary>
    /// OffsetPowerRange bounds a random factor applied to each item's curve offset power, so items
    /// sent together bend differently.
    /// </summary>
    [Tooltip("Границы значений в пределах которых будет искажаться кривая полёта")]
    public RandomData m_Random;
    
    public float[] Duration
  {
    get
    {
      return m_durations;
    }
  }

  /// <summary>
  /// Longest flight time, or 0 before Configuration or with no items, because index 0 is then out
  /// of range.
  /// </summary>
  public float MaxDuration
  {
    get
    {
      if( m_durations != null && m_durations.Length > m_maxDuration )
      {
        return m_durations[m_maxDuration];
      }
      return 0f;
    }
  }

    /// <summary>
    /// Takes one pooled shadow per item and attaches it under the field root at the item's offset
    /// start point, then animates the shadows toward the target. Each shadow is detached and
    /// returned to the pool when its move ends. In the Duration type all shadows share one move
    /// with the shared settings, whose m_Duration the loop leaves at the last item's time. In the
    /// speed type each shadow gets copied settings with its own item's time.
    /// </summary>
    protected void AttachShadows()
    {
        if (!m_shadowEnable)
        {
            return;
        }

        var shadowItems = new Image[m_Items.Length];
        var shadowRects = new RectTransform[m_Items.Length];
        var shadowAttachers = new Attacher[m_Items.Length];

        for (var i = 0; i < m_Items.Length; i++)
        {
            shadowItems[i] = MonoSingleton<PrefabPoolManager>.Instance.GetFree(m_shadowPrefab);
            shadowRects[i] = shadowItems[i].rectTransform;
            shadowAttachers[i] = AttachManager.Attach(shadowItems[i].transform, m_Items[i].CenterPosition() + new Vector3(_StartFlyOffset.x, _StartFlyOffset.y, 0.0f), _manager.m_effectsFieldRoot, true);
            m_moveShadowSettings.m_Duration = Duration[i];
        }

        if (m_flyType == FlyType.Duration)
        {
            m_moveShadowSettings.Items = shadowRects;
            m_moveShadowSettings.TargetPosition = m_Target;
       
            this.GetAction<CurveMoveEffectAction>().Play(m_moveShadowSettings, () =>
            {
                foreach (var shadowAttacher in shadowAttachers)
                {
                    shadowAttacher.Detach();
                }

                foreach (var shadowRect in shadowRects)
                {
                    MonoSingleton<PrefabPoolManager>.Instance.RemoveInstance(shadowRect.gameObject);
                }
            });

            m_alphaShadowSettings.Items = shadowItems;
            this.GetAction<CurveAlphaEffectAction>().Play(m_alphaShadowSettings);

            m_scaleShadowSettings.Items = shadowRects;
            this.GetAction<CurveScaleEffectAction>().Play(m_scaleShadowSettings);
        }
        else
        {
            for (int i = 0; i < m_Items.Length; i++)
            {
                var moveEffect = m_moveShadowSettings.GetCopy();  
                moveEffect.Items = shadowRects[i].SingleItemAsEnumerable().ToArray();
                moveEffect.TargetPosition = m_Target;
                moveEffect.m_Duration = m_durations[i];

                // Copies the counter because a lambda would otherwise capture the single for-loop
                // variable and see m_Items.Length once the loop has ended.
                int auxIndex = i;
                this.GetAction<CurveMoveEffectAction>().Play(moveEffect, () =>
                {
                    shadowAttachers[auxIndex].Detach();
                    MonoSingleton<PrefabPoolManager>.Instance.RemoveInstance(shadowRects[auxIndex].gameObject);
                });

                var alphaEffect = m_alphaShadowSettings.GetCopy();
                alphaEffect.Items = shadowItems[i].SingleItemAsEnumerable().ToArray();
                this.GetAction<CurveAlphaEffectAction>().Play(alphaEffect);

                var scaleEffect = m_scaleShadowSettings.GetCopy();
                scaleEffect.Items = shadowRects[i].SingleItemAsEnumerable().ToArray();
                this.GetAction<CurveScaleEffectAction>().Play(scaleEffect);
            }
        }
    }

  float distanceMin;

    float distanceMax;

    /// <summary>
    /// Fades each item's first child Image with m_MainAlpha, timed from the first item's duration,
    /// so it needs at least one item when enabled. With the Curve type the fade spans Duration[0].
    /// Otherwise, when m_delayAlpha is not negative, the fade waits that delay and uses the time
    /// that remains: a 1.5 s flight with a 1.2 s delay fades over 0.3 s.
    /// </summary>
    protected void Alpha ()
  {

        if (!m_AlphaEnable) return;

      var shadowItems = new Image[m_Items.Length];

        for ( int i = 0; i
            < m_Items.Length; i++ )
        {
      
            shadowItems[ i ] = m_Items[i].transform.GetComponentInChildren<Image>();

             // With several items each overwrites m_alphaChilds, so the last item's
             // AlphaChildEffect is the one whose Target is activated when the fade ends.
             if ( m_AlphaChilds )  m_MainAlpha.m_alphaChilds = m_Items[ i ].transform.GetComponentInChildren<AlphaChildEffect>();

        }
      m_MainAlpha.Items = shadowItems;

    if( m_MainAlpha.m_alphaType == CurveAlphaEffectActionSettings.AlphaType.Curve )
    { 
      m_MainAlpha.m_Duration = Duration[0];
    }
    else
    {
       if ( m_delayAlpha >= 0 )
        {
                 m_MainAlpha.m_Delay = m_delayAlpha;
                 m_MainAlpha.m_Duration =  Duration[0] - m_delayAlpha;
         }
    }

        this.GetAction<CurveAlphaEffectAction>().Play( m_MainAlpha , ()=> 
        {
          if (m_MainAlpha.m_alphaChilds != null ) m_MainAlpha.m_alphaChilds.Target.SetActive( true );
        });
  }



  /// <summary>
  /// Computes each item's flight time and the index of the longest one. In the Duration branch the
  /// distance from the target's center (in move-root space) to the item's localPosition is mapped
  /// by InverseLerp, clamped to 0..1, onto the min and max times. With distanceMin 100, distanceMax
  /// 500 and distance 300, t is 0.5, so times of 1 s and 2 s give 1.5 s. If distanceMin equals
  /// distanceMax, InverseLerp returns 0 and every item gets the minimum time.
  /// </summary>
  public FlyEffect Configuration(Action<RectTransform> onReachTarget, Vector3 target, params RectTransform[] items)
  {

    m_Items = items;
    m_Target = target;
    m_onReachTarget = onReachTarget;

       var containerRect = _manager.m_effectsMoveRoot;
       var toawrdsPosition = m_Target.CenterPositionRelativeTo(containerRect);




    distanceMin = Vector2.Distance( toawrdsPosition, 
                                  MatchGame.GameControllerBase.GameObjectsFactory.FromCellPosToXYpos( m_distanceCellMinFirst, m_distanceCellMinTwo) );

    distanceMax = Vector2.Distance(toawrdsPosition,
                                  MatchGame.GameControllerBase.GameObjectsFactory.FromCellPosToXYpos(m_distanceCellMaxFirst, m_distanceCellMaxTwo));

       
    m_durations = new float[m_Items.Length];
    m_maxDuration = 0;


    if ( m_flyType == FlyType.Duration )
    {
      for (int i = 0; i < m_Items.Length; i++)
      {


                    float distance = Vector2.Distance(toawrdsPosition, m_Items[i].localPosition);


                    float t = Mathf.InverseLerp( distanceMin, distanceMax, distance );


                    float durat = Mathf.Lerp(m_MinDistanceTimeMove, m_MaxDistanceTimeMove, t);


                    m_delayAlpha = Mathf.Lerp(m_MinDistanceTimeMove- m_MainAlpha.Radius, m_MaxDistanceTimeMove- m_MainAlpha.Radius, t);
                    m_durations[ i ] = durat;
                    if ( m_durations[ i ] > m_durations[ m_maxDuration ] )
                    {
                        m_maxDuration = i;
                    }
      }
    }
    else
    {

            // Starts at the first item; the loop below moves it to the slowest one.
            m_maxDuration = 0;
            
            // The speed branch measures both centers in move-root space: 600 units at m_Speed 300
            // gives 2 s.
            var containerRect2 = _manager.m_effectsMoveRoot;
            var toawrdsPosition2 = m_Target.CenterPositionRelativeTo(containerRect2);

            for ( var i = 0; i < m_Items.Length; i++ )
            {
                var item = m_Items[ i ];

                var distance = item.CenterPositionRelativeTo(containerRect2).DistanceTo(toawrdsPosition2);

                m_durations[ i ] = distance / m_Speed;
                if ( m_durations[ i ] > m_durations[ m_maxDuration ] )
                {
                    m_maxDuration = i;
                }
            }
    }

    return this;
  }

  /// <summary>
  /// Starts shadows and alpha first, then optional pooled particles and a sprite trail for each
  /// item, then one scale and one curved move per item. Items with a time of zero or less start no
  /// animation and run their arrival cleanup and callbacks at once, inside this call.
  /// </summary>
  protected override void OnPlay(Action effectFinished)
  {
    AttachShadows();

    Alpha();

    var trailAttachers = new Attacher[m_Items.Length];
    var particlesAttachers = new Attacher[m_Items.Length];
    var trailObjects = new GameObject[m_Items.Length];
    var trailImages = new Image[m_Items.Length][];

    if (m_enableParticles || m_enableTrail)
    {
      for (var i = 0; i < m_Items.Length; i++)
      {
        var item = m_Items[i];

        if (m_enableParticles)
        {
          var instance = MonoSingleton<PrefabPoolManager>.Instance.GetFree(m_particlesPrefab.gameObject).GetComponent<ParticleSystem>();
          trailAttachers[i] = AttachManager.Attach(instance.transform, item.CenterPosition(), item, true);
        }

        if (m_enableTrail)
        {
                    // An item without IHasTrailForFlyEffect gets no trail objects and its images
                    // stay enabled, but a particles instance already attached to it above is kept.
                    var trailHolders = item.GetComponent<IHasTrailForFlyEffect>();
          if(trailHolders == null)
          {
                        Debug.LogWarning($"На объекте {item.gameObject} отсутствует спрайт для трейла.");
            continue;
          }

                    var instance = MonoSingleton<PrefabPoolManager>.Instance.GetFree(m_trailPrefab.gameObject);
                    var particlesSystem = instance.GetComponent<ParticleSystem>();

                    var itemSprite = item.transform.GetComponentInChildren<Image>().sprite;
                    particlesSystem.textureSheetAnimation.SetSprite(0, itemSprite);

                    MaterialPropertyBlock _propBlock = new MaterialPropertyBlock();

                    var renderer = instance.GetComponent<Renderer>();
                    renderer.GetPropertyBlock(_propBlock);
                    _propBlock.SetTexture("_MainTex", trailHolders.TrailSprite.texture);
                    renderer.SetPropertyBlock(_propBlock);

                    particlesAttachers[i] = AttachManager.Attach(instance.transform, item.CenterPosition(), item, true);

          // Each item's trail object and image list are remembered, so they are restored and
          // destroyed on that item's arrival.
          var gameObjectForTrail = new GameObject("Element(SpriteRender)");
                    gameObjectForTrail.layer = 15;
          gameObjectForTrail.transform.SetParent(item.transform, false);
          gameObjectForTrail.transform.SetAsFirstSibling();
          var spriteRenderer = gameObjectForTrail.AddComponent<SpriteRenderer>();

          spriteRenderer.transform.localScale = new Vector3( 58.5f, 58.5f, 58.5f);

          spriteRenderer.sortingLayerName = "OverCanvasParticles";
          spriteRenderer.sortingOrder = 6;
          spriteRenderer.sprite = trailHolders.TrailSprite;

          // Hides every Image under the item, children included, so only the SpriteRenderer shows
          // in flight; they are enabled again on arrival.
          var disabledImages = item.GetComponentsInChildren<Image>();

          foreach (var im in disabledImages)
          {
            im.enabled = false;
          }
          trailObjects[i] = gameObjectForTrail;
          trailImages[i] = disabledImages;
                }

      }
    }

    for (var i = 0; i < m_Items.Length; i++)
    {
      var item = m_Items[i];


      var gameObjectForTrail = trailObjects[i];
      var disabledImages = trailImages[i];

      // No scale or move starts for this item: it counts as arrived at once, and if its index is
      // m_maxDuration, effectFinished runs here.
      if (m_durations[i] <= 0)
      {
        var attacher = trailAttachers[i];

        if (attacher != null)
        {
          attacher.Detach();
          MonoSingleton<PrefabPoolManager>.Instance.RemoveInstance(attacher.AttachedItem.gameObject);
        }

        // Instances from m_trailPrefab are returned to the pool only after the system's maximum
        // start lifetime, so particles already emitted can play out first.
        attacher = particlesAttachers[i];
        if (attacher != null)
        {
          var particlesSystem = attacher.AttachedItem.GetComponent<ParticleSystem>();
          MonoSingleton<CoroutineManager>.Instance.SetDelay(particlesSystem.main.startLifetime.constantMax, () =>
          {
            attacher.Detach();
            MonoSingleton<PrefabPoolManager>.Instance.RemoveInstance(attacher.AttachedItem.gameObject);
          });
        }

        if (gameObjectForTrail != null)
        {
          UnityEngine.Object.Destroy(gameObjectForTrail);
        }

        if (disabledImages != null)
        {
          foreach (var im in disabledImages)
          {
            im.enabled = true;
          }
        }

        if (m_onReachTarget != null)
        {
          m_onReachTarget(item);
        }

        if (i == m_maxDuration && effectFinished != null)
        {
          effectFinished();
        }

        continue;
      }

      // проигрывание эффекта, скейла объекта
      var scaleSettings = m_scaleSettings.GetCopy();
      scaleSettings.Items = item.SingleItemAsEnumerable().ToArray();
      scaleSettings.m_Duration = m_durations[i];
      var scaleAction = this.GetAction<CurveScaleEffectAction>();
      scaleAction.Play(scaleSettings);

      // проигрывание эффекта, движения объекта (параболы)
      int auxIndex = i;
      var moveSettings = m_moveSettings.GetCopy();

      // Shifts the item by _StartFlyOffset before the move, so it starts from the same point as
      // its shadow.
      m_Items[ i ].position +=  new Vector3( _StartFlyOffset.x, _StartFlyOffset.y, 0.0f );

            moveSettings.Items = m_Items[i].SingleItemAsEnumerable().ToArray();
      moveSettings.TargetPosition = m_Target;
      moveSettings.m_Duration = m_durations[i];
      // Scales this copy's offset power by a random factor within m_Random.OffsetPowerRange; the
      // default range of 1 to 1 leaves it unchanged.
      moveSettings.m_offsetPower *= UnityEngine.Random.Range(m_Random.OffsetPowerRange.x, m_Random.OffsetPowerRange.y);

            // On arrival the item's extras are released in the same way as in the immediate case
            // above, then onReachTarget receives the item. Only the item at m_maxDuration calls
            // effectFinished, so the effect ends when the slowest item lands.
            this.GetAction<CurveMoveEffectAction>().Play(moveSettings, () =>
      {
        var attacher = trailAttachers[auxIndex];
        if (attacher != null)
        {
          attacher.Detach();
          MonoSingleton<PrefabPoolManager>.Instance.RemoveInstance(attacher.AttachedItem.gameObject);
        }

        attacher = particlesAttachers[auxIndex];
        if (attacher != null)
        {
          var particlesSystem = attacher.AttachedItem.GetComponent<ParticleSystem>();
          MonoSingleton<CoroutineManager>.Instance.SetDelay(particlesSystem.main.startLifetime.constantMax, () =>
          {
            attacher.Detach();
            MonoSingleton<PrefabPoolManager>.Instance.RemoveInstance(attacher.AttachedItem.gameObject);
          });
        }

        if (gameObjectForTrail != null)
        {
          UnityEngine.Object.Destroy(gameObjectForTrail);
        }

        if (disabledImages != null)
        {
          foreach (var im in disabledImages)
          {
            im.enabled = true;
          }
        }

        if (m_onReachTarget != null)
        {
          m_onReachTarget(item);
        }

        if (auxIndex == m_maxDuration && effectFinished != null)
        {
          effectFinished();
        }
      }, (t) =>
      {
      }) ;
    }
  }
}

/// <summary>
/// Inspector bounds for the random curve factor used by FlyEffect.
/// </summary>
[Serializable]
public class RandomData
{
    [Tooltip("Границы значений в пределах которых будет изменяться кривая полёта")]
    public Vector2 OffsetPowerRange = Vector2.one;
}
