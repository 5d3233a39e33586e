using System;
using DG.Tweening;

namespace MatchGame
{
    /// <summary>
    /// Базовый класс ячейки
    /// </summary>
    public abstract class CellBase
    {
        /// <summary>
        /// Перечислитель со всеми типами ячеек
        /// </summary>
        public enum CellType
        {
            /// <summary>
            /// Неизвестный тип ячейки
            /// </summary>
            None,
            /// <summary>
            /// Пустая ячейка
            /// </summary>
            Hole,
            /// <summary>
            /// Заполненная ячейка
            /// </summary>
            Fill,
            /// <summary>
            /// Двойная ячейка
            /// </summary>
            Double,
            /// <summary>
            /// Счетчик набора двойных плит
            /// </summary>
            DoubleCellCounter
        }

        /// <summary>
        /// Строка ячейки
        /// </summary>
        public int m_row;
        /// <summary>
        /// Колонка ячейки
        /// </summary>
        public int m_column;
        /// <summary>
        /// Тип ячейки
        /// </summary>
        protected CellType m_type;

        /// <summary>
        /// Тип ячейки
        /// </summary>
        public CellBase.CellType Type
        {
            get => m_type;
            set => m_type = value;
        }

        /// <summary>
        /// Является ли ячейка дыркой
        /// </summary>
        /// <returns>Возвращает 'true' если ячейка является в данный момент дыркой</returns>
        public virtual bool IsHole()
        {
            // Virtual so subclasses can report a hole based on their current state, not just the
            // stored type.
            return m_type == CellType.Hole;
        }

        /// <summary>
        /// Получить описание ячейки
        /// </summary>
        /// <returns>Описание ячейки</returns>
        public virtual GameObjectsFactory.CellDescription GetDescription()
        {
            return new GameObjectsFactory.CellDescription()
            {
                m_column = m_column,
                m_row = m_row,
                m_type = m_type
            };
        }
    }
}
