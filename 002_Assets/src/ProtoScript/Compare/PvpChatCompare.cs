/*
 * Orders pvpchatReference entries by ascending id, returning zero when the ids match, for use as a
 * list sort comparer.
 */
using System.Collections.Generic;
using proto;

public class PvpChatCompare : IComparer<pvpchatReference>
{
    public int Compare(pvpchatReference pvpChat1, pvpchatReference pvpChat2)
    {
        if (pvpChat1 == null)
            return -1;

        if (pvpChat2 == null)
            return -1;

        if (pvpChat1.id == pvpChat2.id)
            return 0;

        if (pvpChat1.id > pvpChat2.id)
            return 1;

        return -1;
    }
}
