/*
 * A named music clip; WarningScene gives each one a blank clip under its name.
 */
using System;
using UnityEngine;

[Serializable]
public class Music
{
    public string name;
    public AudioClip clip;
}
