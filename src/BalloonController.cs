using UnityEngine;

namespace Solleren {
	public class BalloonController : MonoBehaviour {
		private int count;
		// Use this for initialization
		void Start () {
	
		}
	
		// Update is called once per frame
		void Update () {
			count++;

			// Y軸方向に上昇
			transform.Translate(0, 1, 0);
			
			if (count > 30) {
				Object.Destroy(transform.gameObject);
			}
		}
	}
}
