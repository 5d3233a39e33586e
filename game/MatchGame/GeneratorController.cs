/*
 * Owns the list of generator slots that drop new pieces onto the board, plus a count of what they
 * have dropped. Slots are registered through AddSlot, which also maps each slot's cell so
 * generator cells can be looked up. Each drop pass walks the slots in list order and lets each
 * generate at most one element, sharing the excluded and generated cell sets among them.
 * Regenerate shuffles the slot order, resets every slot's step counter and rerolls each drop
 * element's period.
 */
using System.Collections.Generic;
using UnityEngine;

namespace MatchGame {
    public class GeneratorController : MonoBehaviour
    {
        [Header("Global settings and description")]
        public List<GlobalGeneratorSlotSettings> m_globalSettings;

        [Header("Slots and description")]
        //Должно быть только в случае ручной расстановки! 
        private List<GeneratorView> m_slots;

		/// <summary>
		/// Maps a generator's cell to its slot. It is filled only by AddSlot, and only for slots
		/// that have a cell.
		/// </summary>
		private Dictionary<CellView, GeneratorView> _cellsGenerator = new Dictionary<CellView, GeneratorView>();
        
        public List<GeneratorView> Generators => m_slots;
        
        //статистика, сколько кубиков дропнул, для игры ограничения
        private readonly GeneratorControllerStats m_GeneratorControllerStats = new GeneratorControllerStats();

        public GeneratorControllerStats Stats => m_GeneratorControllerStats;

        /// <summary>
        /// In-place swap shuffle that walks from the end of the list, using Rand.Logic for each
        /// pick.
        /// </summary>
        public void ShuffleGenerators()
        {
            int n = m_slots.Count;
            while (n > 1)
            {
                n--;
                int k = Rand.Logic.Next(0,n);
                GeneratorView value = m_slots[k];
                m_slots[k] = m_slots[n];
                m_slots[n] = value;
            }
        }

        //Проход одного дропа
        public void GenerateForOneStep(ref HashSet<CellView> excludedElements, ref HashSet<CellView> generatedElements)
        {
            // Both sets are shared by all slots and come from the caller, so a cell a slot filled
            // stays excluded for later slots and later passes while it remains in
            // excludedElements.
            if (m_slots == null)
            {
                UnityEngine.Debug.LogError("Generator: slots not added");
                return;
            }
            
            for (int i = 0; i < m_slots.Count; ++i)
            {
                m_slots[i].GenerateOneElement(GameControllerBase.Instance.CurrentTurn, ref excludedElements, ref generatedElements);
            }
        }

		/// <summary>
		/// True only for cells registered through AddSlot; a null cell or no slots gives false.
		/// </summary>
		public bool IsCellIsGeneratorCell(CellView cell)
		{
			if (m_slots == null)
			{
				return false;
			}
			
			if (cell == null)
			{
				return false;
			}

			if (_cellsGenerator.ContainsKey(cell))
			{
				return true;
			}

			return false;
		}
        
        /// <summary>
        /// Adding a second slot with the same cell makes Dictionary.Add throw.
        /// </summary>
        public void AddSlot(GeneratorView slot)
        {
            if (m_slots == null)
            {
                m_slots = new List<GeneratorView>();
            }
            m_slots.Add(slot);

            if (slot.Cell != null)
            {
                _cellsGenerator.Add(slot.Cell, slot);
            }
        }

        /// <summary>
        /// Resets the statistics and the cell map but leaves m_slots in place. Afterwards
        /// IsCellIsGeneratorCell returns false, while Generators still lists the old slots.
        /// </summary>
        public void Clear()
        {
            Stats.Clear();
			_cellsGenerator.Clear();
        }

        /// <summary>
        /// The shuffle comes first so later drop passes visit slots in a new order. When rerolling
        /// periods, slots or settings without a drop list are skipped.
        /// </summary>
        public void Regenerate()
        {
            ShuffleGenerators();
            foreach (GeneratorView slot in m_slots)
            {
                slot.ClearGenerateStep();
            }
            
            foreach (GeneratorView slot in m_slots)
            {
                if (slot == null || slot.Model == null || slot.Model.CurrentSettings == null || slot.Model.CurrentSettings.m_DropElements == null)
                {
                    continue;
                }
	            
                foreach (GeneratorSlotSettingsElement element in slot.Model.CurrentSettings.m_DropElements)
                {
                    element.InitPeriod();
                }
            }
        }
    }
}
