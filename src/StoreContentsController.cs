/*
 * Builds one store page inside a scrolling list. Awake caches the list parent, the header and the
 * coin label in static fields. Start sizes the header, fills its title and description, then adds
 * one node per university, item or item-count entry, chosen by StoreManager.EventTypeVal. InitNode
 * builds each node from a prefab: owned entries show as bought, and unowned ones get a click
 * handler that checks the prerequisite tag and the player's coins before spending them. Each list
 * ends with a spacer node, and a purchase refreshes the coin header and the floor headers.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Solleren
{
    public class StoreContentsController : MonoBehaviour
    {
        // Use this for initialization
        void Start()
        {
            InitHeaderNode();


            // The index is EventTypeVal minus one, so a value of 1 reads TitleTexts[0] and
            // DescriptionTexts[0].
            headerNode.GetChild(0).GetComponent<Text>().text = this.TitleTexts[StoreManager.instance.EventTypeVal - 1];
            headerNode.GetChild(2).GetChild(0).GetComponent<Text>().text = this.DescriptionTexts[StoreManager.instance.EventTypeVal - 1];

            // A value that matches none of the three page types leaves only the header, with no
            // rows and no spacer.
            if (StoreManager.instance.EventTypeVal == (int)StoreManager.EventTypeEnum.UNIVERSITY)
            {
                InitUniversityNodeList();
            }
            else if (StoreManager.instance.EventTypeVal == (int)StoreManager.EventTypeEnum.ITEM)
            {
                InitItemNodeList();
            }
            else if (StoreManager.instance.EventTypeVal == (int)StoreManager.EventTypeEnum.ITEM_COUNT)
            {
                InitItemCountNodeList();
            }
        }

        // Update is called once per frame
        void Update()
        {

        }

        public GameObject Node;
        public GameObject SpaceNode;
        public Sprite BoughtButtonSprite;
        public Sprite ItemCountSprite;

        public string[] TitleTexts;
        public string[] DescriptionTexts;

        /// <summary>
        /// Runs before Start, so the static transforms are set when Start uses them. The header is
        /// the list's first child, which places the rows added later below it.
        /// </summary>
        private void Awake()
        {
            StoreContentsController.parentNode = this.transform.GetChild(0).GetChild(0);
            StoreContentsController.headerNode = StoreContentsController.parentNode.GetChild(0);
            StoreContentsController.headerPlayerCoinText = StoreContentsController.headerNode.GetChild(1).GetChild(0).GetComponent<Text>();
        }

        /// <summary>
        /// Static, so these hold the nodes of the most recently awakened controller.
        /// </summary>
        private static UnityEngine.Transform headerNode = null;
        private static UnityEngine.Transform parentNode = null;
        private static UnityEngine.UI.Text headerPlayerCoinText = null;

        /// <summary>
        /// Evaluated once, when the class is first used, from the screen height at that moment; a
        /// height of 1920 gives a header of 566.4 and rows of 307.2.
        /// </summary>
        private static float titleNodeSize = (Screen.height * 0.295f);
        private static float itemNodeSize = (Screen.height * 0.16f);

        private void InitHeaderNode()
        {
            UnityEngine.UI.LayoutElement headerLayout = StoreContentsController.headerNode.GetComponent<UnityEngine.UI.LayoutElement>();
            headerLayout.preferredHeight = titleNodeSize;

            this.RefreshHeader();
        }

        private void InitUniversityNodeList()
        {
            // Sprites are picked by the same running index as the dictionary keys, so the sprite
            // order has to follow the order in which the keys are enumerated.
            UnityEngine.Sprite[] logoSprites = Solleren.LoadData.LoadMultiple("universities");

            UniversityClass preClass = null;
            int index = 0;
            foreach (string universityTag in StoreManager.instance.UniversityDictionary.Keys)
            {
                // For the first key preClass is null and the entry is its own prerequisite; after
                // that the prerequisite is the previous entry. Keys A, B, C give prerequisites A,
                // A, B.
                UniversityClass activeClass = (preClass == null) ? StoreManager.instance.UniversityDictionary[universityTag] : preClass;
                preClass = StoreManager.instance.UniversityDictionary[universityTag];

                UniversityClass universityClass = preClass;

                string description = "偏差値+" + universityClass.UpDeviation.ToString() + "up";
                this.InitNode(index, logoSprites, universityClass.Name, description, universityClass.Price, 
                              universityClass.Tag, activeClass.Name, activeClass.Tag);
                index++;
            }

            this.InstantiateSpaceNode();
        }

        private void InitItemNodeList()
        {
            UnityEngine.Sprite[] itemSprites = Solleren.LoadData.LoadMultiple("items");

            JsonNode storeJsonNode = Solleren.LoadData.LoadJson("Store");
            // The JSON index i picks both the sprite and the previous entry, so entries that the
            // tag filter skips still use up sprite slots and can act as a prerequisite.
            for (int i = 0, length = storeJsonNode["items"].Count; i < length; i++)
            {
                JsonNode itemNode = storeJsonNode["items"][i];
                JsonNode itemPreNode = (i > 0) ? storeJsonNode["items"][i - 1] : storeJsonNode["items"][i];
                string itemTag = itemNode["tag"].Get<string>();

                //アイテム家賃も入っているので、チェックする
                if (itemTag.Contains("item"))
                {
                    string itemName = itemNode["name"].Get<string>();
                    // Invariant culture parses a ratio string such as 1.5 with a dot whatever the
                    // device locale.
                    double ratio = Double.Parse(itemNode["ratio"].Get<string>(), System.Globalization.CultureInfo.InvariantCulture);
                    int itemPrice = (int)(itemNode["price"].Get<long>());

                    string itemPreName = itemPreNode["name"].Get<string>();
                    string itemPreTag = itemPreNode["tag"].Get<string>();

                    string desctiption = "偏差値+" + ratio.ToString() + "up";

                    this.InitNode(i, itemSprites, itemName, desctiption, itemPrice, itemTag,
                                  itemPreName, itemPreTag);
                }
            }

            this.InstantiateSpaceNode();
        }

        private void InitItemCountNodeList()
        {
            // InitNode reads the thumbnails array only for tags that do not contain itemcount.
            UnityEngine.Sprite[] defaultSprites = null;

            JsonNode storeJsonNode = Solleren.LoadData.LoadJson("Store");
            for (int i = 0, length = storeJsonNode["itemcounts"].Count; i < length; i++)
            {
                JsonNode itemCountNode = storeJsonNode["itemcounts"][i];
                JsonNode itemCountPreNode = (i > 0) ? storeJsonNode["itemcounts"][i - 1] : storeJsonNode["itemcounts"][i];
                string itemTag = itemCountNode["tag"].Get<string>();

                int itemCount = (int)(itemCountNode["count"].Get<long>());
                int itemPrice = (int)(itemCountNode["price"].Get<long>());

                int preItemCount = (int)(itemCountPreNode["count"].Get<long>());
                string itemCountPreTag = itemCountPreNode["tag"].Get<string>();

                // The row's name holds the opening of the sentence and its description holds the
                // count, so a count of 10 gives 10個になる. detailPre repeats the whole sentence for
                // the previous entry so the prerequisite dialog can name it.
                string desctiption = "アイテムの数が";
                string detail = itemCount.ToString() + "個になる";

                string detailPre = "アイテムの数が" + preItemCount.ToString() + "個になる";

                this.InitNode(i, defaultSprites, desctiption, detail, itemPrice, itemTag,
                              detailPre, itemCountPreTag);
            }

            this.InstantiateSpaceNode();
        }

        /// <summary>
        /// Builds one row from the Node prefab: thumbnail, name, description and price, then either
        /// the bought state or a purchase handler, and finally its height and its place under the
        /// list.
        /// </summary>
        private void InitNode(int i, UnityEngine.Sprite[] thumbnails, string name, 
                              string description, int price, string tag, string preName, string preTag)
        {
            GameObject node = Instantiate(this.Node);

            //サムネイル
            if (tag.Contains("itemcount"))
            {
                //アイテムの数はデフォルト
                node.transform.GetChild(0).GetChild(1).GetComponent<Image>().sprite = this.ItemCountSprite;
                // The badge shows the row index plus 8, so the first item-count row shows 8 and
                // the third shows 10.
                node.transform.GetChild(0).GetChild(1).GetChild(0).GetComponent<Text>().text = (i + 8).ToString();
            }
            else
            {
                node.transform.GetChild(0).GetChild(1).GetComponent<Image>().sprite = thumbnails[i];
                node.transform.GetChild(0).GetChild(1).GetChild(0).GetComponent<Text>().text = String.Empty;
            }

            //名前と内容
            node.transform.GetChild(0).GetChild(0).GetChild(0).GetComponent<Text>().text = name;
            node.transform.GetChild(0).GetChild(0).GetChild(1).GetComponent<Text>().text = description;

            //金額
            node.transform.GetChild(2).GetComponent<Text>().text = price.ToString() + "コイン";

            // Ownership is checked once, when the row is built; an owned row gets no click
            // listener.
            if (StoreManager.instance.IsHaveTag(tag))
            {
                //開放済みのための初期化
                this.ChangeBoughtUI(node);
            }
            else
            {
                //クリックイベントが必要なのも
                node.transform.GetChild(1).GetChild(0).GetComponent<Button>().onClick.AddListener(() =>
                    {
                        SoundManager.instance.PlayEfect(SoundManager.EfectTypeEnum.BUTTON);

                        // For the first entry preTag equals its own tag, so clicking it leads to
                        // the condition dialog for as long as it stays unowned.
                        if (StoreManager.instance.IsHaveTag(preTag))
                        {
                            // A price equal to the balance passes: 100 coins buy a 100-coin row
                            // and leave 0.
                            if (price <= PlayerManager.instance.PlayerStatus.Coin)
                            {
                                // Item-count rows split their sentence across name and
                                // description, so the two are joined for the dialog title.
                                string dialogTargetName = (tag.Contains("itemcount")) ? name + description : name;

                                DialogManager.Instance.SetLabel("はい", "キャンセル", "とじる");

                                DialogManager.Instance.ShowSelectDialog(dialogTargetName, 
                                                                        price.ToString() + "コインで開放しますか？",
                                                                        (bool result) =>
                                    {
                                        if (result)
                                        {
                                            SoundManager.instance.PlayEfect(SoundManager.EfectTypeEnum.ITEM);
                                            // On confirmation the row is marked owned and switched
                                            // to the bought look, then the price is subtracted and
                                            // the header's coin text redrawn.
                                            StoreManager.instance.SetHaveTag(tag, true);
                                            this.ChangeBoughtUI(node);

                                            PlayerManager.instance.PlayerStatus.Coin = (PlayerManager.instance.PlayerStatus.Coin - price);
                                            this.RefreshHeader();

                                            DialogManager.Instance.SetLabel("OK", "Cancel", "OK");
                                            string dialogItemSubmitDialoguContext = "「" + dialogTargetName + "」が開放されました";
                                            DialogManager.Instance.ShowSubmitDialog("開放", dialogItemSubmitDialoguContext, (bool response) =>
                                                {
                                                    // The floor headers are refreshed only when the
                                                    // confirmation dialog is closed.
                                                    SoundManager.instance.PlayEfect(SoundManager.EfectTypeEnum.BUTTON);

                                                    //アイテム・アイテム数を更新する必要がありる
                                                    FloorManager.instance.RefreshFloorHeaderAll();
                                                }
                                            );                                            
                                        }
                                    }
                                );
                            }
                            else
                            {
                                DialogManager.Instance.SetLabel("OK", "Cancel", "OK");
                                DialogManager.Instance.ShowSubmitDialog("コイン不足", 
                                                                        "コインがたりません。受験をうけて、コインをためるんじゃ！",
                                                                        (bool result) =>
                                    {
                                        SoundManager.instance.PlayEfect(SoundManager.EfectTypeEnum.BUTTON);
                                    }
                                );
                            }
                        }
                        else
                        {
                            DialogManager.Instance.SetLabel("Lavel", "Cancel", "OK");

                            DialogManager.Instance.ShowSubmitDialog("条件不足",
                                                                    "条件：「" + preName + "」を開放する",
                                                                    (bool result) =>
                                {
                                    SoundManager.instance.PlayEfect(SoundManager.EfectTypeEnum.BUTTON);
                                }
                            );
                        }
                    }
                );
            }

            // Every row gets the screen-based height, and SetParent with false keeps the prefab's
            // local layout inside the list.
            UnityEngine.UI.LayoutElement nodeLayoutElement = node.transform.GetComponent<UnityEngine.UI.LayoutElement>();
            nodeLayoutElement.preferredHeight = itemNodeSize;

            node.transform.SetParent(StoreContentsController.parentNode, false);
        }

        /// <summary>
        /// Reads the balance at call time, so it has to be called again after each spend.
        /// </summary>
        private void RefreshHeader()
        {
            StoreContentsController.headerPlayerCoinText.text = PlayerManager.instance.PlayerStatus.Coin + "コイン";
        }

        /// <summary>
        /// Disables and hides the buy button, clears the price, puts the bought sprite on the
        /// button background and sets its colour to opaque white so the sprite shows untinted.
        /// </summary>
        private void ChangeBoughtUI(GameObject node)
        {
            node.transform.GetChild(1).GetChild(0).GetComponent<Button>().interactable = false;
            node.transform.GetChild(1).GetChild(0).gameObject.SetActive(false);
            node.transform.GetChild(2).GetComponent<Text>().text = String.Empty;
            node.transform.GetChild(1).GetComponent<Image>().sprite = this.BoughtButtonSprite;
            node.transform.GetChild(1).GetComponent<Image>().color = new Color(1f, 1f, 1f, 1f);
        }

        public void ClickEventBack()
        {
            Solleren.SoundManager.instance.PlayEfect(Solleren.SoundManager.EfectTypeEnum.BUTTON);
            
            //Start画面に戻る
            StoreManager.instance.EventStart(StoreManager.EventTypeEnum.TOP);
        }

        private void InstantiateSpaceNode()
        {
            //最後にスペースを挿入しないと、ボタンが押せない・・・
            GameObject instantiatedSpaceNode = Instantiate(this.SpaceNode);

            UnityEngine.UI.LayoutElement spaceNodeLayoutElement = instantiatedSpaceNode.transform.GetComponent<UnityEngine.UI.LayoutElement>();
            // The spacer takes the height of one row.
            spaceNodeLayoutElement.preferredHeight = itemNodeSize;

            instantiatedSpaceNode.transform.SetParent(StoreContentsController.parentNode, false);
        }
    }
}
