/*
 * Manages the fever button. A coroutine started once in Start raises the saved button count from 0
 * to 1 after each random wait, and EventStart dispatches the talk, tap, fever-mode and reward
 * steps. Fever mode spends one button, ends the current EventManager event and spawns a random
 * number of items over time. Review and share rewards add a button and offer to use it through
 * EventManager's FEVER event.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using System.Collections.Generic;

namespace Solleren
{
	public class FeverManager : MonoBehaviour
	{
		/*************
		* プロパティ
		*************/
		private static int eventTypeVal = -1;

		/// <summary>
		/// The null check in Start keeps the refill coroutine from starting twice on this
		/// component.
		/// </summary>
		private IEnumerator createFeverButtonCoroutine = null;

		private static int feverCount = 0;

		/*************
		* インスタンス
		*************/
		public static FeverManager instance = null;

		/*************
		* プレハブ
		*************/
		public Canvas FeverTapEventCanvas = null;

		public Sprite[] FeverThumbnailSprites = null;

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

		void Start()
		{

			if (createFeverButtonCoroutine == null) {
				createFeverButtonCoroutine = CreateFeverButtonCoroutine();
				StartCoroutine(createFeverButtonCoroutine);
			}

		}
		
		// Update is called once per frame
		void Update () {
		
		}


		public int EventTypeVal {
			get { return eventTypeVal;}
			set { eventTypeVal = value; }
		}

		public int FeverCount {
			get {
				// The getter always re-reads PlayerPrefs, so the saved value rather than the
				// cached field decides the count.
				feverCount = PlayerPrefs.GetInt("FeverCount", 0);
				return feverCount;
			}
			set { 
				// Negative values are ignored entirely, so decrementing at 0 leaves the count,
				// badge and saved value at 0.
				if(value > -1) {

					if(value <= 0) {

						// At 0 the badge image is hidden and its text emptied; setting 2 enables
						// the image and writes "2".
						FloorManager.instance.FeverButtonTransform.GetChild( 0 ).GetChild( 0 ).GetComponent<Image>().enabled = false;
						FloorManager.instance.FeverButtonTransform.GetChild( 0 ).GetChild( 0 ).GetChild( 0 ).GetComponent<Text>().text = string.Empty;

					}
					else {

						FloorManager.instance.FeverButtonTransform.GetChild( 0 ).GetChild( 0 ).GetComponent<Image>().enabled = true;
						FloorManager.instance.FeverButtonTransform.GetChild( 0 ).GetChild( 0 ).GetChild( 0 ).GetComponent<Text>().text = value.ToString();

					}

					PlayerPrefs.SetInt("FeverCount", value);

					feverCount = value;

				}
			}
		}

		/*************
		*  ゲーム開始メソッド
		*************/
		public void EventStart(EventTypeEnum type)
		{
			if((int)type > -1){
				
				EventTypeVal = (int)type;

				switch (type) {

				//台詞
				case EventTypeEnum.TALK:
					EventFeverTalk();
					break;
					
					//台詞
				case EventTypeEnum.TAP:
					EventFeverTap();
					break;

					//やる気ボタンモード
				case EventTypeEnum.FEVER_MODE:
					EventFeverModeStart();
					break;

				//アプリレビュー開始
				case EventTypeEnum.FEVER_DIALOG_REVIEW:
					EventFeverDialogReviewStart();
					break;
				//アプリレビュー確定
				case EventTypeEnum.FEVER_DIALOG_REVIEW_SUCCESS:
					EventFeverDialogReviewSuccess();
					break;

				//アプリレビュー確定
				case EventTypeEnum.FEVER_INCENTIVE_SHARE_SUCCESS:
					EventFeverIncentiveShareSuccess();
					break;
				}
			
			}

		}

		/*************
		*  ゲーム終了メソッド
		*************/
		public void EventEnd()
		{
			// Ends the EventManager event, which restores the home floor and ads, then clears this
			// manager's own type.
			EventManager.instance.EventEnd();
			EventTypeVal = -1;

		}


		/*************
		* 機能
		*************/

		//やる気ボタン生成
		IEnumerator CreateFeverButtonCoroutine()
		{

			while (true) {

				float wateTime = UnityEngine.Random.Range(Config.CURE_FEVER_SPAN_TIME[0],Config.CURE_FEVER_SPAN_TIME[1]);
				yield return new WaitForSeconds(wateTime);

				// Only tops up from 0, so this loop never raises the count past 1; rewards can
				// raise it higher.
				if( FeverCount <= 0 ){
					FeverCount++;
				}

			} 
		}

		//やる気ボタン生成
		IEnumerator CreateFeverModeCoroutine()
		{
			
			// Integer Random.Range excludes the upper bound, so the count runs from the first
			// Config value to one below the second; a wait follows every item, including the last.
			int itemInsCount = UnityEngine.Random.Range(Config.INSTANTIATE_FEVER_ITEM_COUNT[0],Config.INSTANTIATE_FEVER_ITEM_COUNT[1]);

			for(int i = 0; i < itemInsCount; i ++){
				ItemManager.instance.InstantiateItem();
				yield return new WaitForSeconds(Config.INSTANTIATE_FEVER_ITEM_SPAN_TIME);
			}

			SoundManager.instance.PlayMusic(SoundManager.MusicTypeEnum.MAIN);
			PlayerManager.instance.PlayerController.EndEyeAnimation();

			if ((int)EventManager.EventTypeEnum.LEVEL_UP > EventManager.instance.EventTypeVal && (int)EventManager.EventTypeEnum.LEVEL_UP_END < EventManager.instance.EventTypeVal) {
				EventManager.instance.EventEnd();
			}

			EventTypeVal = -1;

			yield break;

		} 

		//台詞読み込み
		void EventFeverTalk()
		{

			EventManager.instance.TalksClassList = new List<TalkClass>();

			JsonNode json = LoadData.LoadJson("FeverTalk");

			int index = UnityEngine.Random.Range(0,json.Count);
			JsonNode talk = json[index]["talk"];

			//セリフリストを初期化
			EventManager.instance.InitTalkList(talk);

			// Wraps the talk index onto the sprites: with 3 sprites, talk 4 uses sprite 1. An
			// empty sprite array makes the modulo throw.
			int thumbnailIndex = index % FeverThumbnailSprites.Length;
			EventManager.instance.TalkThumbnailScreenObject.transform.GetComponent<Image>().sprite = FeverThumbnailSprites[thumbnailIndex];

			EventManager.instance.InitTalkEvent(EventManager.instance.TalkThumbnailScreenObject);
		}

		//Tapの準備
		void EventFeverTap()
		{
			// This canvas is not stored as EventCanvasInstance, so DestroyEventCanvasInstance and
			// EventEnd leave it in place.
			Instantiate(FeverTapEventCanvas, new Vector3(0.0f, 0.0f, 0.0f), Quaternion.identity);

		}

		//やる気ボタンモード開始
		void EventFeverModeStart()
		{
			EventManager.instance.EventEnd();
			// Spends one button; at 0 the setter ignores the -1 and fever mode still starts.
			FeverCount--;
			
			SoundManager.instance.PlayMusic(SoundManager.MusicTypeEnum.FEVER);
			PlayerManager.instance.PlayerController.StartEyeAnimation();

			StartCoroutine(CreateFeverModeCoroutine());
		}

		//アプリレビュー開始
		void EventFeverDialogReviewStart()
		{
			UtilityManager.instance.IsReviewPause = true;

			//アプリレビューを開く
			Application.OpenURL (Config.ANDROID_PLAY_STOR_URL);

		}

		//アプリレビュー終了
		void EventFeverDialogReviewSuccess()
		{

			// Confirming starts EventManager's FEVER event with the new button; declining ends the
			// current event.
			FeverCount++;
			DialogManager.Instance.SetLabel("使う", "キャンセル", "キャンセル");
			DialogManager.Instance.ShowSelectDialog ("レビューありがとうございます！", "やる気ボタンがプレゼントされました。", result => {
				if (result){
					EventManager.instance.EventStart(EventManager.EventTypeEnum.FEVER);
				}
				else{
					EventEnd();
				}
			});
		}

		//インセンティブシェア
		void EventFeverIncentiveShareSuccess()
		{

			FeverCount++;
			DialogManager.Instance.SetLabel("使う", "キャンセル", "キャンセル");
			DialogManager.Instance.ShowSelectDialog ("シェアありがとうございます！", "やる気ボタンがプレゼントされました。", result => {
				if (result){
					EventManager.instance.EventStart(EventManager.EventTypeEnum.FEVER);
				}
				else{
					EventEnd();
				}
			});
		}

		/*************
		* イベント一覧
		*************/
		public enum EventTypeEnum
		{

			//台詞
			TALK,
			//Tap
			TAP,
			//やる気ボタンモード
			FEVER_MODE,
			//やる気ボタンレビューダイアログ
			FEVER_DIALOG_REVIEW,
			//やる気ボタンレビューダイアログ開いた後
			FEVER_DIALOG_REVIEW_SUCCESS,
			//やる気ボタンインセンティブシェア終了
			FEVER_INCENTIVE_SHARE_SUCCESS,
		}
		
		

	}
}
