/*
 * Drives a two-layer health bar, where the first slider jumps to a new value and the second
 * follows it with a delayed, timed slide. SetValue moves the first slider at once and queues the
 * value. CheckValue drains that queue one entry at a time, running UpdateSecondSlider for each and
 * waiting for it to finish. UpdateValue instead sets both sliders at once without queuing.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class DualHpBar : MonoBehaviour {

    public UISlider FirstSlider;
	public UISlider SecondSlider;
	public float SecondSliderDelay = 0.1f;
	public float SecondSliderDecreaseTime = 0.4f;
    public float CurrentValue = 1f;

	private List<float> ValueToGo_ = new List<float>();

	/// <summary>
	/// Both sliders are set directly, so no trailing animation runs; delayTime is kept and used as
	/// the wait for later queued animations.
	/// </summary>
	public void UpdateValue(float hp, float maxHp, float delayTime = 0.1f)
	{
		SecondSliderDelay = delayTime;
		CurrentValue = hp/maxHp;
		if(FirstSlider)
		{
			FirstSlider.value = CurrentValue;
		}
		if(SecondSlider)
		{
			SecondSlider.value = CurrentValue;
		}
	}

	public void SetValue(float v)
	{
		CurrentValue = v ;
		if(FirstSlider)
		{
			FirstSlider.value = CurrentValue;
		}		
        // The second slider is not touched here; it reaches this value later through the
        // CheckValue queue.
        ValueToGo_.Add(CurrentValue);
	}

	
	// Use this for initialization
	void Awake ()
    {
		// Child bars found by name replace any sliders assigned in the inspector.
		Transform child = transform.FindChild("FirstBar");
        if (child)
            FirstSlider = child.GetComponent<UISlider>();

        child = null;
		child = transform.FindChild("SecondBar");
		if(child)
			SecondSlider = child.GetComponent<UISlider>();
	}

    private void OnEnable()
    {
        StartCoroutine(CheckValue());
    }
    private void OnDisable()
    {
        // The queue survives disabling, and an entry interrupted mid-animation stays at index 0,
        // so it is replayed from the current value on the next enable.
        StopAllCoroutines();
    }

    IEnumerator CheckValue()
    {
        while (true)
        {
            yield return null;

            if (ValueToGo_.Count > 0 )
            {
            
				while(ValueToGo_.Count > 0)
				{
					float v = ValueToGo_[0];
					if(System.Math.Abs(v - SecondSlider.value) > float.Epsilon)
					{ 
						// Waiting on the nested coroutine plays queued targets strictly in order;
						// a value already equal to the slider is dropped without animating.
						yield return StartCoroutine(UpdateSecondSlider(ValueToGo_[0]));  
					}

					ValueToGo_.RemoveAt(0);
				}
            }
        }
    }

	IEnumerator UpdateSecondSlider(float targetValue)
	{
		if(!SecondSlider)
			yield break;

        // The slide is linear. For example, going from 1.0 to 0.6 over 0.4 s gives diff -0.4, so
        // at time 0.2 the value is 0.8.
        float diff = targetValue - SecondSlider.value;
		float startValue = SecondSlider.value;
		float time = 0f;
		yield return new WaitForSeconds(SecondSliderDelay);
        while (time < SecondSliderDecreaseTime)
        {
			time += Time.deltaTime;
			SecondSlider.value = startValue + diff*(time/SecondSliderDecreaseTime);
			yield return null;
        }

		// The last loop step can carry time past the duration and overshoot, so the exact target
		// is assigned at the end.
		SecondSlider.value = targetValue;

	}
}
