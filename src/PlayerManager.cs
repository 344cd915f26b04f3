/*
 * Holds the player's state as a singleton. Awake loads the Characters JSON into a level-keyed
 * dictionary and creates a fresh PlayerStatusClass. InitPlayer replaces the on-screen player with
 * the prefab for the current level, and Update hides or shows that object's renderer to suit
 * EventManager's current event. Tap counting lives here too, spawning an item through ItemManager
 * every Config.PLAYER_TAP_INSTANTIATE_ITEM_COUNT taps. Backing fields are static, so their values
 * outlive a duplicate manager being destroyed.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Solleren{
	/// <summary>
	/// プレイヤーに関する処理をするクラス
	/// </summary>
	public class PlayerManager : MonoBehaviour {
		
		/// <summary>
		/// シングルトンパターンでプレイヤーマネージャーにアクセスするためのstaticメンバ
		/// </summary>
		public static PlayerManager instance = null;
		
		/// <summary>
		/// キャラクター作成までやらせる場合は、Playオブジェクトを
		/// プレイヤーオブジェクトの種類分リストにする。
		/// </summary>
		public GameObject[] Player;

		/// <summary>
		/// ゲーム中のプレイヤー情報が入ったプレイヤーステイタスクラス
		/// </summary>
		private static PlayerStatusClass playerStatus;
		
		/// <summary>
		/// instanceとして生成されているプレイヤーオブジェクトをいじったり
		/// </summary>
		private static PlayerController playerController;
		
		/// <summary>
		/// instan生成したオブジェクトを格納するメンバ
		/// </summary>
		private static GameObject playerInstance;
		
		/// <summary>
		/// キャラクター情報をマージする用のメンバ
		/// </summary>
		private static Dictionary<int , CharacterClass> characterDictionary;

		/// <summary>
		/// プレイヤーをタップした回数を格納しておくメンバ
		/// </summary>
		private static int playerTapCount;
		
		void Awake()
		{

			// A second manager destroys itself before touching any state, so the dictionary and
			// status are built once.
			if( instance != null )
			{
				Destroy( gameObject );
				return;
			}
			instance = this;

			PlayerPrefs.SetString( "1Number", "true" );
			InitCharacterDictionary();
			
			PlayerStatus = new PlayerStatusClass();
		}
		
		// Use this for initialization
		void Start()
		{
			
		}
		
		// Update is called once per frame
		void Update()
		{
			if( PlayerInstance != null )
			{

				// During an event, the player is hidden for DIARY, PREPARE_STORE, MINI_GAME and
				// SETTING, and shown again for LEVEL_UP_FADE_IN and TUTORIAL. Other event types
				// keep whatever state it had. Outside events it is always made visible.
				if( EventManager.instance.IsEvent )
				{
					if( PlayerInstance.GetComponent<Renderer>().enabled )
					{
						if( EventManager.instance.EventTypeVal == ( int )EventManager.EventTypeEnum.DIARY ||  EventManager.instance.EventTypeVal == ( int )EventManager.EventTypeEnum.PREPARE_STORE ||  EventManager.instance.EventTypeVal == ( int )EventManager.EventTypeEnum.MINI_GAME ||  EventManager.instance.EventTypeVal == ( int )EventManager.EventTypeEnum.SETTING )
						{
							PlayerInstance.GetComponent<Renderer>().enabled = false;
						}
					}else{
						if( EventManager.instance.EventTypeVal == ( int )EventManager.EventTypeEnum.LEVEL_UP_FADE_IN ||  EventManager.instance.EventTypeVal == ( int )EventManager.EventTypeEnum.TUTORIAL )
						{
							PlayerInstance.GetComponent<Renderer>().enabled = true;
						}
					}
				}else{
					if( !PlayerInstance.GetComponent<Renderer>().enabled )
					{
						PlayerInstance.GetComponent<Renderer>().enabled = true;
					}
				}
			}
		}
		
		/// <summary>
		/// キャラクター情報をマージしているメンバを生成する処理
		/// </summary>
		private void InitCharacterDictionary()
		{
			CharacterDictionary = new Dictionary<int , CharacterClass>();
			
			var json = LoadData.LoadJson( "Characters" );
			
			// Each character is keyed by level, and Dictionary.Add throws on a repeated level.
			// nextDeviation is the next entry's deviation, or Config.DEVIATION_LIMIT for the last
			// entry. Numbers are stored as strings and parsed with the invariant culture.
			for( int i = 0 ; i < json.Count ; i++ )
			{
				string name = json[ i ][ "name" ].Get<string>();
				int number = ( int ) json[ i ]["number"].Get<long>();
				string tag = json[i]["tag"].Get<string>();
				int level = ( int ) json[ i ][ "level" ].Get<long>();
				double deviation = double.Parse( json[ i ][ "deviation" ].Get<string>(), System.Globalization.CultureInfo.InvariantCulture );
				double nextDeviation =  ( json.Count <= i + 1 ) ? Config.DEVIATION_LIMIT : double.Parse( json[ i + 1 ][ "deviation" ].Get<string>(), System.Globalization.CultureInfo.InvariantCulture);
				string description = json[ i ]["description"].Get<string>();
				string message = json[ i ]["message"].Get<string>();
				
				// The eye y value is flipped, so 0.3 in the JSON becomes 0.7.
				EyeClass eyeClass = new EyeClass( double.Parse( json[i]["ronin"]["eye"]["x"].Get<string>(), System.Globalization.CultureInfo.InvariantCulture ) ,  1.0  - double.Parse( json[i]["ronin"]["eye"]["y"].Get<string>(), System.Globalization.CultureInfo.InvariantCulture ) );
				
				RoninUIClass roninUIClass = new RoninUIClass( double.Parse( json[i]["ronin"]["scale"].Get<string>(), System.Globalization.CultureInfo.InvariantCulture ) , double.Parse( json[i]["ronin"]["topmargin"].Get<string>(), System.Globalization.CultureInfo.InvariantCulture ) , double.Parse( json[i]["ronin"]["rightmargin"].Get<string>(), System.Globalization.CultureInfo.InvariantCulture ) ,eyeClass, bool.Parse( json[i]["ronin"]["isAnger"].Get<string>() ) );
				
				CharacterClass characterClass = new CharacterClass( name , number , tag , level , deviation , nextDeviation , description , message , roninUIClass );
				
				CharacterDictionary.Add( level , characterClass );
			}
		}
		
		/// <summary>
		/// プレイヤーステイタスクラスにアクセスするためのゲッターセッター
		/// </summary>
		public PlayerStatusClass PlayerStatus
		{
			get{ return playerStatus; }
			set
			{
				// Stores the value only when its runtime type is exactly PlayerStatusClass; an
				// instance of a derived type is ignored. PlayerController's setter below works the
				// same way.
				if( value.GetType() == typeof( PlayerStatusClass ) )
				{
					playerStatus = value;
				}
			}
		}
		
		/// <summary>
		/// コントローラーにアクセスするためのゲッターセッター
		/// </summary>
		public PlayerController PlayerController
		{
			get{ return playerController; }
			set
			{
				if( value.GetType() == typeof( PlayerController ) )
				{
					playerController = value;
				}
			}
		}
		
		/// <summary>
		/// キャラクター情報をマージしているDictionaryにアクセスするためのゲッターセッター
		/// </summary>
		public Dictionary<int , CharacterClass> CharacterDictionary
		{
			get{ return characterDictionary; }
			set{ characterDictionary = value; }
		}
		
		/// <summary>
		/// instan生成したGameObjectを格納するためのメンバにアクセスするためのゲッターセッター
		/// </summary>
		public GameObject PlayerInstance
		{
			get{ return playerInstance; }
			set{ playerInstance = value; }
		}

		/// <summary>
		/// プレイヤーの叩いた回数を格納するメンバのゲッターセッター
		/// </summary>
		public int PlayerTapCount
		{
			get { return playerTapCount; }
			set
			{
				if( value.GetType() == typeof( int ) )
				{
					playerTapCount = value;

					// The remaining-taps text is computed before any reset. With a threshold of
					// 10, the first tap shows "9", and the tenth shows "0" while the item spawns
					// and the count returns to 0. The balloon coroutine runs on GameManager.
					string playerTapCountString = ( Config.PLAYER_TAP_INSTANTIATE_ITEM_COUNT - playerTapCount ).ToString();

					if( Config.PLAYER_TAP_INSTANTIATE_ITEM_COUNT <= playerTapCount )
					{
						ItemManager.instance.InstantiateItem();
						playerTapCount = 0;
					}
					GameManager.instance.StartCoroutine( ItemManager.instance.InstantiateTargetBalloon( playerTapCountString , ItemManager.TargetTypeEnum.COUNT_NUMBER ) );
				}
			}
		}

		/// <summary>
		/// Prefubインスタンスを置き換える処理
		/// </summary>
		public void InitPlayer ()
		{
			// The old object is reactivated before GameObject.Find because Find only returns
			// active objects. It is found by the name "Player", which each new instance is given
			// below.
			if( PlayerInstance != null )
			{
				PlayerInstance.SetActive( true );
				
				PlayerInstance = GameObject.Find( "Player" );
				GameObject.Destroy( PlayerInstance );
			}
			try{
				// The prefab is picked by PlayerStatus.Level. For a level-up fade-in it starts at
				// the world x of viewport point (PLAYER_FADE_OUT_X, DISPLAY_LIMIT_MAX_Y);
				// otherwise it starts at the origin. Any exception, such as a level beyond the
				// Player array, is logged and leaves PlayerInstance null.
				if( EventManager.instance.EventTypeVal == ( int )EventManager.EventTypeEnum.LEVEL_UP_FADE_IN )
				{
					Vector2 fadeOutPos = Camera.main.ViewportToWorldPoint(new Vector2( Config.PLAYER_FADE_OUT_X , Config.DISPLAY_LIMIT_MAX_Y ) );
					PlayerInstance = Instantiate( Player[ PlayerStatus.Level ] , new Vector3( fadeOutPos.x, 0 , 0 ) , Quaternion.identity) as GameObject;
				}else
				{
					PlayerInstance = Instantiate( Player[ PlayerStatus.Level ] , new Vector3( 0, 0 , 0 ) , Quaternion.identity) as GameObject;
				}
			}catch ( Exception ex ){
				Debug.Log( ex.Message );
				PlayerInstance = null;
				return;
			}
			PlayerInstance.name = "Player";
			// The controller is taken from the new instance, which then starts in its stand
			// animation.
			instance.PlayerController = PlayerInstance.transform.GetComponent<PlayerController>();
			instance.PlayerController.StandAnimation();
			
		}
	}
}
