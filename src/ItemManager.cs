/*
 * Loads item definitions and per-tag count limits from the "Store" JSON and spawns item clones at
 * random points inside viewport bounds. It also shows balloon and count labels above the player on
 * the floor canvas, through a single scene-wide instance. Awake fills the dictionaries. Start
 * spawns catch-up items for the time since the last quit, then starts an endless coroutine that
 * spawns an item at random intervals while the tutorial is over and CurrentItemCount is within
 * LimitItemCount. Resuming from a pause triggers the same catch-up, and the count saved on quit is
 * turned back into spawned items on the next launch.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Solleren{
    #region Inner Class
	/// <summary>
	/// アイテム全般制御用のクラスです。
	/// </summary>
    public class ItemManager : MonoBehaviour {
        #region Inner Class
        /// <summary>
        /// InstantiateTargetBalloon chooses a target transform for BALLOON and COUNT_NUMBER only.
        /// </summary>
        public enum TargetTypeEnum {
            ITEM = 0,
            BALLOON = 1,
            COUNT_NUMBER = 3
        }
        #endregion

        #region public Field
        /// <summary>
        /// シングルトンインスタンスです。
        /// </summary>
        public static ItemManager instance = null;

		/// <summary>
		/// Indexed by each ItemClass's Number when spawning.
		/// </summary>
		public GameObject[] ItemObjs;
		public Transform BalloonTransform;
		public Transform CountNumberTransform;
		#endregion

		#region private Field
		/// <summary>
		/// Starts at 1; the setter ignores negative values.
		/// </summary>
		private static int currentItemCount = 1;
		/// <summary>
		/// 現在でている数を返すオブジェクトです。
		/// </summary>
		public int CurrentItemCount{
			get {
				return currentItemCount;
			}
			set {
				if (value > -1){
					currentItemCount = value;
				}
			}
		}

		/// <summary>
		/// Defaults to 8, and the setter only accepts larger values, so the limit never drops.
		/// </summary>
		private static int limitItemCount = 8;
		/// <summary>
		/// 配置できる数を指定できるフィールドです。
		/// </summary>
		public int LimitItemCount{
			get {
				return limitItemCount;
			}
			set {
				if (value > limitItemCount){
					limitItemCount = value;
				}
			}
		}
		private static Dictionary<string, ItemClass> itemClassDictionary;
		/// <summary>
		/// アイテムの名前とクラスの辞書オブジェクトです。
		/// </summary>
		public Dictionary<string, ItemClass> ItemClassDictionary{
			get { return itemClassDictionary; }
			set {
				// Only values of exactly this dictionary type are stored.
				if (value.GetType() == typeof (Dictionary<string, ItemClass>)){
					itemClassDictionary = value;
				}
			}
		}

		/// <summary> タッチしたGameObject </summary>
		private static GameObject hitItemGameObject = null;
		/// <summary>
		/// ゲームオブジェクトに設定し, プレイヤのターゲットにする
		/// </summary>
		public GameObject HitItemGameObject{
			get { return hitItemGameObject; }
			set {
				// Also sets HitItemTag to the object's name, which for spawned items is their tag.
				if (value.GetType () == typeof(GameObject)) {
					HitItemTag = value.name;
					hitItemGameObject = value;
				}
			}
		}

		/// <summary> タッチしたGameObject から取得 </summary>
		private static string hitItemTag = string.Empty;
		/// <summary>
		/// このタグをゲームオブジェクトのタグに設定する
		/// ゲームオブジェクトのタグにもこの文字列をつっこむ
		/// </summary>
		public string HitItemTag{
			get { return hitItemTag; }
			set {
				if (value.GetType () == typeof(string)) {
					hitItemTag = value;
				}
			}
		}

		/// <summary>アイテム生成する辞書オブジェクトで使用する変数です。</summary>
		private static Dictionary<string, int> ItemCountDictionary;

		/// <summary>
		/// アイテム生成時にこのコルーチンを割り当てている
		/// </summary>
		private IEnumerator createItemCoroutine = null;
		#endregion
		#region Unity Callback
		//初期化
		void Awake(){
			if (instance != null){
				Destroy(gameObject);
				return;
			}
			instance = this;

			//仮で全部有効
			PlayerPrefs.SetString("item1Have", "true");
			PlayerPrefs.SetString("itemcount1Have", "true");

			// The dictionaries must be filled here in Awake, because Start and the tap handlers
			// read them.
			InitItemData();

			BalloonTransform.GetChild(0).GetComponent<Text>().fontSize = Config.FONT_SIZE_13;
			CountNumberTransform.GetChild(0).GetComponent<Text>().fontSize = Config.FONT_SIZE_20;
		}

		// Use this for initialization
		void Start(){
			//アイテム出し直し
			long SpanTime = (GameManager.instance.OnAwakeTime - GameManager.instance.OnQuitTime) / TimeSpan.TicksPerSecond;
			// The seconds between this launch and the last quit (ticks divided by TicksPerSecond)
			// decide how many catch-up items to spawn.
			SetInstantiateTutorialItemTimeSpan(SpanTime);

			//アイテム生成感覚で生成する
			if (createItemCoroutine == null) {
				// The null guard makes sure the spawning coroutine is started only once.
				createItemCoroutine = CreateItemCoroutine();
				StartCoroutine(createItemCoroutine);
			}
		}

		// Update is called once per frame
		void Update(){}
			
		/// <summary> Unity の　OnApplicationPause()メソッド </summary>
		void OnApplicationPause(bool isPause){
			if (!GameManager.instance.IsAwake) {
				if (!isPause) {
					// On resume, the time spent paused in seconds drives the same catch-up as at
					// launch.
					long SpanTime = (GameManager.instance.OnPauseAwakeTime - GameManager.instance.OnPauseTime) / TimeSpan.TicksPerSecond;
					SetInstantiateTutorialItemTimeSpan(SpanTime);
				}
			}
		}

		/// <summary> Unity の　OnApplicationQuit()メソッド </summary>
		void OnApplicationQuit(){
			//アイテム出し直し
			PlayerPrefs.SetInt("CurrentItemCount", CurrentItemCount);
		}
		#endregion

		#region Template Method
		void InitItemData() {
			ItemClassDictionary = new Dictionary<string, ItemClass>();

			// The JSON must contain an "items" array and an "itemcounts" array.
			JsonNode json = LoadData.LoadJson("Store");
            //アイテム処理
            foreach (JsonNode item in json["items"]){
                string name = item["name"].Get<string>();
                int number = (int)item["number"].Get<long>();
                string tag = item["tag"].Get<string>();
                // The ratio is a string parsed with the invariant culture, so "1.5" reads the same
                // under any device locale.
                double ratio = double.Parse(item["ratio"].Get<string>(), System.Globalization.CultureInfo.InvariantCulture);
                int price = (int)item["price"].Get<long>();
                int setback = (int)item["setback"].Get<long>();
                string reason = item["reason"].Get<string>();
                string message = item["message"].Get<string>();
                ItemClass itemClassInstance = new ItemClass(name, number, tag, ratio, price, setback, reason, message);
                // Items are keyed by tag, and a duplicate tag throws when added.
                ItemClassDictionary.Add(tag, itemClassInstance);
			}


			ItemCountDictionary = new Dictionary<string, int>();
			//アイテムカウント処理
			foreach (JsonNode itemcount in json["itemcounts"]){
                string tag = itemcount["tag"].Get<string>();
                int count = ((int)itemcount["count"].Get<long>());
                ItemCountDictionary.Add(tag, count);

                //初期化用のDB（ここのタグフラグをtrueにすれば出現可能になる）
                bool isHave = Convert.ToBoolean(PlayerPrefs.GetString(tag + "Have", "false"));
                //trueのやつで一番多い個数で値をセットする
                if (isHave && count > LimitItemCount) {
					// Raises the limit to the largest count among held tags; it never goes below
					// the default of 8.
					LimitItemCount = count;
				}
			}
		}

		/// <summary>
		/// アイテムのインスタンスオブジェクトを作る関数
		/// </summary>
		public void InstantiateItem(){
			// The counter goes up before the item is spawned.
			CurrentItemCount = CurrentItemCount + 1;

			//オブジェクトの中から持っているキーのみ抽出した配列
			List<ItemClass> haveList = new List<ItemClass>();
			foreach (string key in ItemClassDictionary.Keys){
				ItemClass itemInstance = ItemClassDictionary[key];
				//持っていればリストに表示
				if (itemInstance.IsHaveTag){
					haveList.Add(itemInstance);
				}
			}

            // At least one item must be held: with an empty list, Range(0, 0) returns 0 and
            // haveList[0] throws.
            int createIndex = UnityEngine.Random.Range(0, haveList.Count);
			// The prefab is chosen by the item's Number, which must be a valid index into
			// ItemObjs.
			GameObject itemObject = ItemObjs[haveList[createIndex].Number];
			Vector2 itemPosition = itemObject.transform.position;

			// カメラから見た横方向の画面端から端までをビューポート座標　0 〜 1　などで表現
			Vector2 LViewMin = Camera.main.ViewportToWorldPoint (new Vector2 (Config.DISPLAY_LIMIT_MIN_X, Config.DISPLAY_LIMIT_MIN_Y));
			Vector2 LViewMax = Camera.main.ViewportToWorldPoint (new Vector2 (Config.DISPLAY_LIMIT_MAX_X, Config.DISPLAY_LIMIT_MAX_Y));
			// Picks a random point between the two Config viewport corners, converted to world
			// space.
			itemPosition.x = UnityEngine.Random.Range(LViewMin.x, LViewMax.x);
			itemPosition.y = UnityEngine.Random.Range(LViewMin.y, LViewMax.y);

			// The source object's position is moved and the clone is placed there.
			itemObject.transform.position = itemPosition;

			GameObject itemObjectInstance = Instantiate(itemObject, itemObject.transform.position, itemObject.transform.rotation) as GameObject;
			// The clone is named by the item's tag, which is what the tap handlers look up in
			// ItemClassDictionary.
			itemObjectInstance.name = haveList[createIndex].Tag;
		}

		/// <summary>
		/// 一定時間ごとにアイテムの生成を行うコルーチンです。
		/// </summary>
		IEnumerator CreateItemCoroutine() {
			while (true){
				// Waits a random float time between the two Config bounds before each spawn check.
				yield return new WaitForSeconds(UnityEngine.Random.Range(Config.INSTANTIATE_ITEM_TIME[0] , Config.INSTANTIATE_ITEM_TIME[1]));
				//チュートリアルが終了していたとき
				if (TutorialManager.instance.IsTutorialEnded){
					// Spawns while the count is at or below the limit. Because InstantiateItem
					// raises the count itself, a limit of 8 lets the count reach 9.
					if (LimitItemCount >= CurrentItemCount){
						InstantiateItem();
					}
				}
			}
		}

		/// <summary>
		/// 指定したタグを持っているかどうかを指定します。
		/// これをオンにすれば出現可能になる
		/// しないとまだ持ってない
		/// </summary>
		public void SetItemCountHaveTag(string tag,  bool isHave){
			//アイテムの保持可能数
			int CurrentLimitItemCount = ItemCountDictionary[tag];
			// Raises the limit when this tag allows more items; a tag missing from the dictionary
			// throws.
			if (CurrentLimitItemCount > LimitItemCount) {
				LimitItemCount = CurrentLimitItemCount;
			}
			// Saved as "True" or "False", which Convert.ToBoolean reads back in InitItemData on
			// the next launch.
			PlayerPrefs.SetString(tag + "Have", isHave.ToString());
		}

		/// <summary>
		/// 指定したタグを所有可能かどうか
		/// </summary>
		public bool IsItemCountHaveTag(string tag) {
			int CurrentLimitItemCount = ItemCountDictionary[tag];
			// True once the current limit has reached the count this tag allows.
			return (LimitItemCount >= CurrentLimitItemCount);
		}

		/// <summary>
		/// チュートリアルアイテムのインスタンスオブジェクトを作る関数(この関数は使わないようにする)
		/// </summary>
		public void InstantiateTutorialItem(float x, float y){
			// Works like InstantiateItem but places the clone at a given viewport point instead of
			// a random one.
			CurrentItemCount = CurrentItemCount + 1;

			//オブジェクトの中から持っているキーのみ抽出した配列(applle, judgecard)
			List<ItemClass> haveList = new List<ItemClass>();
			foreach (string key in ItemClassDictionary.Keys){
				ItemClass itemInstance = ItemClassDictionary[key];
				//持っていればリストに表示
				if (itemInstance.IsHaveTag){
					haveList.Add(itemInstance);
				}
			}

			int createIndex = UnityEngine.Random.Range(0, haveList.Count);
			GameObject itemObject = ItemObjs[haveList[createIndex].Number];
			Vector2 itemPosition = itemObject.transform.position;

			// カメラから見た横方向の画面端から端までをビューポート座標　0 〜 1　などで表現
			Vector2 LViewPoint = Camera.main.ViewportToWorldPoint (new Vector2 (x, y));
			itemPosition = LViewPoint;

			itemObject.transform.position = itemPosition;

			GameObject itemObjectInstance = Instantiate(itemObject, itemObject.transform.position, itemObject.transform.rotation) as GameObject;
			itemObjectInstance.name = haveList[createIndex].Tag;
		}

		/// <summary>
		/// speedからアイテムの表示個数をセットする関数です。
		/// </summary>
		void SetInstantiateTutorialItemTimeSpan(long spanTime){
			//初回起動
			if (GameManager.instance.IsAwake){
				// On launch, spawns the saved count minus one because the counter already starts
				// at 1; a saved 5 gives four spawns and a count of 5.
				int currentItemCount = PlayerPrefs.GetInt("CurrentItemCount", 0);
				for (int i = 1 ; i < currentItemCount; i++) {
					InstantiateItem();
				}
			}

			//チュートリアルが終了していたとき
			if (TutorialManager.instance.IsTutorialEnded){
				//アイテム出し直し
				int instantiateCount = (int)spanTime / (int)Config.INSTANTIATE_ITEM_TIME[0];
				for (int i = 1 ; i < instantiateCount; i++) {
					//持っているアイテム数より必要なアイテム数が多ければ
					if (LimitItemCount >= CurrentItemCount) {
						InstantiateItem();
					} else {
						// Stops once the count is above the limit, so no further spawns are tried.
						break;
					}
				}
			}
		}
		#endregion

		#region Public Method
		/// <summary>
		/// 風船描画表示関数です。
		/// </summary>
		public IEnumerator InstantiateTargetBalloon(string message, TargetTypeEnum type){
			//映すオブジェクトの位置を取得
			Vector2 targetScreenPoint = Camera.main.WorldToViewportPoint (PlayerManager.instance.PlayerInstance.transform.position);
			//UIのキャンバスオブジェクトFloorCanvasなどを参考にすると分かりやすい
			//それに(0~960, 0~540 とキャンバスに映して行こうとすると是非上記のようなupdate動作しない方がいい)
			//スクロールが起きる場合は不安定になると思います。画面が回転した時を考慮してない

			float LaddX = 0f, LaddY = 0f;
			Transform LtargetTransform = null;
			//吹き出しの場合
			if (type == TargetTypeEnum.BALLOON){
				// Offsets are fractions of the screen size: the balloon sits 5% to the right of
				// and 15% above the player.
				LaddX = 0.05f;
				LaddY = 0.15f;
                BalloonTransform.GetChild(0).GetComponent<Text>().text = ("+" + message);
				LtargetTransform = BalloonTransform;
			} else if (type == TargetTypeEnum.COUNT_NUMBER) {
			//カウントナンバーの場合
				LaddX = 0f;
				LaddY = 0.12f;
				LtargetTransform = CountNumberTransform;
				// A message of "0" plays the item sound, shows the image and clears the text; any
				// other message shows the number itself.
				if (message.Equals("0")) {
					SoundManager.instance.PlayEfect(SoundManager.EfectTypeEnum.ITEM);
					CountNumberTransform.GetChild(1).GetComponent<Image>().enabled = true;
					CountNumberTransform.GetChild(0).GetComponent<Text>().text = string.Empty;
				} else {
					CountNumberTransform.GetChild(1).GetComponent<Image>().enabled = false;
					CountNumberTransform.GetChild(0).GetComponent<Text>().text = message;
				}
			}

			//ここはoffsetを考慮する
			targetScreenPoint.x = targetScreenPoint.x * Screen.width + Screen.width * LaddX;
			targetScreenPoint.y = targetScreenPoint.y * Screen.height + Screen.height * LaddY;

			GameObject balloonObject = Instantiate(LtargetTransform.gameObject, LtargetTransform.position, LtargetTransform.rotation) as GameObject;
			// Needs FloorCanvasInstance, so InitFloorCanvas must have run. Passing false keeps
			// local values, and the position is then set in screen pixels.
			balloonObject.transform.SetParent(FloorManager.instance.FloorCanvasInstance.transform,false);
			balloonObject.transform.position = targetScreenPoint;
			// Nothing is awaited, so the whole body runs in the first step once the coroutine
			// starts.
			yield break;
		}
		#endregion
	}
    #endregion
}
