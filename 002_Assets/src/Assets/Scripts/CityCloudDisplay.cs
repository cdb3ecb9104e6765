/*
 * Tracks which city map sections are revealed and drives the clouds, lock markers and
 * current-section effect that show this. Create builds the singleton and snapshots the states;
 * InitCloudState must then run with the scene loaded, because it collects the tagged section
 * objects that ShowNewSection and PlaceSectionEffect index into. ShowNewSection compares a fresh
 * snapshot with the stored one, fades the clouds of newly revealed sections, then keeps the new
 * snapshot. Tagged objects are sorted by their names read as integers so that array position
 * matches section index.
 */
using UnityEngine;
using System.Collections;

public class CityCloudDisplay {

	public static CityCloudDisplay Instance { get; private set; }
	public static void Create()
	{
		Instance = new CityCloudDisplay();
		Instance.InitState();
	}
	
	/// <summary>
	/// Reveal state per section index at the last snapshot.
	/// </summary>
	bool[] Sections_;
	GameObject[] AllSectionGo_;
	GameObject[] AllLockSectionGo_;
	/// <summary>
	/// Highest opened section index, set by GetCurSectionStates; PlaceSectionEffect marks the
	/// section object at this position.
	/// </summary>
	public int CurSectionIndex = 0;

	public void InitState()
	{
		Sections_ = GetCurSectionStates();
	}

	private GameObject CurSectionEffect_;
	public void HideCurSectionEffect()
	{
		if(CurSectionEffect_ == null)
		{
			return;
		}
		
		CurSectionEffect_.SetActive(false);
	}

	public void InitCloudState()
	{
		CurSectionEffect_ = AssetLoader.PlayEffect(GlobalEffectPath.CurSectionEffect);

		CloudConfig[] config = GetFuncCloudConfig();
		foreach(var config1 in config)
		{
			HideCloud(config1);
		}

		AllSectionGo_ = GameObject.FindGameObjectsWithTag(Tags.MapLevel);
		// Sorting by numeric name makes element i match section index i in Sections_ and the
		// config arrays; int.Parse throws on a non-numeric name.
		System.Array.Sort(AllSectionGo_, (e1, e2) => int.Parse(e1.name) - int.Parse(e2.name));
		AllLockSectionGo_ = GameObject.FindGameObjectsWithTag(Tags.MapLockLevel);
		System.Array.Sort(AllLockSectionGo_, (e1, e2) => int.Parse(e1.name) - int.Parse(e2.name));
		config = GetSectionConfig();
		for(int i = 0; i < AllSectionGo_.Length; i++)
		{
			// Revealed sections are shown only once opened; revealed but unopened ones get the
			// lock marker in the next loop instead.
			AllSectionGo_[i].SetActive(Sections_[i] == true && PlayerSys.IsSectionOpened(i+1));
			if(Sections_[i] == true)
			{
				HideCloud(config[i]);
			}
		}
		for(int i = 0; i < AllLockSectionGo_.Length;i++)
		{
			if(Sections_[i] == true && PlayerSys.IsSectionOpened(i+1) == false)
			{
				AllLockSectionGo_[i].SetActive(true);
			}
			else
			{
				AllLockSectionGo_[i].SetActive(false);
			}
		}
		PlaceSectionEffect();
	}

	private void PlaceSectionEffect()
	{
		if(CurSectionEffect_ == null)
		{
			CurSectionEffect_ = AssetLoader.PlayEffect(GlobalEffectPath.CurSectionEffect);
		}
		// Puts the marker at the current section's point2 child, then lowers it to 0.01 above the
		// origin height of whatever the downward ray hits within 100 units.
		CurSectionEffect_.transform.position = AllSectionGo_[CurSectionIndex].transform.FindChild("point2").position;
		Ray ray = new Ray(CurSectionEffect_.transform.position,-CurSectionEffect_.transform.up);
		RaycastHit hit;
		if(Physics.Raycast(ray,out hit,100))
		{
			CurSectionEffect_.transform.position = new Vector3(CurSectionEffect_.transform.position.x,hit.transform.position.y+0.01f,CurSectionEffect_.transform.position.z);
		}
	}
	
