/*
 * Shakes the object around a saved origin by a random offset that shrinks each frame, then starts
 * DungeonCamera's position reset.
 */
using UnityEngine;
using System.Collections;

public class CameraShake : MonoBehaviour {
	
	private Vector3 originPosition;
	public float shake_intensity;
	public float shake_decay;

	IEnumerator ShakeCamera () {
		while(shake_intensity > 0f)
		{
			yield return null;
			shake_intensity -= shake_decay * Time.deltaTime;
			shake_intensity = (shake_intensity <= 0f) ? 0f : shake_intensity;
			transform.position = originPosition + Random.insideUnitSphere * shake_intensity;
		}

		StartCoroutine(DungeonCamera.Instance.ResetPosition());
	}

	public void Shake()
	{
		// The origin is captured only when no shake is running, so a repeated call mid-shake keeps
		// the true rest position.
		if(shake_intensity <= 0f)
		{
			originPosition = transform.position;
		}
		
		// At 0.2 intensity and 0.8 decay per second, a shake lasts about a quarter of a second.
		shake_intensity = 0.2f;
		shake_decay = 0.8f;
		
		StartCoroutine("ShakeCamera");
	}
	
	public void StopShake()
	{
		StopCoroutine("ShakeCamera");
	}
}
