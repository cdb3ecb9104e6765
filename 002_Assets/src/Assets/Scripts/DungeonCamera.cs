/*
 * Singleton camera controller that adds a CameraShake at start and forwards shake requests to it
 * except in gank mode.
 */
using UnityEngine;
using System.Collections;

public class DungeonCamera : MonoBehaviour {

	public static DungeonCamera Instance {get; private set;}

	public float Distance {get;set;}

	private bool bGank_ = false;
	private float halfDistance_;

	private CameraShake Shaker_;

	// Use this for initialization
	void Awake () {
		Instance = this;
	}

	// Use this for initialization
	void Start () {
		// Distance must be set before Start, since a third of it is kept as the step CheckDistance
		// adds or removes; for example, Distance 9 gives a step of 3.
		halfDistance_ = Distance / 3.0f;
		Shaker_ = gameObject.AddComponent<CameraShake>();
	}

	public void ShakeCamera(float intensity = 0.2f, float decay = 0.8f)
	{
		if(bGank_)
		{
			return;
		}

		// Shake sets intensity to 0.2, and the coroutine waits a frame before its first decay, so
		// the 0.5 set next is the value the shake starts from.
		Shaker_.Shake();
		Shaker_.shake_intensity = 0.5f;
	}

	public void SetTargetPosition(Vector3 position)
	{
	}

	public void LerpToPostion(Vector3 position)
	{
	}

	public IEnumerator MoveToGankPosition(Vector3 position)
	{
		yield break;
	}

	public IEnumerator ResetPosition()
	{
		yield break;
	}

	void CheckDistance()
	{
		Distance = bGank_ ? Distance - halfDistance_ : Distance + halfDistance_;
	}

	IEnumerator MoveToPosition(Vector3 position, float duration)
	{
		yield break;
	}
}
