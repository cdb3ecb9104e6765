/*
 * Exposes a Vector3 field of another object as x, y and z properties for a property grid, reading
 * and writing that field through reflection on every access. Because Vector3 is a struct, SetValue
 * boxes a copy, changes one component on the box, and writes the whole box back to the owner's
 * field.
 */
using System;
using System.Reflection;
using System.ComponentModel;
using UnityEngine;

namespace OldDef
{
	[TypeConverter(typeof(ExpandableObjectConverter))]
	public class XYVector3
	{
		readonly FieldInfo field;
		readonly object rr;
		public XYVector3(object rr, string strFieldName)
		{
			this.rr = rr;
			// GetFields returns only public fields. If no public field has this exact name, field
			// stays null: reads give zero and writes throw NullReferenceException.
			FieldInfo[] ff = rr.GetType().GetFields();
			foreach (FieldInfo x in ff)
			{
				if (x.Name == strFieldName)
				{
					field = x;
					break;
				}
			}
		}
		Vector3 GetValue()
		{
			if (field != null)
			{
				return ((Vector3)field.GetValue(rr));
			}
			else
			{
				return Vector3.zero;
			}
		}
		float GetValue(String strFieldName)
		{
			Vector3 v = GetValue();
			FieldInfo[] ff = v.GetType().GetFields();
			foreach (FieldInfo x in ff)
			{
				if (x.Name == strFieldName)
				{
					return (float)x.GetValue(v);
				}
			}
			return 0f;
		}
		void SetValue(String strFieldName, float value)
		{
			Vector3 v = GetValue();
			FieldInfo[] ff = v.GetType().GetFields();
			foreach (FieldInfo x in ff)
			{
				if (x.Name == strFieldName)
				{
					// Boxing first makes SetValue change the boxed copy held in o; passing the
					// unboxed v would change a temporary that is then thrown away.
					object o = v;
					x.SetValue(o, value);
					field.SetValue(this.rr, o);
					break;
				}
			}
		}
		#region 公共属性
		public float x { get { return GetValue("x"); } set { SetValue("x", value); } }
		public float y { get { return GetValue("y"); } set { SetValue("y", value); } }
		public float z { get { return GetValue("z"); } set { SetValue("z", value); } }
		#endregion
		#region 重载
		public override String ToString()
		{
			return String.Format("({0},{1},{2})", x, y, z);
		}

		/// <summary>
		/// A null XYVector3 throws NullReferenceException here.
		/// </summary>
		public static implicit operator Vector3(XYVector3 v)
		{
			return v.GetValue();
		}
		#endregion
	}
}
