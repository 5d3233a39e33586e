/*
 * A scene component holding the root GameObjects that the game's cell, border, element and
 * tutorial views belong under, plus the level-number label and the points display. Instance finds
 * the component on first use and caches it in a static field. SetLevelNumber writes to the label,
 * and UpdatePoints passes the old and new values to the formatter.
 */
using UnityEngine;
using UnityEngine.UI;
using MatchGame;

public class UiController : MonoBehaviour
{
    /// <summary>
    /// Filled on the first Instance read and reused after that; static, so one reference is shared
    /// by every caller.
    /// </summary>
    private static UiController m_instance = null;

    [Header("Root elements")]
    [Tooltip("Root for all cells")]
    public GameObject m_cellViewRoot;

    [Tooltip("Root for borders")]
    public GameObject m_BordersView;

	[Tooltip("Root tutorial borders")]
	public GameObject m_TutorialBordersView;
	
	[Tooltip("Root sand view")]    
    public GameObject m_sandFillView;

    [Tooltip("Root sand Borders")]  
    public GameObject m_sandBorders;

    [Tooltip("Root transporter Borders")]  
    public GameObject m_transporterBorders;

    [Tooltip("Root for all game elements")]
    public GameObject m_GameFieldView;

    [Tooltip("Root for all carpets")]
    public GameObject m_CarpetsView;

    [Tooltip("Root for all match3 game elements")]
    public GameObject m_GameObjectsView;

    [Tooltip("Root for all generators")]
    public GameObject m_GeneratorsView;

    [Tooltip("Root for top catchers")]
    public GameObject m_TopCatchersView;

    [Tooltip("Root for bottom catchers")]
    public GameObject m_BottomCatchersView;

    [Tooltip("Root for entry portals")]
    public GameObject m_EntryPortalsView;

    [Tooltip("Root for exit portals")]  
    public GameObject m_ExitPortalsView;

    [Tooltip("Root for chains")]
    public GameObject m_ChainsView;

    [Tooltip("Root for fences")]
    public GameObject m_FenceView;

	[Tooltip("Root for tutorial")]
	public GameObject m_TutorialView;

    [Tooltip("Root for static Game Object")]   
    public GameObject m_staticGameObjects;

    [Tooltip("Root for lamp Game Object")]	
	public GameObject m_lampObjectsView;

    [Tooltip("Root for Gift Object")]	
	public GameObject m_giftObjectsView;

    [Tooltip("Root for Gun Object")]	
	public GameObject m_gunObjectsView;

    [Tooltip("Root for Explosion area")]	
	public GameObject m_ExplosionArea;

    /// <summary>
    /// A serialized private field assigned in the inspector; both SetLevelNumber overloads write to
    /// it directly.
    /// </summary>
    [Tooltip("номер текущего уровня")]
    [SerializeField]
    private Text m_currentLevel = null;

    [Tooltip("очки")]
    [SerializeField]
    private MagicDustUIFormatter _mDustPoints = null;

    public static UiController Instance
    {
        get
        {
            // Unity's overloaded == treats a destroyed component as null, so a destroyed cached
            // instance causes a new search.
            if (m_instance == null)
            {
                // If several UiController components are loaded, FindObjectOfType gives no
                // guarantee which one it returns.
                m_instance = (UiController)FindObjectOfType(typeof(UiController));

                if (m_instance == null)
                {
                    // Logs and returns null when none exists, so callers of Instance must handle
                    // null.
                    Debug.LogError("Can't get 'UiController' component");
                    return null;
                }
            }

            return m_instance;
        }
    }


    /// <summary>
    /// The int overload writes the number's ToString form, e.g. 12 → "12"; the string overload
    /// writes its text as given.
    /// </summary>
    public void SetLevelNumber(int num)
    {
        m_currentLevel.text = num.ToString();
    }

    public void SetLevelNumber(string num)
    {
        m_currentLevel.text = num;
    }

    /// <summary>
    /// Forwards both values unchanged; how the change is shown is left to MagicDustUIFormatter.
    /// </summary>
    public void UpdatePoints(int oldValue, int newValue) {
            _mDustPoints.UpdatePoints(oldValue, newValue);
    }
}
