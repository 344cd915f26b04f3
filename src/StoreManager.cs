/*
 * Runs the store screens as a singleton whose state lives in static fields. EventStart records
 * which screen is open, swaps in a new canvas from one of two prefabs and sets the banner ad.
 * EventEnd removes the canvas and resets the recorded screen to -1. Start writes one PlayerPrefs
 * flag and loads university records from JSON into a dictionary keyed by tag. SetHaveTag and
 * IsHaveTag use the recorded screen to pick which data holds a tag: ItemManager's item dictionary,
 * ItemManager's count data or the university dictionary. EventStart must therefore have run with
 * the right screen before they are called.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Solleren
{
    /// <summary>
    /// Every property reads and writes static fields, so the values belong to the class and not to
    /// the object that set them.
    /// </summary>
    public class StoreManager : MonoBehaviour
    {
        // シーン内に変数参照を持つ場合はインスタンスがMissing参照になるので使わないこと

        // インスタンス生成
        public static StoreManager instance;

        // StoreCanvasを指定する
        public Canvas StoreTopCanvas;
        /// <summary>
        /// Used for UNIVERSITY, ITEM and ITEM_COUNT; StoreTopCanvas is used only for TOP.
        /// </summary>
        public Canvas StoreContentsCanvas;

        // CanvasのInstanceを保持
        private static Canvas StoreCanvasInstance;

        // パターン
        public enum EventTypeEnum
        {
            /// <summary>
            /// The int values are stored in EventTypeVal and compared back as casts in EventEnd,
            /// SetHaveTag and IsHaveTag, and -1 marks that no screen is open.
            /// </summary>
            TOP = 0,
            UNIVERSITY = 1,
            ITEM = 2,
            ITEM_COUNT = 3,
        }

        /// パブリックプロパティ

        // イベント
        private static int eventTypeVal = -1;
        /// <summary>
        /// EventStart sets this and EventEnd resets it to -1; SetHaveTag and IsHaveTag branch on
        /// it.
        /// </summary>
        public int EventTypeVal
        {
            get
            {
                return StoreManager.eventTypeVal;
            }

            set
            {
                StoreManager.eventTypeVal = value;
            }
        }

        // 大学データ
        private static Dictionary<string, UniversityClass> universityDictionary = null;
        /// <summary>
        /// Filled by InitUniversityDictionary from Start; it is null before then, so the university
        /// branch of SetHaveTag or IsHaveTag throws NullReferenceException if reached earlier.
        /// </summary>
        public Dictionary<string, UniversityClass> UniversityDictionary
        {
            get
            {
                return StoreManager.universityDictionary;
            }
            set
            {
                StoreManager.universityDictionary = value;
            }
        }

        /// ライフサイクルメソッド

        private void Awake()
        {
            // A second copy destroys its own GameObject and returns before assigning instance, so
            // the first registered copy stays in place.
            if (instance != null)
            {
                // インスタンスが既に生成されていた場合は破棄
                Destroy(gameObject);
                return;
            }

            instance = this;
        }

        // Use this for initialization
        private void Start()
        {
            PlayerPrefs.SetString("AsiaHave", "true");
            InitUniversityDictionary();
        }

        // Update is called once per frame
        private void Update()
        {

        }

        /// パブリックメソッド

        // イベント開始
        public void EventStart(EventTypeEnum type)
        {
            // The defined members are all 0 or above, so this only rejects negative ints cast to
            // the enum from outside.
            if ((int)type > -1)
            {
                EventTypeVal = (int)type;

                switch (type)
                {
                    case StoreManager.EventTypeEnum.TOP:
                        // While the tutorial is unfinished, opening the top screen calls
                        // TutorialManager.EventEnd, which marks the tutorial finished, and hands
                        // over to EventManager's PREPARE_STORE event instead of building the store
                        // canvas here.
                        if (!TutorialManager.instance.IsTutorialEnded)
                        {
                            TutorialManager.instance.EventEnd();
                            EventManager.instance.EventStart(EventManager.EventTypeEnum.PREPARE_STORE);
                        }
                        else
                        {
                            FloorManager.instance.FloorSetup(FloorManager.EventTypeEnum.PREPARE_STORE);
                            CreateStoreCanvasUI(type);
                        }
                        // バナー広告を生成
                        ThirdPartyManager.instance.SwitchBannerAd((int)EventManager.EventTypeEnum.PREPARE_STORE);
                        break;
                    case StoreManager.EventTypeEnum.UNIVERSITY:
                        CreateStoreCanvasUI(type);
                        // The three sub-screens hide every banner; only TOP switches to the store
                        // banner.
                        ThirdPartyManager.instance.HideBannerAd();
                        break;
                    case StoreManager.EventTypeEnum.ITEM:
                        CreateStoreCanvasUI(type);
                        ThirdPartyManager.instance.HideBannerAd();
                        break;
                    case StoreManager.EventTypeEnum.ITEM_COUNT:
                        CreateStoreCanvasUI(type);
                        ThirdPartyManager.instance.HideBannerAd();
                        break;
                }

            }
        }

        // イベント終了
        public void EventEnd()
        {
            // With no screen open nothing happens, so a second EventEnd in a row does nothing.
            if (EventTypeVal > -1)
            {
                switch (EventTypeVal)
                {
                    case (int)EventTypeEnum.TOP:
                        RemoveStoreCanvasUI();
                        // Only closing TOP also ends EventManager's event; closing a sub-screen
                        // leaves the surrounding store event running.
                        EventManager.instance.EventEnd();
                        break;
                    case (int)EventTypeEnum.UNIVERSITY:
                        RemoveStoreCanvasUI();
                        break;
                    case (int)EventTypeEnum.ITEM:
                        RemoveStoreCanvasUI();
                        break;
                    case (int)EventTypeEnum.ITEM_COUNT:
                        RemoveStoreCanvasUI();
                        break;
                }

                EventTypeVal = -1;
            }
        }

        // 大学辞書初期化
        private void InitUniversityDictionary()
        {
            // Rebuilt from scratch. Entries are keyed by their tag field, and Dictionary.Add
            // throws ArgumentException if two entries share a tag.
            UniversityDictionary = new  Dictionary<string, UniversityClass>();
            JsonNode json = LoadData.LoadJson("Universities");
            foreach (JsonNode data in json["universities"])
            {
                string name = data["name"].Get<string>();
                // JSON numbers arrive as long and are cast to int, which wraps values outside the
                // int range without an error in C#'s default unchecked context.
                int number = (int)data["number"].Get<long>();
                string tag = data["tag"].Get<string>();
                // upDeviation is stored as a string and parsed with the invariant culture, so
                // "1.5" reads as 1.5 even where the device locale uses a comma as the decimal
                // separator.
                double upDeviation = double.Parse(data["upDeviation"].Get<string>(), System.Globalization.CultureInfo.InvariantCulture);
                int price = (int)data["price"].Get<long>();
                string successMessage = data["successMessage"].Get<string>();
                string failureMessage = data["failureMessage"].Get<string>();
                UniversityClass universityClass = new UniversityClass(name, number, tag, upDeviation, price, successMessage, failureMessage);
                UniversityDictionary.Add(tag, universityClass);
            }
        }

        // StoreCanvasUI生成
        private void CreateStoreCanvasUI(EventTypeEnum type)
        {
            // 既に生成されている場合は削除
            RemoveStoreCanvasUI();

            // TOP gets StoreTopCanvas; every other screen gets StoreContentsCanvas.
            if (type == EventTypeEnum.TOP)
            {
                StoreCanvasInstance = Instantiate(StoreTopCanvas, new Vector3(0, 0, 0), Quaternion.identity) as Canvas;
            }
            else
            {
                StoreCanvasInstance = Instantiate(StoreContentsCanvas, new Vector3(0, 0, 0), Quaternion.identity) as Canvas;
            }
        }

        // StoreCanvasUI削除
        private void RemoveStoreCanvasUI()
        {
            // 削除
            if (StoreCanvasInstance != null)
            {
                // Unity's Destroy takes effect after the current frame's updates, so the old
                // canvas is still present for the rest of this frame while the new one is created.
                Destroy(StoreCanvasInstance.gameObject);
            }
        }

        // Dicからタグを探してセットHaveする(追加する)
        public void SetHaveTag(string tag, bool isHave)
        {
            // The branch follows the screen stored by the last EventStart. ITEM writes the flag on
            // the item object, and ITEM_COUNT hands the write to ItemManager. Any other value,
            // including TOP, UNIVERSITY and -1, goes to the university dictionary. An unknown tag
            // throws KeyNotFoundException in the dictionary branches.
            if (EventTypeVal == (int)EventTypeEnum.ITEM)
            {
                ItemManager.instance.ItemClassDictionary[tag].IsHaveTag = isHave;
            }
            else if (EventTypeVal == (int)EventTypeEnum.ITEM_COUNT)
            {
                
                ItemManager.instance.SetItemCountHaveTag(tag, isHave);
            }
            else
            {
                UniversityDictionary[tag].IsHaveTag = isHave;
            }
        }

        // Dicからタグを探してHaveかチェック
        public bool IsHaveTag(string tag)
        {
            // Uses the same choice of store as SetHaveTag, so a flag written under one screen kind
            // must be read back under the same kind.
            if (EventTypeVal == (int)EventTypeEnum.ITEM)
            {
                // アイテム
                return ItemManager.instance.ItemClassDictionary[tag].IsHaveTag;
            }
            else if (EventTypeVal == (int)EventTypeEnum.ITEM_COUNT)
            {
                // 個数
                return ItemManager.instance.IsItemCountHaveTag(tag);
            }
            else
            {
                // 大学
                return UniversityDictionary[tag].IsHaveTag;
            }
        }
    }
}
