/*
 * Drives a gauge bar whose X scale eases toward deviation divided by deviationLimit, both measured
 * from the previous threshold; the three fields are static, so every bar instance shares them.
 */
using UnityEngine;

namespace Solleren {
	public class BarController : MonoBehaviour {
		private static double deviation;
		private static double deviationLimit = 1;
		private static double deviationPreviousLimit = 1;
		
		// Use this for initialization
		void Start () {
			
		}
		
		// Update is called once per frame
		void Update () {
			iTween.ScaleUpdate(gameObject, iTween.Hash("x", deviation / deviationLimit, "time", 2f, "easetype", "easeInQuad"));
		}

		public double Deviation {
			set {
				if ( -1 < value) {
					// 渡される現在値の差分値（現在値－一つ前の閾値）
					double nextDeviationLimit = value - DeviationPreviousLimit;
					// ゲージ満タン
					if (deviationLimit <= nextDeviationLimit) {
						deviation = DeviationLimit;
						EventManager.instance.EventStart(EventManager.EventTypeEnum.LEVEL_UP);
					} else {
						deviation = nextDeviationLimit;
					} 
				}
			}
			get {
				return deviation;
			}
		}
		public double DeviationLimit {
			set {
				// Set DeviationPreviousLimit first: with it at 50, setting 60 stores 10, and a
				// Deviation of 55 then gives 5, a half-full bar, while 62 fills the bar and starts
				// LEVEL_UP.
				if ( -1 < value) {
					// 現在の閾値と前閾値の差分を求めて格納（差分が閾値となる)
					deviationLimit = value - DeviationPreviousLimit;
				}
			}
			get {
				return deviationLimit;
			}
		}

		public double DeviationPreviousLimit {
			set {
				if ( -1 < value) {
					deviationPreviousLimit = value;
				}
			}
			get {
				return deviationPreviousLimit;
			}
		}
	}
}
