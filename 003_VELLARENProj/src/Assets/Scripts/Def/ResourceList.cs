/*
 * Holds the serialized resource entries and a lowercase path index over them; InitItemDir must run
 * before GetItem, which then matches paths case-insensitively and returns null for unknown ones.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace ZalbeVik
{
	public class ResourceList : ScriptableObject
	{
		public Item[] Items = new Item[0];

		private Dictionary<string, Item> ItemDir_;

		public void InitItemDir()
		{
			ItemDir_ = new Dictionary<string, Item>();
			foreach ( var item in Items )
			{
				// Later duplicates overwrite earlier ones.
				ItemDir_[item.Path.ToLower()] = item;
			}
		}

		public Item GetItem( string path )
		{
			Item item = null;
			ItemDir_.TryGetValue( path.ToLower(), out item );
			return item;
		}		

		[Serializable]
		public class Item
		{
			public string Path;
			public int Version;
			public string Md5;
			public bool Deleted;
			public int Size; //单位是kb
		};
	}
}
