// Stand-in for the Pathfinding library's namespace (Pathfinding), imported by src but not otherwise used.
namespace Pathfinding
{
    internal static class PathfindingNamespace { }
}
