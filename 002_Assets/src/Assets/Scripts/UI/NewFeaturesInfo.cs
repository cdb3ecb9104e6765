/*
 * Links a guide type to a required level and two notice texts.
 */
using UnityEngine;
using System.Runtime.CompilerServices;

public class NewFeaturesInfo
{
	public NoviceGuideDef.GuideType GuideType;

	public int NeedLevel;

	public string CantUseNoticeContent;

	public string OpenNoticeContent;
}
