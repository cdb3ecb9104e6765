/*
 * Holds a button name, its content text and a required level.
 */
using UnityEngine;
using System.Runtime.CompilerServices;

public class GuideButton
{
	public string ButtonName;

	public string Content;

	public int NeedLevel;
}
