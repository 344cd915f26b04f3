/*
 * Shows and handles the settings screen as a singleton. EventStart(INIT) prepares the
 * SettingEventCanvas template for the current mute state and secret-banner flag, then instantiates
 * it. The Click handlers are called by its buttons, and EventEnd destroys the copy and returns
 * control to EventManager. Mute is read and set through SoundManager, and the one-time secret
 * banner coin grant is recorded in PlayerPrefs.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Solleren {
	/// <summary>
	/// 設定に関する処理を行うマネージャー
	/// </summary>
	public class SettingManager : MonoBehaviour {

		/// <summary>
		/// シングルトン用のメンバ
		/// </summary>
		public static SettingManager instance;

		/// <summary>
		/// シリアライズオブジェクトのSettingCanvas
		/// </summary>
		[SerializeField]
		public Canvas SettingEventCanvas;

		/// <summary>
		/// SettingCanvasをインスタンス化して格納する
		/// </summary>
		private static Canvas SettingCanvasInstance;

		/// <summary>
		/// シリアライズオブジェクトのサウンドボタンスプライト格納用メンバ
		/// </summary>
		[SerializeField]
		public Sprite[] SoundBottonSprites;

		/// <summary>
		/// order名
		/// </summary>
		public enum EventTypeEnum
		{
			INIT = 0,
			REVIEW = 1,
			CONTACT = 2
		}

		/// <summary>
		/// マネージャーの状態保持のための変数
		/// </summary>
		private static int eventTypeVal = -1;

		void Awake()
		{
			if( instance != null )
			{
				Destroy( gameObject );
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
		/// シリアライズオブジェクトに変数を設定する
		/// </summary>
		public int EventTypeVal
		{
			get { return eventTypeVal; }
			set { eventTypeVal = value; }
		}
		
		/// <summary>
		/// プレイヤーデータclass内にシークレットバナー受け取りのフラグを保存しておく
		/// </summary>
		private bool IsSecretBannerEnded
		{
			get
			{ 
				// Stored as the string form of a bool, which bool.Parse accepts in any letter
				// case. Only true is ever written, so once set it stays until PlayerPrefs is
				// cleared.
				return bool.Parse( PlayerPrefs.GetString( "IsSecretBannerEnded" , "false" ) );
			}
			set
			{
				if( value )
				{
					PlayerPrefs.SetString( "IsSecretBannerEnded" , value.ToString() );
				}
			}
		}

		/// <summary>
		/// サウンドボタンを押した時に呼び出されるメソッド
		/// </summary>
		public void ClickEventSound()
		{
			// Toggles mute and swaps the sound button sprite on the live canvas, held by child 1's
			// first child: sprite 0 when sound is on, 1 when muted. The click effect only plays
			// when unmuted, and PlayMusic starts the main track if it is not already playing.
			if( SoundManager.instance.IsMute ) {

				SoundManager.instance.IsMute = false;
				SettingCanvasInstance.transform.GetChild( 1 ).GetChild( 0 ).GetComponent<Image>().sprite = instance.SoundBottonSprites[ 0 ];

			}else{

				SoundManager.instance.IsMute= true;
				SettingCanvasInstance.transform.GetChild( 1 ).GetChild( 0 ).GetComponent<Image>().sprite = instance.SoundBottonSprites[ 1 ];
			}
			SoundManager.instance.PlayEfect( SoundManager.EfectTypeEnum.BUTTON );
			SoundManager.instance.PlayMusic( SoundManager.MusicTypeEnum.MAIN );
		}
		
		/// <summary>
		/// プレイストアのレビューページを開くボタン
		/// </summary>
		public void ClickEventReview()
		{
			SoundManager.instance.PlayEfect( SoundManager.EfectTypeEnum.BUTTON );
			Application.OpenURL( Config.ANDROID_PLAY_STOR_URL );
		}

		/// <summary>
		/// 公式アカウントのTwitterを開くだけ
		/// </summary>
		public void ClickEventContact()
		{
			SoundManager.instance.PlayEfect( SoundManager.EfectTypeEnum.BUTTON );
			Application.OpenURL( Config.OFFICIAL_TWITTER_ACCOUNT );
		}

		
		public void ClickEventDeleteData()
		{
			// Removes every PlayerPrefs key, including mute, the mini-game play count and refill
			// seconds, and the secret banner flag.
			PlayerPrefs.DeleteAll();
		}
		
		/// <summary>
		/// 閉じて元に戻るボタン
		/// </summary>
		public void ClickEventClose()
		{
			SoundManager.instance.PlayEfect( SoundManager.EfectTypeEnum.BUTTON );
			EventEnd();
		}
		
		/// <summary>
		/// シークレットバナー押した時の処理
		/// </summary>
		/// <param name="buttonTrans"></param>
		public void ClickEventSecretBanner( Transform buttonTrans )
		{
			//ボタンを非表示にして押せないようにする
			buttonTrans.GetComponent<Button>().interactable = false;
			// The button is disabled, hidden and deactivated before the dialog opens, so it cannot
			// be pressed again while the dialog is up.
			buttonTrans.GetComponent<Image>().enabled = false;
			buttonTrans.gameObject.SetActive( false );

			DialogManager.Instance.SetLabel( "OK" , "Cancel" , "OK" );
			// The callback adds the SecretBanner amount from the CoinApply JSON to the player's
			// coins. It then marks the banner as used so later screens hide it, and refreshes
			// floor headers to show the new total. Its body does not look at result.
			DialogManager.Instance.ShowSubmitDialog( "220コインプレゼント" , "アプリ内で使える220コインプレゼント！内緒だぞい(・∀・)" , result => {
				SoundManager.instance.PlayEfect( SoundManager.EfectTypeEnum.COIN );
				PlayerManager.instance.PlayerStatus.Coin += ( int )LoadData.LoadJson( "CoinApply" )[ "SecretBanner" ].Get<long>();

				instance.IsSecretBannerEnded = true;
				
				FloorManager.instance.RefreshFloorHeaderAll();
				
				Debug.Log( "test" );
			});
		}

		/// <summary>
		/// イベント開始用のメソッド
		/// </summary>
		/// <param name="type"></param>
		public void EventStart (EventTypeEnum type) {
			// Only INIT builds the canvas; REVIEW and CONTACT just record the type.
			if( ( int ) type > -1 )
			{
				EventTypeVal = ( int ) type;

				switch( type ) {
						
					case EventTypeEnum.INIT:
						CreateSettingCanvasUI();
						break;
					case EventTypeEnum.REVIEW:
						break;
					case EventTypeEnum.CONTACT:
						break;

				}
			}
		}

		/// <summary>
		/// イベント終了用のメソッド
		/// </summary>
		public void EventEnd()
		{
			// Runs only while a settings event is open, and resets the state to -1 so repeat calls
			// do nothing.
			if( EventTypeVal > -1 ) {

				EventManager.instance.EventEnd();
				EventTypeVal = -1;
				
				if( SettingCanvasInstance != null )
				{
					Destroy( SettingCanvasInstance.gameObject );
				}
			}
		}

		/// <summary>
		/// SettingCanvasUIを生成する関数
		/// </summary>
		private void CreateSettingCanvasUI() {
			if( SettingCanvasInstance != null )
			{
				Destroy( SettingCanvasInstance.gameObject );
			}

			// These changes go onto the SettingEventCanvas template before Instantiate, so the new
			// copy starts with the right sound sprite. Child 3, the secret banner, is shown only
			// if the banner has not been used.
			if ( SoundManager.instance.IsMute ) {
				
				SettingEventCanvas.transform.GetChild( 1 ).GetChild( 0 ).GetComponent<Image>().sprite = SoundBottonSprites[ 1 ];

			}else{

				SettingEventCanvas.transform.GetChild( 1 ).GetChild( 0 ).GetComponent<Image>().sprite = SoundBottonSprites[ 0 ];
			}
			
			if( !instance.IsSecretBannerEnded )
			{
				SettingEventCanvas.transform.GetChild( 3 ).gameObject.SetActive( true );
			}else{
				SettingEventCanvas.transform.GetChild( 3 ).gameObject.SetActive( false );
			}

			SettingCanvasInstance = Instantiate( SettingEventCanvas, new Vector3( 0, 0 , 0 ), Quaternion.identity) as Canvas;
		}
	}
}
