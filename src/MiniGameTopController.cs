/*
 * Drives the mini game top screen, which shows the remaining exam attempts, a countdown to the
 * next recovery, and a start button whose sprite and action depend on the attempts left. Update
 * polls MiniGameManager's cured seconds and attempt count against static cached copies, and
 * refreshes the text and button only when a value changes. Until the tutorial ends, the button
 * under child 4 is disabled and cancel does nothing. Starting sets the count to a fixed value
 * during the tutorial and decrements it afterward.
 */
using UnityEngine;
using System.IO;

namespace Solleren
{
	using UnityEngine.UI;

	public class MiniGameTopController : MonoBehaviour
	{
		/// <summary>
		/// These cached copies let Update detect changes. They are static, so they are shared by
		/// every instance of this screen.
		/// </summary>
		private static int miniGameTopExamExcuteCount;
		private static int miniGameTopExamExcuteCuredSec = 0;
		public Text CureTimeText;
		public Text CureCountText;
		public Transform ExamStartButtonTrans;
		public Sprite ActiveButtonSprite;
		public Sprite CureButtonSprite;
		public Sprite UnActiveButtonSprite;

		void Awake()
		{
			// TutorialEndがfalseだったらButtonを押下できなくする
			if (!TutorialManager.instance.IsTutorialEnded) {
				transform.GetChild (4).GetChild (0).GetComponent<Button> ().interactable = false;
			} else {
				transform.GetChild (4).GetChild (0).GetComponent<Button> ().interactable = true;
			}
			CureTimeText.fontSize = Config.FONT_SIZE_23;
			CureCountText.fontSize = Config.FONT_SIZE_23;
			miniGameTopExamExcuteCount = MiniGameManager.instance.ExamExcuteCount;
			CureCountText.text = "残り：" + MiniGameManager.instance.ExamExcuteCount + "回";
			CalculateSetCureTimeText ();
			ReSetButtonspriteState ();
		}

		void Start()
		{

		}

		void Update()
		{
			// MiniGameManager.ExamExcuteCuredSecが更新されたら回復時間テキストを更新する
			// MiniGameManager内で更新時の挙動について存在しているため、Update内での処理にてText更新
			// 回復時間の更新
			if (miniGameTopExamExcuteCuredSec != MiniGameManager.instance.ExamExcuteCuredSec) {
				CalculateSetCureTimeText ();
				// 受験回数の更新
				if (miniGameTopExamExcuteCount != MiniGameManager.instance.ExamExcuteCount) {
					miniGameTopExamExcuteCount = MiniGameManager.instance.ExamExcuteCount;
					CureCountText.text = "残り：" + MiniGameManager.instance.ExamExcuteCount + "回";
					ReSetButtonspriteState ();
				}
			}
		}

		public void ClickEventCancel()
		{
			// TutorialEndがfalseだったには押下できないようにする

			if (TutorialManager.instance.IsTutorialEnded) {
				SoundManager.instance.PlayEfect (SoundManager.EfectTypeEnum.BUTTON);
				MiniGameManager.instance.EventEnd ();
			}
		}

		public void ClickEventTalk()
		{
			// TutorialEndがfalseだったにランダムにならないようにする
			if (TutorialManager.instance.IsTutorialEnded) {
				// After the tutorial, each start uses one attempt. During the tutorial, the count
				// is set to the limit minus one regardless of its current value.
				MiniGameManager.instance.ExamExcuteCount--;
			} else {
				// ランダムにならないようにVerを固定する
				MiniGameManager.instance.ExamExcuteCount = Config.EXAM_EXCUTE_COUNT_LIMIT - 1;
			}
			SoundManager.instance.PlayEfect (SoundManager.EfectTypeEnum.RESULT);
			MiniGameManager.instance.EventStart (MiniGameManager.EventTypeEnum.TALK);
		}

		/// <summary>
		/// 回復までの時間テキストを更新
		/// </summary>
		public void CalculateSetCureTimeText()
		{
			miniGameTopExamExcuteCuredSec = MiniGameManager.instance.ExamExcuteCuredSec;
			// Remaining time is the cure time minus the seconds already counted. For example, if
			// the cure time were 600 and 75 had passed, this gives 525, which is shown as "08:45".
			int remainingSec = Config.EXAM_EXCUTE_CURE_TIME - miniGameTopExamExcuteCuredSec;
			int min = remainingSec / 60;
			int sec = remainingSec % 60;
			// Values below 10 get a leading zero, so 5 becomes "05".
			string cureMinute = (min >= 10) ? min.ToString () : "0" + min.ToString ();
			string cureSec = (sec >= 10) ? sec.ToString () : "0" + sec.ToString ();
			CureTimeText.text = cureMinute + ":" + cureSec;
			// When zero or fewer seconds have been counted, "00:00" replaces the computed full
			// cure time.
			if (miniGameTopExamExcuteCuredSec <= 0) {
				CureTimeText.text = "00:00";
			}
		}

		/// <summary>
		/// 現在の数、アップデートに合わせてボタンの挙動、スプライトを変化させる
		/// </summary>
		public void ReSetButtonspriteState()
		{
			// Listeners are cleared first because Update can call this repeatedly; otherwise
			// handlers would stack on the button.
			ExamStartButtonTrans.GetComponent<Button> ().onClick.RemoveAllListeners ();
			// 受験可能回数がある場合
			if (MiniGameManager.instance.ExamExcuteCount > 0) {
				ExamStartButtonTrans.GetComponent<Image> ().sprite = ActiveButtonSprite;
				ExamStartButtonTrans.GetComponent<Button> ().interactable = true;
				ExamStartButtonTrans.GetComponent<Button> ().onClick.AddListener (() => {
					ClickEventTalk ();
				});
			}
			// 受験可能回数がない場合
			else if (!UtilityManager.instance.IsIncentiveExamShareEnded && !UtilityManager.instance.IsAppleReview) {
				// シェア可能
				ExamStartButtonTrans.GetComponent<Image> ().sprite = CureButtonSprite;
				ExamStartButtonTrans.GetComponent<Button> ().interactable = true;
				ExamStartButtonTrans.GetComponent<Button> ().onClick.AddListener(() => {
					SoundManager.instance.PlayEfect (SoundManager.EfectTypeEnum.BUTTON);
					DialogManager.Instance.SetLabel ("Twitter", "やめとく", "やめとく");
					DialogManager.Instance.ShowSelectDialog ("受験ポイントGet!", "シェアすると、受験ポイント回復！", (result) => {
						if (result) {
							byte[] shareImageByte = UtilityManager.instance.ShareSprite.texture.EncodeToPNG();
							// The PNG is written under persistentDataPath as ScreenShotFileName,
							// replacing any file already there.
							File.WriteAllBytes(Application.persistentDataPath + "/" + UtilityManager.instance.ScreenShotFileName, shareImageByte);
							JsonNode shareTextsJson = LoadData.LoadJson("ShareTexts");
							// The tweet text is read from the "examCure" entry of the ShareTexts
							// JSON.
							string shareMessage = shareTextsJson["examCure"]["message"].Get<string>();
							// UtilityManager.CallbackExamTopExamCountUp is passed as the post's
							// callback.
							SocialPost.twitter (shareMessage, shareImageByte, UtilityManager.CallbackExamTopExamCountUp);
						}
					});
				});
			}
			// 何もできない
			else {
				// With no attempts and no share offer, the button is greyed out and has no
				// listener.
				ExamStartButtonTrans.GetComponent<Image> ().sprite = UnActiveButtonSprite;
				ExamStartButtonTrans.GetComponent<Button> ().interactable = false;
			}
		}
	}
}
