/*
 * Runs the first-play tutorial as a chain of steps. Awake restores the overall finished flag; if
 * it is false, Start restores a flag per step, loads the Tutorial JSON, builds the overlay canvas
 * and starts EventManager's TUTORIAL event. EventStart resets the tap counter, records the step
 * and calls that step's Start method. That method marks the previous step done, then either skips
 * to the next step if this step is already done or shows the overlay and plays its first entry.
 * Each ClickEventTap shows the step's next JSON entry until none remain. All state is static, and
 * the flags persist in PlayerPrefs.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Solleren
{
    public class TutorialManager : MonoBehaviour
    {
        // シーン内に変数参照を持つ場合はインスタンスがMissing参照になるので使わないこと

        // インスタンス生成
        public static TutorialManager instance;

        // パターン
        public enum EventTypeEnum
        {
            /// <summary>
            /// These values are stored in EventTypeVal as ints. PROLOGUE, LEVEL_UP and MINI_GAME
            /// have no branch in ClickEventTap, and LEVEL_UP and MINI_GAME do nothing in EventStart
            /// beyond resetting the counter and recording the step.
            /// </summary>
            PROLOGUE = 0,
            ITEM_HOW_TO_GET,
            ITEM_INSTANTIATE,
            ITEM_GETS,
            LEVEL_UP,
            EXAM,
            MINI_GAME,
            STORE,
        }

        // tutorialCanvasを指定する
        public Canvas TutorialCanvas;
        // CanvasのInstanceを保持
        private static Transform TutorialTransformInstance;

        // TouchEvent関連
        private static Transform TouchContent;
        /// <summary>
        /// These references are found by child index in InitTutorial, so they are valid only after
        /// it has run and while the instantiated canvas exists.
        /// </summary>
        private static Text BalloonText;
        private static Transform TouchTriangle;
        private static Button TouchButton;

        // Filter関連
        private static GameObject MiniGameFilter;
        private static GameObject StoreFilter;

        /// パブリックプロパティ

        // イベント
        private static int eventTypeVal = -1;
        /// <summary>
        /// -1 means no tutorial step is active, which ClickEventTap treats as a no-op.
        /// </summary>
        public int EventTypeVal
        {
            get
            {
                return TutorialManager.eventTypeVal;
            }

            set
            {
                TutorialManager.eventTypeVal = value;
            }
        }

        // TAPカウント
        private static int tapCount;
        /// <summary>
        /// Index into the current step's JSON array. ClickEventTap reads the entry at this index
        /// and then increments it, and EventStart resets it to 0.
        /// </summary>
        public int TapCount
        {
            get
            {
                return TutorialManager.tapCount;
            }

            set
            {
                TutorialManager.tapCount = value;
            }
        }

        // チュートリアルが終わったかどうか
        private static bool isEnded;
        /// <summary>
        /// Every assignment also saves the value to PlayerPrefs as the string from bool.ToString
        /// ("True" or "False"), which Convert.ToBoolean reads back case-insensitively.
        /// </summary>
        public bool IsTutorialEnded
        {
            get
            {
                return TutorialManager.isEnded;
            }
            set
            {
                if (value.GetType() == typeof(bool))
                {
                    PlayerPrefs.SetString ("IsTutorialEnded", value.ToString());
                    TutorialManager.isEnded = value;
                }
            }
        }

        // プロローグが終わったかどうか
        private static bool isPrologueEnded;
        /// <summary>
        /// The per-step flags follow the same pattern. Each step's Start method sets the previous
        /// step's flag, so a relaunch resumes at the first step not yet reached.
        /// </summary>
        public bool IsPrologueEnded
        {
            get
            {
                return TutorialManager.isPrologueEnded;
            }
            set
            {
                if (value.GetType() == typeof(bool))
                {
                    PlayerPrefs.SetString ("IsPrologueEnded", value.ToString());
                    TutorialManager.isPrologueEnded = value;
                }
            }
        }

        // アイテムの入手方法が終わったかどうか
        private static bool isItemHowToGetEnded;
        public bool IsItemHowToGetEnded
        {
            get
            {
                return TutorialManager.isItemHowToGetEnded;
            }
            set
            {
                if (value.GetType() == typeof(bool))
                {
                    PlayerPrefs.SetString ("IsItemHowToGetEnded", value.ToString());
                    TutorialManager.isItemHowToGetEnded = value;
                }
            }
        }

        // アイテムの召喚が終わったかどうか
        private static bool isItemInstantiateEnded;
        public bool IsItemInstantiateEnded
        {
            get
            {
                return TutorialManager.isItemInstantiateEnded;
            }
            set
            {
                if (value.GetType() == typeof(bool))
                {
                    PlayerPrefs.SetString ("IsItemInstantiateEnded", value.ToString());
                    TutorialManager.isItemInstantiateEnded = value;
                }
            }
        }

        // アイテムの獲得が終わったかどうか
        private static bool isItemGetsEnded;
        public bool IsItemGetsEnded
        {
            get
            {
                return TutorialManager.isItemGetsEnded;
            }
            set
            {
                if (value.GetType() == typeof(bool))
                {
                    PlayerPrefs.SetString ("IsItemGetsEnded", value.ToString());
                    TutorialManager.isItemGetsEnded = value;
                }
            }
        }

        // 試験が終わったかどうか
        private static bool isExamEnded;
        public bool IsExamEnded
        {
            get
            {
                return TutorialManager.isExamEnded;
            }
            set
            {
                if (value.GetType() == typeof(bool))
                {
                    PlayerPrefs.SetString ("IsExamEnded", value.ToString());
                    TutorialManager.isExamEnded = value;
                }
            }
        }

        // ストアが終わったかどうか
        private static bool isStoreEnded;
        public bool IsStoreEnded
        {
            get
            {
                return TutorialManager.isStoreEnded;
            }
            set
            {
                if (value.GetType() == typeof(bool))
                {
                    PlayerPrefs.SetString ("IsStoreEnded", value.ToString());
                    TutorialManager.isStoreEnded = value;
                }
            }
        }

        // チュートリアルjson
        private static JsonNode tutorialJson;
        public JsonNode TutorialJson
        {
            get
            {
                return TutorialManager.tutorialJson;
            }
            set
            {
                // Assignments whose runtime type is not exactly JsonNode are ignored.
                if (value.GetType() == typeof(JsonNode))
                {
                    TutorialManager.tutorialJson = value;
                }
            }
        }

        /// ライフサイクルメソッド

        private void Awake()
        {
            if (instance != null)
            {
                // インスタンスが既に生成されていた場合は破棄
                Destroy(gameObject);
                return;
            }

            instance = this;

            // Only the overall flag is restored here; the per-step flags and the JSON are loaded
            // in InitTutorial, and only when the tutorial is unfinished.
            IsTutorialEnded = System.Convert.ToBoolean(PlayerPrefs.GetString("IsTutorialEnded", "false"));
        }

        // Use this for initialization
        private void Start()
        {
            // When the tutorial is finished, nothing is loaded, so TutorialJson, the canvas and
            // the UI references stay unset for the rest of the run.
            if (!IsTutorialEnded)
            {
                InitTutorial();
                EventManager.instance.EventStart(EventManager.EventTypeEnum.TUTORIAL);
            }
        }
        
        // Update is called once per frame
        private void Update()
        {

        }

        /// パブリックメソッド

        // タップイベント
        public void ClickEventTap(bool isTapSound = false)
        {
            // 効果音があるか
            if (isTapSound)
            {
                SoundManager.instance.PlayEfect(SoundManager.EfectTypeEnum.TUTORIAL_TAP);
            }

            // PROLOGUE, LEVEL_UP, MINI_GAME and -1 match no case, so a tap during them does
            // nothing here.
            switch (EventTypeVal)
            {
                case (int)EventTypeEnum.ITEM_HOW_TO_GET:

                    /// 落ちるアイテムのポジションコマンド管理
                        
                    // indexが無い(エラー回避)
                    if (TutorialJson["itemHowToGet"].Count > TapCount)
                    {
                        // Coordinates are stored as string fractions of the screen; for example, x
                        // "0.5" on a screen 1080 pixels wide puts the pointer at 540.
                        JsonNode itemHowToGetJson = TutorialJson["itemHowToGet"][TapCount];
                        float x = Screen.width * float.Parse(itemHowToGetJson["x"].Get<string>(), System.Globalization.CultureInfo.InvariantCulture);
                        float y = Screen.height * float.Parse(itemHowToGetJson["y"].Get<string>(), System.Globalization.CultureInfo.InvariantCulture);
                        TouchTriangle.position = new Vector3(x, y, 0f);

                        // When tap is false, the button is disabled and ItemManager drops a
                        // tutorial item at the same fractional coordinates, which are passed
                        // unscaled.
                        bool isActiveTrigger = bool.Parse(itemHowToGetJson["tap"].Get<string>());

                        // 選択の不可
                        if (!isActiveTrigger)
                        {
                            TouchButton.interactable = false;
                            ItemManager.instance.InstantiateTutorialItem(float.Parse(itemHowToGetJson["x"].Get<string>(), System.Globalization.CultureInfo.InvariantCulture), float.Parse(itemHowToGetJson["y"].Get<string>(), System.Globalization.CultureInfo.InvariantCulture));
                        }
                        else
                        {
                            TouchButton.interactable = true;
                        }

                        // メッセージ表示
                        BalloonText.text = itemHowToGetJson["message"].Get<string>();

                        // The counter advances only after an entry is shown. Once it reaches the
                        // array length, the next tap starts ITEM_INSTANTIATE, which resets it to
                        // 0.
                        TapCount++;
                    }
                    else
                    {
                        EventStart(EventTypeEnum.ITEM_INSTANTIATE);
                    }

                    break;
                
                case (int)EventTypeEnum.ITEM_INSTANTIATE:

                    // A single pass spawns nine items and then moves straight on to ITEM_GETS.
                    for (int i = 0; i < 9; i++)
                    {
                        ItemManager.instance.InstantiateItem();
                    }

                    EventStart(EventTypeEnum.ITEM_GETS);

                    break;

                case (int)EventTypeEnum.ITEM_GETS:

                    // indexが無い(エラー回避)
                    if (TutorialJson["itemGets"].Count > TapCount)
                    {
                        // The pointer is hidden and the button disabled from the first entry on.
                        // Once the entries run out further taps do nothing, because this case
                        // never starts EXAM.
                        JsonNode itemGetsJson = TutorialJson["itemGets"][TapCount];
                        // メッセージ表示
                        BalloonText.text = itemGetsJson["message"].Get<string>();
                        // 非表示にしてからタップ不可
                        TouchTriangle.gameObject.SetActive(false);
                        TouchButton.interactable = false;

                        TapCount++;
                    }

                    break;

                case (int)EventTypeEnum.EXAM:
                    
                    // indexが無い(エラー回避)
                    if (TutorialJson["exam"].Count > TapCount)
                    {
                        JsonNode examJson = TutorialJson["exam"][TapCount];
                        float x = Screen.width * float.Parse(examJson["x"].Get<string>(), System.Globalization.CultureInfo.InvariantCulture);
                        float y = Screen.height * float.Parse(examJson["y"].Get<string>(), System.Globalization.CultureInfo.InvariantCulture);
                        TouchTriangle.position = new Vector3(x, y, 0f);
                        // EXAM shows the pointer again after ITEM_GETS hid it, and its tap field
                        // sets the button state directly.
                        TouchTriangle.gameObject.SetActive(true);
                        TouchButton.interactable = bool.Parse(examJson["tap"].Get<string>());

                        // メッセージ表示
                        BalloonText.text = examJson["message"].Get<string>();

                        // index == 最大数-1の場合にイベント終了
                        if (TutorialJson["exam"].Count - 1 <= TapCount)
                        {
                            MiniGameFilter.SetActive(false);
                        }

                        TapCount++;
                    }

                    break;

                case (int)EventTypeEnum.STORE:
                    
                    // indexが無い(エラー回避)
                    if (TutorialJson["store"].Count > TapCount)
                    {
                        JsonNode storeJson = TutorialJson["store"][TapCount];
                        float x = Screen.width * float.Parse(storeJson["x"].Get<string>(), System.Globalization.CultureInfo.InvariantCulture);
                        float y = Screen.height * float.Parse(storeJson["y"].Get<string>(), System.Globalization.CultureInfo.InvariantCulture);
                        TouchTriangle.position = new Vector3(x, y, 0f);
                        TouchButton.interactable = bool.Parse(storeJson["tap"].Get<string>());

                        // メッセージ表示
                        BalloonText.text = storeJson["message"].Get<string>();

                        // index == 最大数-1の場合にイベント終了
                        if (TutorialJson["store"].Count - 1 <= TapCount)
                        {
                            StoreFilter.SetActive(false);
                            IsStoreEnded = true;
                        }

                        TapCount++;
                    }

                    break;
            }
        }

        // イベント開始
        public void EventStart(EventTypeEnum type)
        {
            // Reset before the step is chosen. A step that skips ahead calls EventStart again,
            // which resets the counter once more.
            TapCount = 0;

            if ((int)type > -1)
            {
                EventTypeVal = (int)type;

                // A step whose flag is already set starts the next one from inside this call. A
                // resumed tutorial can therefore run from PROLOGUE through STORE in one call and
                // reach EventEnd if every step is done.
                switch (type)
                {
                    case EventTypeEnum.PROLOGUE:
                        StartPrologue();
                        break;
                    case EventTypeEnum.ITEM_HOW_TO_GET:
                        StartItemHowToGet();
                        break;
                    case EventTypeEnum.ITEM_INSTANTIATE:
                        StartItemInstantiate();
                        break;
                    case EventTypeEnum.ITEM_GETS:
                        StartItemGets();
                        break;
                    case EventTypeEnum.LEVEL_UP:
                        break;
                    case EventTypeEnum.EXAM:
                        StartExam();
                        break;
                    case EventTypeEnum.MINI_GAME:
                        break;
                    case EventTypeEnum.STORE:
                        StartStore();
                        break;
                }

            }
        }

        // イベント終了
        public void EventEnd()
        {
            // The canvas is destroyed first, and IsTutorialEnded is then saved as true. Resetting
            // EventTypeVal to -1 makes ClickEventTap ignore later taps.
            if (TutorialTransformInstance != null)
            {
                Destroy(TutorialTransformInstance.gameObject);
            }

            IsTutorialEnded = true;
            EventManager.instance.EventEnd();
            EventTypeVal = -1;
        }

        // チュートリアル初期化
        private void InitTutorial()
        {
            // The flags are reloaded through their setters, which write the same values straight
            // back to PlayerPrefs.
            IsPrologueEnded = System.Convert.ToBoolean(PlayerPrefs.GetString("IsPrologueEnded", "false"));
            IsItemHowToGetEnded = System.Convert.ToBoolean(PlayerPrefs.GetString("IsItemHowToGetEnded", "false"));
            IsItemInstantiateEnded = System.Convert.ToBoolean(PlayerPrefs.GetString("IsItemInstantiateEnded", "false"));
            IsItemGetsEnded = System.Convert.ToBoolean(PlayerPrefs.GetString("IsItemGetsEnded", "false"));
            IsExamEnded = System.Convert.ToBoolean(PlayerPrefs.GetString("IsExamEnded", "false"));
            IsStoreEnded = System.Convert.ToBoolean(PlayerPrefs.GetString("IsStoreEnded", "false"));
            
            TutorialJson = LoadData.LoadJson("Tutorial");

            // 生成
            Canvas tutorialCanvasInstance = Instantiate(TutorialCanvas, new Vector3(0, 0, 0), Quaternion.identity) as Canvas;
            TutorialTransformInstance = tutorialCanvasInstance.transform;
        
            // Children are found by position. The second child's third and fourth children are the
            // mini-game and store filters. The third child holds the button (child 0, with the
            // balloon Text as its first child) and the pointer (child 1). Reordering the canvas
            // prefab breaks these lookups.
            MiniGameFilter = TutorialTransformInstance.GetChild(1).GetChild(2).gameObject;
            StoreFilter = TutorialTransformInstance.GetChild(1).GetChild(3).gameObject;

            TouchContent = TutorialTransformInstance.GetChild(2);
            TouchButton = TouchContent.GetChild(0).GetComponent<Button>();
            TouchTriangle = TouchContent.GetChild(1);
            BalloonText = TouchContent.GetChild(0).GetChild(0).GetComponent<Text>();
            BalloonText.fontSize = Config.FONT_SIZE_18;
        }

        // チュートリアルの表示/非表示切り替え
        public void SwitchTutorialVisible(bool isVisible)
        {
            // The canvas reference is set only by InitTutorial, so this must not be called before
            // it runs.
            TutorialTransformInstance.gameObject.SetActive(isVisible);
        }

        // プロローグスタート
        private void StartPrologue()
        {
            // If the prologue is already done, the tutorial moves straight to ITEM_HOW_TO_GET.
            // Otherwise the overlay is hidden and the prologue talk plays through EventManager.
            if (IsPrologueEnded)
            {
                EventStart(EventTypeEnum.ITEM_HOW_TO_GET);
            }
            else
            {
                // イベント非表示
                SwitchTutorialVisible(false);

                // 会話リストGET
                EventManager.instance.TalksClassList = new List<TalkClass>();
                // The talk list is replaced with a new empty list before InitTalkList reads the
                // prologue's talk entries into it.
                JsonNode prologueTalksJson = TutorialJson["prologue"]["talk"];
                EventManager.instance.InitTalkList(prologueTalksJson);

                // キャラ絵
                string tag = PlayerManager.instance.CharacterDictionary[PlayerManager.instance.PlayerStatus.Level].Tag;
                // The portrait is picked by the player's current level through the Tag of that
                // level's CharacterDictionary entry.
                EventManager.instance.TalkThumbnailBigCharacterObject.GetComponent<Image>().sprite = LoadData.LoadUniversityCharacter(tag);

                // トーク開始
                EventManager.instance.InitTalkEvent(EventManager.instance.TalkThumbnailBigCharacterObject);
            }
        }

        // アイテムの入手方法スタート
        private void StartItemHowToGet()
        {
            // TutorialPrefabを破棄
            EventManager.instance.EventEnd();

            // Reaching this step is what marks the prologue done. EventManager's current event is
            // ended first, whether or not the prologue just played.
            IsPrologueEnded = true;
        
            if (IsItemHowToGetEnded)
            {
                EventStart(EventTypeEnum.ITEM_INSTANTIATE);
            }
            else
            {
                // イベントCanvas破棄
                EventManager.instance.DestroyEventCanvasInstance();

                // イベント表示
                SwitchTutorialVisible(true);
                // Calling ClickEventTap with TapCount at 0 shows the first entry at once, without
                // waiting for a tap.
                ClickEventTap();
            }
        }

        // アイテム召喚スタート
        private void StartItemInstantiate()
        {
            IsItemHowToGetEnded = true;

            if (IsItemInstantiateEnded)
            {
                EventStart(EventTypeEnum.ITEM_GETS);
            }
            else
            {
                // イベント表示
                SwitchTutorialVisible(true);
                // For this step the immediate ClickEventTap spawns the items and starts ITEM_GETS
                // in the same call, so no tap is awaited.
                ClickEventTap();
            }
        }

        // アイテム獲得スタート
        private void StartItemGets()
        {
            IsItemInstantiateEnded = true;

            if (IsItemGetsEnded)
            {
                EventStart(EventTypeEnum.EXAM);
            }
            else
            {
                // イベント表示
                SwitchTutorialVisible(true);
                ClickEventTap();
            }
        }

        // 試験スタート
        private void StartExam()
        {
            IsItemGetsEnded = true;
            // The touch area is enabled before the branch, so it is active whether EXAM runs or is
            // skipped.
            TouchContent.gameObject.SetActive(true);

            if (IsExamEnded)
            {
                EventStart(EventTypeEnum.STORE);
            }
            else
            {
                // イベント表示
                SwitchTutorialVisible(true);
                ClickEventTap();
            }
        }

        // ストアスタート
        private void StartStore()
        {
            IsExamEnded = true;

            if (IsStoreEnded)
            {
                // With every step done, the tutorial ends here, which also saves IsTutorialEnded.
                EventEnd();
            }
            else
            {
                // The mini-game filter, which EXAM hides on its last entry, is shown again for the
                // store step.
                MiniGameFilter.SetActive(true);
                // イベント表示
                SwitchTutorialVisible(true);
                ClickEventTap();
            }
        }
    }
}
