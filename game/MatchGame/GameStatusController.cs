/*
 * Scene-level controller for the match-3 game screen in tester and editor modes. On Awake it turns
 * on the menu that matches the current game mode, and it shows the level-history button only while
 * the replay manager is recording. Its static helpers leave the game scene: any running replay is
 * stopped first, then the scene for the current mode is loaded. Level history is both copied to
 * the clipboard and written as a JSON file under the temporary cache folder.
 */
using System;
using System.IO;
using Adapters;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace MatchGame
{
    public class GameStatusController : MonoBehaviour
    {
        [Tooltip("Game object with tester menu")]
        [SerializeField] private GameObject testerMenu;
        [Tooltip("Game object with tester menu in game time")]
        [SerializeField] private GameObject editorMenu;
        [SerializeField] private GameObject levelHistoryButton;

        /// <summary>
        /// Playback is stopped before switching scenes. In any mode other than tester or editor, no
        /// scene is loaded.
        /// </summary>
        public static void LoadStartScene()
        {
            if (MonoSingleton<ReplayManager>.Instance.IsPlaying)
            {
                MonoSingleton<ReplayManager>.Instance.StopReplay();
            }
            
            if (Common.IsInGameState(Common.GameMode.TesterMode))
            {
                SceneManager.LoadScene("matchLevelTested");
            }
            else if (Common.IsInGameState(Common.GameMode.EditorMode))
            {
                SceneManager.LoadScene("match3editor");
            }
        }
        
        /// <summary>
        /// Runs the matcher search a thousand times in a row.
        /// </summary>
        public void FindMatch()
        {
            for (int c = 0; c < 1000; c++)
			{
                Matcher.FindMatch();
			}
        }
    
        public static void ReloadMatch3GameScene()
        {
            SceneManager.LoadScene("match3game");
        } 
    
        public void BackButtonOnClick()
        {
            LoadStartScene();
        }

        /// <summary>
        /// The same string goes to the clipboard and, through SaveLevelHistoryToFile, to disk.
        /// </summary>
        public void CopyLevelHistory()
        {
            string json = MonoSingleton<ReplayManager>.Instance.GetLevelHash();
            UniClipboard.SetText(json);
            SaveLevelHistoryToFile(json);
        }

        /// <summary>
        /// Creates the LevelsHistory folder on demand. The file is named after the current level
        /// and is skipped when that name is null or empty; for example, level "abc" is written to
        /// LevelsHistory/abc.json.
        /// </summary>
        public void SaveLevelHistoryToFile(string levelJson)
        {
            string directoryPath = Path.Combine(Application.temporaryCachePath, "LevelsHistory");
            if (!Directory.Exists(directoryPath))
            {
                Directory.CreateDirectory(directoryPath);
            }
            string filename = MonoSingleton<ReplayManager>.Instance.GetLevelName();
            if (!String.IsNullOrEmpty(filename))
            {
                string filePath = Path.Combine(directoryPath, filename + ".json");
                File.WriteAllText(filePath, levelJson);
            }           
        }

        /// <summary>
        /// editorMenu and testerMenu are activated without null checks, so each must be assigned
        /// for its mode; levelHistoryButton is optional.
        /// </summary>
        public void Awake()
        {
            if (Common.IsInGameState(Common.GameMode.EditorMode))
            {
                editorMenu.SetActive(true);
                if (levelHistoryButton != null)
                {
                    levelHistoryButton.SetActive(MonoSingleton<ReplayManager>.Instance.IsRecording);
                }               
            }

            if (Common.IsInGameState(Common.GameMode.TesterMode))
            {
                testerMenu.SetActive(true);
            }
        }

        /// <summary>
        /// True only in tester mode with a non-empty tester_key stored in PlayerPrefs.
        /// </summary>
        public static bool CheckTesterStatusAndSecretKey()
        {
            return Common.IsInGameState(Common.GameMode.TesterMode) && !string.IsNullOrEmpty(PlayerPrefs.GetString("tester_key"));
        }
    }
}
