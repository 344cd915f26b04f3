/*
 * Bundles the game's shared helpers behind one static instance: screenshot capture and the share
 * dialogs built on it, timed share rewards, the return-from-review check, a country lookup,
 * leaderboard score posting and screen fades. Most state lives in static fields, and several
 * properties read or write PlayerPrefs on every access, so values survive restarts and some
 * getters have side effects. A share runs from EventDialog, which waits for TakeScreenShot to fill
 * ScreenShotSprite, to the SocialPost buttons, whose static callbacks grant rewards through the
 * incentive properties and close the event through EventManager. Leaderboard work must start at
 * StartLeaderBoard, which activates the platform and authenticates before reporting.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Net;
using GooglePlayGames;
using GooglePlayGames.BasicApi;
using GooglePlayGames.BasicApi.Events;

namespace Solleren
{
	public class UtilityManager : MonoBehaviour
	{
		/// <summary>
		/// Singleton reference used by the static callbacks, which have no instance of their own
		/// and reach the properties through it.
		/// </summary>
		public static UtilityManager instance;

		public Canvas DialogCanvas;
		public Canvas UtilityFadeSwitchScreenCanvas;
		public Sprite ShareSprite;

		/// <summary>
		/// Backing fields are static, so every component instance shares one set of values.
		/// </summary>
		static string screenShotFileName = "screenshot.png";
		static string screenShotFilePath = string.Empty;
		static Sprite screenShotSprite;
		/// <summary>
		/// Cache only; the ScreenShotCount getter always reloads it from PlayerPrefs first.
		/// </summary>
		static int screenShotCount = 0;
		static bool isReviewEnded = false;
		static bool isReviewPause = false;
		static bool isShowLeaderBoard = false;
		static bool isAppleReview = true;
		static bool isJapanNetWorkChecked = false;

		/// <summary>
		/// One-shot callback held until CallBackAndroid runs and clears it.
		/// </summary>
		static SocialPost.Callback androidCallBack = null;

		void Awake()
		{
			// A second copy destroys its own GameObject and goes no further.
			if (instance != null)
			{
				Destroy(this.gameObject);
				return;
			}
			instance = this;

			// The && short-circuits, so IsJapanNetWork and its network lookup run only once the
			// review day has passed.
			if(Config.APPLE_REVIEW_DAY < DateTime.Now && IsJapanNetWork())
			{
				IsAppleReview = false;
			}
			else
			{
				IsAppleReview = false;
			}
		}

		// Use this for initialization
		void Start()
		{
			//スクリーンショットの名前を定義する
			ScreenShotFileName = "screenshot" + ScreenShotCount + ".png";
		}

		// Update is called once per frame
		void Update()
		{

		}

		/// <summary>
		/// Acts only on resume (isPause false) after a review pause was requested and before the
		/// review has ever been credited.
		/// </summary>
		void OnApplicationPause(bool isPause)
		{
			if (GameManager.instance.IsAwake == false
				&& isPause == false
				&& IsReviewPause == true
				&& IsReviewEnded == false)
			{
				// Cleared first so one resume is handled once.
				IsReviewPause = false;
				// Both stamps are taken from GameManager and are assumed to be tick counts, which
				// the next line converts.
				long LReviewedTime = GameManager.instance.OnPauseAwakeTime - GameManager.instance.OnPauseTime;
				// TicksPerSecond is 10,000,000 ticks, so 350,000,000 ticks
				// away gives 35 seconds; the division truncates.
				int LArrivalSeconds = (int)(LReviewedTime / TimeSpan.TicksPerSecond);

				// Staying away longer than REVIEW_TIME is taken as a completed review; a shorter
				// absence just ends the current event with no reward.
				if (LArrivalSeconds > Config.REVIEW_TIME)
				{
					// Persisted, so the check in OnApplicationPause never passes again after this,
					// even across restarts.
					IsReviewEnded = true;

					// The success event is started only while EventTypeVal is FEVER_DIALOG_REVIEW;
					// otherwise the flag is still stored.
					if (EventManager.instance.EventTypeVal == (int)EventManager.EventTypeEnum.FEVER_DIALOG_REVIEW)
					{
						// レビューダイアログ表示イベント発生
						FeverManager.instance.EventStart(FeverManager.EventTypeEnum.FEVER_DIALOG_REVIEW_SUCCESS);
					}
				}
				else
				{
					EventManager.instance.EventEnd();
				}
			}
		}

		public string ScreenShotFileName
		{
			get { return screenShotFileName; }
			set { screenShotFileName = value; }
		}

		public int ScreenShotCount
		{
			get
			{
				// Reloaded from PlayerPrefs on each read, so ScreenShotCount++ increments the
				// persisted count rather than this field.
				screenShotCount = PlayerPrefs.GetInt("ScreenShotCount", 0);
				return screenShotCount;
			}
			// Order matters: the old file is deleted while ScreenShotFileName still holds the old
			// name; then the name moves to the new count and the count is saved. Example: from 3,
			// ScreenShotCount++ deletes screenshot3.png and names the next capture
			// screenshot4.png, so only the latest capture stays on disk.
			set
			{
				//変更前のスクリーンショットを削除する
				string LFilePath = Application.persistentDataPath + "/" + ScreenShotFileName;
				File.Delete(LFilePath);

				screenShotCount = value;

				//スクリーンショットの名前を定義する
				ScreenShotFileName = "screenshot" + screenShotCount + ".png";

				PlayerPrefs.SetInt("ScreenShotCount", screenShotCount);
			}
		}

		public string ScreenShotFilePath
		{
			get
			{
				// Always rebuilt from persistentDataPath and the current file name; a value stored
				// through the setter is overwritten on the next read.
				screenShotFilePath = Application.persistentDataPath + "/" + ScreenShotFileName;
				return screenShotFilePath;
			}
			set
			{
				screenShotFilePath = value;
			}
		}
		public Sprite ScreenShotSprite
		{
			get { return screenShotSprite; }
			set { screenShotSprite = value; }
		}

		public bool IsReviewEnded
		{
			get
			{
				// Persisted as the text of bool.ToString and parsed back, defaulting to false when
				// the key is missing.
				isReviewEnded = bool.Parse(PlayerPrefs.GetString("IsReviewEnded", "false"));
				return isReviewEnded;
			}
			set
			{
				PlayerPrefs.SetString("IsReviewEnded", value.ToString());
				isReviewEnded = value;
			}
		}

		public bool IsReviewPause
		{
			get { return isReviewPause; }
			set { isReviewPause = value; }
		}

		/// <summary>
		/// The share-reward flags below expire: reading one after its window has passed resets the
		/// stored flag and returns false.
		/// </summary>
		public bool IsIncentiveFeverShareEnded
		{
			get
			{
				return GetIsIncentiveEndedByType(ShareTypeEnum.FEVER);
			}
			set
			{
				if(value.GetType() == typeof(bool))
				{
					// Forwards to the shared setter; see SetIsIncentiveEndedByType for when a
					// false value is ignored.
					SetIsIncentiveEndedByType(ShareTypeEnum.FEVER, value);
				}
			}
		}

		public bool IsIncentiveJidoriShareEnded
		{
			get
			{
				return GetIsIncentiveEndedByType(ShareTypeEnum.JIDORI_EXAM_CURE);
			}
			set
			{
				if(value.GetType() == typeof(bool))
				{
					SetIsIncentiveEndedByType(ShareTypeEnum.JIDORI_EXAM_CURE, value);
				}
			}
		}

		public bool IsIncentiveExamShareEnded
		{
			get
			{
				return GetIsIncentiveEndedByType(ShareTypeEnum.EXAM_TOP_EXAM_CURE);
			}
			set
			{
				if(value.GetType() == typeof(bool))
				{
					SetIsIncentiveEndedByType(ShareTypeEnum.EXAM_TOP_EXAM_CURE, value);
				}
			}
		}


	  public bool IsShowLeaderBoard
		{
			get { return isShowLeaderBoard; }
			set { isShowLeaderBoard = value; }
		}

		// Apple向けのレビューフラグ
		public bool IsAppleReview
		{
			get { return isAppleReview; }
			set { isAppleReview = value; }
		}

		//**日本で取得済みのフラグ
		public bool IsJapanNetWorkChecked
		{
			get
			{
				// Only a true result is ever stored by IsJapanNetWork, so once set this stays true
				// across restarts.
				isJapanNetWorkChecked = bool.Parse(PlayerPrefs.GetString("IsJapanNetWorkChecked", "false"));
				return isJapanNetWorkChecked;
			}
			set
			{
				PlayerPrefs.SetString("IsJapanNetWorkChecked", value.ToString());
				isJapanNetWorkChecked = value;
			}
		}

		public SocialPost.Callback AndroidCallBack
		{
			get { return androidCallBack; }
			set { androidCallBack = value; }
		}

		/// <summary>
		/// WEBVIEWクリック時に発生するCALLBACK
		/// </summary>
		public void ClickWebviewCallBack(string url)
		{
			Debug.Log("UtilityManager ClickWebviewCallBack.");
		}

		/// <summary>
		/// Maps a share type to its flag key, timestamp key and window in seconds; only FEVER,
		/// JIDORI_EXAM_CURE and EXAM_TOP_EXAM_CURE are mapped. If the flag is set and the seconds
		/// since the stored share exceed the window, the flag is cleared in PlayerPrefs and false
		/// is returned. Example with a 3600-second window: a share two hours ago gives 7200 &gt;
		/// 3600, so the reward is available again.
		/// </summary>
		private bool GetIsIncentiveEndedByType(ShareTypeEnum type)
		{
			string LIsEndedKeyName = string.Empty;
			string LSharedTimeKeyName = string.Empty;
			int LShareTime = 0;

			switch(type)
			{
				case ShareTypeEnum.FEVER:
					LIsEndedKeyName = "isIncFeverShareEnded";
					LSharedTimeKeyName = "incFeverSharedTime";
					LShareTime = Config.INCENTIVE_FEVER_SHARE_TIME;
					break;
				case ShareTypeEnum.JIDORI_EXAM_CURE:
					LIsEndedKeyName = "isIncJidoriShareEnded";
					LSharedTimeKeyName = "incJidoriSharedTime";
					LShareTime = Config.INCENTIVE_JIDORI_EXAM_CURE_SHARE_TIME;
					break;
				case ShareTypeEnum.EXAM_TOP_EXAM_CURE:
					LIsEndedKeyName = "isIncExamShareEnded";
					LSharedTimeKeyName = "incExamSharedTime";
					LShareTime = Config.INCENTIVE_EXAM_CURE_SHARE_TIME;
					break;
			}

			bool LIsIncentiveEnded = bool.Parse(PlayerPrefs.GetString(LIsEndedKeyName, "false"));

			if(LIsIncentiveEnded)
			{
				// With no stored timestamp the default is now, so the elapsed time is about 0 and
				// the flag stays set.
				long LSharedTimeTicks = long.Parse(PlayerPrefs.GetString(LSharedTimeKeyName, DateTime.Now.Ticks.ToString()));

				int LShareTimePassageSeconds = (int)((DateTime.Now.Ticks - LSharedTimeTicks)/TimeSpan.TicksPerSecond);
				if(LShareTimePassageSeconds > LShareTime)	// 特典リセット
				{
					PlayerPrefs.SetString(LIsEndedKeyName, "false");
					return false;
				}
				else	// 特典発生済
				{
					return LIsIncentiveEnded;
				}
			}
			else
			{
				return LIsIncentiveEnded;
			}
		}

		/// <summary>
		/// Setting true records the current ticks only on the false-to-true change, so repeat
		/// shares inside the window do not restart it. Setting false clears the flag only once the
		/// window has elapsed; earlier it has no effect.
		/// </summary>
		private void SetIsIncentiveEndedByType(ShareTypeEnum type, bool isEnded)
		{
			string LIsEndedKeyName = string.Empty;
			string LSharedTimeKeyName = string.Empty;
			int LShareTime = 0;

			switch(type)
			{
				case ShareTypeEnum.FEVER:
					LIsEndedKeyName = "isIncFeverShareEnded";
					LSharedTimeKeyName = "incFeverSharedTime";
					LShareTime = Config.INCENTIVE_FEVER_SHARE_TIME;
					break;
				case ShareTypeEnum.JIDORI_EXAM_CURE:
					LIsEndedKeyName = "isIncJidoriShareEnded";
					LSharedTimeKeyName = "incJidoriSharedTime";
					LShareTime = Config.INCENTIVE_JIDORI_EXAM_CURE_SHARE_TIME;
					break;
				case ShareTypeEnum.EXAM_TOP_EXAM_CURE:
					LIsEndedKeyName = "isIncExamShareEnded";
					LSharedTimeKeyName = "incExamSharedTime";
					LShareTime = Config.INCENTIVE_EXAM_CURE_SHARE_TIME;
					break;
			}

			bool LIsIncentiveEnded = bool.Parse(PlayerPrefs.GetString(LIsEndedKeyName, "false"));

			if(LIsIncentiveEnded == false && isEnded)
			{
				long LNowTicks = DateTime.Now.Ticks;
				PlayerPrefs.SetString(LSharedTimeKeyName, LNowTicks.ToString());

				PlayerPrefs.SetString(LIsEndedKeyName, isEnded.ToString());
			}
			else if(LIsIncentiveEnded && isEnded == false)
			{
				long LSharedTimeTicks = long.Parse(PlayerPrefs.GetString(LSharedTimeKeyName, DateTime.Now.Ticks.ToString()));
				int LShareTimePassageSeconds = (int)((DateTime.Now.Ticks - LSharedTimeTicks)/TimeSpan.TicksPerSecond);

				if(LShareTimePassageSeconds > LShareTime)
				{
					PlayerPrefs.SetString(LIsEndedKeyName, "false");
				}
			}
		}

		/// <summary>
		/// Polls once per frame and gives up after TARGET_FRAME_RATE*10 frames, about ten seconds
		/// at the target rate; the response is only logged.
		/// </summary>
		public IEnumerator LoadWWW(string filename)
		{
			WWW LWww = new WWW(Config.BASE_URL + filename);
			int LConnectCount = 0;

			while(!LWww.isDone)
			{
 				if(LConnectCount < Config.TARGET_FRAME_RATE*10)
				{
					Debug.Log("Loading...");
				}
				else
				{
					Debug.LogError("www Error:" + LWww.error);
					yield break;
				}
				LConnectCount++;
				yield return null;
			}

			if(string.IsNullOrEmpty(LWww.error) == false)
			{
				Debug.LogError("www Error:" + LWww.error);
			}
			else
			{
				Debug.Log(LWww.text);
			}
		}

		////////////////////////////////////////////////////////
		/// イベント系
		////////////////////////////////////////////////////////

		/// <summary>
		/// ダイアログイベント定義
		/// </summary>
		public IEnumerator EventDialog(EventManager.EventTypeEnum type)
		{
			// Any existing event canvas is removed first so only one dialog instance is live.
			EventManager.instance.DestroyEventCanvasInstance();

			JsonNode LShareTextsJson = LoadData.LoadJson("ShareTexts");

			string LShareMessage = string.Empty;
			string LIncentiveDescription = string.Empty;
			// Read once when the dialog opens; the button handlers use this value even if the flag
			// changes while the dialog is open.
			bool LincentiveShareEnded = instance.IsIncentiveJidoriShareEnded;

			if (type == EventManager.EventTypeEnum.SCREEN_SHOT)
			{
				// These edits go to the DialogCanvas template before it is instantiated below, so
				// the copy inherits them; the template itself keeps the changes for later dialogs.
				DialogCanvas.transform.GetChild(1).GetChild(0).GetChild(1).gameObject.SetActive(false);			// キャラメッセージオブジェクトを非表示にする
				DialogCanvas.transform.GetChild(1).GetChild(0).GetChild(0).gameObject.SetActive(true);			// スクリーンオブジェクトを表示する

				// スクリーンショットを撮る(Twitterダイアログに表示するため)
				yield return StartCoroutine(TakeScreenShot());
				DialogCanvas.transform.GetChild(1).GetChild(0).GetChild(0).GetChild(0).GetComponent<Image>().sprite = ScreenShotSprite;

				// ダイアログ内スクリーンショットイベント
				EventManager.instance.EventCanvasInstance = Instantiate(DialogCanvas, new Vector3(0f, 0f, 0f), Quaternion.identity) as Canvas;

				// 閉じるボタン
				EventManager.instance.EventCanvasInstance.transform.GetChild(1).GetChild(1).GetChild(2).GetChild(0).GetComponent<Button>().onClick.AddListener(
					() =>
					{
						SoundManager.instance.PlayEfect(SoundManager.EfectTypeEnum.BUTTON);
						EventManager.instance.EventEnd();
					});

				// Under Apple review no reward text is shown and the share buttons pass no reward
				// callback.
				if(!instance.IsAppleReview)
				{
					if (!LincentiveShareEnded)
					{
						LIncentiveDescription = "シェアで『受験ポイント』\n1回分回復だぞい！";

						// 文字色を白にする
						EventManager.instance.EventCanvasInstance.transform.GetChild(1).GetChild(0).GetChild(0).GetChild(1).GetChild(0).GetComponent<Text>().color = new Color(1f, 1f, 1f, 1f);
					}
					else
					{
						LIncentiveDescription = "明日のシェアでは\n『受験ポイント』出現するぞい";

						EventManager.instance.EventCanvasInstance.transform.GetChild(1).GetChild(0).GetChild(0).GetChild(1).GetChild(0).GetComponent<Text>().color = new Color(1f, 1f, 1f, 1f);
					}
				}else{
					LIncentiveDescription = "スクリーンショットをシェアしてゲームを友達に紹介するのじゃ!";

					EventManager.instance.EventCanvasInstance.transform.GetChild(1).GetChild(0).GetChild(0).GetChild(1).GetChild(0).GetComponent<Text>().color = new Color(1f, 1f, 1f, 1f);
				}

				EventManager.instance.EventCanvasInstance.transform.GetChild(1).GetChild(0).GetChild(0).GetChild(1).GetChild(0).GetComponent<Text>().text = LIncentiveDescription;

				// ツイッターボタン
				EventManager.instance.EventCanvasInstance.transform.GetChild(1).GetChild(1).GetChild(1).GetChild(0).GetComponent<Button>().onClick.AddListener(
	                () =>
	                {
	                    SoundManager.instance.PlayEfect(SoundManager.EfectTypeEnum.BUTTON);
										// Re-encoded to PNG at click time from the sprite's
										// texture; the file on disk is not reread.
										byte[] LImage = ScreenShotSprite.texture.EncodeToPNG();
										LShareMessage = LShareTextsJson["screenshot"]["message"].Get<string>();

					// インセンティブシェア未発生
					if (!LincentiveShareEnded && !instance.IsAppleReview)
					{
						// 受験カウントUP
										SocialPost.twitter(LShareMessage, LImage, new SocialPost.Callback(CallbackExamCountUpWithEventEnd));
					}
					else
					{
						// 受験カウントUPなし
										SocialPost.twitter(LShareMessage, LImage, null);
					}
				});

				// フェイスブックボタン
				EventManager.instance.EventCanvasInstance.transform.GetChild(1).GetChild(1).GetChild(0).GetChild(0).GetComponent<Button>().onClick.AddListener(
					() =>
					{
						SoundManager.instance.PlayEfect(SoundManager.EfectTypeEnum.BUTTON);
						byte[] LImage = ScreenShotSprite.texture.EncodeToPNG();
						LShareMessage = LShareTextsJson["screenshot"]["message"].Get<string>();

					// インセンティブシェア未発生
					if (!LincentiveShareEnded && !instance.IsAppleReview)
					{
						// 受験カウントUP
						SocialPost.facebook(LShareMessage, LImage, new SocialPost.Callback(CallbackExamCountUpWithEventEnd));
					}
					else
					{
						// 受験カウントUPなし
						SocialPost.facebook(LShareMessage, LImage, null);
					}
				});
			}
			else if (type == EventManager.EventTypeEnum.LEVEL_UP_DIALOG)
			{
				Transform LCharacterContentTransform = DialogCanvas.transform.GetChild(1).GetChild(0).GetChild(1);
				LCharacterContentTransform.gameObject.SetActive(true);				// キャラメッセージオブジェクトを表示する
				DialogCanvas.transform.GetChild(1).GetChild(0).GetChild(0).gameObject.SetActive(false);	// スクリーンオブジェクトを非表示にする

				// Thumbnails are indexed by the character's Level, so the sheet must hold a sprite
				// for every reachable level.
				Sprite[] LThumbnails = LoadData.LoadMultiple("characters");

				// スクリーンショットを撮る(Twitterダイアログに表示するため)
				yield return StartCoroutine(TakeScreenShot());

				// The character shown is looked up by the player's current level.
				CharacterClass LCharacterClass = PlayerManager.instance.CharacterDictionary[PlayerManager.instance.PlayerStatus.Level];

				LCharacterContentTransform.GetChild(0).GetChild(0).GetChild(0).GetComponent<Text>().text = LCharacterClass.Name;
				LCharacterContentTransform.GetChild(0).GetChild(1).GetComponent<Image>().sprite = LThumbnails[LCharacterClass.Level];
				LCharacterContentTransform.GetChild(0).GetChild(2).GetChild(0).GetChild(0).GetComponent<Text>().text = LCharacterClass.Deviation + "くらい";
				LCharacterContentTransform.GetChild(0).GetChild(2).GetChild(1).GetComponent<Text>().text = LCharacterClass.Description;
				LCharacterContentTransform.GetChild(0).GetChild(3).GetChild(0).GetComponent<Text>().text = LCharacterClass.Message;

				// ダイアログ内スクリーンショットイベント
				EventManager.instance.EventCanvasInstance = Instantiate(DialogCanvas, new Vector3(0f, 0f, 0f), Quaternion.identity) as Canvas;

				// 閉じるボタン
				EventManager.instance.EventCanvasInstance.transform.GetChild(1).GetChild(1).GetChild(2).GetChild(0).GetComponent<Button>().onClick.AddListener(
					() =>
					{
						SoundManager.instance.PlayEfect(SoundManager.EfectTypeEnum.COIN);
						EventManager.instance.EventEnd();
					});

				// ツイッターボタン
				EventManager.instance.EventCanvasInstance.transform.GetChild(1).GetChild(1).GetChild(1).GetChild(0).GetComponent<Button>().onClick.AddListener(
					() =>
					{
						SoundManager.instance.PlayEfect(SoundManager.EfectTypeEnum.BUTTON);
						byte[] LImage = ScreenShotSprite.texture.EncodeToPNG();
						LShareMessage = LShareTextsJson["screenshot"]["message"].Get<string>();
						// Level-up shares carry no reward; the callback only ends the event.
						SocialPost.twitter(LShareMessage, LImage, new SocialPost.Callback(CallbackEventEnd));
					});

				// フェイスブックボタン
				EventManager.instance.EventCanvasInstance.transform.GetChild(1).GetChild(1).GetChild(0).GetChild(0).GetComponent<Button>().onClick.AddListener(
					() =>
					{
						SoundManager.instance.PlayEfect(SoundManager.EfectTypeEnum.BUTTON);
						byte[] LImage = ScreenShotSprite.texture.EncodeToPNG();
						LShareMessage = LShareTextsJson["screenshot"]["message"].Get<string>();
						SocialPost.facebook(LShareMessage, LImage, new SocialPost.Callback(CallbackEventEnd));
					});
			}
			else
			{
				// Any other event type shows nothing and closes the event at once.
				Debug.Log("EventDialog NOTHING");
				EventManager.instance.EventEnd();
			}
		}

		////////////////////////////////////////////////////////
		/// スクリーンショット系
		////////////////////////////////////////////////////////

		// スクリーンショットを撮影
		public IEnumerator TakeScreenShot()
		{
			// Increment first: it deletes the previous file and moves ScreenShotFileName to a new
			// name before the capture is requested.
			ScreenShotCount++;			// スクリーンショット作成時だけ、カウント処理を行う
			// The capture is written asynchronously, so the loop below polls ScreenShotFilePath
			// until the file appears; there is no time limit.
			Application.CaptureScreenshot(ScreenShotFileName);

			//スクリーンショットが保存されているパスに、ファイルが存在するまでチェックする
			while (File.Exists(ScreenShotFilePath) == false)
			{
				yield return new WaitForEndOfFrame();
			}

			yield return new WaitForEndOfFrame();           //ファイルが存在した後から、１フレーム分だけ時間置く
			byte[] LImage = File.ReadAllBytes(ScreenShotFilePath);

			Texture2D LTex2D = new Texture2D(Screen.width, Screen.height, TextureFormat.RGB24, false);
			LTex2D.LoadImage(LImage);
			// ReadPixels then copies the current screen over the loaded image, so the sprite shows
			// the rendered frame at full screen size.
			LTex2D.ReadPixels(new Rect(0, 0, Screen.width, Screen.height), 0, 0, false);
			LTex2D.Apply();

			// 前回のスクリーンショットを解放
			if (ScreenShotSprite != null)
			{
				Destroy(ScreenShotSprite.texture);
				Destroy(ScreenShotSprite);
			}
			// Pivot at the bottom-left corner.
			ScreenShotSprite = Sprite.Create(LTex2D, new Rect(0, 0, Screen.width, Screen.height), new Vector2(0, 0));
			yield return new WaitForEndOfFrame();
		}

		// スクリーンショットを撮影
		public IEnumerator TakeScreenShotRect(Rect shcreenshotRect)
		{
			Texture2D LTex2D = new Texture2D((int)shcreenshotRect.width, (int)shcreenshotRect.height, TextureFormat.RGB24, false);
			// ReadPixels reads the frame buffer, so it waits for the end of the frame when
			// rendering is complete.
			yield return new WaitForEndOfFrame();           //１フレーム分だけ時間置く
			LTex2D.ReadPixels(shcreenshotRect, 0, 0, false);
			LTex2D.Apply();
			// Unlike TakeScreenShot, this writes no file and uses a centred pivot.
			ScreenShotSprite = Sprite.Create(LTex2D, new Rect(0, 0, (int)shcreenshotRect.width, (int)shcreenshotRect.height), new Vector2(0.5f, 0.5f));

			yield return new WaitForEndOfFrame();           //１フレーム分だけ時間置く
			LTex2D = null;		//メモリ解放
			Resources.UnloadUnusedAssets ();

			yield return new WaitForEndOfFrame();           //１フレーム分だけ時間置く
		}


		////////////////////////////////////////////////////////
		/// ツイッター、フェイスブック系
		////////////////////////////////////////////////////////

		[AOT.MonoPInvokeCallback(typeof(SocialPost.Callback))]
		static void CallbackEventEnd()
		{
			EventManager.instance.EventEnd();
		}

		// フィーバーのインセンティブのコールバック
		[AOT.MonoPInvokeCallback(typeof(SocialPost.Callback))]
		public static void CallbackTakeFever()
		{
			// ここで効果発生。
			FeverManager.instance.EventStart(FeverManager.EventTypeEnum.FEVER_INCENTIVE_SHARE_SUCCESS);
			// Setting the flag stores the share time, which starts this reward's window.
			instance.IsIncentiveFeverShareEnded = true;
		}

		// 自動受験の回数を増やすメソッド
		[AOT.MonoPInvokeCallback(typeof(SocialPost.Callback))]
		static void CallbackExamCountUpWithEventEnd()
		{
			// Closes the dialog, then grants the reward.
			EventManager.instance.EventEnd();
			CallbackJidoriExamCountUp();
		}

		// 自動受験の回数を増やすメソッド
		[AOT.MonoPInvokeCallback(typeof(SocialPost.Callback))]
		public static void CallbackJidoriExamCountUp()
		{
			// Records the share time so the reward is refused until the window passes, then adds
			// one execution and confirms with a dialog.
			instance.IsIncentiveJidoriShareEnded = true;
			MiniGameManager.instance.ExamExcuteCount++;

			DialogManager.Instance.SetLabel("OK", "OK", "OK");
			DialogManager.Instance.ShowSubmitDialog("受験ポイントUP", "受験ポイントが付与されたぞい！",
				result => {
				});
		}

		[AOT.MonoPInvokeCallback(typeof(SocialPost.Callback))]
		public static void CallbackExamTopExamCountUp()
		{
			// Same grant as the Jidori path but tracked under its own flag and window.
			instance.IsIncentiveExamShareEnded = true;
			MiniGameManager.instance.ExamExcuteCount++;

			DialogManager.Instance.SetLabel("OK", "OK", "OK");
			DialogManager.Instance.ShowSubmitDialog("受験ポイントUP", "受験ポイントが付与されたぞい！",
				result => {
				});
		}

		/// <summary>
		/// Runs the stored callback at most once: it is cleared after the call so a repeated
		/// notification grants nothing more.
		/// </summary>
		public void CallBackAndroid()
		{
			if(androidCallBack != null)
			{
				androidCallBack();
				androidCallBack = null;
			}
		}

		/// <summary>
		/// つぶやきの用意
		/// </summary>
		/// <param name="classObj">ツイートの内容オブジェクト</param>
		/// <param name="isUniversityGokaku">UNIVERSITYのオブジェクトが送られてきた場合は「大学合格しました判定」</param>
		/// <returns>The share message.</returns>
		public string GetShareMessage(object classObj, bool isUniversityGokaku = true)
		{
			// Each branch loads a template from ShareTexts and fills placeholders with plain
			// string Replace. Example: a university template with {0} becomes that university's
			// Name. Any other object type, or null, returns an empty string.
			JsonNode LShareTextsJson = LoadData.LoadJson("ShareTexts");

			string LShareText = string.Empty;

			if(classObj is UniversityClass)
			{
				UniversityClass LUniversityClass = (UniversityClass)classObj;
				if(LUniversityClass != null)
				{
					// isUniversityGokaku picks the gokaku template; false picks the ronin one.
					if(isUniversityGokaku)	// 合格
					{
						string LMessage = LShareTextsJson["university"]["gokaku"]["message"].Get<string>();
						LShareText = LMessage.Replace("{0}", LUniversityClass.Name);
					}
					else	// 不合格
					{
						string LMessage = LShareTextsJson["university"]["ronin"]["message"].Get<string>();
						LShareText = LMessage.Replace("{0}", LUniversityClass.Name);
					}
				}
			}
			else if(classObj is CharacterClass)
			{
				CharacterClass LCharacterClass = (CharacterClass)classObj;
				if(LCharacterClass != null)
				{
					string LMessage = LShareTextsJson["character"]["message"].Get<string>();
					LShareText = LMessage.Replace("{0}", LCharacterClass.Name);
					LShareText = LShareText.Replace("{1}", LCharacterClass.Description);
				}
			}
			else if(classObj is ItemClass)
			{
				ItemClass LItemClass = (ItemClass)classObj;
				if(LItemClass != null)
				{
					string LMessage = LShareTextsJson["setback"]["message"].Get<string>();
					LShareText = LMessage.Replace("{0}", LItemClass.Reason);
				}
			}
			return LShareText;
		}

		////////////////////////////////////////////////////////
		/// リーダーボード系
		////////////////////////////////////////////////////////
		public void StartLeaderBoard(bool isShowLeaderBoard = false)
		{
			// Androidはこのメソッドを呼び出す前に必ずActivateしておく。ActivateをしていないとUI起動時にエラーが発生する
			PlayGamesPlatform.Activate();

			// Stored for the report callback, which opens the leaderboard UI only when this was
			// true.
			IsShowLeaderBoard = isShowLeaderBoard;

			if(Social.localUser.authenticated)
			{
				LeaderBoardReportScore();
			}
			else
			{
				Social.localUser.Authenticate(
					(bool success) =>
					{
						if(success)			// gamecenterの認証・取得に成功した
						{
							LeaderBoardReportScore();
						}
						else				// gamecenterの認証・取得に失敗した
						{
							DialogManager.Instance.SetLabel("Lavel", "Cancel", "OK");
							// After the failure dialog the score report is still attempted.
							DialogManager.Instance.ShowSubmitDialog("GameCenter", "認証に失敗しました。キャリアまたは回線状況をご確認下さい。",
								result => {
									SoundManager.instance.PlayEfect(SoundManager.EfectTypeEnum.BUTTON);
									LeaderBoardReportScore();
								});
						}
					});
			}
		}

		void LeaderBoardReportScore()
		{
			// MaxDeviation is overwritten with the current deviation before reporting, so the
			// posted score is the current value, cast to long.
			PlayerManager.instance.PlayerStatus.MaxDeviation = PlayerManager.instance.PlayerStatus.CurrentDeviation;

			// Only the Android leaderboard ID is used.
			string LID = Config.ANDROID_LEADER_BOARD_ID;

			Social.ReportScore((long)PlayerManager.instance.PlayerStatus.MaxDeviation, LID,
				(bool success) =>
				{
					if(IsShowLeaderBoard)
					{
						if(success)			// 偏差値の反映に成功
						{
							ShowLeaderboard();
						}
						else				// 偏差値の反映に失敗
						{
							DialogManager.Instance.SetLabel("Lavel", "Cancel", "OK");
							DialogManager.Instance.ShowSubmitDialog("LeaderBoard", "偏差値反映に失敗しました。キャリアまたは回線状況をご確認下さい。",
								result => {
									SoundManager.instance.PlayEfect(SoundManager.EfectTypeEnum.BUTTON);
								});
						}
					}
				});
		}

		void ShowLeaderboard()
		{
			if(IsShowLeaderBoard)
			{
				// Cleared before showing, so one request opens the UI at most once.
				IsShowLeaderBoard = false;
				Social.ShowLeaderboardUI();
			}
		}

		////////////////////////////////////////////////////////
		/// フェード系・サブメソッド処理系
		////////////////////////////////////////////////////////

		public delegate void OnCallback();

		public void FadeSwitchScreen(float interval, float maxAlpha, OnCallback onCallback = null)
		{
			Canvas LCanvasInstance = Instantiate(UtilityFadeSwitchScreenCanvas, new Vector3(0f, 0f, 0f), Quaternion.identity) as Canvas;
			UtilityFadeSwitchScreenController LFadeSwitchScreenController = LCanvasInstance.transform.GetComponent<UtilityFadeSwitchScreenController>();
			// The fade coroutine runs on this manager, so it stops if this object is destroyed;
			// onCallback is handed to DisplayDark unchanged.
			StartCoroutine(LFadeSwitchScreenController.DisplayDark(interval, maxAlpha, onCallback));
		}

		public bool IsJapanNetWork()
		{
			// A stored true skips the lookup; a non-Japan result is never stored, so it is retried
			// on each call.
			if(IsJapanNetWorkChecked == true)
			{
				return true;
			}

			string LXml = string.Empty;
			switch(Application.internetReachability)
			{
				case NetworkReachability.NotReachable:
					break;
				default:
					try
					{
						// DownloadString is synchronous, so the caller, Awake included, waits for
						// the response; failures are only logged and leave LXml empty.
						LXml = new WebClient().DownloadString("http://ipinfo.io/");
					}
					catch(Exception Exc)
					{
						Debug.Log(Exc.Message);
					}
					break;
			}

			if(string.IsNullOrEmpty(LXml) == false)
			{
				try
				{
					JsonNode LJson = JsonNode.Parse(LXml);
					string LCountry = LJson["country"].Get<string>();
					// Only a country field of exactly JP sets the persisted flag; parse errors are
					// logged and the result is false.
					if(LCountry.Equals("JP"))
					{
						IsJapanNetWorkChecked = true;
					}
				}
				catch(Exception Exc)
				{
					Debug.Log(Exc.Message);
				}
			}

			return IsJapanNetWorkChecked;
		}

		/// <summary>
		/// TWITTER and FACEBOOK have no entry in the incentive key lookups.
		/// </summary>
		public enum ShareTypeEnum
		{
			TWITTER,
			FACEBOOK,
			FEVER,
			JIDORI_EXAM_CURE,
			EXAM_TOP_EXAM_CURE,
		}
	}
}
