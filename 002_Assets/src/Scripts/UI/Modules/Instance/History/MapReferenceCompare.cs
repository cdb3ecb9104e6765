/*
 * Orders map references by ascending level for sorting: equal levels compare as 0, and a null on
 * either side returns -1.
 */
using System.Collections.Generic;

public class MapReferenceCompare : IComparer<proto.MapReference>
{
	public int Compare(proto.MapReference map1, proto.MapReference map2)
	{
        if (null == map1)
		    return -1;
        if (null == map2)
            return -1;
        if (map1.level == map2.level)
            return 0;
        else if (map1.level > map2.level)
            return 1;
        return -1;
	}
}
