// Stand-in for the game engine's UnityEngine assembly: not the engine, only what the game calls.
namespace UnityEngine
{
}
