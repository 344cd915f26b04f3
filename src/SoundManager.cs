/*
 * Plays background music and sound effects as a singleton, through one AudioSource each. Awake
 * restores the saved mute state and applies effect pitch and volume from the Sound JSON. PlayMusic
 * and PlayEfect pick clips by enum value, and music pitch and volume are also read per track from
 * that JSON. IsMute persists itself to PlayerPrefs and mutes both sources.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Solleren{
	/// <summary>
	/// サウンドマネージャー。AuthioSourceをバッティングさせず使い回す
	/// </summary>
	public class SoundManager : MonoBehaviour {

		/// <summary>
		/// シングルトンでSoundManagerを利用する為に必要な変数
		/// </summary>
		public static SoundManager instance;

		/// <summary>
		/// AudioSourceのメンバ変数
		/// </summary>
		public AudioSource musicSource;
		public AudioSource efecteSource;

		/// <summary>
		/// AudioClipのメンバ変数
		/// </summary>
		public AudioClip[] musics;
		public AudioClip[] efectes;

		/// <summary>
		/// サウンド音量になどの情報の入ったjsonノードクラス
		/// </summary>
		private static JsonNode soundJson;

		/// <summary>
		/// ミュート状態を保持するメンバ
		/// </summary>
		private static bool isMute;

		/// <summary>
		/// BGMの初期音量
		/// </summary>
		private static float MUSIC_VOLUME = 0.30f;

		void Awake()
		{
			if( instance != null )
			{
				Destroy( gameObject );
				return;
			}
			
			instance = this;
			
			// Mute is read from PlayerPrefs as a bool string and applied through the IsMute
			// setter, which also touches both sources, so musicSource and efecteSource must
			// already be assigned.
			IsMute = Convert.ToBoolean( PlayerPrefs.GetString( "IsMute" , "false" ) );

			SoundJson = LoadData.LoadJson( "Sound" );
			
			musicSource.volume = MUSIC_VOLUME;

			efecteSource.pitch = float.Parse( SoundJson[ "effect" ][ "pitch" ].Get<string>(), System.Globalization.CultureInfo.InvariantCulture );
			efecteSource.volume = float.Parse( SoundJson[ "effect" ][ "volume" ].Get<string>(), System.Globalization.CultureInfo.InvariantCulture );
		}

		// Use this for initialization
		void Start()
		{
			if( !IsMute )
			{
				PlayMusic ( MusicTypeEnum.MAIN );
			}
			else
			{
				musicSource.mute = true;
			}

		}

		// Update is called once per frame
		void Update()
		{
			
		}
		
		/// <summary>
		/// SEとBGMの音ゲッターセッター
		/// </summary>
		public bool IsMute
		{
			get{ return isMute; }
			set
			{
				// Unmuting calls Play on the current music clip right away. Effects are only
				// unmuted, not replayed.
				isMute = value;

				//設定を保存しておく用
				PlayerPrefs.SetString( "IsMute" , value.ToString() );

				musicSource.mute = value;
				if( !value )
				{
					musicSource.Play();
				}
				
				efecteSource.mute = value;
			}
		}

		/// <summary>
		/// サウンドjsonにアクセスするゲッターセッター
		/// </summary>
		public JsonNode SoundJson
		{
			get{ return soundJson; }
			set
			{
				if( value.GetType() == typeof( JsonNode ) )
				{
					soundJson = value;
				}
			}
		}
		
		/// <summary>
		/// 音楽の種類
		/// </summary>
		public enum MusicTypeEnum
		{
			/// <summary>
			/// Values index both the musics array and the Sound JSON's music list, so all three
			/// orders must agree. EfectTypeEnum likewise indexes efectes.
			/// </summary>
			MAIN = 0,
			FEVER = 1,
			QUIZ = 2
		}
		public enum EfectTypeEnum
		{
			BUTTON = 0,
			RESULT = 1,
			TALK_TAP = 2,
			QUIZ_CORRECT = 3,
			QUIZ_INCORRECT = 4,
			LAUGH = 5,
			CAMERA = 6,
			CHARA_TAP = 7,
			ITEM = 8,
			COIN = 9,
			IMPACT = 10,
			TUTORIAL_TAP = 11,
			CHREE = 12,
		}

		/// <summary>
		/// MusicTypeEnumの値に当てはまった音楽を再生する。
		/// MAINはアプリの通常時、FEVERは大学生なりたてのフィーバータイム、QUIZはトランプクイズ用
		/// </summary>
		/// <param name="type"></param>
		public void PlayMusic(MusicTypeEnum type) {
			AudioClip clip = musics[(int)type];
			// Pitch and volume are reapplied only when the track changes. Asking for the current
			// track just resumes it if it has stopped and sound is on.
			if ( clip != musicSource.clip) {
				musicSource.clip = clip;
				
				musicSource.pitch = float.Parse( SoundJson[ "music" ][ ( int )type ][ "pitch" ].Get<string>(), System.Globalization.CultureInfo.InvariantCulture);
				musicSource.volume = float.Parse( SoundJson[ "music" ][ ( int )type ] [ "volume" ].Get<string>(), System.Globalization.CultureInfo.InvariantCulture );
				
				if( !IsMute )
				{
					musicSource.Play();
				};
			}else if( !musicSource.isPlaying && !IsMute ){
				musicSource.Play();
			}
			
		}

		/// <summary>
		/// EfctTypeEnumの値に当てはまった音楽を再生する
		/// </summary>
		/// <param name="type"></param>
		public void PlayEfect(EfectTypeEnum type) {
			AudioClip clip = efectes[(int)type];
			
			// A single source serves every effect, so starting one cuts off any effect still
			// playing.
			if ( clip != efecteSource.clip) {
				efecteSource.clip = clip;
			}
			
			if( !IsMute )
			{
				efecteSource.Play();
			};
		}
	}

}
