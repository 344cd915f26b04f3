/*
 * Runs the quiz. Awake loads the exam list and resets the question index. Start seeds
 * MiniGameManager's correct count, deviation and ratio from the university's values, then shows
 * the first question. NextQuestion wires up to four answer buttons whose handlers score the pick,
 * lock every button and animate the wrong ones out. SlideIn plays one button animation per call
 * and enables the buttons only on the call after the last animation. Once the list is exhausted,
 * it fades to the exam result event. All quiz state is static, so it is shared by every instance
 * and persists between screen loads.
 */
using UnityEngine;
using System.Text;
using System;
using System.Collections.Generic;

namespace Solleren
{
	using UnityEngine.UI;

	public class MiniGameGameStartController : MonoBehaviour
	{
		/// <summary>
		/// These are static. InitMiniGameGameStart resets the list and questionCount, but the
		/// typewriter and slide-in fields keep whatever the last run left in them.
		/// </summary>
		static List<ExaminationClass> examinationClassList;
		static ExaminationClass examinationClass;
		static List<AnswerClass> answerClassList;
		static int questionCount;

		public Text QuestionText;
		public Text DeviationText;
		public Text RatioText;
		public GameObject BarGameObject;
		public Transform[] AnsButtonTranses;
		public Animation[] AnswerButtonAnimation;
		public Animation ExactryAnimation;
		public Animation FailureAnimation;

		static float barValue = 0F;
		static float timeUntilDisplay = 0F;
		static float timeElapsed = 1F;
		static int lastUpdateCharacter = -1;
		static char[] currentTextCharArr = new char[0];

		private static bool isTextUpdate = false;
		private static int slideInCount = 0;
		private static Button[] AnswerButtons = new Button[4];

		/// <summary>
		/// Seconds per character for the typewriter effect; at 0.05, a 20-character question takes
		/// 1 second to type out.
		/// </summary>
		[SerializeField][Range(0.001f, 0.3f)]
		float intervalForCharacterDisplay = 0.05f;

		void Awake()
		{
			InitMiniGameGameStart ();
			SoundManager.instance.musicSource.mute = false;
		}

		void Start()
		{
			MiniGameManager.instance.ExaminationTrueCount = 0;
			// Running totals start from the university's UpDeviation and Ratio, and each correct
			// answer adds to them.
			MiniGameManager.instance.ExaminationDeviation = StoreManager.instance.UniversityDictionary [MiniGameManager.instance.MiniGameClassInstance.Tag].UpDeviation;
			MiniGameManager.instance.ExaminationRatio = StoreManager.instance.UniversityDictionary [MiniGameManager.instance.MiniGameClassInstance.Tag].Ratio;
			RefreshScore ();
			NextQuestion();
			SoundManager.instance.PlayMusic (SoundManager.MusicTypeEnum.QUIZ);
		}

		void Update()
		{
			// Every frame, the bar's x scale eases toward barValue over 2 seconds.
			iTween.ScaleUpdate (BarGameObject, iTween.Hash ("x", barValue, "time", 2F, "easetype", "easeInQuad"));
		}

		/// <summary>
		/// MiniGameGameStartを初期化する
		/// </summary>
		void InitMiniGameGameStart()
		{
			transform.GetChild(1).GetComponent<Image>().sprite = LoadData.LoadMultiple("universities")[StoreManager.instance.UniversityDictionary[MiniGameManager.instance.MiniGameClassInstance.Tag].Number];
			QuestionText.fontSize = Config.FONT_SIZE_20;
			DeviationText.fontSize = Config.FONT_SIZE_18;
			RatioText.fontSize = Config.FONT_SIZE_15;
			questionCount = 0;
			examinationClassList = MiniGameManager.instance.MiniGameClassInstance.ExaminationClassList;
		}

