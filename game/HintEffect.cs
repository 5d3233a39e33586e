/*
 * Animates a hint: one item swings back, moves toward a target while it scales and a material
 * property changes on all involved images, then eases to a stop. Configuration fills the shared
 * settings and records the item's start position and scale, which a forced stop uses to put the
 * item back.
 */
using DG.Tweening;
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class HintEffect : BaseEffect
{
  [Header("Замах"), Tooltip("Настройки замаха элемента перед движением")]
  public CurveMoveLocalEffectActionSettings m_startMoveSettings;

  [Header("Подсказка"), Tooltip("Настройки двжиения элемента подсказки")]
  public CurveMoveEffectActionSettings m_moveSettings;

  [Tooltip("Настройка изменения размера элемента подсказки")]
  public CurveScaleEffectActionSettings m_scaleSettings;

  [Tooltip("Настройка изменения насыщенности элементов")]
  public CurveMaterialPropertyEffectActionSettings m_materialPropertySettings;

  [Header("Остановка"), Tooltip("Настройки движения по инерции элемента подсказки")]
  public CurveMoveLocalEffectActionSettings m_endMoveSettings;

  private RectTransform m_hintItem;
  private Vector3 m_startPossibleCellPosition;
  private Vector3 m_startPossibleCellScale;

  /// <summary>
  /// The material change covers the images of the extra items and of the hint item, while only the
  /// hint item moves and scales; if items is null, only the hint item's images change.
  /// </summary>
  public HintEffect Configuration(RectTransform hintItem, Vector3 target, params RectTransform[] items)
  {
    var hintItemArray = hintItem.SingleItemAsEnumerable().ToArray();
    var allItems = (items != null ? items.Concat(hintItemArray) : hintItemArray);

    var allImages = allItems.SelectMany(i => i.GetComponentsInChildren<Image>()).ToArray();
    m_startMoveSettings.Items = hintItemArray;
    m_startMoveSettings.Target = target;

    m_moveSettings.Items = hintItemArray;
    m_moveSettings.TargetPosition = target;

    m_endMoveSettings.Items = hintItemArray;
    m_endMoveSettings.Target = target;

    m_scaleSettings.Items = hintItemArray;

    m_materialPropertySettings.Items = allImages;
    m_hintItem = hintItem;

    m_startPossibleCellPosition = m_hintItem.position;
    m_startPossibleCellScale = m_hintItem.localScale;

    return this;
  }

  /// <summary>
  /// Runs as chained callbacks: the start move first, then scale, material and the main move
  /// together; when the main move ends, the end move runs and finishes the effect. The scale and
  /// material actions are not waited on.
  /// </summary>
  protected override void OnPlay(Action effectFinished)
  {
    this.GetAction<CurveMoveLocalEffectAction>().Play(m_startMoveSettings, () =>
    {
      this.GetAction<CurveScaleEffectAction>().Play(m_scaleSettings, null, null, this);
      this.GetAction<CurveMaterialPropertyEffectAction>().Play(m_materialPropertySettings, null, null, this);
      this.GetAction<CurveMoveEffectAction>().Play(m_moveSettings, () =>
      {
        this.GetAction<CurveMoveLocalEffectAction>().Play(m_endMoveSettings, effectFinished, null, this);
      }, null, this);
    }, null, this);
  }

  /// <summary>
  /// ForceStart stops every running action with ForceStart and restores the stored position and
  /// scale without calling the base Stop; every other mode goes to BaseEffect.
  /// </summary>
  public override void Stop(EStopMode stopMode = EStopMode.Immediate, Action onFroceStop = null)
  {
    if(stopMode == EStopMode.ForceStart)
    {
      if(_actions != null && _actions.Count > 0)
      {
        for(int i = 0; i < _actions.Count; i++)
        {
          _actions[i].Stop(EStopMode.ForceStart);
        }
      }

      m_hintItem.position = m_startPossibleCellPosition;
      m_hintItem.localScale = m_startPossibleCellScale;
    }
    else
    {
      base.Stop(stopMode, onFroceStop);
    }
  }
}
