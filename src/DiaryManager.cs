/*
 * Runs a diary screen with exam, character and setback tabs. Each click handler plays a sound and
 * calls EventStart. EventStart stores the tab index, builds the canvas on the EXAM start, then
 * updates the tab buttons and swaps in that tab's thumbnail and footer content. State lives in
 * static fields behind instance properties, so every DiaryManager shares the canvas, tab buttons
 * and active selections. Closing destroys the canvas and ends the event through EventManager; the
 * share buttons run Share on GameManager, which takes a screenshot and posts it with a message
 * built from the current tab's selection.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Solleren
{
    public class DiaryManager : MonoBehaviour
    {
        public static DiaryManager instance = null;

        /// <summary>
        /// The first DiaryManager to wake claims the static instance; any later one destroys its
        /// own GameObject and returns, so instance keeps pointing at the first.
        /// </summary>
        void Awake()
        {
            if (instance != null)
            {
                Destroy(gameObject);
                return;
            }
            instance = this;
        }

        // Use this for initialization
        void Start()
        {
        }

        // Update is called once per frame
        void Update()
        {

        }

        /// <summary>
        /// The numeric values 0, 1 and 2 double as indexes into tabButtons, ThumbnailGameObjects
        /// and FooterGameObjects, so the member order must match those arrays.
        /// </summary>
        public enum EventTypeEnum
        {
            EXAM,
            CHARACTER,
            SETBACK,
        }

        //プロパティ
        public int EventTypeVal
        {
            get { return DiaryManager.eventTypeVal; }
            set{ DiaryManager.eventTypeVal = value; }
        }

        /// <summary>
        /// Like EventTypeVal, these instance properties read and write static fields, so a value
        /// set through any DiaryManager is seen by all of them.
        /// </summary>
        public Transform ThumbnailTransform
        {
            get { return DiaryManager.thumbnailTransform; }
            set { DiaryManager.thumbnailTransform = value; }
        }
        public Transform ActiveThumbnailTransform
        {
            get { return DiaryManager.activeThumbnailTransform; }
            set { DiaryManager.activeThumbnailTransform = value; }
        }
        public Transform FooterTransform
        {
            get { return DiaryManager.footerTransform; }
            set { DiaryManager.footerTransform = value; }
        }
        /// <summary>
        /// Share reads only the selection among these three that matches EventTypeVal and hands it
        /// to GetShareMessage as it is.
        /// </summary>
        public UniversityClass ActiveUniversityClass
        {
            get
            {
                return DiaryManager.activeUniversityClass;
            }
            set
            {
                DiaryManager.activeUniversityClass = value;
            }
        }
        public CharacterClass ActiveCharacterClass
        {
            get
            {
                return DiaryManager.activeCharacterClass;
            }
            set
            {
                DiaryManager.activeCharacterClass = value;
            }
        }
        public ItemClass ActiveItemClass
        {
            get
            {
                return DiaryManager.activeItemClass;
            }
            set
            {
                DiaryManager.activeItemClass = value;
            }
        }

        //キャンバスオブジェクト
        public Canvas DiaryCanvas;

        //部分オブジェクト
        public GameObject[] ThumbnailGameObjects;
        public GameObject[] FooterGameObjects;

        /// <summary>
        /// Plays the button sound, tears down the diary canvas, then tells EventManager that the
        /// event has ended.
        /// </summary>
        public void ClickEventClose()
        {
            Solleren.SoundManager.instance.PlayEfect(Solleren.SoundManager.EfectTypeEnum.BUTTON);
            this.RemoveDiaryCanvasUI();
            EventManager.instance.EventEnd();
        }

        public void ClickEventExamTab()
        {
            Solleren.SoundManager.instance.PlayEfect(Solleren.SoundManager.EfectTypeEnum.BUTTON);
            this.EventStart(EventTypeEnum.EXAM);
        }

        public void ClickEventCharacter()
        {
            Solleren.SoundManager.instance.PlayEfect(Solleren.SoundManager.EfectTypeEnum.BUTTON);
            this.EventStart(EventTypeEnum.CHARACTER);
        }

        public void ClickEventSetback()
        {
            Solleren.SoundManager.instance.PlayEfect(Solleren.SoundManager.EfectTypeEnum.BUTTON);
            this.EventStart(EventTypeEnum.SETBACK);
        }

        public void ClickTwitterShareTag()
        {
            Solleren.SoundManager.instance.PlayEfect(Solleren.SoundManager.EfectTypeEnum.BUTTON);
            // The share coroutine is started on GameManager's MonoBehaviour rather than on this
            // component.
            GameManager.instance.StartCoroutine(this.Share(UtilityManager.ShareTypeEnum.TWITTER));
        }

        public void ClickFacebookShareTag()
        {
            Solleren.SoundManager.instance.PlayEfect(Solleren.SoundManager.EfectTypeEnum.BUTTON);
            GameManager.instance.StartCoroutine(this.Share(UtilityManager.ShareTypeEnum.FACEBOOK));
        }

        /// <summary>
        /// -1 means no tab has been opened yet; with that value Share matches no tab and shows the
        /// alert dialog.
        /// </summary>
        private static int eventTypeVal = -1;
        /// <summary>
        /// Filled by CreateDiaryCanvasUI with the three tab buttons in enum order, then read by
        /// ChangeTabUI.
        /// </summary>
        private static UnityEngine.UI.Button[] tabButtons = new UnityEngine.UI.Button[3];
        private static UnityEngine.Canvas DiaryCanvasInstance = null;

        private static UnityEngine.Transform thumbnailTransform = null;
        private static UnityEngine.Transform activeThumbnailTransform = null;
        private static UnityEngine.Transform footerTransform = null;

        private static UniversityClass activeUniversityClass = null;
        private static CharacterClass activeCharacterClass = null;
        private static ItemClass activeItemClass = null;

        public void EventStart(DiaryManager.EventTypeEnum type)
        {
            // EXAM minus one is -1, so the guard admits any value of zero or more; a cast value
            // past SETBACK is still stored, but the switch then builds nothing.
            if ((int)type > (int)DiaryManager.EventTypeEnum.EXAM - 1)
            {
                this.EventTypeVal = (int)type;

                switch (type)
                {
                    // Only EXAM builds the canvas, so CHARACTER and SETBACK rely on the canvas,
                    // transforms and tabButtons left by an earlier EXAM start.
                    case DiaryManager.EventTypeEnum.EXAM:
                        this.CreateDiaryCanvasUI();
                        this.CreateContentUI();
                        break;
                    case DiaryManager.EventTypeEnum.CHARACTER:
                        this.CreateContentUI();
                        break;
                    case DiaryManager.EventTypeEnum.SETBACK:
                        this.CreateContentUI();
                        break;
                }
            }
        }

        private void RemoveDiaryCanvasUI()
        {
            if (DiaryCanvasInstance != null)
            {
                Destroy(DiaryCanvasInstance.gameObject);
            }
        }

        /// <summary>
        /// Runs only while DiaryCanvasInstance is null. Child indexes follow the prefab: under
        /// child 1, child 0 holds the three tabs and child 1/child 0 is the thumbnail container;
        /// child 2 is the footer.
        /// </summary>
        private void CreateDiaryCanvasUI()
        {
            if (DiaryCanvasInstance == null)
            {
                DiaryCanvasInstance = Instantiate(this.DiaryCanvas, new Vector3(0, 0, 0), Quaternion.identity) as Canvas;

                this.ThumbnailTransform = DiaryCanvasInstance.transform.GetChild(1).GetChild(1).GetChild(0);
                this.FooterTransform = DiaryCanvasInstance.transform.GetChild(2);

                tabButtons[0] = DiaryCanvasInstance.transform.GetChild(1).GetChild(0).GetChild(0).GetComponent<Button>();
                tabButtons[1] = DiaryCanvasInstance.transform.GetChild(1).GetChild(0).GetChild(1).GetComponent<Button>();
                tabButtons[2] = DiaryCanvasInstance.transform.GetChild(1).GetChild(0).GetChild(2).GetComponent<Button>();                
            }
        }

        /// <summary>
        /// The tabs are updated first, then the thumbnail and footer areas each show the prefab at
        /// index EventTypeVal. The footer call runs last, so ActiveThumbnailTransform ends up
        /// holding the footer's content.
        /// </summary>
        private void CreateContentUI()
        {
            this.ChangeTabUI();

            this.ChangeContentUI(this.ThumbnailTransform, this.ThumbnailGameObjects[this.EventTypeVal]);
            this.ChangeContentUI(this.FooterTransform, this.FooterGameObjects[this.EventTypeVal]);
        }

        private void ChangeTabUI()
        {
            for (int i = 0; i < tabButtons.Length; i++)
            {
                // The current tab is both disabled and hidden; with CHARACTER (1), button 1
                // disappears while buttons 0 and 2 stay visible and clickable.
                if (i == this.EventTypeVal)
                {
                    //アクティブタブを消す
                    tabButtons[i].interactable = false;
                    tabButtons[i].gameObject.SetActive(false);
                }
                else
                {
                    tabButtons[i].interactable = true;
                    tabButtons[i].gameObject.SetActive(true);
                }
            }
        }

        /// <summary>
        /// Children are matched to the prefab by name: every other child is hidden and a match is
        /// shown again, so each tab's content is built once per container and kept while hidden.
        /// </summary>
        private void ChangeContentUI(Transform parentTransform, GameObject childGameObject)
        {
            bool isActive = false;

            // サムネイル部分の変更処理
            foreach (Transform childTransform in parentTransform)
            {
                if (childGameObject.name != childTransform.gameObject.name)
                {
                    //配置しているオブジェクトはいったん見えなくする
                    childTransform.gameObject.SetActive(false);
                }
                else
                {
                    // 配置を再利用
                    childTransform.gameObject.SetActive(true);
                    this.ActiveThumbnailTransform = childTransform;
                    isActive = true;
                }
            }

            // 配置していなかったら新規に配置する
            if (!isActive)
            {
                GameObject instantiatedChildGameObject = Instantiate(childGameObject, new Vector3(0, 0, 0), Quaternion.identity) as GameObject;
                // Instantiate gives the copy a clone suffix; restoring the prefab name lets the
                // name check above find this object on the next switch.
                instantiatedChildGameObject.name = childGameObject.name;
                // Passing false keeps the prefab's local layout under the new parent.
                instantiatedChildGameObject.transform.SetParent(parentTransform, false);
                this.ActiveThumbnailTransform = instantiatedChildGameObject.transform;
            }
        }

        /// <summary>
        /// Waits for the screenshot coroutine, encodes the resulting sprite's texture as PNG, waits
        /// for one more end of frame, then picks the share text for the current tab.
        /// </summary>
        public System.Collections.IEnumerator Share(UtilityManager.ShareTypeEnum type)
        {
            //下のスクリーンショットとるよー
            yield return GameManager.instance.StartCoroutine(UtilityManager.instance.TakeScreenShot());
            // The bytes come from the sprite that TakeScreenShot leaves behind, so they are read
            // only after that coroutine finishes.
            byte[] imageByte = UtilityManager.instance.ScreenShotSprite.texture.EncodeToPNG();

            //スクリーンショットをとるタイミングが非常に重要！！
            yield return new WaitForEndOfFrame();

            string shareMessage = String.Empty;

            if (this.EventTypeVal == (int)EventTypeEnum.EXAM)
            {
                shareMessage = UtilityManager.instance.GetShareMessage(this.ActiveUniversityClass, true);
            }
            else if (this.EventTypeVal == (int)EventTypeEnum.SETBACK)
            {
                shareMessage = UtilityManager.instance.GetShareMessage(this.ActiveItemClass, true);
            }
            else if (this.EventTypeVal == (int)EventTypeEnum.CHARACTER)
            {
                shareMessage = UtilityManager.instance.GetShareMessage(this.ActiveCharacterClass, true);
            }

            // An empty message, for example while EventTypeVal is still -1, skips posting and
            // shows a dialog instead; the image bytes are not checked.
            if (!String.IsNullOrEmpty(shareMessage))
            {
                if (type == UtilityManager.ShareTypeEnum.TWITTER)
                {
                    SocialPost.twitter(shareMessage, imageByte, null);
                }
                else if (type == UtilityManager.ShareTypeEnum.FACEBOOK)
                {
                    SocialPost.facebook(shareMessage, imageByte, null);
                }
            }
            else
            {
                //できた画像がなかったら、Alert
                DialogManager.Instance.SetLabel("Lavel", "Cancel", "OK");
                DialogManager.Instance.ShowSubmitDialog("ダイアリー", "シェア可能な画像がありません", (bool result) =>
                    {
                        SoundManager.instance.PlayEfect(SoundManager.EfectTypeEnum.BUTTON);
                    }
                );
            }
        }
    }
}
