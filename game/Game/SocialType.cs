namespace Game
{
    // The social platform this build of the game runs with (Main.m_SocialPlatform, chosen on the
    // scene's SocialPlatformSelector). OK and Ok name the same network as OkSocial.
    public enum SocialType
    {
        None,
        GoogleStore,
        Facebook,
        OkSocial,
        Renvevo,
        OK = OkSocial,
        Ok = OkSocial,
    }
}
