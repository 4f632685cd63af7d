/*
 * Holds an inspector-assigned array of background music clips.
 */
using UnityEngine;

public class BGMList : MonoBehaviour
{
	public AudioClip[] bgmSet;
}
