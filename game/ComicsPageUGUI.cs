/*
 * Holds an inspector-set string id that ComicsWindowUGUI compares with a puzzle's cutscene id.
 */
using UnityEngine;


public class ComicsPageUGUI : MonoBehaviour
{
    [Tooltip( "id комикса. не забудь проинитить" ), SerializeField]
    private string m_id = string.Empty;

    public string Id
    {
        get { return m_id; }
    }
};
