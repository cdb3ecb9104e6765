using UnityEngine;

namespace ZalbeVik.Moblie
{
	public class Character : ScriptableObject
	{
		[CustomAttributes.CustomLabel("Id")]
		public int Id;

		[CustomAttributes.CustomLabel("角色名称")]
		public string Name;

		[CustomAttributes.CustomLabel("半径")]
		public float Radius=1.0f;

		[CustomAttributes.CustomLabel("缩放")]
		public float Scale=1.0f;

		[CustomAttributes.CustomLabel("移动速度")]
		public float Speed=3.0f;

		[CustomAttributes.AssetToFilePath("模型","模型路径路径","mdl")]
		public string ModelPath=string.Empty;

		public CharacterPartConfig[] Parts=new CharacterPartConfig[0];

		public AnimationMapping[] Animations=new AnimationMapping[0];

		public Spell Attack=new Spell();

		public Spell Spell=new Spell();

		public Spell Spell1=new Spell();

		public Spell Spell2=new Spell();
	}
}
