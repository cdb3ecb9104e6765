using UnityEngine;

namespace EditorSupport
{
	/// <summary>
	/// 战斗预览用的固定俯角相机
	/// </summary>
	public class FixedPitchCamera : MonoBehaviour
	{
		public static FixedPitchCamera Instance;

		void Awake()
		{
			Instance = this;
		}
	}

	public static class PreviewManager
	{
		/// <summary>
		/// 资源包里的材质引用的着色器在编辑器里要按名字重新查找
		/// </summary>
		public static void ReplaceShader(GameObject go)
		{
			if (!go)
				return;

			foreach (Renderer r in go.GetComponentsInChildren<Renderer>(true))
			{
				foreach (Material m in r.materials)
				{
					if (m && m.shader)
						m.shader = Shader.Find(m.shader.name);
				}
			}
		}
	}

	public static class ESUtility
	{
		/// <summary>
		/// 预览资源的根目录（www 地址）
		/// </summary>
		public static string CurRootPath = "file://" + System.IO.Directory.GetCurrentDirectory() + "/";

		public static Transform FindChildWithName(Transform parent, string name)
		{
			if (parent.name == name)
				return parent;

			for (int i = 0; i < parent.childCount; i++)
			{
				Transform t = FindChildWithName(parent.GetChild(i), name);
				if (t)
					return t;
			}
			return null;
		}
	}

	/// <summary>
	/// 编辑器下加载资源包
	/// </summary>
	public class EditorWww
	{
		WWW Www_;

		public static EditorWww Create(string url)
		{
			EditorWww o = new EditorWww();
			o.Www_ = new WWW(url);
			return o;
		}

		public bool Finished
		{
			get { return Www_.isDone; }
		}

		public AssetBundle AssetBundle
		{
			get { return Www_.assetBundle; }
		}

		public void Unload()
		{
			if (Www_.assetBundle)
				Www_.assetBundle.Unload(false);
			Www_.Dispose();
		}
	}
}
