/*
 * Keeps the object drifting: one TweenPosition added at wake is re-aimed every five seconds at a
 * random point within 0.2 horizontally and 0.5 vertically of the starting position, with depth
 * fixed.
 */
using UnityEngine;
using System.Collections;

public class CameraFloatPosition : MonoBehaviour {

	private readonly float PositionValueX_ = 0.2f;
	private readonly float PositionValueY_ = 0.5f;

	// Use this for initialization
	void Awake () {
		StartCoroutine( FloatPosition() );
	}
	
	IEnumerator FloatPosition () {
		// Bounds are taken once from the start position, so repeated legs never wander further
		// away.
		float minX = transform.position.x - PositionValueX_;
		float maxX = transform.position.x + PositionValueX_;
		float minY = transform.position.y - PositionValueY_;
		float maxY = transform.position.y + PositionValueY_;
		float tempZ = transform.position.z;

		TweenPosition post = gameObject.AddComponent<TweenPosition>();
		post.duration = 5.0f;
		post.style = UITweener.Style.Once;
		while(true)
		{
			post.from = transform.localPosition;
			post.to = new Vector3(Random.Range(minX,maxX),Random.Range(minY,maxY),tempZ);
			post.ResetToBeginning();
			post.PlayForward();
			yield return new WaitForSeconds(post.duration);
		}

	}
}
