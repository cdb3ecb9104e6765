// DynamicActivityPanel.cs imports DOTween's namespace but uses nothing from it (DOTween is not served here).
namespace DG.Tweening
{
}
