/*
 * Drives the loading screen. Awake hides the city UI, starts the fade tween and launches
 * loadScene, which decides the target scene and its music and loads both. Update mirrors the async
 * scene progress into the progress bar.
 */
using UnityEngine;
using System.Collections;
using SPacket;
using proto;
using CEvent;
using System.Collections.Generic;

public class Loading : MonoBehaviour {

    AsyncOperation Async_ = null;

    UISlider Progressbar_ = null;

    public static string LastMusicPath;

    TweenAlpha mTweenAlpha;

    void Awake()
    {
        if(UICityManager.Instance != null)
        {
            Global.FadeBlack(0.5f);

            UICityManager.Instance.gameObject.SetActive(false);
        }

        Progressbar_ = transform.FindChild("Panel/Anchor/ProgressBar").GetComponent<UISlider>();
        mTweenAlpha = transform.FindChild("Panel/Anchor/Black").GetComponent<TweenAlpha>();
        Progressbar_.value = 0f;
        mTweenAlpha.ResetToBeginning();
        mTweenAlpha.PlayForward();
        StartCoroutine(loadScene());

        if (NoviceGuide.Instance != null)
        {
            NoviceGuide.Instance.CloseGuide();
        }
	}

    void Update()
    {
        if(Async_ == null)
        {
            return;
        }
        
        // Unity's async progress reaches 0.9 before activation, so values from 0.9 upward display
        // as full.
        Progressbar_.value = Async_.isDone ? 1f : (Async_.progress >= 0.9f ? 1f : Async_.progress);
    }

    IEnumerator loadScene()
    {
        string mapName = Global.GetNextMapName();
        MapReference map = Global.GetNextMap();

        if (string.IsNullOrEmpty(mapName) && map == null)
        {
            yield break;
        }
        // An explicit map name wins; otherwise the map's res_id is used as the scene name.
        mapName = string.IsNullOrEmpty(mapName)?map.res_id.ToString():mapName;

		// The "loading" and "login" scenes load directly, without music or the asset loader.
		if(mapName == "loading" || mapName == "login")
		{
			Async_ = Application.LoadLevelAsync (mapName);
			yield return Async_;
			yield break;
		}

        string musicPath = string.Empty;
        if (mapName == "11")
        {
            musicPath = "res/audio/music/fightmapone.audio";
        }
        else if (map != null)
        {
            musicPath = map.music_path;
        }
        // Kept in a static field so that it remains readable after this object is gone. The path
        // is empty when there is no map.
        LastMusicPath = musicPath;

        // Music and scene assets are loaded in sequence before the level itself is opened.
        yield return StartCoroutine(AssetLoader.Instance.LoadMusic(musicPath));

        // 加载场景
        yield return StartCoroutine(AssetLoader.Instance.LoadScene(mapName));
        
        // 显示
        Async_ = Application.LoadLevelAsync(mapName);
        yield return Async_;
    }
}
