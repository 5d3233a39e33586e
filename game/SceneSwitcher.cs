/*
 * Each frame, number keys 1 to 6 load a fixed scene by name.
 */
using UnityEngine;

using UnityEngine.SceneManagement;

/// <summary>
/// Обработка перехода по нажатию однотипных клавиш.
/// </summary>
public class SceneSwitcher : MonoBehaviour 
{
	/// <summary>
	/// Обработка нажатий.
	/// </summary>
	private void Update()
	{
		// The checks run as an else-if chain. If several keys go down in the same frame, only the
		// lowest number loads its scene.
		if (Input.GetKeyDown(KeyCode.Alpha1))
		{
			SceneManager.LoadScene("MainScene");
		}
		else if (Input.GetKeyDown(KeyCode.Alpha2))
		{
			SceneManager.LoadScene("TrailTestScene");
		}
		else if (Input.GetKeyDown(KeyCode.Alpha3))
		{
			SceneManager.LoadScene("ParticlesTestScene");
		}
		else if (Input.GetKeyDown(KeyCode.Alpha4))
		{
			SceneManager.LoadScene("MagicParticlesScene");
		}
		else if (Input.GetKeyDown(KeyCode.Alpha5))
		{
			SceneManager.LoadScene("Bonus_Podlojka");
		}
		else if (Input.GetKeyDown(KeyCode.Alpha6))
		{
			SceneManager.LoadScene("Bonus_Chest");
		}
	}
}
