/*
 * Sets up the city scene: on wake it becomes the singleton, shows or creates the main UI behind a
 * black-screen fade, and listens for BattleSys map entry, which closes the loading panel and loads
 * the map's scene one second later.
 */
using UnityEngine;
using System.Collections;
using proto;

public class CitySceneDisplay : MonoBehaviour {

	public static CitySceneDisplay Instance { get; private set; }
	private void Awake()
	{
		Instance = this;

		InitUI();


		BattleSys.EventOnEnterMap += OnBsEnterMap;
	}

	private void OnDestroy()
	{
		// Unsubscribing stops a destroyed scene from receiving map-entry events.
		BattleSys.EventOnEnterMap -= OnBsEnterMap;
	}

	private void InitUI()
	{
		Global.ShowBlack();
		if(!UICityManager.Instance)
		{
			GameObject cityUi = Global.CreateUI("MainUI", null);
			cityUi.name = "MainUI";
			cityUi.transform.position = new Vector3(0,500.0f,0);
			if(!cityUi.GetComponent<UICityManager>())
			{
				cityUi.AddComponent<UICityManager>();
			}
		}
		else
		{
			UICityManager.Instance.gameObject.SetActive(true);
		}
		UICamera.fallThrough = Camera.main.gameObject;
		Global.FadeBlack(0.5f);
	}

	private void OnBsEnterMap(MapReference mapReference)
	{
		StartCoroutine(OnEnterMap(mapReference));
	}

	IEnumerator OnEnterMap(MapReference mapReference)
	{
		CombatLoadingPanel.Instance.PlayClose();
		yield return new WaitForSeconds(1);
		Global.LoadSceneByReference(mapReference);
	}
}
