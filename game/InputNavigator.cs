/*
 * Moves UI focus downward each time a navigation key is pressed, Tab by default, and wraps to the
 * EventSystem's first selected object when nothing lies below.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class InputNavigator : MonoBehaviour
{
    public KeyCode[] NavigationKeys = new KeyCode[] { KeyCode.Tab };
    private EventSystem system;
    private bool _keyDown; 

    void Start()
    {
        system = EventSystem.current;
    }


    void Update()
    {
        _keyDown = false;

        // anyKeyDown is checked first, so the key list is scanned only on frames where some key
        // went down.
        if (Input.anyKeyDown)
        {
            foreach (var key in NavigationKeys)
            {
                if (Input.GetKeyDown(key))
                {
                    _keyDown = true;
                    break;
                }

            }
        }

        if (_keyDown == true)
        {
          Selectable current = system.currentSelectedGameObject != null ? system.currentSelectedGameObject.GetComponent<Selectable>() : null;
          Selectable next = current != null ? current.FindSelectableOnDown() : null;

          if (next != null)
          {
             InputField inputfield = next.GetComponent<InputField>();
             if (inputfield != null)
                inputfield.OnPointerClick(new PointerEventData(system));  //if it's an input field, also set the text caret

             system.SetSelectedGameObject(next.gameObject, new BaseEventData(system));
          }
          else
          {
              // Reached when nothing is selected or the selection has no neighbour below, so focus
              // cycles back to the start.
              system.SetSelectedGameObject(system.firstSelectedGameObject, new BaseEventData(system));
          }
        }
    }
}