	public IEnumerator ShowNewSection()
	{
		CloudConfig[] config = GetSectionConfig();
		bool[] curSetion = GetCurSectionStates();

		for(int i = 0; i < AllLockSectionGo_.Length; i++)
		{
			if(curSetion[i] == true&&
               PlayerSys.IsSectionOpened(i+1) == false)
			{
				AllLockSectionGo_[i].SetActive(true);
			}
			else
			{
				AllLockSectionGo_[i].SetActive(false);
			}
		}

		for(int i = 0; i < AllSectionGo_.Length; i++)
		{
			if(Sections_[i] != curSetion[i])
			{
				IEnumerator fade = FadeOutCloud(config[i]);
				// The inner fade is stepped by hand so its yields pass through this coroutine,
				// making sections reveal one after another.
				while(fade.MoveNext())
				{
					yield return fade.Current;
				}

				GameObject go = AssetLoader.GetAsset(GlobalEffectPath.SectionOpen) as GameObject;
				if(go)
				{
					go = GameObject.Instantiate(go) as GameObject;
					go.transform.position = AllSectionGo_[i].transform.position;
				}
				
				yield return new WaitForSeconds(1);
				AllSectionGo_[i].SetActive(PlayerSys.IsSectionOpened(i+1));
			} 
		}
		// Keeping the new snapshot stops the same sections being animated on the next call.
		Sections_ = curSetion;
		PlaceSectionEffect();
	}

	CloudConfig[] GetFuncCloudConfig()
	{
		GameObject[] go = GameObject.FindGameObjectsWithTag(Tags.FuncBuilding);
		System.Array.Sort(go, (e1, e2) => int.Parse(e1.name) - int.Parse(e2.name));
		CloudConfig[] config = new CloudConfig[go.Length];
		for(int i = 0; i < go.Length; i++)
		{
			config[i] = go[i].GetComponent<CloudConfig>();
		}
		return config;
	}

	CloudConfig[] GetSectionConfig()
	{
		CloudConfig[] config = new CloudConfig[AllSectionGo_.Length];
		for(int i = 0; i < AllSectionGo_.Length; i++)
		{
			config[i] = AllSectionGo_[i].GetComponent<CloudConfig>();
		}
		return config;
	}

	public bool[] GetCurSectionStates()
	{
		var allSections = GlobalConfig.GetAllSectionReferenceList(0);
		bool[] allSectionsState = new bool[allSections.Count];

		int curSection = 0;
		foreach(var section in allSections)
		{
			bool isOpened = PlayerSys.IsSectionOpened(section.id);
			// Opened status is queried by id but stored by section_index.
			allSectionsState[section.section_index] = isOpened;
			if(isOpened)
			{
				curSection = section.section_index > curSection ? section.section_index : curSection;
				CurSectionIndex = curSection;
			}
		}

		// The rest of the current block of three is also revealed. Example: highest opened index 4
		// gives 4 + (3 - 4%3) = 6, so 4 and 5 become true; index 3 gives 6, revealing 3 to 5; any
		// index below 3 fills up to 2.
		int tempSectionIndex = 3;
		if(curSection >= 3)
		{
			tempSectionIndex = curSection + (3 - curSection%3);
		}
		for(; curSection < tempSectionIndex; curSection++)
		{
			allSectionsState[curSection] = true;
		}
		
		return allSectionsState;
	}

	IEnumerator FadeOutCloud(CloudConfig config)
	{
		// Active clouds fade one after another; inactive ones are skipped.
		foreach(GameObject cloud in config.Clouds)
		{
			if(cloud.activeSelf == true)
			{
				IEnumerator fade = FadeOutCloud(cloud);
				while(fade.MoveNext())
				{
					yield return fade.Current;
				}
			}
		}
	}

	/// <summary>
	/// Hides the clouds instantly, with no fade.
	/// </summary>
	private void HideCloud(CloudConfig config)
	{
		foreach(GameObject cloud in config.Clouds)
		{
			if(cloud.activeSelf == true)
			{
				cloud.gameObject.SetActive(false);
			}
		}
	}

	IEnumerator FadeOutCloud(GameObject cloud)
	{
		// The fade runs on a copy so the cloud itself can be hidden at once; the copy's alpha
		// falls by one per second, so full alpha fades in about one second, and the copy is
		// destroyed at zero.
		GameObject go = Object.Instantiate(cloud) as GameObject;
		if(!go)
		{
			yield break;
		}
		
		// Without a mesh renderer there is nothing to fade, so the copy is removed and the cloud
		// simply hidden.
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
