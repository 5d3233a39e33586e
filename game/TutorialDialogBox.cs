/*
 * Places and fills a tutorial speech bubble: Init puts the window at a world point, mirrors it
 * horizontally when m_flip is set and shows m_message. Set m_worldPos, m_message and m_flip before
 * calling Init.
 */
using UnityEngine;
using UnityEngine.UI;

public class TutorialDialogBox : MonoBehaviour
{
	#region Methods.
	Vector3 _newScale = Vector3.one;

	[Tooltip("Позиция в мировых координатах где окно должно быть показано")]
	[HideInInspector]
	public Vector2 m_worldPos = Vector2.zero;
	
	[Tooltip("Текст для надписей")]
	[HideInInspector]
	public string m_message = string.Empty;
	
	[Tooltip("Flip")]
	[HideInInspector]
	public bool m_flip;

	[Tooltip("RectTransform основного окна")]
	[SerializeField]
	private RectTransform	m_window;
	
	[SerializeField]
	[Tooltip("Text поле для вывода текста")]
	private Text			m_messageText;
    
	[SerializeField]
	[Tooltip("Citizen name")]
	private Text			m_citizenName;
	private bool			_isInitWindowLock = false;
	private RectTransform	_messegeScale = null;
	private RectTransform	_citizenNameScale = null;
	private RectTransform	winRT = null;
	
	public void Init()
	{
		_messegeScale = m_messageText.GetComponent<RectTransform>();
		_citizenNameScale = m_citizenName.GetComponent<RectTransform>();
        
		winRT = gameObject.GetComponent<RectTransform>();
                
        // _newScale is one at this point, so the box starts unflipped; the flip is applied only at
        // the end.
        winRT.localScale = _newScale;
        
		// With the window at its parent's origin, the world point converted into its own space
		// below serves as its new local position.
		m_window.localPosition = Vector3.zero;
        
		_newScale.x = m_flip ? -1 : 1;
        
		_messegeScale.localScale = _newScale;
		_citizenNameScale.localScale = _newScale;
               

                
		Vector3 localP = m_window.transform.InverseTransformPoint(m_worldPos);
                // Zero depth keeps the window in the plane of its parent.
                localP.z = 0;
        m_window.localPosition = localP;
        
						winRT.localScale = _newScale;
        
		m_messageText.text = m_message;
                // Reset so that the next Init starts from an unflipped scale.
                _newScale = Vector3.one;
	}
	#endregion
}