		/// <summary>
		/// 次問題を呼び出す
		/// </summary>
		public void NextQuestion()
		{
			if (examinationClassList.Count > questionCount) {
				examinationClass = examinationClassList [questionCount];
				answerClassList = examinationClass.AnswerClassList;
				// AnswerButtons has four slots, so at most four answers are shown; a question with
				// six answers shows only the first four.
				int answerMaxCount = (answerClassList.Count >= 4)? 4: answerClassList.Count;
				// 回答解のCell生成
				for (int i = 0; i < answerMaxCount; i++) {
					// A per-iteration copy ensures each click handler captures its own index
					// rather than the loop variable.
					int ansI = i;
					Transform ansButtonTrans = AnsButtonTranses [ansI];
					// 不要なポジショニングリセット
					ansButtonTrans.localPosition = new Vector3 (Screen.width, ansButtonTrans.localPosition.y, ansButtonTrans.localPosition.z);
					RectTransform ansButtonRectTrans = ansButtonTrans.GetComponent<RectTransform> ();
					ansButtonRectTrans.offsetMin = new Vector2 (ansButtonRectTrans.offsetMin.x, 0f);
					ansButtonRectTrans.offsetMax = new Vector2 (ansButtonRectTrans.offsetMax.x, 0f);
					ansButtonTrans.rotation = Quaternion.identity;
					// 回答解セット
					ansButtonTrans.GetChild (0).GetComponent<Text> ().text = answerClassList [ansI].Answer;
					// Clears the previous question's handler so that a click runs only the current
					// one.
					ansButtonTrans.GetComponent<Button> ().onClick.RemoveAllListeners ();
					ansButtonTrans.GetComponent<Button> ().onClick.AddListener (() => {
						// ○×のアニメーション再生
						if (answerClassList [ansI].AnswerResult) {
							// Only a correct pick adds the answer's Deviation and Ratio; a wrong
							// pick changes no totals.
							MiniGameManager.instance.ExaminationTrueCount++;
							MiniGameManager.instance.ExaminationDeviation += answerClassList [ansI].Deviation;
							MiniGameManager.instance.ExaminationRatio += answerClassList [ansI].Ratio;
							ExactryAnimation.Play ("ExactryMark");
							SoundManager.instance.PlayEfect (SoundManager.EfectTypeEnum.QUIZ_CORRECT);
						} else {
							FailureAnimation.Play ("FailureMark");
							SoundManager.instance.PlayEfect (SoundManager.EfectTypeEnum.QUIZ_INCORRECT);
						}
						// 選択肢の消去
						for (int j = 0; j < answerMaxCount; j++) {
							// Every shown button is locked after one pick, so only one answer per
							// question is scored. Only wrong answers play FailureOut, which leaves
							// the correct one visible.
							AnswerButtons [j].interactable = false;
							if (!answerClassList [j].AnswerResult) {
								AnsButtonTranses [j].GetComponent<Animation> ().Play ("FailureOut");
							}
						}
						// スコア更新
						RefreshScore ();
						// Stops the typewriter in TextUpdate.
						isTextUpdate = false;
					});
					// Buttons stay disabled until SlideIn has run past the last animation.
					ansButtonTrans.GetComponent<Button> ().interactable = false;
					AnswerButtons [ansI] = ansButtonTrans.GetComponent<Button> ();
				}
				// 問題の表示
				QuestionText.text = examinationClass.Question;

				// 答えのスライドイン
				SlideIn();

				// questionCount advances after the question is shown, so it always indexes the
				// next one; when it reaches Count, the else branch ends the quiz.
				questionCount++;

			} else {
				// 最終問題の場合は結果へ
				UtilityManager.instance.FadeSwitchScreen (0.4f, 1f, StartEventMiniGameExamResult);
			}
		}

		/// <summary>
		/// 最終問題の場合は結果へ
		/// </summary>
		public void StartEventMiniGameExamResult()
		{
			MiniGameManager.instance.EventStart (MiniGameManager.EventTypeEnum.GAME_EXAM_RESULT);
		}

		/// <summary>
		/// 受験結果を更新する
		/// </summary>
		void RefreshScore()
		{
			DeviationText.text = "偏差値 +" + MiniGameManager.instance.ExaminationDeviation;
			RatioText.text = "合格率:" + MiniGameManager.instance.ExaminationRatio + "％";
			// Converts the percentage to a 0–1 scale for Update, for example 80 → 0.8.
			barValue = (float)MiniGameManager.instance.ExaminationRatio / 100;
		}

		/// <summary>
		/// Slides a in.
		/// </summary>
		public void SlideIn()
		{
			// With four animations, calls one to four each play one SlideIn, and the fifth call
			// enables the buttons and resets the count to 0.
			if (AnswerButtonAnimation.Length > slideInCount) {
				AnswerButtonAnimation [slideInCount].Play ("SlideIn");
				slideInCount++;
			} else {
				// Also bounded by the answer count, so a question with two answers enables only
				// two buttons.
				for (int i = 0; i < slideInCount && i < answerClassList.Count; i++)
				{
					AnswerButtons [i].interactable = true;
				}
				slideInCount = 0;
			}
		}

		/// <summary>
		/// Texts the update.
		/// </summary>
		public void TextUpdate()
		{
			if (!isTextUpdate)
				return;
			// The elapsed fraction is clamped to 0–1 and scaled by the length. For example, with
			// 20 characters, a 1 s total and 0.5 s elapsed, 10 characters are shown.
			int displayCharacterCount = (int)(Mathf.Clamp01((Time.time - timeElapsed) / timeUntilDisplay) * examinationClass.Question.Length);

			if (displayCharacterCount != lastUpdateCharacter)
			{
				var builder = new StringBuilder();
				// If the array is shorter than the count, the builder stays empty and the text is
				// cleared.
				if (currentTextCharArr.Length >= displayCharacterCount)
				{
					for (int i = 0; i < displayCharacterCount; ++i)
					{
						builder.Append(currentTextCharArr[i]);
					}
				}
				QuestionText.text = builder.ToString();
				lastUpdateCharacter = displayCharacterCount;
			}
			else
			{
				// Typing ends on the first frame where the count is unchanged and the full
				// question is already shown.
				if (examinationClass.Question.Length == displayCharacterCount)
				{
					isTextUpdate = false;
				}
			}
		}

		/// <summary>
		/// Sets the next writing text.
		/// </summary>
		public void SetNextWritingText()
		{
			isTextUpdate = true;
			// The total typing time is proportional to the length, so every question types at the
			// same per-character speed.
			timeUntilDisplay = examinationClass.Question.Length * intervalForCharacterDisplay;
			timeElapsed = Time.time;
			// -1 guarantees that the first TextUpdate redraws, even when zero characters are due.
			lastUpdateCharacter = -1;
			currentTextCharArr = new char[examinationClass.Question.Length];
			for (int i = 0; i < examinationClass.Question.Length; ++i)
			{
				currentTextCharArr[i] = examinationClass.Question[i];
			}
		}
	}
}
