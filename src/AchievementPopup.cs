/*
 * Shows achievements one at a time in an animated popup. PushAchievement queues an ID. Update
 * waits until the animator's current state is non-looping and has played to its end. It then
 * dequeues the ID, finds the matching entry in achieveList, fills the text, title and icon,
 * restarts the animation from time 0 and plays the sound. Awake puts the animation at its final
 * frame so the first queued ID can be shown at once.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class AchievementPopup : MonoBehaviour
{
	public AchievementsTypes[] achieveList;
	public Text achievedText;
	public Text titleText;
	public Image icon;
	public Animator animator;
	public AudioClip achievedSfx;

	/// <summary>
	/// IDs wait here in arrival order; only one is taken per finished play of the animation.
	/// </summary>
	private Queue<int> achievQueue = new Queue<int>();

	private void Awake()
	{
		AnimatorStateInfo info = animator.GetCurrentAnimatorStateInfo (0);
		// Jumps to normalized time 1 so Update treats the popup as already finished rather than
		// waiting for a full play.
		animator.Play (info.fullPathHash, 0, 1f);
	}

	private void Update()
	{
		if (achievQueue.Count > 0) {
			// アニメーションが止まったら実行
			if (animator.GetCurrentAnimatorStateInfo (0).loop == false) {
				// The 0.9999 threshold counts as finished, so the next ID appears only after the
				// current play reaches its end.
				if (animator.GetCurrentAnimatorStateInfo (0).normalizedTime >= 0.9999f) {
					// リストから取り出す
					int achieveID = achievQueue.Dequeue();
					int achieveNumber = -1;

					// 正しいIDかを確認する
					for (int i = 0; i < achieveList.Length; i++) {
						if (achieveList [i].achieveID == achieveID) {
							achieveNumber = i;
							break;
						}
					}

					// エラー処理
					if (achieveNumber < 0) {
						// The ID has already been dequeued, so an ID with no matching entry is
						// dropped; any later IDs wait for a following frame.
						return;
					}

					// アニメーションの起動をする
					UIGameText uiTxt = achievedText.GetComponent<UIGameText> ();
					if (uiTxt != null) {
						uiTxt.SetText (achieveList [achieveNumber].achievedTextID);
					}

					UIGameText uiTxt01 = titleText.GetComponent<UIGameText> ();
					if (uiTxt01 != null) {
						uiTxt01.SetText (achieveList [achieveNumber].TitleTextID);
					}

					icon.sprite = achieveList [achieveNumber].Icon;

					AnimatorStateInfo info = animator.GetCurrentAnimatorStateInfo (0);
					// Restarting at time 0 drops normalizedTime below the threshold, which holds
					// the queue until this play ends.
					animator.Play (info.fullPathHash, 0, 0f);

					SceneMgr.SfxPlay(achievedSfx);

				}
			}
		}
	}

	public void PushAchievement(int id)
	{
		achievQueue.Enqueue (id);
	}
}
