/*
 * Orders store items in ascending item_table_id; equal ids compare as 0, and a null on either side
 * returns -1.
 */
using proto;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class StoreItemCompare : IComparer<proto.StoreItem>
{
	//表从小--->大
	public int Compare(proto.StoreItem item1, proto.StoreItem item2)
	{
        //不可能
		if (item1 == null)
        {
            return -1;
        }

        //不可能
		if (item2 == null)
        {
            return -1;
        }

        //相等
        if (item1.item_table_id == item2.item_table_id)
        {
            return 0;
        }

        //大余
        if (item1.item_table_id > item2.item_table_id)
        {
            return 1;
        }

        //小于
        return -1;
	}
}
