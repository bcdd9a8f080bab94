// Stand-in for the A* Pathfinding Project types (not available here): they only appear in the
// game's delegate signatures, so they are empty.
namespace Pathfinding
{
	public class Path { }
	public class NavGraph { }
	public class GraphNode { }
	public struct Progress { }
}

public class AstarPath : UnityEngine.MonoBehaviour { }
