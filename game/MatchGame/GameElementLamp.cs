/*
 * A fixed lamp with a grade that cycles. It starts at MinLampGrade, and each Upgrade adds
 * m_gradeDelta, wrapping back to MinLampGrade once the result passes MaxLampGrade. ResetModel
 * returns it to the minimum at any time. The grade is not written into the description. The lamp
 * cannot drop, move, be selected or swap, but a hammer can destroy it.
 */
using UnityEngine;

namespace MatchGame
{
    public class GameElementLamp : GameElementBase {
        /// <summary>
        /// Only the constructor, ResetModel and Upgrade write this field; CurrentGrade exposes it
        /// read-only.
        /// </summary>
        private LampGrades m_currentGrade;
        /// <summary>
        /// A static step size shared by every lamp. It is private, and nothing in this class
        /// changes it from 1.
        /// </summary>
        private static int m_gradeDelta = 1;

        public GameElementLamp()
        {
            this.m_currentGrade = MinLampGrade;
        }

        public LampGrades CurrentGrade
        {
            get
            {
                return m_currentGrade;
            }
        }

        public static LampGrades MaxLampGrade { get { return LampGrades.ThirdGrade; } }
        public static LampGrades MinLampGrade { get { return LampGrades.StartGrade; } }

        public void ResetModel()
        {
            m_currentGrade = MinLampGrade;
        }

        /// <summary>
        /// Adds the step to the grade's integer value. If the result is above MaxLampGrade, the
        /// grade wraps to MinLampGrade; otherwise it is cast back. For example, upgrading at
        /// ThirdGrade gives a value one past the maximum, so the grade becomes StartGrade.
        /// </summary>
        public void Upgrade()
        {
            int grade = (int)m_currentGrade;
            grade += m_gradeDelta;
            if (grade > (int)MaxLampGrade)
            {
                m_currentGrade = MinLampGrade;
            }
            else
            {
                m_currentGrade = (LampGrades)grade;
            }
        }

        public override ElementType GetElementType()
        {
            return ElementType.Lamp;
        }

        public override bool TryKill()
        {
            return false;
        }
        public override bool CanDropDown()
        {
            return false;
        }
        public override bool CanMoveDown()
        {
            return false;
        }
        public override bool CanSelectable()
        {
            return false;
        }

        public override bool CanSwapWith(GameElementBase other)
        {
            return false;
        }

        public override bool CanSwapWithViaBonus(GameElementBase other)
        {
            return false;
        }
        /// <summary>
        /// Only the type is recorded, so the current grade is not carried in the description.
        /// </summary>
        public override GameObjectsFactory.ElementDescription GetDescription()
        {
            GameObjectsFactory.ElementDescription desc = new GameObjectsFactory.ElementDescription();
            desc.m_type = ElementType.Lamp;

            return desc;
        }

        public override bool CanUseInTeleport()
        {
            return false;
        }
        public override bool CanUseOutTeleport()
        {
            return false;
        }

        public override bool CanShuffled()
        {
            return false;
        }
        public override bool CanDestroyElementUnder()
        {
            return false;
        }

        /// <summary>
        /// The hammer can destroy a lamp even though TryKill returns false.
        /// </summary>
        public override bool IsHammerDestroy()
        {
            return true;
        }

        public override GameElementColor.Color GetColorForMatch()
        {
            return GameElementColor.Color.None;
        }

        public override bool CanFlySunToElement()
        {
            return false;
        }

        public override bool CanStarFallOnThisElement()
        {
            return false;
        }


        public override bool CanBeUsePossibleMatch()
        {
            return false;
        }
    }
}
