using UnityEngine;

/// <summary>
/// 主城摄像机: 收 NGUI 穿透(UICamera.fallThrough)的事件, 拖动左右平移镜头, 点击场景模型(关卡/功能建筑)
/// </summary>
public class CameraCtrl : MonoBehaviour
{
	public float DragSpeed = 0.02f;
	public float MinX = -20f;                  // 相对初始位置的左右边界
	public float MaxX = 20f;

	private float OriginX_;

	void Start()
	{
		OriginX_ = transform.position.x;
	}

	void OnDrag(Vector2 delta)
	{
		//播CG时镜头由动画控制
		if (PlayerSys.GetPlayCG())
			return;

		Vector3 pos = transform.position;
		pos.x -= delta.x * DragSpeed;
		if (pos.x < OriginX_ + MinX)
			pos.x = OriginX_ + MinX;
		if (pos.x > OriginX_ + MaxX)
			pos.x = OriginX_ + MaxX;
		transform.position = pos;
	}

	void OnClick()
	{
		Ray ray = camera.ScreenPointToRay(Input.mousePosition);
		RaycastHit hit;
		if (!Physics.Raycast(ray, out hit, 100))
			return;

		UICityManager.Instance.OnMapModelClick(hit.transform.gameObject);
	}
}
