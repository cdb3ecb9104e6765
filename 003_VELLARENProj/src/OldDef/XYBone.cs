using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace OldDef
{
	/// <summary>
	/// 旧版骨骼树的一个节点
	/// </summary>
	public class XYBone : IEnumerable<XYBone>
	{
		readonly List<XYBone> children_ = new List<XYBone>();

		public string Name = string.Empty;
		public Vector3 LocalPosition = Vector3.zero;
		public Quaternion LocalRotation = Quaternion.identity;
		public Vector3 LocalScale = Vector3.one;

		public void Add(XYBone child)
		{
			children_.Add(child);
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return children_.GetEnumerator();
		}

		IEnumerator<XYBone> IEnumerable<XYBone>.GetEnumerator()
		{
			return children_.GetEnumerator();
		}
	}

	/// <summary>
	/// 旧版蒙皮绑定数据：网格用到的骨骼路径
	/// </summary>
	public class XYMesh2Bone
	{
		readonly List<string> bonePath_ = new List<string>();

		public void Add(string bonePath)
		{
			bonePath_.Add(bonePath);
		}

		public string[] GetBonePathList()
		{
			return bonePath_.ToArray();
		}
	}
}
