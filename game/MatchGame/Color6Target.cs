/*
 * Goal to collect pieces of one color. The constructor stores the color and the quantity. It reads
 * that color's current level from the running game controller and builds the small icon sprite
 * from a texture whose path combines the lowercase color name with that level. The level is read
 * at construction, so the game controller instance must already exist.
 */
using UnityEngine;

namespace MatchGame {
    public class Color6Target : TargetBase
    {
        private GameElementColor.Color m_color;
        
        public Color6Target(GameElementColor.Color color, int quantity) : base(quantity)
        {
            m_type = Type.Color6;
            m_quantity = new SecureInt(quantity);
            m_color = color;
            m_descriptionSmall = "match3.targets.descriptions.color6.small";

            // If the red level casts to 2, the texture path ends in red2_target.
            int level = GetColorLevel(color);

            targetPref = Resources.Load<GameObject>("TargetPref/TargetColor");
            
            Texture2D tex = Resources.Load($"Textures/Targets/resource_color6_{color.ToString().ToLower()}{level}_target") as Texture2D;
            // The sprite covers the whole texture with a centered pivot. If the resource does not
            // load, tex is null and reading its width throws.
            m_iconSmall = Sprite.Create(tex, new Rect(0.0f, 0.0f, tex.width, tex.height), new Vector2(0.5f, 0.5f));
        }

        public GameElementColor.Color Color 
        {
            get
            {
                return m_color;
            }
        }
        
        private int GetColorLevel(GameElementColor.Color elementColor)
        {
            // Any color without a case below keeps MinLevel.
            GameElementColor.Level level = GameElementColor.MinLevel;
            switch (elementColor)
            {
                case GameElementColor.Color.Blue:
                    level = GameControllerBase.Instance.BlueElementLevel;
                    break;
                case GameElementColor.Color.Green:
                    level = GameControllerBase.Instance.GreenElementLevel;
                    break;
                case GameElementColor.Color.Red:
                    level = GameControllerBase.Instance.RedElementLevel;
                    break;
                case GameElementColor.Color.Yellow:
                    level = GameControllerBase.Instance.YellowElementLevel;
                    break;
                case GameElementColor.Color.Black:
                    level = GameControllerBase.Instance.BlackElementLevel;
                    break;
                case GameElementColor.Color.White:
                    level = GameControllerBase.Instance.WhiteElementLevel;
                    break;
            }

            return (int)level;
        }
    }
}
