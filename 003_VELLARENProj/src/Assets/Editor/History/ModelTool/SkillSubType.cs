/*
 * Integer codes for skill sub-types, from 0 for not defined to 6 for special.
 */
namespace OldDef
{
	public class SkillSubType
	{
		public const int NOT_DEFINED = 0; public const int NORMAL_ATTACK = 1; public const int INSTANT_ATTACK_SKILL = 2;
		public const int INSTANT_BUFF_SKILL = 3; public const int CASTING_ATTACK_SKILL = 4; public const int CASTING_BUFF_SKILL = 5;
		public const int SPECIAL_SKILL = 6;
	}
}
