namespace MatchGame
{
    /// <summary>
    /// Модель для ящиков (Sand-banks)
    /// </summary>
    public class BoxModel : GameElementBase
    {
        /// <summary>
        /// Описание ящика
        /// </summary>
        private GameObjectsFactory.ElementDescription _boxDescription;
        /// <summary>
        /// Состояния ящиков
        /// </summary>
        public enum BoxStates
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
        /// Возможность передвижения модели
        /// </summary>
        private bool m_isMovementAllowed;

        /// <summary>
        /// Конструктор модели ящика
        /// </summary>
        /// <param name="boxDescription">Описание ящика</param>
        public BoxModel(GameObjectsFactory.ElementDescription boxDescription)
        {
            _boxDescription = boxDescription;
            Level = boxDescription.m_BoxLevel;
            StoredType = boxDescription.m_storedType;
            ContainColor = boxDescription.m_colour;
            BoxColor = boxDescription.m_containerColour;
            SuperType = boxDescription.m_SuperType;
            GunDescription = boxDescription.m_gunDescription;
        }

        /// <summary>
        /// Возможность передвижения модели
        /// </summary>
        public bool AllowMovement
        {
            get => m_isMovementAllowed;
            set => m_isMovementAllowed = value;
        }

        /// <summary>
        /// Состояние ящика
        /// </summary>
        public BoxStates State { get; private set; }
        /// <summary>
        /// Уровень ящика
        /// </summary>
        public BoxLevels Level { get; private set; }
        /// <summary>
        /// Тип содержащегося внутри ящика элемента
        /// </summary>
        public ElementType StoredType { get; private set; }
        /// <summary>
        /// Цвет содержащегося внутри ящика элемента
        /// </summary>
        public GameElementColor.Color ContainColor { get; private set; }
        /// <summary>
        /// Цвет ящика
        /// </summary>
        public GameElementColor.Color BoxColor { get; private set; }
        /// <summary>
        /// Типы ящиков
        /// </summary>
        public enum BoxLevels
        {
            None = 0,
            Level1 = 1,
            Level2 = 2,
            Level3 = 3
        }
        /// <summary>
        /// Тип суперэлемента, который содержится в ящике
        /// </summary>
        public GameElementSuper.SuperElementType SuperType { get; private set; }
        /// <summary>
        /// Описание цельного камня, который содержится в ящике
        /// </summary>
        public GameElementGun.GunDescription GunDescription { get; private set; }

        /// <summary>
        /// Максимальный уровень ящиков
        /// </summary>
        public static BoxLevels MaxLevel { get { return BoxLevels.Level3; } }

        /// <summary>
        /// Минимальный уровень ящиков
        /// </summary>
        public static BoxLevels MinLevel { get { return BoxLevels.Level1; } }

        /// <summary>
        /// Понизить уровень ящика на один
        /// </summary>
        public void DowngradeBoxLevel()
        {
            // Going below Level1 does not set Level; it marks the box as Kill and keeps its last
            // level.
            ChangeBoxLevel(-1);
        }
        /// <summary>
        /// Повысить уровень ящика на один
        /// </summary>
        public void UpgradeBoxLevel()
        {
            // Going above Level3 keeps the level at Level3.
            ChangeBoxLevel(1);
        }

        /// <summary>
        /// Изменить уровень ящика
        /// </summary>
        /// <param name="value">Значение для изменения уровня</param>
        private void ChangeBoxLevel(int value)
        {
            int tmpLevel = (int)Level;
            tmpLevel += value;
            // Example: Level1 - 1 = 0 < 1, so State becomes Kill and Level stays Level1.
            if (tmpLevel < (int)MinLevel)
            {
                State = BoxStates.Kill;
                return;
            }
            // Example: Level3 + 1 = 4, clamped back to 3.
            if (tmpLevel > (int)MaxLevel)
            {
                tmpLevel = (int)MaxLevel;
            }
            Level = (BoxLevels)tmpLevel;
        }

