/*
 * Pairs a sound-effect enum with an inspector-assigned clip array.
 */
using UnityEngine;

public class SfxList : MonoBehaviour
{
    public enum Sfx
    {
        OK,
        Cancel,
        Move,
        None
    }

    public AudioClip[] sfxSet;
}
