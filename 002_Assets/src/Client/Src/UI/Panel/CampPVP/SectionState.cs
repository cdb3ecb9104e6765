/// <summary>
/// 深渊据点状态（AbysmHoldState.state）。
/// </summary>
public enum SectionState
{
    SECTION_STATE_PASSED = 3,   // 已通过
}
