/*
 * Holds one guide step's settings: a condition kept as a type string and a value string, whether
 * the step is forced, an arrow target and direction, and dialog text with its size and placement.
 */
using UnityEngine;
using System.Runtime.CompilerServices;

public class GuideInfo
{
	public enum SmallArrowPosition
	{
		BottomRight,
		Bottom,
		BottomLeft,
		Left,
		TopLeft,
		Top,
		TopRight,
		Right
	}
	
	public enum SmallDialogPositionType
	{
		Top,
		Bottom,
		Left,
		Right
	}

	public NoviceGuideDef.GuideType GuideType;

	public string ConditionType;

	public string ConditionValue;

	public bool IsForce;

	public bool ExitButtonLeft;

	public string ArrowTarget;

	public GuideInfo.SmallArrowPosition ArrowPosition;

	public bool IsBigDialog;

	public string Content;

	public GuideInfo.SmallDialogPositionType SmallDialogPosition;

	public int BigDialogStep;

	/// <summary>
	/// Defaults leave every string empty rather than null, set GuideType to None and set
	/// BigDialogStep to -1 rather than 0.
	/// </summary>
	public GuideInfo()
	{
		this.GuideType = NoviceGuideDef.GuideType.None;
		this.ConditionType = string.Empty;
		this.ConditionValue = string.Empty;
		this.IsForce = false;
		this.ExitButtonLeft = false;
		this.ArrowTarget = string.Empty;
		this.ArrowPosition = GuideInfo.SmallArrowPosition.BottomRight;
		this.IsBigDialog = false;
		this.Content = string.Empty;
		this.SmallDialogPosition = GuideInfo.SmallDialogPositionType.Right;
		this.BigDialogStep = -1;
	}
}
