using UnityEngine;

namespace Adapters
{
    // Placed in the game scene: the social platform of this build, read through Main.m_SocialPlatform.
    public class SocialPlatformSelector : MonoBehaviour
    {
        public Game.SocialType socialType = Game.SocialType.None;
    }
}
