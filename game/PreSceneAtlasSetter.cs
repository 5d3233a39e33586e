/*
 * Drives the loading screen. Awake creates the RenvevoAdapter object and shows the progress slider
 * and percent label. Start asks ResourceLoadHelper to run game entry, and its callback starts
 * loading the next scene asynchronously with activation held back. Update maps load progress onto
 * the slider and allows activation once loading reaches 0.9.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using Game;
using Map;
using Quests;
using static Map.MapPanZoom;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class PreSceneAtlasSetter : MonoBehaviour
{
	public bool ForceUnityLowend = false;
	public int LowendWidth = 1100;
	public int LowendHeight = 768;
	private bool IsLowendDevice()
	{
        return (Screen.width <= LowendWidth || Screen.height <= LowendHeight);
	}
	
	public string nextSceneName = "game";

	public List <tk2dSpriteCollectionData> tk2dAtlases = new List <tk2dSpriteCollectionData>();
	public List <string> 				   tk2dAtlasTextures    = new List <string>();
	public List <string> 				   tk2dAtlasLowTextures = new List <string>();
	
	Text percentLabel;
	public Slider slider;

	void Awake()
	{
		new GameObject("Renvevo").AddComponent<RenvevoAdapter>().Init();

		slider.value = 0;
		percentLabel = GameObject.Find("PercentLabel").GetComponent<Text>();
		slider.gameObject.SetActive(true);
		percentLabel.gameObject.SetActive(true);

		Debug.Log ("====>>loading start:" + DateTime.Now+"/"+RenvevoAdapter.instance.IsInitialized);
	}

	// Use this for initialization
	public void Start () 
	{
		// An empty scene name skips game entry, so the loading screen stays idle.
		if(nextSceneName != string.Empty)
		{
		    ResourceLoadHelper.GetInstance().GameEntry(SkipToLoading);
		}
	}

	AsyncOperation asyncLoad;
	// Update is called once per frame
	void Update () 
	{
		if(asyncLoad != null && !asyncLoad.isDone)
		{
		    // Progress fills only the first half of the bar: progress 0.6 shows 0.3, labelled "30
		    // %".
		    if(asyncLoad.progress < 0.9f)
		    	slider.value = asyncLoad.progress/2;
		    // With activation held back, Unity stops progress at 0.9, so this is where loading is
		    // done; allowing activation lets the scene switch in, and the bar is set to half.
		    if(asyncLoad.progress >= 0.9f && !asyncLoad.allowSceneActivation)
		    {
		    	asyncLoad.allowSceneActivation = true;
		    	slider.value = 0.5f;
		    	Debug.Log ("====>>loading end:" + DateTime.Now + "/" + RenvevoAdapter.instance.IsInitialized + " / " + asyncLoad.progress);
		    }

		    percentLabel.text = string.Format("{0} %", Mathf.Round(slider.value * 100));
		}
	}

	void SkipToLoading()
	{
		StartCoroutine(SkipToLoadingAction());
	}

	IEnumerator SkipToLoadingAction()
	{
		asyncLoad = SceneManager.LoadSceneAsync(nextSceneName);
		asyncLoad.allowSceneActivation = false;

		while (!asyncLoad.isDone) 
		{
			yield return null;
		}
	}
	
	public void ResetEverything()
	{
		for (int i = 0; i < tk2dAtlases.Count; i++) 
		{
			tk2dAtlases [i].materials [0].mainTexture = null as Texture;
			tk2dAtlases[i].textures[0] = null;
		}
	}
}
