using UnityEngine;

/// <summary>
/// 开场CG的云: 镜头飞过时 cloud_fx 下的云团按编号依次出现并播放飘散动画
/// </summary>
public class CGCloudDisplay : MonoBehaviour
{
	private static CGCloudDisplay Instance_;

	public static CGCloudDisplay Instance
	{
		get
		{
			if (Instance_ == null)
			{
				Instance_ = GameObject.Find("cloud_fx").AddComponent<CGCloudDisplay>();
			}
			return Instance_;
		}
	}

	public void PlayCloud(int index)
	{
		Transform cloud = transform.FindChild(index.ToString());
		cloud.gameObject.SetActive(true);
		if (cloud.animation != null)
		{
			cloud.animation.Play();
		}
	}

	void OnDestroy()
	{
		Instance_ = null;
	}
}
