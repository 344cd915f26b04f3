/*
 * Builds the floor background sprite and the header canvas, then keeps the header in step with
 * game state each frame, through a single scene-wide instance. FloorSetup picks a background
 * sprite by event type and scales it to fill the orthographic camera view. InitFloorCanvas clones
 * the canvas once and caches its header texts, bar controller and badge transforms by fixed child
 * indices. Update then shows or hides the canvas contents by event and tutorial state, refreshes
 * the exam count badge when the count changes, and applies fadeAlpha to the background while
 * DisplayDark or DisplayClear runs. Most state sits in static fields shared by every instance, and
 * InitFloorCanvas must run before RefreshFloorHeaderAll because the header texts are null until
 * then.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

namespace Solleren{
    #region class
	/// <summary>
	/// フロア全般制御用のクラスです。
	/// </summary>
	public class FloorManager : MonoBehaviour{
        #region Delegate
        /// <summary>
        /// Callback type taken by DisplayDark; it is invoked once the fade has reached its target
        /// alpha.
        /// </summary>
        public delegate void OnComplete();//画面フェードなどで使用するコールバック用（デリゲート）
		#endregion

		#region Inner Class
		/// <summary>
		/// 発生可能なイベントのタイプを含みます。
		/// </summary>
		public enum EventTypeEnum{
			/// <summary>
			/// Values start at 1. FloorSetup gives HOME, and every value it does not handle itself,
			/// the level-indexed home sprite.
			/// </summary>
			HOME = 1,
			MINI_GAME = 2,
            PREPARE_STORE = 3,
            ALBUM = 4,
			CAMERA = 5,
			RANKING = 6,
			SETTING = 7
		}
		#endregion

		#region public Field
		/// <summary>
		/// Set by the first Awake; any later copy destroys its own GameObject.
		/// </summary>
		public static FloorManager instance;

		public Canvas FloorCanvas;

		public GameObject FloorSpriteGameObject;
		/// <summary>
		/// Indexed directly by the player's level in FloorSetup, so it needs an entry for every
		/// level that can be reached, or the lookup throws.
		/// </summary>
		public Sprite[] HomeFloorSprites;
        public Sprite PrepareStoreFloorSprite;
		#endregion

		#region private Field
		/// <summary>
		/// Update skips all header work while the canvas clone or its first child is null, which is
		/// the case until InitFloorCanvas has run.
		/// </summary>
		private static Canvas floorCanvasInstance;
		private static Transform floorCanvasContents;
		public Canvas FloorCanvasInstance{
			get { return floorCanvasInstance; }
			set { floorCanvasInstance = value; }
		}
		public Transform FloorCanvasContents{
			get { return floorCanvasContents; }
			set { floorCanvasContents = value; }
		}

		/// <summary>
		/// Cached by InitFloorCanvas and null before it.
		/// </summary>
		private static Text FloorHeaderText;
		private static Text FloorHeaderDeviationIntegerText;
		private static Text FloorHeaderDeviationDecimalText;
		private static Text FloorHeaderRetakeCountText;
		private static Text FloorHeaderCoinText;

		private static GameObject FloorSpriteGameObjectInstance;
		private static SpriteRenderer FloorSpGameObjInsSpRenderer;

		/// <summary>
		/// Alpha written into the background sprite colour each frame while isDisplayLight is true.
		/// The fade coroutines set it before that happens.
		/// </summary>
		private static float fadeAlpha;
		/// <summary>
		/// True only while a fade coroutine is running, and it gates the colour write in Update.
		/// </summary>
		private static bool isDisplayLight;
		public bool IsDisplayLight {
			get { return isDisplayLight; }
			set { isDisplayLight = value; }
		}

		/// <summary>
		/// Filled by InitFloorCanvas from the header hierarchy and given its deviation values by
		/// RefreshFloorHeaderPlayerStatus.
		/// </summary>
		[HideInInspector]
        public static BarController BarController;

		private static Transform feverButtonTransform;
		public Transform FeverButtonTransform {
			get { return feverButtonTransform; }
			set { feverButtonTransform = value; }
		}

		private static Transform examCountBatchTransform;
		public Transform ExamCountBatchTransform {
			get { return examCountBatchTransform; }
			set { examCountBatchTransform = value; }
		}


		/// <summary>
		/// Starts at -1 so the first comparison in Update differs from the mini game's count and
		/// the badge is drawn once.
		/// </summary>
		private static int floorExamExcuteCount = -1;
		#endregion
		#region MonoBehaviour Methods
		//初期化
		void Awake(){
			// A second FloorManager destroys itself, so the static references keep pointing at the
			// first one.
			if (instance != null){
				Destroy(gameObject);
				return;
			}
			instance = this;
		}

        // Use this for initialization
        void Start(){
		}

		// Update is called once per frame
		void Update(){
            //簡易セットアップ
			if (FloorCanvasInstance != null && FloorCanvasContents != null){
				//強制的に遷移したときも使いたいのでしときます。
				if (EventManager.instance.IsEvent){
					// During the tutorial the header is shown, except in the prologue, mini game
					// and level-up steps.
					if (!TutorialManager.instance.IsTutorialEnded){
						//チュートリアル中で見ることが可能なヘッダー
						if (TutorialManager.instance.EventTypeVal != (int)TutorialManager.EventTypeEnum.PROLOGUE && TutorialManager.instance.EventTypeVal != (int)TutorialManager.EventTypeEnum.MINI_GAME && TutorialManager.instance.EventTypeVal != (int)TutorialManager.EventTypeEnum.LEVEL_UP){
							// The activeSelf checks mean SetActive is only called when the state
							// actually has to change, not on every frame.
							if (!FloorCanvasContents.gameObject.activeSelf){
								FloorCanvasContents.gameObject.SetActive(true);
							}
						}else{
							if (FloorCanvasContents.gameObject.activeSelf){
								FloorCanvasContents.gameObject.SetActive(false);
							}
						}
					}else{
						//家でのみ見れるヘッダーのONOFF
						if (EventManager.instance.EventTypeVal == (int)EventManager.EventTypeEnum.SCREEN_SHOT){
							// After the tutorial, the only event that keeps the header visible is
							// SCREEN_SHOT.
							if (!FloorCanvasContents.gameObject.activeSelf){
								FloorCanvasContents.gameObject.SetActive(true);
							}
						}else{
							if (FloorCanvasContents.gameObject.activeSelf){
								FloorCanvasContents.gameObject.SetActive(false);
							}
						}
					}
				}else{
					// When no event is running, the header is always shown.
					if (!FloorCanvasContents.gameObject.activeSelf){
						FloorCanvasContents.gameObject.SetActive(true);
					}
				}

				// Updates the badge only when the count changes. A count of zero or below hides
				// the image and clears the label; a count of 3 shows "3".
				if (floorExamExcuteCount != MiniGameManager.instance.ExamExcuteCount) {
					floorExamExcuteCount = MiniGameManager.instance.ExamExcuteCount;
					if (floorExamExcuteCount <= 0) {
						// Child 0 of the badge holds its count label.
						ExamCountBatchTransform.GetComponent<Image>().enabled = false;
						ExamCountBatchTransform.GetChild(0).GetComponent<Text>().text = string.Empty;
					}else{
						ExamCountBatchTransform.GetComponent<Image>().enabled = true;
						ExamCountBatchTransform.GetChild(0).GetComponent<Text>().text = floorExamExcuteCount.ToString();
					}
				}
			}

			// Tints the background white with alpha fadeAlpha. The renderer is only created by
			// FloorSetup, so FloorSetup must run before any fade starts.
			if (IsDisplayLight) {
				FloorSpGameObjInsSpRenderer.color = new Color(1, 1, 1, fadeAlpha);
			}
		}
		#endregion

		#region Public Method
		/// <summary>
		///背景画像を現在のLv.によって貼り変えます。
		/// </summary>
		public void FloorSetup(EventTypeEnum type){
			// The sprite object is created once and reused, so later calls only swap its sprite
			// and rescale it.
			if (FloorSpriteGameObjectInstance == null){
				FloorSpriteGameObjectInstance = Instantiate(FloorSpriteGameObject, new Vector3(0f, 0f, 0.0f), Quaternion.identity) as GameObject;
				FloorSpriteGameObjectInstance.name = "FloorSpriteGameObject";
				FloorSpGameObjInsSpRenderer = FloorSpriteGameObjectInstance.GetComponent<SpriteRenderer>();
			}
            Sprite floorSprite = null;
			if (type == EventTypeEnum.HOME){
				floorSprite = HomeFloorSprites[PlayerManager.instance.PlayerStatus.Level];
			}else if (type == EventTypeEnum.MINI_GAME){
				// The mini game background is loaded by the Tag of the current mini game instance.
				floorSprite = LoadData.LoadUniversityBg(MiniGameManager.instance.MiniGameClassInstance.Tag);
			}else if (type == EventTypeEnum.PREPARE_STORE) {
				floorSprite = PrepareStoreFloorSprite;
            }else{
				floorSprite = HomeFloorSprites[PlayerManager.instance.PlayerStatus.Level];
			}
			FloorSpriteGameObjectInstance.GetComponent<SpriteRenderer>().sprite = floorSprite;

			// sprite の　Bounds の大きさを取得
			var boundSize = FloorSpriteGameObjectInstance.GetComponent<SpriteRenderer>().bounds;

			// カメラの視野の高さを取得
			var screenHeight = Camera.main.orthographicSize * 2f;

			// カメラのアスペクト比から視野の幅を取得
			var screenWidth = Camera.main.aspect * screenHeight;

			// 縦横の比率を求めます。
			// sprite の　Boundsセットの大きさ * 自信のスケール
			var rectHeight = screenHeight / boundSize.size.y * FloorSpriteGameObjectInstance.transform.localScale.y;
			// The scale is the view size divided by the current world bounds, times the current
			// scale. The bounds already include that scale, so the result fits the view however
			// often this runs. For example, a view 10 high with bounds 5 at scale 1 gives 2;
			// rerunning at scale 2 gives bounds 10, and 10/10×2 = 2 again.
			var rectWidth = screenWidth / boundSize.size.x * FloorSpriteGameObjectInstance.transform.localScale.x;

			// 背景のスケールに代入
			FloorSpriteGameObjectInstance.transform.localScale = new Vector3(rectWidth, rectHeight, 0);
		}

		/// <summary>
		/// フロア画面のキャンバスを初期化します。
		/// </summary>
		public void InitFloorCanvas(){
            //キャンバス表示
			if (FloorCanvasInstance == null){
				// The canvas is created only once, so repeated calls keep the existing cached
				// references.
				FloorCanvasInstance = Instantiate(FloorCanvas, new Vector3(0f, 0f, 0.0f), Quaternion.identity) as Canvas;
				FloorCanvasInstance.name = "FloorCanvas";

				// Every lookup below depends on the exact child order inside the canvas prefab.
				// Reordering the hierarchy breaks these references.
				FloorCanvasContents = FloorCanvasInstance.transform.GetChild(0);

				//Header Text
				FloorHeaderDeviationIntegerText = FloorCanvasContents.GetChild(0).GetChild(0).GetChild(0).GetChild(0).GetChild(0).GetComponent<Text>();
				// Only the decimal part gets its font size from Config here.
				FloorHeaderDeviationDecimalText = FloorCanvasContents.GetChild(0).GetChild(0).GetChild(0).GetChild(0).GetChild(1).GetComponent<Text>();
				FloorHeaderDeviationDecimalText.fontSize = Config.FONT_SIZE_23;
				FloorHeaderRetakeCountText = FloorCanvasContents.GetChild(0).GetChild(0).GetChild(1).GetComponent<Text>();
				FloorHeaderCoinText = FloorCanvasContents.GetChild(0).GetChild(0).GetChild(2).GetComponent<Text>();

				BarController = FloorCanvasContents.GetChild(0).GetChild(0).GetChild(0).GetChild(1).GetChild(0).GetComponent<BarController>();

				FeverButtonTransform = FloorCanvasContents.GetChild(0).GetChild(1).GetChild(0);
				// The exam count badge sits under the second child of the contents, apart from the
				// header.
				ExamCountBatchTransform = FloorCanvasContents.GetChild(1).GetChild(1).GetChild(0).GetChild(0);
			}
		}
		#endregion

		#region Action
		/// <summary>
		/// 写メボタンから発生するイベントです。
		/// </summary>
		public void ClickEventScreenShot(Button button){
            //アルバムのイベント中は動作させない
            if (EventManager.instance.EventTypeVal == (int)EventManager.EventTypeEnum.SCREEN_SHOT) {
                // A tap is ignored while a SCREEN_SHOT event is already running.
                return;
            }
            //スプラッシュ終了してなかったら動作させない
            if (GameManager.instance.IsSplashEnded){
				SoundManager.instance.PlayEfect(SoundManager.EfectTypeEnum.CAMERA);
                // Random.Range with ints excludes the maximum, so rand covers 0 to 100. A percent
                // p therefore triggers with chance (p+1)/101; for example, 30 gives 31 in 101.
                int rand = Random.Range(0, 101);
                if (rand <= Config.CAMERA_TAP_EVENT_ACTIONE_PERCENT) {
                    // The button's name must be a key in ItemClassDictionary, which ItemManager
                    // keys by item tag and uses to name spawned items; any other name throws.
                    ItemClass itemClassInstance = ItemManager.instance.ItemClassDictionary[button.name];
                    // The setback talk only starts for an item with no setback experience yet, and
                    // only after the tutorial has ended. Every other case falls back to the screen
                    // shot event.
                    if (!itemClassInstance.IsSetbackExperienced && TutorialManager.instance.IsTutorialEnded){
                        // Records the tapped object, and through the setter its name as the hit
                        // tag, for the setback event.
                        ItemManager.instance.HitItemGameObject = button.gameObject;
                        EventManager.instance.EventStart(EventManager.EventTypeEnum.SETBACK_ITEM_TALK);
                    } else {
                        //すべてのケースに該当しない場合
                        EventManager.instance.EventStart(EventManager.EventTypeEnum.SCREEN_SHOT);
                    }
                } else {
                    //すべてのケースに該当しない場合
                    EventManager.instance.EventStart(EventManager.EventTypeEnum.SCREEN_SHOT);
                }

			}
		}

		/// <summary>
		/// レポート（日記）ボタンから発生するイベントボタンです。
		/// </summary>
		public void ClickEventDiary(){
			// Like the other button handlers below, this plays a sound and starts its event only
			// after the splash has ended.
			if (GameManager.instance.IsSplashEnded){
				SoundManager.instance.PlayEfect(SoundManager.EfectTypeEnum.BUTTON);
				EventManager.instance.EventStart(EventManager.EventTypeEnum.DIARY);
			}
		}

		/// <summary>
		/// 受験ボタンから発生するイベントボタンです。
		/// </summary>
		public void ClickEventMiniGame() {
			if (GameManager.instance.IsSplashEnded){
				SoundManager.instance.PlayEfect(SoundManager.EfectTypeEnum.BUTTON);
				EventManager.instance.EventStart(EventManager.EventTypeEnum.MINI_GAME);
			}
		}

        /// <summary>
        /// 受験準備ボタンから発生するボタン
        /// </summary>
        public void ClickEventPrepareStore() {
            if (GameManager.instance.IsSplashEnded) {
                SoundManager.instance.PlayEfect(SoundManager.EfectTypeEnum.BUTTON);
                EventManager.instance.EventStart(EventManager.EventTypeEnum.PREPARE_STORE);
            }
        }

        /// <summary>
        /// 記録（ランキング）ボタンから発生するイベントボタンです。
        /// </summary>
        public void ClickEventRanking(){
			if (GameManager.instance.IsSplashEnded){
				SoundManager.instance.PlayEfect(SoundManager.EfectTypeEnum.BUTTON);
				// Ranking goes to the leaderboard through UtilityManager instead of starting an
				// EventManager event.
				UtilityManager.instance.StartLeaderBoard(true);
			}
		}

		/// <summary>
		/// 設定ボタンから発生するイベント
		/// </summary>
		public void ClickEventSetting() {
			if (GameManager.instance.IsSplashEnded){
				SoundManager.instance.PlayEfect(SoundManager.EfectTypeEnum.BUTTON);
				EventManager.instance.EventStart(EventManager.EventTypeEnum.SETTING);
			}
		}

        /// <summary>
        /// フロアヘッダー情報を更新(偏差値、コインなど)関数
        /// </summary>
        public void RefreshFloorHeaderAll() {
			// Refreshes both parts of the header. The header texts must already be cached by
			// InitFloorCanvas.
			RefreshFloorHeaderPlayerStatus();
			RefreshFloorHeaderPlayerCoin();
		}

		public void RefreshFloorHeaderPlayerStatus() {
			FloorHeaderRetakeCountText.text = PlayerManager.instance.PlayerStatus.DeadCount.ToString() + "回目";
			// The bar limits come from the CharacterDictionary entry for the current level; the
			// current deviation comes from the player status.
			BarController.DeviationPreviousLimit = PlayerManager.instance.CharacterDictionary[PlayerManager.instance.PlayerStatus.Level].Deviation;
			BarController.DeviationLimit = PlayerManager.instance.CharacterDictionary[PlayerManager.instance.PlayerStatus.Level].DeviationLimit;
			BarController.Deviation = PlayerManager.instance.PlayerStatus.CurrentDeviation;

			// The deviation text is animated over several frames rather than set at once.
			StartCoroutine(DeviationTextCoroutine());
		}

		public void RefreshFloorHeaderPlayerCoin() {
			FloorHeaderCoinText.text = PlayerManager.instance.PlayerStatus.Coin.ToString() + "コイン";
		}

		/// <summary>
		/// 偏差値がフロア情報の途中から上がると, 最低-1から-9(小数点)の文字列になる。
		/// それを防ぐための例外対応
		/// 第一小数点対応したコルーチン関数
		/// </summary>
		System.Collections.IEnumerator DeviationTextCoroutine() {
			// Counts the displayed value up from PreviousDeviation to CurrentDeviation.
			double preDev = PlayerManager.instance.PlayerStatus.PreviousDeviation;
			double currentDev = PlayerManager.instance.PlayerStatus.CurrentDeviation;
            //waiteの範囲でカウントアップ
            float waite = 0.1f;
			// The step is a tenth of the difference, giving about eleven steps 0.1 s apart. For
			// 50.0 to 52.5 the step is 0.25. If the value went down, the loop condition is false
			// at once and only the final value is written.
			float plusVal = (float)((currentDev - preDev) * waite);

			// Equal values skip the loop, whose step would otherwise be zero.
			if ((preDev != currentDev)) {
				for (double i = preDev; i <= currentDev; i += plusVal) {
					// Shows the integer part with a trailing dot. The decimal text formats the
					// fraction as "#0.000" and drops the leading "0.", so 52.25 shows "52." and
					// "250".
					FloorHeaderDeviationIntegerText.text = ((int)i) + ".";
					//小数点第一位までの表記
					FloorHeaderDeviationDecimalText.text = (i % 1).ToString("#0.000").Substring(2);
					yield return new WaitForSeconds(waite);
				}
			}
			// Writes the exact final value, because the float steps can stop short of it.
			FloorHeaderDeviationIntegerText.text = ((int)currentDev) + ".";
			FloorHeaderDeviationDecimalText.text = (currentDev % 1).ToString("#0.000").Substring(2);

			yield break;
		}
		#endregion

		#region Coroutine Method
		/// <summary>
		/// 画面を暗くする関数
		/// </summary>
		public IEnumerator DisplayDark(float interval, float maxAlpha, OnComplete onCompleate = null){
			// Lerps alpha from 1 down to maxAlpha over interval seconds of frame time; halfway
			// through the interval, alpha is halfway between the two.
			IsDisplayLight = true;
			float time = 0;
			while (time <= interval) {
				fadeAlpha = Mathf.Lerp(1, maxAlpha, time / interval);
				time = time + Time.deltaTime;
				yield return 0;
			}
			// Snaps to the exact target, since the last loop step usually falls short of it.
			fadeAlpha = maxAlpha;

			//外部からセットされた時は
			if (onCompleate != null) {
				// The callback runs after the target alpha is set.
				onCompleate();
			}

			// The extra frame lets Update apply the final alpha while the flag is still true;
			// clearing the flag before that would leave the last value unapplied.
			yield return 0;
			IsDisplayLight = false;
		}

		/// <summary>
		/// 画面を明るくする関数
		/// </summary>
		public IEnumerator DisplayClear(float interval){
			IsDisplayLight = true;
			// Starts from whatever alpha is current, so a clear can follow a dark fade that was
			// only partial.
			var LfadeAlpha = fadeAlpha;
			float time = 0;
			while (time <= interval) {
				fadeAlpha = Mathf.Lerp(LfadeAlpha, 1, time / interval);
				time = time + Time.deltaTime;
				yield return 0;
			}
			fadeAlpha = 1;
			yield return 0;
			// The flag is cleared one frame after alpha reaches 1, so Update applies full opacity
			// first.
			IsDisplayLight = false;
		}
		#endregion
	}
    #endregion
}
