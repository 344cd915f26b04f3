/*
 * Keeps the player's level, counts, coins and deviation values in static fields mirrored to
 * PlayerPrefs, so every instance reads and writes the same state. The constructor reloads all of
 * it from PlayerPrefs; the default deviation comes from PlayerManager's character entry for the
 * loaded level, so that manager and entry must exist first. Deviation values are saved as text and
 * parsed back.
 */
using UnityEngine;

namespace Solleren {
	public class PlayerStatusClass {
		private static int preLevel;
		private static int level;
		private static int deadCount;
		private static int coin;
		private static int deviationBonus;
		private static double currentDeviation;
		private static double previousDeviation;
		private static double maxDeviation;

		public PlayerStatusClass()
		{
			Level = PlayerPrefs.GetInt("PlayerLevel", 0);
			DeadCount = PlayerPrefs.GetInt("PlayerDeadCount", 0);
			Coin = PlayerPrefs.GetInt("PlayerCoin", 0);
			DeviationBonus = PlayerPrefs.GetInt("PlayerDeviationBonus", 0);
            CurrentDeviation = double.Parse(PlayerPrefs.GetString("PlayerDeviation", PlayerManager.instance.CharacterDictionary[Level].Deviation.ToString()));
			// The CurrentDeviation setter above copied the old value into PreviousDeviation; this
			// line makes both equal right after loading.
			PreviousDeviation = CurrentDeviation;
            MaxDeviation = double.Parse(PlayerPrefs.GetString("PlayerMaxDeviation", CurrentDeviation.ToString()));
		}

		public int PreLevel
		{
			set {
				if ( -1 < value) {
					preLevel = value;
				}
			}

			get {
				return preLevel;
			}
		}

		public int Level
		{
			set {
				if ( -1 < value) {
					// 0の場合はLevel Up直前の状態を再構築目的なのでpreLevelを格納する
					if (value == 0) {
						// With level 3 stored, setting 0 first copies 3 into PreLevel and then
						// saves 0.
						PreLevel = level;
					}
					level = value;
					PlayerPrefs.SetInt("PlayerLevel", value);
				}
			}
			get {
				return level;
			}
		}

		public int DeadCount
		{
			set {
				if ( -1 < value) {
					PlayerPrefs.SetInt("PlayerDeadCount", value);
					deadCount = value;
				}
			}
			get {
				return deadCount;
			}
		}

		public int Coin
		{
			set {
				if ( -1 < value) {
					PlayerPrefs.SetInt("PlayerCoin", value);
					coin = value;
				}
			}
			get {
				return coin;
			}
		}

		public int DeviationBonus
		{
			set {
				if ( -1 < value) {
					PlayerPrefs.SetInt("PlayerDeviationBonus", value);
					deviationBonus = value;
				}
			}
			get {
				return deviationBonus;
			}
		}

		public double CurrentDeviation
		{
			set {
				if ( -1 < value) {
					// This runs before the new value is written, so PreviousDeviation holds the
					// value just replaced.
					PreviousDeviation = currentDeviation;
					PlayerPrefs.SetString("PlayerDeviation", value.ToString());
					currentDeviation = value;
				}
			}
			get {
				return currentDeviation;
			}
		}

		public double PreviousDeviation
		{
			set {
				if ( -1 < value) {
					previousDeviation = value;
				}
			}
			get {
				return previousDeviation;
			}
		}

		public double MaxDeviation
		{
			set {
				if ( -1 < value) {
				    // 最高偏差値を保存する
				    if (maxDeviation < value) {
				        // Only a higher value is saved: with 60 stored, 55 is ignored and 70
				        // replaces it.
				        PlayerPrefs.SetString("PlayerMaxDeviation", value.ToString());
                        maxDeviation = value;
				    }
				}
			}
			get {
				return maxDeviation;
			}
		}
	}
}
