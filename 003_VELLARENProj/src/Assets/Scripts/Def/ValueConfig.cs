/*
 * Serializable name and float pair for a named numeric parameter.
 */
using System;
using UnityEngine;
using ZalbeVik.CustomAttributes;

namespace ZalbeVik
{
	[Serializable]
	public class ValueConfig
	{
		[CustomLabel("参数名")]public string CfgName = string.Empty;
		[CustomLabel("参数值")]public float CfgValue = 0f;
	}
}
