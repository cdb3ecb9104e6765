/*
 * Records a SkinnedMeshRenderer's bone names, index for index with its bones array, into a new
 * ScriptableObject; the GameObject overload only looks up the renderer and forwards, so a missing
 * renderer gives null.
 */
using System.Text;
using UnityEngine;

namespace ZalbeVik
{
	public class MeshToBoneMapping : ScriptableObject
	{
		public string[] BonePath = new string[0];

		public static MeshToBoneMapping Create( GameObject go )
		{
			SkinnedMeshRenderer smr = go.GetComponent( typeof( SkinnedMeshRenderer ) ) as SkinnedMeshRenderer;
			return Create( smr );
		}

		public static MeshToBoneMapping Create( SkinnedMeshRenderer smr )
		{
			if ( smr )
			{
				MeshToBoneMapping mapping = ScriptableObject.CreateInstance<MeshToBoneMapping>();
				int boneCount = smr.bones.Length;
				mapping.BonePath = new string[boneCount];
				for ( int i = 0; i < boneCount; i++ )
				{
					mapping.BonePath[i] = smr.bones[i].name;
				}
				return mapping;
			}
			return null;
		}

		private static string GetBonePath( GameObject go, Transform bone )
		{
			StringBuilder path = new StringBuilder( bone.name );
			// Prepends each ancestor name and a slash, stopping below go; for go/Hips/Spine it
			// returns "Hips/Spine".
			while ( bone.parent != null && bone.parent != go.transform )
			{
				path.Insert( 0, '/' );
				path.Insert( 0, bone.parent.name );
				bone = bone.parent;
			}
			return path.ToString();
		}
	}
}
