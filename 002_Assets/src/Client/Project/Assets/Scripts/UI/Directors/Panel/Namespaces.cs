// Imported by CombatEvaluation.cs; no type of it is used.
namespace Config
{
}
