/*
 * Fills an achievement list screen once, in Awake. It shows a completion percentage, then for each
 * entry sets its icon, title, description and a state text. The state text and its color depend on
 * GameDB.checkAchievement. Nothing is done if the list, gameDB or its save data is null. Each UI
 * part of an entry is optional and is skipped when unassigned.
 */
using UnityEngine;
using UnityEngine.UI;

public class AchievementsMgr : MonoBehaviour
{
	public AchievementsTypes[] achieveList;

	private GameDB gameDB;

	public Text achievedRate;
	public Color achievedTextColor = Color.white;
	public Color unachievedTextColor = Color.gray;

	public void Awake()
	{
		gameDB = SceneMgr.GetGameDB ();

		if (achieveList != null && gameDB!=null && gameDB.savData!=null) {

			if ( achievedRate != null ) {
				// The count comes from every stored achievement, whether or not it appears in
				// achieveList. Example: 3 stored and 8 listed give 37.5.
				float per = ((float)gameDB.savData.achievements.Count / (float)achieveList.Length) * 100.0f;
				// "#,#0.00" gives two decimals with group separators, so 37.5 shows as "37.50%".
				achievedRate.text = per.ToString("#,#0.00") + "%";
			}

			for (int i = 0; i < achieveList.Length; i++) {
				if (achieveList [i].Image != null && achieveList[i].Icon != null) {
					achieveList [i].Image.sprite = achieveList [i].Icon;
				}
				if (achieveList [i].Title != null) {
					UIGameText titleText = achieveList [i].Title.GetComponent<UIGameText> ();
					if (titleText != null) {
						titleText.SetText (achieveList [i].TitleTextID);
					}
				}
				if (achieveList [i].Desc != null) {
					UIGameText descText = achieveList [i].Desc.GetComponent<UIGameText> ();
					if (descText != null) {
						descText.SetText (achieveList [i].DescTextID);
					}
				}
				if (achieveList [i].State != null) {
					UIGameText stateText = achieveList [i].State.GetComponent<UIGameText> ();
					if (stateText != null) {
						// Each entry is looked up by its achieveID; the result picks both the text
						// ID and the color.
						bool achieved = gameDB.checkAchievement( achieveList[i].achieveID );
						stateText.SetText ( achieved ? achieveList [i].achievedTextID : achieveList [i].unachievedTextID);
						achieveList [i].State.color = achieved ? achievedTextColor : unachievedTextColor;
					}
				}
			}
		}
	}
}
