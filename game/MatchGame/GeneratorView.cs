/*
 * Scene component for one generator slot that spawns new pieces into its board cell. Init binds it
 * to a cell and builds its GeneratorModel once. On each drop pass, GenerateOneElement checks that
 * the cell can take a piece, advances the slot's step counter, asks the current settings for an
 * element and builds a description from it. CreateGameElement may wrap that element in a secrets
 * box, creates it through the factory and records the drop in the controller's statistics. It then
 * queues an animation that slides the piece into the cell under a masked parent.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

namespace MatchGame
{
    public class GeneratorView : MonoBehaviour
    {
        [Tooltip("Root for generating objects with mask")]
        public GameObject m_maskRootObject;

        private GeneratorModel m_model;
        private CellView m_cell;

        //Шаг дропа. Start - 0. Первый step ==1
        private int _generateStep;

        public GeneratorModel Model
        {
            get { return m_model; }
        }

        public CellView Cell
        {
            get { return m_cell; }
        }

        /// <summary>
        /// Returns early when no game controller exists, and throws for a hole cell. A second call
        /// rebinds the cell but keeps the first model and its settings.
        /// </summary>
        public void Init(List<GeneratorSlotSettings> settings, int row, int column)
        {
            //Ручная расстановка
            if (GameControllerBase.Instance == null)
                return;
            CellView cell = GameControllerBase.GameFieldController.GetCellView(row, column);
            if (cell.CellModel.IsHole())
            {
                throw new Exception("Generator can't be create in hole cell");
            }

            m_cell = cell;
            if (m_model == null)
            {
                m_model = new GeneratorModel(settings);
            }
        }

        /// <summary>
        /// Each guard before the increment returns without advancing the step, so _generateStep
        /// counts only passes in which a pick was attempted.
        /// </summary>
        public void GenerateOneElement(int turn, ref HashSet<CellView> excludedElements, ref HashSet<CellView> generatedElements)
        {            
            if (!Model.HasSettings())
            {
                return;
            }

            if (m_cell == null || !m_cell.IsCellEmpty)
            {
                return;
            }

			// Skips cells that the transporter controller check rejects.
			if (!GameControllerBase.TransporterController.IsCellWithLilyOrWithoutTransporter(m_cell))
			{
				return;
			}

            if (!Model.CurrentSettings.CanGenerate())
            {
                return;
            }

			// A cell already filled or excluded earlier gets no second element.
			if (excludedElements.Contains(m_cell))
			{
				return;
			}

            // Steps start at 1, matching the ForceOrderId values and the modulo period check in
            // the settings.
            _generateStep++;

            GeneratorSlotSettingsElement settings = Model.CurrentSettings.GetWeightedRandomObjectType(_generateStep);
            if (settings == null)
            {
                return;
            }
            
            
            // Settings for the turn are refreshed after the pick, so a turn change takes effect
            // from the next drop.
            Model.UpdateSettings(turn);
            var elementDescr = new GameObjectsFactory.ElementDescription();
            GeneratorSlotToElementDescription(ref elementDescr, settings);
            // The spawn position is offset by (0, 76, 0) from the cell's local position.
            elementDescr.m_pos = m_cell.gameObject.transform.localPosition + new Vector3(0, 76, 0);
            string key = GameFieldControllerStatsKeyGenerator.GenerateKey(settings);
            CreateGameElement(elementDescr, settings, key, ref excludedElements, ref generatedElements);
        }

        //Устанавливает параметры для текущего элемента
        private void CreateGameElement(GameObjectsFactory.ElementDescription createElementDescription, GeneratorSlotSettingsElement slotSettings, string key, ref HashSet<CellView> excludedElements, ref HashSet<CellView> generatedElements)
        {
            // When the container type is SecretsBox, the picked element is nested inside a box of
            // the given colour, and the box is created instead.
            if (slotSettings.ContainerDescription.ContainerType == GameElementBase.ElementType.SecretsBox)
            {
                var containerSettings = new GameObjectsFactory.ElementDescription()
                {
                    m_type = slotSettings.ContainerDescription.ContainerType,
                    m_containerColour = slotSettings.ContainerDescription.ContainerColor,
                    m_pos = createElementDescription.m_pos,
                };

                GameObjectsFactory.ElementDescription.SetElementToContainer(ref containerSettings,
                    createElementDescription);

                createElementDescription = containerSettings;
            }
            
            GameElementBaseView gameElement = GameControllerBase.GameObjectsFactory.CreateGameElement(createElementDescription);
            
            // A factory failure leaves the cell, both sets and the statistics unchanged.
            if (gameElement == null)
            {
                return;
            }
            // This count is what CompareMaxCount compares with m_GameMaxDrop.
            GameControllerBase.GeneratorController.Stats.AddToStatistic(key);
            generatedElements.Add(m_cell);
            excludedElements.Add(m_cell);
            m_cell.ElementView = gameElement;
            CreateGenerateTask(gameElement);
        }

        private void DevourElementByContainer(GameElementBaseView gameElement,
            GameObjectsFactory.ElementDescription settingsContainerDescription,
            GameObjectsFactory.GeneratorContainerElementDescription slotSettingsContainerDescription)
        {
            switch (slotSettingsContainerDescription.ContainerType)
            {
                case GameElementBase.ElementType.Ice:
                    var settings = new GameObjectsFactory.IceDescription()
                    {
                        m_Level = IceModel.IceLevels.Level1,
                        m_row = settingsContainerDescription.m_Row,
                        m_column = settingsContainerDescription.m_Column,
                    };
                    GameControllerBase.GameObjectsFactory.CreateIceElement(settings);
                    break;
                case GameElementBase.ElementType.SecretsBox:
                    break;
            }
        }

        /// <summary>
        /// Moves the element along a line from (0, 76, 0) to zero. The first callback switches it
        /// to the generator preset and reparents it under m_maskRootObject; the second restores its
        /// original parent and the default preset.
        /// </summary>
        private void CreateGenerateTask(GameElementBaseView gameElement)
        {   
            Vector3 startGenerateScreenPos = new Vector3(0, 76, 0);
            Vector3 endPosition = Vector3.zero;
            Transform currentParent = gameElement.gameObject.transform.parent;
            
            GameControllerBase.TaskManager.AddTask(new MoveObjectByLineTask(gameElement.gameObject, new Vector2[]{startGenerateScreenPos, endPosition}, 
                () =>
            {
                gameElement.SwitchMovePreset("generator");
                gameElement.gameObject.transform.SetParent(m_maskRootObject.transform);
            }, () =>
            {
                gameElement.gameObject.transform.SetParent(currentParent);
                gameElement.SwitchMovePreset("default");
            }), false);
        }

        /// <summary>
        /// Copies all type-specific fields, whatever m_type is.
        /// </summary>
        private void GeneratorSlotToElementDescription(ref GameObjectsFactory.ElementDescription elementDescr,
            GeneratorSlotSettingsElement slotSettings)
        {
            elementDescr.m_type = slotSettings.m_type;
            elementDescr.m_colour = slotSettings.m_colour;
            elementDescr.m_SuperType = slotSettings.m_SuperType;
            elementDescr.m_BoxLevel = slotSettings.m_BoxLevel;
            elementDescr.m_levelChipMoves = slotSettings.m_ChipLevel;
            elementDescr.m_stoneLevel = slotSettings.m_StoneLevel;
            elementDescr.m_flowerLevel = slotSettings.m_FlowerGrade;
        }

        /// <summary>
        /// Called by GeneratorController.Regenerate, so forced orders and periods count from step 1
        /// again.
        /// </summary>
        public void ClearGenerateStep()
        {
            _generateStep = 0;
        }
    }
}
