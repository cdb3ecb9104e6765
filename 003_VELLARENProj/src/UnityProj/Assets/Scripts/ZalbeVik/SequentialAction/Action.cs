using UnityEngine;

namespace ZalbeVik.SequentialAction
{
	public class Action : ScriptableObject
	{
		public string Name;

		[CustomAttributes.Array("技能事件","技能事件")]
		public ActionEvent[] Events=new ActionEvent[0];
	}
}
