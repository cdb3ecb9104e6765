using UnityEngine;

namespace ZalbeVik.SequentialAction
{
	[System.Serializable]
	public class ActionEvent
	{
		public ActionEventType EventType;

		public float StartTime;

		public ActionParam[] Params=new ActionParam[0];
	}

	[System.Serializable]
	public class ActionParam
	{
		public string ParamName;

		public string ParamValue;
	}
}
