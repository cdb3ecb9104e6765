// Stands in for the U8 SDK (namespace com.u8.sdk). The game imports the namespace (CombatEvaluation.cs) and uses
// nothing from it; a namespace only reaches another assembly through a type, so this one is empty.
namespace com.u8.sdk
{
    public static class U8SDK
    {
    }
}
