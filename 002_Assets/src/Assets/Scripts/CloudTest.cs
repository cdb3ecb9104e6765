/*
 * Debug panel for clouds: at start it collects level and functional-building objects by tag,
 * sorted by numeric name, with every toggle unchecked. OnGUI draws one toggle row per group;
 * checking a toggle fades out that object's active clouds and unchecking shows them all again at
 * once.
 */
using UnityEngine;
using System.Collections;
using System;

public class CloudTest : MonoBehaviour {

	GameObject[] AllClouds_;
	CloudConfig[] AllLevelClouds_;
	CloudConfig[] AllFuncClouds_;

	bool[] LevelStates_;
	bool[] FuncStates_;

	// Use this for initialization
	void Start () {
		AllClouds_ = GameObject.FindGameObjectsWithTag(Tags.MapCloud);
		System.Array.Sort(AllClouds_, (e1, e2) => int.Parse(e1.name) - int.Parse(e2.name));

		GameObject[] go = GameObject.FindGameObjectsWithTag(Tags.MapLevel);
		System.Array.Sort(go, (e1, e2) => int.Parse(e1.name) - int.Parse(e2.name));
		AllLevelClouds_ = new CloudConfig[go.Length];
		LevelStates_ = new bool[go.Length];
		for(int i = 0; i < go.Length; i++)
		{
			AllLevelClouds_[i] = go[i].GetComponent<CloudConfig>();
			LevelStates_[i] = false;
		}

		go = GameObject.FindGameObjectsWithTag(Tags.FuncBuilding);
		System.Array.Sort(go, (e1, e2) => int.Parse(e1.name) - int.Parse(e2.name));
		AllFuncClouds_ = new CloudConfig[go.Length];
		FuncStates_ = new bool[go.Length];
		for(int i = 0; i < go.Length; i++)
		{
			AllFuncClouds_[i] = go[i].GetComponent<CloudConfig>();
			FuncStates_[i] = false;
		}
	}

	void OnGUI()
	{
		GUILayout.BeginVertical(); //vertical view start

		GUILayout.BeginHorizontal();

		for(int i = 0; i < LevelStates_.Length;i++)
		{
			LevelStates_[i] = GUILayout.Toggle(LevelStates_[i], i.ToString());
			// GUI.changed is not cleared inside this pass, so after one toggle flips, every later
			// toggle in the same pass also reapplies its current state.
			if(GUI.changed)
			{
				ChangeCloudStates(AllLevelClouds_[i],LevelStates_[i]);
			}
		}
		
		GUILayout.EndHorizontal();
		
		GUILayout.BeginHorizontal();

		for(int i = 0; i < FuncStates_.Length;i++)
		{
			FuncStates_[i] = GUILayout.Toggle(FuncStates_[i], i.ToString());
			if(GUI.changed)
			{
				ChangeCloudStates(AllFuncClouds_[i],FuncStates_[i]);
			}
		}
		
		GUILayout.EndHorizontal();
		
		GUILayout.EndVertical();
	}

	/// <summary>
	/// Passing false reactivates every cloud at once; passing true fades only clouds still active,
	/// each in its own coroutine so they fade together.
	/// </summary>
	void ChangeCloudStates(CloudConfig config, bool hide)
	{
		if(hide == false)
		{
			foreach(GameObject cloud in config.Clouds)
			{
				cloud.gameObject.SetActive(true);
			}
		}
		else
		{
			foreach(GameObject cloud in config.Clouds)
			{
				if(cloud.gameObject.activeSelf == true)
				{
					StartCoroutine(FadeOutCloud(cloud.gameObject));
				}
			}
		}
	}

	/// <summary>
	/// Fades a copy: the original is hidden at once and the copy's alpha falls by one per second
	/// until zero, when the copy is destroyed; a copy with no mesh renderer is destroyed straight
	/// away.
	/// </summary>
	IEnumerator FadeOutCloud(GameObject cloud)
	{
		GameObject go = UnityEngine.Object.Instantiate(cloud) as GameObject;
		if(!go)
		{
			yield break;
		}

		MeshRenderer mr = go.renderer as MeshRenderer;
		if(!mr)
		{
			GameObject.Destroy(go);
			cloud.SetActive(false);
			yield break;
		}

		cloud.SetActive(false);
		Color color = mr.material.color;
		while(color.a > 0.0f)
		{
			color.a -= Time.deltaTime;
			if(color.a <= 0.0f)
			{
				color.a = 0.0f;
			}
			mr.material.color = color;
			yield return null;
		}
		GameObject.Destroy(go);  
	}
}