        /// <summary>
        /// Тип модели
        /// </summary>
        /// <returns>Тип модели</returns>
        public override ElementType GetElementType()
        {
            return ElementType.Box;
        }
        // The view decides and carries out the kill (see its TryKill).
        public override bool TryKill() => false;

        /// <summary>
        /// Возможность выполнения действия с движением вниз
        /// </summary>
        /// <returns>Возможно ли двигаться модели вниз</returns>
        public override bool CanDropDown()
        {
            // The box drops only when AllowMovement was set; gravity never moves it, because
            // CanMoveDown is always false.
            return m_isMovementAllowed;
        }

        /// <summary>
        /// Возможность двинуться вн из если действует притяжение
        /// </summary>
        /// <returns>Возможность двигаться вниз по притяжению</returns>
        public override bool CanMoveDown()
        {
            return false;
        }

        /// <summary>
        /// Возможность выбора модели
        /// </summary>
        /// <returns>Есть возможность выбора</returns>
        public override bool CanSelectable()
        {
            return false;
        }

        /// <summary>
        /// Получить описание модели
        /// </summary>
        /// <returns>Описание ящика</returns>
        public override GameObjectsFactory.ElementDescription GetDescription()
        {
            return _boxDescription;
        }

        /// <summary>
        /// Можно ли свапаться с другой моделью
        /// </summary>
        /// <param name="other">Другая модель</param>
        /// <returns>Можно ли свапаться</returns>
        public override bool CanSwapWith(GameElementBase other)
        {
            return false;
        }

        /// <summary>
        /// Можно ли свапаться с другой моделью через бонус
        /// </summary>
        /// <param name="other">Другая модель</param>
        /// <returns>Можно ли свапаться через бонус</returns>
        public override bool CanSwapWithViaBonus(GameElementBase other)
        {
            // A box can be swapped only by a booster, and only with these element types; a plain
            // swap is always refused.
            ElementType otherElementType = other.GetElementType();
            return otherElementType == ElementType.Color6 ||
                   otherElementType == ElementType.Stone ||
                   otherElementType == ElementType.MultilevelStone ||
                   otherElementType == ElementType.Super ||
                   otherElementType == ElementType.StarBonus ||
                   otherElementType == ElementType.Box;
        }

        /// <summary>
        /// Возможно ли использовать во входе в телепорт
        /// </summary>
        /// <returns>Можно ли использовать во входе в телепорт</returns>
        public override bool CanUseInTeleport()
        {
            return false;
        }

        /// <summary>
        /// Возможно ли использовать в выходе из телепорта
        /// </summary>
        /// <returns>Можно ли использовать в выходе из телепорта</returns>
        public override bool CanUseOutTeleport()
        {
            return false;
        }

        public override bool CanShuffled()
        {
            return false;
        }

        /// <summary>
        /// Возможно ли разрушить элемент снизу через модель
        /// </summary>
        /// <returns>Можно ли разрушить элемент снизу</returns>
        public override bool CanDestroyElementUnder()
        {
            return false;
        }

        /// <summary>
        /// Возможно ли модель разрушить молотком
        /// </summary>
        /// <returns>Может ли модель быть разрушена молотком</returns>
        public override bool IsHammerDestroy()
        {
            // A box can always be hit by the hammer, even though it cannot be selected, swapped or
            // shuffled.
            return true;
        }

        /// <summary>
        /// Цвет для матча
        /// </summary>
        public override GameElementColor.Color GetColorForMatch()
        {
            return GameElementColor.Color.None;
        }

        /// <summary>
        /// Возможно ли что по модели пролетит солнце
        /// </summary>
        public override bool CanFlySunToElement()
        {
            return false;
        }

        /// <summary>
        /// Возможно растет ли на модели звезда
        /// </summary>
        /// <returns>Можно ли растить звезду на модели</returns>
        public override bool CanStarFallOnThisElement()
        {
            return false;
        }

        /// <summary>
        /// Возможно ли искать тут возможные матчи
        /// </summary>
        public override bool CanBeUsePossibleMatch()
        {
            return false;
        }
    }
}
