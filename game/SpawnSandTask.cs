/*
 * Plays an effect on a cell and, when it finishes, puts a new simple sand element in the cell with
 * any existing element nested inside it, then reports completion. The sand's description takes the
 * cell's position, row and column at the moment Run is called.
 */
using UnityEngine;

public class SpawnSandTask : MatchGame.TaskBase
{
    private MatchGame.CellView _cellForSand;
    private SandAnimationController.AnimationType _type;

    public SpawnSandTask(MatchGame.CellView spawnCell, SandAnimationController.AnimationType type)
    {
        _cellForSand = spawnCell;
        _type = type;
    }

    public override void Run()
    {
        if (m_taskOnPause)
        {
            return;
        }

        var elementDescription = new MatchGame.GameObjectsFactory.ElementDescription
        {
            m_type = MatchGame.GameElementBase.ElementType.Sand,
            m_sandType = GameElementSand.SandType.Simple,
            m_pos = _cellForSand.gameObject.transform.localPosition,
            m_Row = _cellForSand.CellModel.m_row,
            m_Column = _cellForSand.CellModel.m_column
        };

        var effect = MatchGame.GameControllerBase.EffectController.CreateEffect(_cellForSand, _type);
        effect.OnEffectComplete = () =>
        {
            var sandElementView =
                (MatchGame.GameElementSandView)
                    MatchGame.GameControllerBase.GameObjectsFactory.CreateGameElement(elementDescription);

            if (_cellForSand.ElementView != null)
            {
                _cellForSand.ElementView.transform.SetParent(sandElementView.transform);
                // Sibling index 0 puts the old element first under the sand, so UI renders it
                // before the sand's other children.
                _cellForSand.ElementView.transform.SetSiblingIndex(0);
                _cellForSand.ElementView.transform.localScale = Vector3.one;
                sandElementView.SpawnedElement = _cellForSand.ElementView;
            }

            // The sand becomes the cell's element, and the old one is kept through SpawnedElement.
            _cellForSand.ElementView = sandElementView;

            MatchGame.GameControllerBase.TaskManager.NotifyForCompletedTask(this);
        };
    }

    public override void ForceStop()
    {
        // This only notifies the manager and does not touch the effect.
        MatchGame.GameControllerBase.TaskManager.NotifyForCompletedTask(this);
    }
}
