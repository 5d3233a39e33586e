/*
 * Supplies the string parameters for a help title.
 */
using Game;
using Newtonsoft.Json;
using UnityEngine;

public interface IHelpTitleParams
{
	string[] GetTitleParams();
}
