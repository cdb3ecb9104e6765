using System;
using System.Reflection;
using UnityEngine;

namespace ZalbeVik.CustomAttributes
{
	public class SubDrawerAttribute : Attribute
	{
		public PropertyAttribute SecondAttribute{get;private set;}

		public SubDrawerAttribute(Type type,params object[] objects)
		{
			if(!type.IsSubclassOf(typeof(PropertyAttribute)))
			{
				return;
			}

			Type[] types=objects==null?Type.EmptyTypes:new Type[objects.Length];
			int i;

			for(i=0;i<types.Length;i++)
			{
				types[i]=objects[i].GetType();
			}

			ConstructorInfo cinfo=type.GetConstructor(types);

			if(cinfo==null)
			{
				Debug.Log("GetConstructor Error");
				return;
			}

			SecondAttribute=cinfo.Invoke(objects) as PropertyAttribute;
		}
	}
}
