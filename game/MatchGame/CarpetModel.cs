using System;

namespace MatchGame
{
    /// <summary>
    /// Модель ковра
    /// </summary>
    public class CarpetModel
    {
        /// <summary>
        /// Состояния ковра
        /// </summary>
        public enum CarpetStates
        {
            /// <summary>
            /// Активный (разрушается при взаимодействии с элементами вокруг)
            /// </summary>
            Active,
            /// <summary>
            /// Готовый к уничтожению (проигрывается анимация разрушения)
            /// </summary>
            Kill
        }
        /// <summary>
        /// Конструктор модели ковра
        /// </summary>
        /// <param name="carpetDescription">Описание ковра</param>
        public CarpetModel(GameObjectsFactory.CarpetDescription carpetDescription)
        {
            // State starts as Active; once set to Kill it is never set back by this class.
            Level = carpetDescription.m_Level;
            State = CarpetStates.Active;
        }
        /// <summary>
        /// Состояние ковра
        /// </summary>
        public CarpetStates State { get; private set; }
        /// <summary>
        /// Уровень ковра
        /// </summary>
        public CarpetLevels Level { get; private set; }

        /// <summary>
        /// Максимальный уровень ковров
        /// </summary>
        public static CarpetLevels MaxLevel { get { return CarpetLevels.Level3; } }

        /// <summary>
        /// Минимальный уровень ковров
        /// </summary>
        public static CarpetLevels MinLevel { get { return CarpetLevels.Level1; } }

        /// <summary>
        /// Builds a new description every time it is read, with only the current level filled in.
        /// </summary>
        public GameObjectsFactory.CarpetDescription CarpetDescription => new GameObjectsFactory.CarpetDescription()
        {m_Level = Level};

        /// <summary>
        /// Понизить уровень ковра на один
        /// </summary>
        public void DowngradeCarpetLevel()
        {
            ChangeCarpetLevel(-1);
        }
        /// <summary>
        /// Повысить уровень ковра на один
        /// </summary>
        public void UpgradeCarpetLevel()
        {
            ChangeCarpetLevel(1);
        }

        /// <summary>
        /// Изменить уровень ковра
        /// </summary>
        /// <param name="value">Значение для изменения уровня</param>
        private void ChangeCarpetLevel(int value)
        {
            int tmpLevel = (int)Level;
            tmpLevel += value;
            // Example: Level1 - 1 = 0, so State becomes Kill and Level stays Level1; Level2 - 1
            // gives Level1.
            if (tmpLevel < (int)MinLevel)
            {
                State = CarpetStates.Kill;
                return;
            }
            // A raise past Level3 leaves it at Level3.
            if (tmpLevel > (int)MaxLevel)
            {
                tmpLevel = (int)MaxLevel;
            }
            Level = (CarpetLevels)tmpLevel;
        }

        /// <summary>
        /// Типы ковров
        /// </summary>
        public enum CarpetLevels
        {
            /// <summary>
            /// None (0) is below MinLevel, so a carpet described with None is killed on its first
            /// downgrade.
            /// </summary>
            None = 0,
            Level1 = 1,
            Level2 = 2,
            Level3 = 3
        }
    }

    /// <summary>
    /// Все ковры и их количество на поле
    /// </summary>
    [Serializable]
    public struct CarpetsCount
    {
        /// <summary>
        /// Всего ковров
        /// </summary>
        public int Total { get; set; }
        /// <summary>
        /// Количество ковров 1-го уровня
        /// </summary>
        public int FirstLevel { get; set; }
        /// <summary>
        /// Количество ковров 2-га уровня
        /// </summary>
        public int SecondLevel { get; set; }
        /// <summary>
        /// Количество ковров 3-го уровня
        /// </summary>
        public int ThirdLevel { get; set; }
    }
}
