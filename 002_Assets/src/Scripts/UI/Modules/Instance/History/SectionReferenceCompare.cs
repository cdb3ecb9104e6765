/*
 * Orders section references by ascending id for sorting: equal ids compare as 0, and a null on
 * either side returns -1.
 */
using System.Collections.Generic;

public class SectionReferenceCompare : IComparer<proto.SectionReference>
{
	public int Compare(proto.SectionReference section1, proto.SectionReference section2)
	{
        if (null == section1)
		    return -1;
        if (null == section2)
            return -1;
        if (section1.id == section2.id)
            return 0;
        else if (section1.id > section2.id)
            return 1;
        return -1;
	}
}
