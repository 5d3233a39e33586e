/*
 * Turns a group of chips into a super chip. Pooled destroy particles burst at every target, and a
 * pooled vector field placed under the super chip's parent gathers them, while stretch images run
 * from the outermost targets to the super chip. At the same time the chips are hidden, an aura
 * appears and the super chip is shown. A shared counter waits for all four completions, then
 * returns the field and particles to the pool and finishes. Configurations must run first, because
 * OnPlay reads the targets, the super chip and its parent.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class CreateSuperChip : BaseEffect
{
    /// <summary>
    /// Pairs a target with its offset from the super chip, both measured relative to the effects
    /// top root.
    /// </summary>
    public class ItemData
    {
        public RectTransform Item { get; set; }
        public Vector2 Direction { get; set; }
    }

    [Header("Система частиц")] [Tooltip("Объект системы частиц при разружении")]
    public ParticleSystem[] m_destroyParticlesPrefabs;

    [Tooltip("Компонент векторного поля")] 
    public VectorFieldComponent m_vectorFieldPrefab;

    [Tooltip("Настройки векторного поля для сбора частиц")]
    public CurveVectorFieldEffectActionSettings m_vectorFieldSettings;

    [Header("Обычные фишки")] [Tooltip("Эффект исчезновения фишек")]
    public ImageEffect m_hideChipEffect;

    [Space, Header("Супер фишка"), Tooltip("Эффект появления супер фишки")]
    public ImageEffect m_showSuperChipEffect;

    [Header("Аура"), Tooltip("Эффект при появления супер фишки")]
    public ShowImageEffect m_showAuraEffect;

    [Header("Эффект стягивания частиц"), Tooltip("Изображения при стягивании частиц")]
    public Image m_stretchImage;

    [Tooltip("Настройка перемещения изображения")]
    public CurveMoveEffectActionSettings m_stretchImageMoveSettings;

    [Tooltip("Настройки изменения размера изображения")]
    public CurveSizeEffectActionSettings m_stretchImageSizeSettings;

    [Tooltip("Настройки изменения прозрачности изображения")]
    public CurveAlphaEffectActionSettings m_stretchImageAlphaSettings;

    #region PARAMEETRS

    private RectTransform[] m_targets;
    private RectTransform m_superChip;

    private Transform m_superChipParent;

    #endregion

    #region INTERFACE_METHODS

    protected override void OnPlay(Action effectFinished)
    {
        AddStretchImage();

        // There is one particle system per target per prefab, stored target by target: with 3
        // targets and 2 prefabs there are 6, and target 2's prefab 1 lands at 1 + 2*2 = 5.
        ParticleSystem[] particles = new ParticleSystem[m_targets.Length * m_destroyParticlesPrefabs.Length];
        for (int i = 0; i < m_targets.Length; i++)
        {
            for (int index = 0; index < m_destroyParticlesPrefabs.Length; index++)
            {
                int pindex = index + i * m_destroyParticlesPrefabs.Length;

                particles[pindex] = MonoSingleton<PrefabPoolManager>.Instance.GetFree(
                    m_destroyParticlesPrefabs[index].gameObject).GetComponent<ParticleSystem>();

                AttachManager.Attach(particles[pindex].transform, m_targets[i].CenterPosition(),
                    _manager.m_effectsTopRoot);

                particles[pindex].Play();
            }
        }

        // векторное поле
        m_vectorFieldSettings.VectorField =
            MonoSingleton<PrefabPoolManager>.Instance.GetFree<VectorFieldComponent>(m_vectorFieldPrefab);

        // Parenting with worldPositionStays false and then setting the world position puts the
        // field at the configured centre inside the super chip's hierarchy.
        m_vectorFieldSettings.VectorField.transform.SetParent(m_superChipParent, false);
        m_vectorFieldSettings.VectorField.transform.position = m_vectorFieldSettings.VectorFieldCenter;

        m_vectorFieldSettings.ParticleSystems = particles.ToArray();

        // Counts the four parallel completions started below: vector field, chip hiding, aura and
        // super chip appearance. Cleanup and finishing happen only when the last one reports.
        var effectCount = 4;
        var onComplete = new Action<string>(a =>
        {
            effectCount--;
            
            if(effectCount != 0)
                return;
            
            // убираем векторное поле в пул
            MonoSingleton<PrefabPoolManager>.Instance.RemoveInstance(m_vectorFieldSettings.VectorField);

            // убираем системы частиц в пул
            foreach (ParticleSystem t in particles)
            {
                MonoSingleton<PrefabPoolManager>.Instance.RemoveInstance(t.gameObject);
            }

            // Forcing progress to 1 makes OnProgressAction fire even if the field action never
            // reported reaching ProgressDelay.
            OnProgress(1f);
            
            if (effectFinished != null)
            {
                effectFinished();
                // Cleared after the call so this closure never invokes it a second time.
                effectFinished = null;
            }
        });

        // играем эффект сборки частиц в векторном поле 
        GetAction<CurveVectorFieldEffectAction>().Play(m_vectorFieldSettings,
            onCompleted: () => { onComplete("CurveVectorFieldEffectAction"); },
            onProgress: t => { OnProgress(t); });

        this.GetEffect<ImageEffect>(m_hideChipEffect.name)
            .Configurate(m_targets)
            .Play(null, () => { onComplete("ImageEffect1"); });
        
        this.GetEffect<ShowImageEffect>(m_showAuraEffect.name)
            .Configuration(m_superChip.position, m_superChipParent.transform as RectTransform)
            .Play(null, () => { onComplete("ShowImageEffect"); });

        this.GetEffect<ImageEffect>(m_showSuperChipEffect.name)
            .Configurate(m_superChip)
            .Play(null, () => { onComplete("ImageEffect2"); });
    }

    /// <summary>
    /// Stores the chips to remove, the super chip and the field centre. The parent is captured here
    /// because OnPlay places the vector field and the aura under it.
    /// </summary>
    public CreateSuperChip Configurations(Vector3 vectorCenter, RectTransform superChip,
        params RectTransform[] targets)
    {
        m_targets = targets;
        m_superChip = superChip;
        m_superChipParent = m_superChip.parent;
        m_vectorFieldSettings.VectorFieldCenter = vectorCenter;

        return this;
    }

    #endregion

    /// <summary>
    /// Invokes OnProgressAction the first time progress reaches ProgressDelay, then drops it so it
    /// runs once.
    /// </summary>
    private void OnProgress(float t)
    {
        if (t >= ProgressDelay && OnProgressAction != null)
        {
            OnProgressAction();
            OnProgressAction = null;
        }
    }
    
    /// <summary>
    /// Draws stretch images only from the extreme targets: leftmost and rightmost by horizontal
    /// offset, lowest and highest by vertical offset, dropping any whose offset on that axis is 10
    /// or less. For offsets (-120,0), (0,0) and (80,5), the horizontal pair is kept and the
    /// vertical pair (-120,0), (80,5) is dropped, giving two images. The same target can be picked
    /// more than once and then gets several images.
    /// </summary>
    protected void AddStretchImage()
    {
        // содержащий объект на экране
        RectTransform root = _manager.m_effectsTopRoot;

        // позиция целевого элемента
        Vector2 destPos = m_superChip.position.CenterPositionRelativeTo(root);

        ItemData[] objects = new ItemData[m_targets.Length];
        if (objects.Length == 0)
            return;

        for(int i = 0; i < m_targets.Length; i++)
            objects[i] = new ItemData()
            {
                Item = m_targets[i],
                Direction = m_targets[i].position.CenterPositionRelativeTo(root) - destPos
            };

        var answer = new System.Collections.Generic.List<ItemData>();
        var answer2 = new System.Collections.Generic.List<ItemData>();

        answer.Add(objects.OrderBy(o => o.Direction.x).First());
        answer.Add(objects.OrderByDescending(o => o.Direction.x).First());

        answer2.Add(objects.OrderBy(o => o.Direction.y).First());
        answer2.Add(objects.OrderByDescending(o => o.Direction.y).First());

        var delta = 10;

        answer = answer.Where(f => Mathf.Abs(f.Direction.x) > delta).ToList();
        answer2 = answer2.Where(f => Mathf.Abs(f.Direction.y) > delta).ToList();

        foreach (var item in answer)
        {
            AddStretchImage2(item.Item, item.Direction, m_superChip);
        }

        foreach (var item in answer2)
        {
            AddStretchImage2(item.Item, item.Direction, m_superChip);
        }
    }

    /// <summary>
    /// Places one pooled stretch image at the item's centre and plays alpha, width and move curves
    /// on it. When the move ends, the image is detached and returned to the pool.
    /// </summary>
    protected void AddStretchImage2(RectTransform item, Vector2 direction, RectTransform target)
    {
        // получаем картинку
        Image pImage = MonoSingleton<PrefabPoolManager>.Instance.GetFree<Image>(m_stretchImage);

        // крепим
        Attacher attacher = AttachManager.Attach(pImage.rectTransform, item.CenterPosition(), _manager.m_effectsTopRoot);

        // настраиваем перемещение
        CurveMoveEffectActionSettings moveSettings = m_stretchImageMoveSettings.GetCopy();
        moveSettings.Items = pImage.rectTransform.SingleItemAsEnumerable().ToArray();
        moveSettings.TargetPosition = target.CenterPosition();
        moveSettings.MoveRoot = _manager.m_effectsTopRoot;

        // высчитываем все что нужно
        float item_distance = direction.magnitude;
        // LookAt with a fixed forward axis aims the image's up axis along the line to the target.
        // Subtracting 90 degrees from z then lays its width axis along that line.
        pImage.transform.LookAt(pImage.transform.position + Vector3.forward, target.position - pImage.transform.position);

        Vector3 oldEuler = pImage.transform.localRotation.eulerAngles;
        oldEuler.z -= 90;
        pImage.transform.localRotation = Quaternion.Euler(oldEuler);
        // The width spans the distance plus the image's own width, so an offset of length 120 and
        // a 40-wide image give 160.
        item_distance += pImage.rectTransform.rect.width;

        // настраиваем размер
        CurveSizeEffectActionSettings sizeSettings = m_stretchImageSizeSettings.GetCopy();

        sizeSettings.Item = pImage.rectTransform;
        sizeSettings.Width = item_distance;

        // настраиваем прозрачность
        CurveAlphaEffectActionSettings alphaSettings = m_stretchImageAlphaSettings.GetCopy();

        alphaSettings.Items = pImage.SingleItemAsEnumerable().ToArray();

        GetAction<CurveAlphaEffectAction>().Play(alphaSettings);

        GetAction<CurveSizeEffectAction>().Play(sizeSettings);

        GetAction<CurveMoveEffectAction>().Play(moveSettings, () =>
        {
            // отвязываем
            attacher.Detach();
            MonoSingleton<PrefabPoolManager>.Instance.RemoveInstance(pImage);
        });
    }
}
