/*
 * Ties a map's object to its Map value, its starting path nodes and its two placement zones.
 */
using System;
using UnityEngine;

[Serializable]
public class MapStructure
{
    public GameObject MapObject;
    public Map Type;
    public PathNode[] startingPathNodes;
    public Collider2D NoPlacementZone;
    public Collider2D TablePlacementZone;
}
