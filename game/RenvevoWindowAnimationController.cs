/*
 * Attachable component whose Start and Update hooks are empty, adding no behaviour.
 */
using UnityEngine;
using Game.Windows.UnityGui;

public class RenvevoWindowAnimationController : MonoBehaviour
{
    // Use this for initialization
    void Start ()
    {
		
    }
	
    // Update is called once per frame
    void Update ()
    {
		
    }
}
