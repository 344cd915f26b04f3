/*
 * Describes one shop item and keeps its setback count and two flags in PlayerPrefs under keys made
 * from Tag plus a suffix, such as Tag + "Have". The constructor reads the saved values and writes
 * them back through the setters, so Tag must be assigned before Setback and the flags. Other
 * fields live only in memory and come from the constructor arguments.
 */
using UnityEngine;

namespace Solleren {
	public class ItemClass {
		private string name;
		private int number;
		private string tag;
		private double ratio;
		private int price;
		private int setback;
		private string reason;
		private string message;
		private bool isHaveTag;
		private bool isSetbackExperienced;
		
		public ItemClass(string itemName, int itemNumber, string itemTag, double itemRatio, int itemPrice, int itemSetback, string itemReason, string itemMessage)
		{
			Name = itemName;
			Number = itemNumber;
			Tag = itemTag;
			Ratio = itemRatio;
			Price = itemPrice;
			// itemSetback is only the default when nothing is saved yet; a saved count wins. The
			// setter then stores it again, so the first construction also saves the default.
			Setback = PlayerPrefs.GetInt(Tag + "Setback", itemSetback);
            Reason = itemReason;
			Message = itemMessage;
			// Flags are saved as bool.ToString text, True or False, which Convert.ToBoolean reads
			// back without regard to case; the default "false" gives false.
			IsHaveTag = System.Convert.ToBoolean(PlayerPrefs.GetString(Tag + "Have", "false"));
			IsSetbackExperienced = System.Convert.ToBoolean(PlayerPrefs.GetString(Tag + "SetbackExperienced", "false"));
		}
	
		public string Name
		{
			set {
				if ( !string.IsNullOrEmpty(value)) {
					name = value;
				}
			}
			get {
				return name;
			}
		}
		
		public int Number
		{
			set {
				if ( -1 < value) {
					number = value;
				}
			}
			get {
				return number;
			}
		}

		public string Tag
		{
			set {
				if ( ! string.IsNullOrEmpty(value)) {
					tag = value;
				}
			}
			get {
				return tag;
			}
		}

		public double Ratio
		{
			set {
				if (-1 < value) {
					ratio = value;
				}
			}
			get {
				return ratio;
			}
		}
		
		public int Price
		{
			set {
				if ( -1 < value) {
					price = value;
				}
			}
			get {
				return price;
			}
		}

		public int Setback
		{
			set {
				if ( -1 < value) {
					setback = value;
					PlayerPrefs.SetInt(Tag + "Setback", value);
				}
			}
			get {
				return setback;
			}
		}

		public string Reason
		{
			set {
				if ( ! string.IsNullOrEmpty(value)) {
					reason = value;
				}
			}
			get {
				return reason;
			}
		}

		public string Message
		{
			set {
				if ( ! string.IsNullOrEmpty(value)) {
					message = value;
				}
			}
			get {
				return message;
			}
		}

		public bool IsHaveTag
		{
			set {
				if (value.GetType() == typeof(bool)) {
					isHaveTag = value;
					PlayerPrefs.SetString(Tag + "Have", value.ToString());
				}
			}
			get {
				return isHaveTag;
			}
		}
		
		public bool IsSetbackExperienced
		{
			set {
				if (value.GetType() == typeof(bool)) {
					isSetbackExperienced = value;
					PlayerPrefs.SetString(Tag + "SetbackExperienced", value.ToString());
				}
			}
			get {
				return isSetbackExperienced;
			}
		}
	}
}
