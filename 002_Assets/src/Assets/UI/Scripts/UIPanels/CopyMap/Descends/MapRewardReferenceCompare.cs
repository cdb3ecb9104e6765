/*
 * Orders map reward references by ascending map_id for sorting: equal ids compare as 0, and a null
 * on either side returns -1.
 */
using System.Collections.Generic;

public class MapRewardReferenceCompare : IComparer<proto.MapRewardReference>
{
	public int Compare(proto.MapRewardReference mapReward1, proto.MapRewardReference mapReward2)
	{
        if (null == mapReward1)
		    return -1;
        if (null == mapReward2)
            return -1;
        if (mapReward1.map_id == mapReward2.map_id)
            return 0;
        else if(mapReward1.map_id >mapReward2.map_id)
            return 1;
        return -1;
	}
}
