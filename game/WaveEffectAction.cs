/*
 * After the configured delay, walks the tiles around a centre cell with a radial selector and
 * classifies each visited tile by its offset from the centre. Tiles in the destroy zone are
 * reported with true, tiles in the wider displace zone with false, and other tiles are not
 * reported. Completion is handed straight to the selector.
 */
using System;
using UnityEngine;

public class WaveEffectAction : BaseEffectAction<WaveEffectActionSettings>
{
    protected override void OnPlay(WaveEffectActionSettings settings, Action onCompleted, Action<float> onProgress = null)
    {
        // подождали задержку, если нужно
        MonoSingleton<CoroutineManager>.Instance.SetDelay(settings.m_Delay, () =>
        {
            // создаем настройки для радиального селектор
            RadialTileSelector.Settings radToolSettings = settings.m_radialToolSettings;

            // задаем настройки радиального селектора
            radToolSettings.CenterX = settings.CenterX;
            radToolSettings.CenterY = settings.CenterY;

            // запускаем селектор
            WaveTilesFilter radFilter = settings.m_waveFilter;

            RadialTileSelector tool = new RadialTileSelector();
            tool.Run(radToolSettings,
                (x, y) =>
                {
                    // Each zone is a circle of the given radius plus two stripes: |tx| below the X
                    // value covers the columns near the centre, |ty| below the Y value covers the
                    // rows, and a zero value turns its stripe off. With centre (4,4), tile (6,5),
                    // destroy radius 1, displace radius 3 and zero stripes: tx=-2, ty=-1, 5 > 1
                    // but 5 <= 9, so the tile is reported as displaced.
                    int tx = settings.CenterX - x;
                    int ty = settings.CenterY - y;

                    if (tx * tx + ty * ty <= radFilter.m_DestroyR * radFilter.m_DestroyR
                    || Mathf.Abs(tx) < radFilter.m_DestroyX // горизонтальное
                    || Mathf.Abs(ty) < radFilter.m_DestroyY) // вертикальное
                    {
                        // если полный затирается

                        settings.OnWaveItem.Invoke(x, y, true);
                    }
                    else if (tx * tx + ty * ty <= radFilter.m_DisplaceR * radFilter.m_DisplaceR
                    || Mathf.Abs(tx) < radFilter.m_DisplaceX // горизонтальное
                    || Mathf.Abs(ty) < radFilter.m_DisplaceY) // вертикальное
                    {
                        // если варп затирается

                        settings.OnWaveItem.Invoke(x, y, false);
                    }
                },
                onCompleted);
        });
    }
}

[Serializable]
public class WaveTilesFilter
{
    [Tooltip("Радиус разрушения")]
    public float m_DestroyR;

    [Tooltip("Вертикальное разрушение")]
    public float m_DestroyX;

    [Tooltip("Горизонтальное разрушение")]
    public float m_DestroyY;

    [Tooltip("Радиус элементов для смещения")]
    public float m_DisplaceR;

    [Tooltip("Вертикальное смещение")]
    public float m_DisplaceX;

    [Tooltip("Горизонтальное смещение")]
    public float m_DisplaceY;
}

[Serializable]
public class WaveEffectActionSettings : BaseEffectActionSettings
{
    [Tooltip("Общая настройка для волнового селектора")]
    public RadialTileSelector.Settings m_radialToolSettings = new RadialTileSelector.Settings();

    [Tooltip("Настройка для взрывов")]
    public WaveTilesFilter m_waveFilter = new WaveTilesFilter();

    public int CenterX { get; set; }
    public int CenterY { get; set; }

    public Action<int, int, bool> OnWaveItem { get; set; }
}
