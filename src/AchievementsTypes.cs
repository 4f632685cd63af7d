/*
 * Serializable per-achievement record, edited in the inspector, that pairs an ID with its icon, UI
 * targets and the text IDs for each state.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

[Serializable]
public class AchievementsTypes {
	public short achieveID;
	public Sprite Icon;
	public Image Image;

	public Text Title;
	public int TitleTextID;

	public Text Desc;
	public int DescTextID;

	public Text State;
	public int achievedTextID;
	public int unachievedTextID;
}
