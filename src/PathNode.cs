using UnityEngine;

/// <summary>
/// A point of an enemy path
/// </summary>
public class PathNode : MonoBehaviour
{
    /// <summary>
    /// The next point of the path, null at the table
    /// </summary>
    public PathNode NextNode;
}
