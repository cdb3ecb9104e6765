/*
 * Pairs a target name with a list of source names and a close-type choice.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

public class UIDisplayControl
{
	public enum _CloseType
	{
		CloseLast,
		DontCloseLast,
		HideAll
	}

	/// <summary>
	/// Starts as an empty list.
	/// </summary>
	public List<string> SrcNameList = new List<string>();

	public string TargetName;

	public UIDisplayControl._CloseType CloseType;
}
