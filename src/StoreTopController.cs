/*
 * Store entry screen: shows the player's coin count and, after a click sound, sends each button
 * either to StoreManager.EventEnd or to EventStart with the university, item or item-count page.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Solleren
{
    public class StoreTopController : MonoBehaviour
    {
        // Use this for initialization
        void Start()
        {
        }

        // Update is called once per frame
        void Update()
        {

        }

        public Text CoinText;

        private void Awake()
        {
            // The coin text is set once in Awake and is not updated while the screen stays open.
            this.CoinText.text = PlayerManager.instance.PlayerStatus.Coin + "コイン";
        }

        public void ClickEventBack()
        {
            Solleren.SoundManager.instance.PlayEfect(Solleren.SoundManager.EfectTypeEnum.BUTTON);
            StoreManager.instance.EventEnd();
        }

        public void ClickEventUniversity()
        {
            Solleren.SoundManager.instance.PlayEfect(Solleren.SoundManager.EfectTypeEnum.BUTTON);
            StoreManager.instance.EventStart(StoreManager.EventTypeEnum.UNIVERSITY);
        }

        public void ClickEventItem()
        {
            Solleren.SoundManager.instance.PlayEfect(Solleren.SoundManager.EfectTypeEnum.BUTTON);
            StoreManager.instance.EventStart(StoreManager.EventTypeEnum.ITEM);
        }

        public void ClickEventItemCount()
        {
            Solleren.SoundManager.instance.PlayEfect(Solleren.SoundManager.EfectTypeEnum.BUTTON);
            StoreManager.instance.EventStart(StoreManager.EventTypeEnum.ITEM_COUNT);
        }
    }
}
