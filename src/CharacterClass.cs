/*
 * Models one collectible character: profile text and numbers, a device-saved ownership flag, and a
 * nested RoninUIClass with an EyeClass giving the mascot's scale, offsets, eye offsets and angry
 * or smiling face. Every setter drops a rejected value and keeps the old one, so a rejected
 * constructor argument leaves the field at its type default. Ownership lives in PlayerPrefs, keyed
 * by Number; it is read in the constructor and written on each IsHaveNumber set.
 */
using UnityEngine;
using System;

namespace Solleren
{
	//キャラクタークラス
	public class CharacterClass
	{
		private string name;
		private int number;
		private string tag;
		private int level;
		private double deviation; //偏差値
		private double deviationLimit; //偏差値上限
		private string description; //説明
		private string message; //メッセージ
		private RoninUIClass roninUIClass;
		private bool isHaveNumber;

		public CharacterClass (string charaName, int charaNumber, string charaTag, int charaLevel,
			double charaDeviation, double charaDeviationLimit, string charaDescription,
			string charaMessage ,RoninUIClass charaRoninUIClass)
		{   //コンストラクタ
			// Assigned through the setters, so an empty name, tag, description or message, or a
			// negative number or level, leaves the field null or 0 instead of throwing.
			this.Name = charaName;
			this.Number = charaNumber;
			this.Tag = charaTag;
			this.Level = charaLevel;
			this.Deviation = charaDeviation;
			this.DeviationLimit = charaDeviationLimit;
			this.Description = charaDescription;
			this.Message = charaMessage;
			this.RoninUIClass = charaRoninUIClass;
			// Number must already be set, because it builds the key, e.g. "3Number". The value is
			// stored as the text "True" or "False", and a missing key reads as "false".
			// Convert.ToBoolean throws FormatException if the stored text is not a boolean.
			this.IsHaveNumber = Convert.ToBoolean(PlayerPrefs.GetString(this.Number.ToString()+"Number","false"));
		}

		public string Name { //キャラ名設定,取得
			get{ return name; }
			set{
				if (!String.IsNullOrEmpty(value)) {
					name = value;
				}
			}
		}

		public int Number { //キャラナンバー設定,取得
			get{ return number; }
			set{
				if (0 <= value) {
					number = value;
				}
			}
		}

		public string Tag { //キャラタグ設定,取得(ハオ=main,アイ=first,ディル=second...)
			get{ return tag; }
			set{
				if (!String.IsNullOrEmpty(value)) {
					tag = value;
				}
			}
		}

		public int Level { //キャラのレベル設定,取得(最強のキャラの前に登場するキャラがレベル1)
			get{ return level; }
			set{
				if (0 <= value) {
					level = value;
				}
			}
		}

		public double Deviation { //偏差値設定,取得
			get{ return deviation; }
			set{
				// Accepts anything above -1, so a fractional negative such as -0.5 is stored,
				// while -1 and below are dropped.
				if (-1 < value) {
					deviation = value;
				}
			}
		}

		public double DeviationLimit { //偏差値上限設定,取得
			get{ return deviationLimit; }
			set{
				if (-1 < value) {
					deviationLimit = value;
				}
			}
		}

		public string Description { //キャラ説明設定,取得
			get{ return description; }
			set{
				if (!String.IsNullOrEmpty(value)) {
					description = value;
				}
			}
		}

		public string Message { //キャラメッセージ設定,取得
			get{ return message; }
			set{
				if (!String.IsNullOrEmpty(value)) {
					message = value;
				}
			}
		}

		public bool IsHaveNumber { //キャラ所持チェック設定,取得
			get{ return isHaveNumber; }
			set{
				if (value.GetType()==typeof(bool)) {
					// Writes to PlayerPrefs on every set, including the one from the constructor.
					// The key uses the current Number, so changing Number later points at a
					// different saved entry.
					PlayerPrefs.SetString(this.Number.ToString()+"Number",value.ToString());
					isHaveNumber = value;
				}
			}
		}

		public RoninUIClass RoninUIClass { //ロニンクラス登録
			get{ return roninUIClass; }
			set{
				if (value.GetType()==typeof(RoninUIClass)) {
					roninUIClass = value;
				}
			}
		}
	}

	//ロニンUIクラス
	public class RoninUIClass{

		private double scale;
		private double topmargin;
		private double rightmargin;
		private EyeClass eyeClass;
		private bool isAnger;

		public RoninUIClass(double roninScale,double roninTopmargin,double roninRightmargin,
			EyeClass roninEyeClass,bool roninIsAnger){
			this.Scale = roninScale;
			this.Topmargin = roninTopmargin;
			this.Rightmargin = roninRightmargin;
			this.EyeClass = roninEyeClass;
			this.IsAnger = roninIsAnger;
		}

		public double Scale { //ロニン表示倍率
			get{ return scale; }
			set{
				// Same rule as Deviation: 0 and -0.5 are kept, and -1 leaves the old scale.
				if (-1 < value) {
					scale = value;
				}
			}
		}

		public double Topmargin { //ロニン表示位置調整X座標
			get{ return topmargin; }
			set{
				if (-1 < value) {
					topmargin = value;
				}
			}
		}

		public double Rightmargin { //ロニン表示位置調整Y座標
			get{ return rightmargin; }
			set{
				if (-1 < value) {
					rightmargin = value;
				}
			}
		}

		public EyeClass EyeClass { //ロニン目調整クラス
			get{ return eyeClass; }
			set{
				if (value.GetType()==typeof(EyeClass)) {
					eyeClass = value;
				}
			}
		}

		public bool IsAnger { //怒り顔ロニン設定.取得(true=怒り顔 false=にっこり顔)
			get{ return isAnger; }
			set{
				if (value.GetType()==typeof(bool)) {
					isAnger = value;
				}
			}
		}
	}

	//ロニンUIの調整クラス
	public class EyeClass{

		private double x;
		private double y;

		public EyeClass(double eyeclassX,double eyeclassY){
			this.X = eyeclassX;
			this.Y = eyeclassY;
		}

		public double X { //ロニン目のX座標調整
			get{ return x; }
			set{
				// The eye offsets use the same rule, so -1 keeps the previous x and y.
				if (-1 < value) {
					x = value;
				}
			}
		}

		public double Y { //ロニン目のY座標調整
			get{ return y; }
			set{
				if (-1 < value) {
					y = value;
				}
			}
		}
	}
}
