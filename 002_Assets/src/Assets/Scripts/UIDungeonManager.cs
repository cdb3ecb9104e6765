/*
 * Runs the dungeon scene's UI: it registers as Instance and UIManager.Current, attaches the
 * dungeon panel and a tips notice, and hides the notice on each enable. Buttons close the guide
 * and return to town.
 */
using UnityEngine;

public class UIDungeonManager : UIManager 
{
	static public UIDungeonManager Instance { get; private set; }

	public TipsNotice TipNotice;

    public override void OnUpdate()
    {
    }

	public override void OnAwake ()
	{
		Instance = this;
		UIManager.Current = this;

		GameObject go = null;
		go = (base.transform.FindChild("BasePanel").gameObject);
		go.AddComponent<UIDungeonPanel>();

		TipNotice = (base.transform.FindChild("TipsNotice").gameObject.AddComponent<TipsNotice>());
	}

	void OnEnable()
	{
		UIManager.Current = this;
		TipNotice.SetActive(false);
	}

	public override void ButtonClick(string name)
	{
		NoviceGuide.Instance.CloseGuide();

		if (name == "BackCity")
		{
            // Map "11" returns without loading a scene: caches are released, this manager is
            // hidden, and the persistent city manager is reactivated.
            if ("11" == Global.GetNextMapName())
            {
                AssetLoader.ReleaseCaches();
                this.gameObject.SetActive(false);
                UICityManager.Instance.gameObject.SetActive(true);
                DungeonSceneDisplay.Instance.gameObject.SetActive(false);
            }
            else
            {
				Global.LoadMainTown();
            }
		}
		else if (name == "Formation")
		{
			Global.LoadMainTown();
		}
		else if (name == "Shop")
		{
			Global.LoadMainTown();
		}
	}
}
