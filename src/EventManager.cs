/*
 * Runs the game's top-level events. EventStart records the event type and switches the ads, then
 * hands off to another manager or runs a local step. EventEnd destroys the tracked canvas, returns
 * to the home floor and clears the state. Level-up and setback events are split into separately
 * started steps that share static state: the talk list, the single tracked canvas and the player
 * level already raised by the LEVEL_UP step.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

namespace Solleren
{
	public class EventManager : MonoBehaviour
	{
		/*************
		* プロパティ
		*************/
		private static int eventTypeVal = -1;
		/// <summary>
		/// All four event fields are static behind instance properties, so every EventManager
		/// component reads and writes the same values.
		/// </summary>
		private static bool isEvent = false;

		/// <summary>
		/// The one canvas this manager tracks; talk, result and status steps destroy it before
		/// putting their own canvas here.
		/// </summary>
		private static Canvas eventCanvasInstance = null;

		/// <summary>
		/// Each talk step assigns a new empty list before calling InitTalkList, since InitTalkList
		/// only appends and a null list would throw on Add.
		/// </summary>
		private static List<TalkClass> talksClassList = null;

		/*************
		* インスタンス
		*************/
		public static EventManager instance = null;

		/*************
		* プレハブ
		*************/
		public Canvas TalkEventCanvas = null;
		/// <summary>
		/// Callers set the sprite on the prefab's own Image before InitTalkEvent copies it, so the
		/// copy shows that sprite and the prefab keeps it until the next call.
		/// </summary>
		public GameObject TalkThumbnailBigCharacterObject = null;
		public GameObject TalkThumbnailMiniCharacterObject = null;
		public GameObject TalkThumbnailItemObject = null;
		public GameObject TalkThumbnailScreenObject = null;

		public Canvas SetbackItemResultCanvas = null;

		public Canvas SetbackStatusCanvas = null;


		void Awake()
		{
			//二重起動防止
			if (instance != null) {
				Destroy(this.gameObject);
				return;
			}

			//インスタンスを作成
			instance = this;

		}

		// Use this for initialization
		void Start () {
		
		}
		
		// Update is called once per frame
		void Update () {
		
		}

		public bool IsEvent {
			get { return isEvent; }
			set { isEvent = value; }
		}

		public int EventTypeVal {
			get { return eventTypeVal;}
			set { eventTypeVal = value; }
		}

		public List<TalkClass> TalksClassList
		{
			get{ return talksClassList; }
			set{ talksClassList = value; }
		}

		public Canvas EventCanvasInstance
		{
			get { return eventCanvasInstance; }
			set { eventCanvasInstance = value; }
		}

		/*************
		*  ゲーム開始メソッド
		*************/
		public void EventStart(EventTypeEnum type)
		{
			// Every declared member is 0 or more, so this only rejects a negative integer cast to
			// the enum.
			if ((int)type > -1) {

				IsEvent = true;
				// Stored as an int, so the member order of EventTypeEnum is part of the state
				// other managers compare; set before the ad calls so SwitchBannerAd receives the
				// new type, while EventEnd later passes it -1.
				EventTypeVal = (int)type;

				// バナー広告を操作
				ThirdPartyManager.instance.SwitchBannerAd(EventTypeVal);
				ThirdPartyManager.instance.HideIconAd();

				switch (type) {
				//チュートリアル
				case EventTypeEnum.TUTORIAL:
					TutorialManager.instance.EventStart(TutorialManager.EventTypeEnum.PROLOGUE);
					break;

				//ミニゲーム開始
				case EventTypeEnum.MINI_GAME:
					MiniGameManager.instance.EventStart(MiniGameManager.EventTypeEnum.TOP);

					break;

				//店舗開始
				case EventTypeEnum.PREPARE_STORE:

					StoreManager.instance.EventStart(StoreManager.EventTypeEnum.TOP);
					break;

				//昨日の語日
				case EventTypeEnum.DIARY:
					DiaryManager.instance.EventStart(DiaryManager.EventTypeEnum.EXAM);
					break;

				//やる気ボタン
				case EventTypeEnum.FEVER:
					FeverManager.instance.EventStart(FeverManager.EventTypeEnum.TALK);
					break;
				//やる気ボタン
				case EventTypeEnum.FEVER_DIALOG_REVIEW:
					FeverManager.instance.EventStart(FeverManager.EventTypeEnum.FEVER_DIALOG_REVIEW);
					break;
				//スクリーンショット
				case EventTypeEnum.SCREEN_SHOT:
					StartCoroutine(UtilityManager.instance.EventDialog(EventTypeEnum.SCREEN_SHOT));
					break;

				//設定
				case EventTypeEnum.SETTING:
	
					SettingManager.instance.EventStart(SettingManager.EventTypeEnum.INIT);
					break;

				//レベルアップ
				case EventTypeEnum.LEVEL_UP:

					//チュートリアル終了チェック
					if (!TutorialManager.instance.IsTutorialEnded) {
						// While the tutorial is still running it is hidden, its item-gets step is
						// marked ended and its own LEVEL_UP step is started before the player's
						// level-up runs.
						TutorialManager.instance.SwitchTutorialVisible(false);

						TutorialManager.instance.IsItemGetsEnded = true;
						TutorialManager.instance.EventStart(TutorialManager.EventTypeEnum.LEVEL_UP);
					}

					// Raises the player level, which is why LEVEL_UP_TALK later looks one level
					// back.
					EventPlayerLevelUp();
					break;

				//レベルアップ台詞表示
				case EventTypeEnum.LEVEL_UP_TALK:

					EventPlayerLevelUpTalk();
					break;

				//レベルアップフェード
				case EventTypeEnum.LEVEL_UP_FADE_IN:

					EventPlayerLevelUpFadeIn();
					break;

				//レベルアップ台詞表示
				case EventTypeEnum.LEVEL_UP_DIALOG:

					EventPlayerLevelUpDialog();
					break;

				//レベルアップ終了
				case EventTypeEnum.LEVEL_UP_END:

					EventPlayerLevelUpEnd();
					break;

				//挫折アイテム台詞表示
				case EventTypeEnum.SETBACK_ITEM_TALK:
					EventSetbackItemTalk();
					break;

				//挫折アイテム結果表示
				case EventTypeEnum.SETBACK_ITEM_RESULT:
					EventSetbackItemResult();
					break;

				//挫折アイテムステータス表示
				case EventTypeEnum.SETBACK_ITEM_STATUS:
					EventSetbackItemStatus();
					break;
				
				//レベルアップ挫折した時のプロローグ台詞表示
				case EventTypeEnum.SETBACK_ITEM_PROLOGUE:
				case EventTypeEnum.SETBACK_MINI_GAME_PROLOGUE:
					EventSetbackPrologue(type);
					break;

				//フェイク挫折アイテム台詞表示
				case EventTypeEnum.FAKE_SETBACK_ITEM_TALK:
					EventFackSetbackItemTalk();
					break;

				}
			
			}

		}

		/*************
		*  ゲーム終了メソッド
		*************/
		public void EventEnd()
		{
			// Once EventTypeVal is back at -1, a repeated call does nothing.
			if (EventTypeVal > -1) {

				if(EventCanvasInstance != null){
					Destroy(EventCanvasInstance.gameObject);
				}

				FloorManager.instance.FloorSetup(FloorManager.EventTypeEnum.HOME);
				IsEvent = false;
				EventTypeVal = -1;

				//バナー広告を操作
				ThirdPartyManager.instance.SwitchBannerAd(EventTypeVal);
				//バナー広告を表示
				ThirdPartyManager.instance.ShowIconAd();
			
			}

		}

	
		/*************
		* ゲームイベント
		*************/

		//セリフリストを初期化
		public void InitTalkList(JsonNode jNode)
		{

			// Each element needs name, isShowImage and message; isShowImage is read as a string
			// for bool.Parse, which accepts only true or false in any letter case and throws
			// otherwise, leaving earlier elements already added.
			for(int i = 0; i < jNode.Count; i++){

				TalkClass newTalkClass = new TalkClass(
					jNode[i]["name"].Get<string>(),
					bool.Parse(jNode[i]["isShowImage"].Get<string>()),
					jNode[i]["message"].Get<string>()
				);

				TalksClassList.Add(newTalkClass);
			}

		}

		//セリフイベント開始
		public void InitTalkEvent(GameObject thumbObj)
		{

			// Unity destroys the old canvas at the end of the frame, but the field is repointed to
			// the new one at once.
			DestroyEventCanvasInstance();

			//セリフイベント
			EventCanvasInstance = Instantiate( TalkEventCanvas, new Vector3(0.0f, 0.0f, 0.0f), Quaternion.identity ) as Canvas;
			GameObject newTalkThumbnailObject = Instantiate( thumbObj, new Vector3(0.0f, 0.0f, 0.0f), Quaternion.identity ) as GameObject;
			// The copy goes under the canvas's second child with worldPositionStays false, so it
			// keeps the prefab's local layout.
			newTalkThumbnailObject.transform.SetParent(EventCanvasInstance.transform.GetChild(1), false);

		}

		//中心のイベントインスタンスを破棄
		public void DestroyEventCanvasInstance()
		{
			if (EventCanvasInstance != null) {
				Destroy(EventCanvasInstance.gameObject);
			}

		}

		//レベルアップ開始
		void EventPlayerLevelUp()
		{

			TalksClassList = new List<TalkClass>();

			JsonNode json = LoadData.LoadJson("LevelUpTalk");

			// Lines are keyed by the level before it is raised: at level 3 they come from key "3",
			// while the coin reward and the unlocked character below use level 4.
			JsonNode data = json[PlayerManager.instance.PlayerStatus.Level.ToString()];

			// Integer Random.Range excludes the maximum, so the index runs from 0 to Count - 1.
			int index = UnityEngine.Random.Range(0, data.Count);
			JsonNode talk = data[index]["talk"];

			//セリフリストを初期化
			InitTalkList(talk);

			//コインを付与
			PlayerManager.instance.PlayerStatus.Level++;

			//チュートリアルの時
			if (!TutorialManager.instance.IsTutorialEnded) {
				// In the tutorial the coin total is replaced by the new level's reward rather than
				// added to.
				PlayerManager.instance.PlayerStatus.Coin = (int)LoadData.LoadJson("CoinApply")["levelUp"][PlayerManager.instance.PlayerStatus.Level.ToString()].Get<long>();
				
			} else {
				PlayerManager.instance.PlayerStatus.Coin += (int)LoadData.LoadJson("CoinApply")["levelUp"][PlayerManager.instance.PlayerStatus.Level.ToString()].Get<long>();

			}
			PlayerManager.instance.CharacterDictionary[PlayerManager.instance.PlayerStatus.Level].IsHaveNumber = true;

			DestroyEventCanvasInstance();
		
			// Only darkens the screen; the talk canvas appears when LEVEL_UP_TALK is started
			// separately.
			StartCoroutine(FloorManager.instance.DisplayDark(1.0f, Config.PLAYER_FADE_ALPHA));
		}

		//レベルアップ台詞読み込み
		void EventPlayerLevelUpTalk()
		{
			// Level was already raised by LEVEL_UP, so after going from 3 to 4 this shows the
			// level 3 character.
			string playerTag = PlayerManager.instance.CharacterDictionary[PlayerManager.instance.PlayerStatus.Level - 1].Tag;
			TalkThumbnailBigCharacterObject.GetComponent<Image>().sprite = LoadData.LoadUniversityCharacter(playerTag);

			InitTalkEvent(TalkThumbnailBigCharacterObject);
		}

		//レベルアップ台詞読み込み
		void EventPlayerLevelUpFadeIn()
		{
			DestroyEventCanvasInstance();
			// Removes the talk canvas, rebuilds the home floor and the player for the new level,
			// refreshes the headers and then starts DisplayClear.
			FloorManager.instance.FloorSetup(FloorManager.EventTypeEnum.HOME);

			PlayerManager.instance.InitPlayer();
			FloorManager.instance.RefreshFloorHeaderAll();

			StartCoroutine(FloorManager.instance.DisplayClear(1.0f));
		}

		//レベルアップ台詞読み込み
		void EventPlayerLevelUpDialog()
		{
			//チュートリアル
			if (!TutorialManager.instance.IsTutorialEnded) {
				// In the tutorial no dialog is shown; the player returns to the stand animation
				// and the chain moves straight to LEVEL_UP_END.
				PlayerManager.instance.PlayerController.StandAnimation();

				instance.EventStart(EventManager.EventTypeEnum.LEVEL_UP_END);
			} else {
				StartCoroutine(UtilityManager.instance.EventDialog(EventTypeEnum.LEVEL_UP_DIALOG));
			}
		}

		//レベルアップ終了
		void EventPlayerLevelUpEnd()
		{
			// EventEnd clears the event state first; in the tutorial, starting TUTORIAL then sets
			// IsEvent and EventTypeVal again.
			EventEnd();

			//チュートリアルの時
			if (!TutorialManager.instance.IsTutorialEnded) {
				//チュートリアルを再開
				EventStart(EventTypeEnum.TUTORIAL);
			}
		}

		//挫折アイテム台詞読み込み
		void EventSetbackItemTalk()
		{
			//ゲームストップ
			GameManager.instance.GameOver();

			//コインを付与
			PlayerManager.instance.PlayerStatus.Coin += (int)LoadData.LoadJson("CoinApply")["setback"][PlayerManager.instance.PlayerStatus.PreLevel.ToString()].Get<long>();
			// The setback coin reward above is keyed by PreLevel and always added; the header
			// refresh shows the new total before the talk begins.
			FloorManager.instance.RefreshFloorHeaderAll();

			TalksClassList = new List<TalkClass>();

			JsonNode json = LoadData.LoadJson("SetbackItemTalk");

			// Lines are looked up by the hit item's GameObject name, whereas the item record and
			// sprite below use HitItemTag.
			JsonNode data = json[ItemManager.instance.HitItemGameObject.name];

			int index = UnityEngine.Random.Range(0, data.Count);
			JsonNode talk = data[index]["talk"];

			//セリフリストを初期化
			InitTalkList(talk);

			ItemManager.instance.ItemClassDictionary[ItemManager.instance.HitItemTag].IsSetbackExperienced = true;

			Sprite[] sprites = LoadData.LoadMultiple("items");
			// The item's Number is the index into the sprite array loaded for items.
			TalkThumbnailItemObject.GetComponent<Image>().sprite = sprites[(ItemManager.instance.ItemClassDictionary[ItemManager.instance.HitItemTag].Number)];

			InitTalkEvent(TalkThumbnailItemObject);
		}

		//挫折アイテム結果表示
		void EventSetbackItemResult()
		{
			DestroyEventCanvasInstance();

			Sprite[] sprites = LoadData.LoadMultiple("items");
			// The sprite is set on the prefab's second child before instantiation, so the new copy
			// shows the hit item.
			SetbackItemResultCanvas.transform.GetChild(1).GetComponent<Image>().sprite = sprites[(ItemManager.instance.ItemClassDictionary[ItemManager.instance.HitItemTag].Number)];

			EventCanvasInstance = Instantiate(SetbackItemResultCanvas, new Vector3(0.0f, 0.0f, 0.0f), Quaternion.identity ) as Canvas;

		}

		//挫折アイテム結果表示
		void EventSetbackItemStatus()
		{
			DestroyEventCanvasInstance();

			EventCanvasInstance = Instantiate(SetbackStatusCanvas, new Vector3(0.0f, 0.0f, 0.0f), Quaternion.identity ) as Canvas;
		}

		//プロローグ台詞読み込み
		void EventSetbackPrologue(EventTypeEnum type)
		{

			TalksClassList = new List<TalkClass>();

			JsonNode json = LoadData.LoadJson("SetbackPrologueTalk");

			JsonNode data = null;
			int index = 0;
			string tag = string.Empty;

			//挫折アイテムを使った時のプロローグ台詞読み込み
			if (type == EventTypeEnum.SETBACK_ITEM_PROLOGUE) {

				// Item prologue: lines keyed by the hit item's tag, thumbnail from the character
				// at PreLevel.
				data = json["item"][ItemManager.instance.HitItemTag];
				index = UnityEngine.Random.Range(0, data.Count);
				tag = PlayerManager.instance.CharacterDictionary[PlayerManager.instance.PlayerStatus.PreLevel].Tag;
			
			}
			//定期テストの時のプロローグ台詞読み込み
			else if(type == EventTypeEnum.SETBACK_MINI_GAME_PROLOGUE){

				// Exam prologue: lines and thumbnail are both keyed by the current mini game's
				// tag.
				data = json["exam"][MiniGameManager.instance.MiniGameClassInstance.Tag];
				index = UnityEngine.Random.Range(0, data.Count);
				tag = MiniGameManager.instance.MiniGameClassInstance.Tag;
			}
			else {

				tag = PlayerManager.instance.CharacterDictionary[PlayerManager.instance.PlayerStatus.PreLevel].Tag;
			}

			// EventStart only routes the two prologue types here, so one of the first two branches
			// has set data.
			JsonNode talk = data[index]["talk"];

			//セリフリストを初期化
			InitTalkList(talk);

			TalkThumbnailBigCharacterObject.GetComponent<Image>().sprite = LoadData.LoadUniversityCharacter(tag);

			InitTalkEvent(TalkThumbnailBigCharacterObject);

		}

		//挫折アイテム台詞読み込み
		void EventFackSetbackItemTalk()
		{

			// Same flow as the setback item talk, but with its own lines and without ending the
			// game, granting coins or marking the item experienced.
			TalksClassList = new List<TalkClass>();

			JsonNode json = LoadData.LoadJson("FackSetbackItemTalk");

			JsonNode data = json[ItemManager.instance.HitItemGameObject.name];

			int index = UnityEngine.Random.Range(0, data.Count);
			JsonNode talk = data[index]["talk"];

			//セリフリストを初期化
			InitTalkList(talk);


			Sprite[] sprites = LoadData.LoadMultiple("items");
			TalkThumbnailItemObject.GetComponent<Image>().sprite = sprites[(ItemManager.instance.ItemClassDictionary[ItemManager.instance.HitItemTag].Number)];

			InitTalkEvent(TalkThumbnailItemObject);
		}
		
		/*************
		* イベント一覧
		*************/
		public enum EventTypeEnum
		{
			//チュートリアル
			TUTORIAL,
			//ミニゲームの情報
			MINI_GAME,
			//店舗
			PREPARE_STORE,
			//昨日の語日
			DIARY,
			//スクリーンショット
			SCREEN_SHOT,
			//設定
			SETTING,
			//やる気ボタン
			FEVER,
			//やる気ボタン
			FEVER_DIALOG_REVIEW,
			//レベルアップ
			LEVEL_UP,
			//レベルアップ台詞
			LEVEL_UP_TALK,
			//レベルアップFadeIn
			LEVEL_UP_FADE_IN,
			//レベルアップ
			LEVEL_UP_DIALOG,
			//レベルアップ終了
			LEVEL_UP_END,
			//挫折アイテム台詞
			SETBACK_ITEM_TALK,
			//挫折アイテム結果表示
			SETBACK_ITEM_RESULT,
			//挫折アイテムをステータス表示
			SETBACK_ITEM_STATUS,
			//挫折アイテムを使った時のプロローグ台詞表示
			SETBACK_ITEM_PROLOGUE,
			//定期テストの時のプロローグ台詞表示
			SETBACK_MINI_GAME_PROLOGUE,
			//挫折アイテム台詞
			FAKE_SETBACK_ITEM_TALK,
		}
		
		

	}
}
