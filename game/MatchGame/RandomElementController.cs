/*
 * Holds a bag of element descriptions for random cells and hands them out one per request.
 */
using System.Collections.Generic;
using UnityEngine;

namespace MatchGame
{
    public class RandomElementController : MonoBehaviour
    {
        private List<GameObjectsFactory.ElementDescription> _randomElements;

        /// <summary>
        /// Expands each description by its Quantity, so Quantity 3 adds three entries, then
        /// shuffles; null or empty input leaves an empty bag.
        /// </summary>
        public void Init(GameObjectsFactory.RandomElementDescription[] randomElements)
        {
            _randomElements = new List<GameObjectsFactory.ElementDescription>();
            
            if (randomElements == null || randomElements.Length==0)
            {
                return;
            }

            foreach (var randomInstanceDescription in randomElements)
            {
                for (int i = 0; i < randomInstanceDescription.Quantity; i++)
                {
                    _randomElements.Add(randomInstanceDescription.Description);
                }
            }
            
            _randomElements = Common.ShuffleList(_randomElements);
        }

        /// <summary>
        /// Each read removes the entry it returns, so draws never repeat an entry and the bag
        /// shrinks by one per read.
        /// </summary>
        public GameObjectsFactory.ElementDescription GetRandomDescription
        {
            get
            {
                int random = Rand.Logic.Next(0, _randomElements.Count);
                GameObjectsFactory.ElementDescription result = _randomElements[random];
                _randomElements.RemoveAt(random);
                return result;
            }
        }
    }
}
