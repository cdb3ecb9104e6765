// Stands in for UnityGuiConsole, the on-screen (OnGUI) log console. Not rebuilt: the engine stand-in's Debug.Log
// already writes every message to the console, so it adds nothing.
using UnityEngine;

public class UnityGuiConsole : MonoBehaviour
{
}
