/*
 * A powerup asset with a name, a description, a duration and a pickup icon.
 */
using UnityEngine;

public class Powerup : ScriptableObject
{
    public string Name;
    [Multiline(3)]
    public string Description;
    public float Duration;
    public Sprite PickupIcon;
}
