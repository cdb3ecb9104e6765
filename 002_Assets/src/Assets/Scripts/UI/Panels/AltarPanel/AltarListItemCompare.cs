/*
 * Orders altar list items so that those ready to combine (status CAN_SYNTHESIS and count at or
 * above the max count) come first, then by ascending id within each group; null items sort last.
 */
using System.Collections.Generic;

public class AltarListItemCompare : IComparer<AltarListItem>
{
    public AltarListItemCompare()
    {
    }
    public int Compare(AltarListItem soul1, AltarListItem soul2)
    {
        if (soul1 == null)
        {
            return 1;
        }

        if (soul2 == null)
        {
            return -1;
        }

        if (soul1.GetStatus() == AltarListItem.CAN_SYNTHESIS &&
            soul1.GetCount() >= soul1.GetMaxCount())
        {
            if (soul2.GetStatus() == AltarListItem.CAN_SYNTHESIS &&
                soul2.GetCount() >= soul2.GetMaxCount())
            {
                // Returns the id difference; for example, ids 7 and 3 give 4, so id 3 sorts first.
                return soul1.GetId() - soul2.GetId();
            }
            else
            {
                return -1;
            }

        }
        else
        {
            if (soul2.GetStatus() == AltarListItem.CAN_SYNTHESIS &&
                soul2.GetCount() >= soul2.GetMaxCount())
            {
                return 1;
            }
            else
            {
                return soul1.GetId() - soul2.GetId();
            }
        }
    }
}
