/*
 * Records one pillage outcome: an item ID, a success flag and a target name.
 */
using UnityEngine;
using System.Runtime.CompilerServices;

public class PillageInfo
{
	public int mItemID;

	public bool mSucess;

	public string mTargetName;
}
