/*
 * Describes one university entry and keeps its ratio choice and three flags in PlayerPrefs under
 * keys built from Tag plus a suffix. The constructor assigns Tag before any persisted value, since
 * those setters read it for their keys. Setting RatioNumber also looks up the matching ratio in
 * the Universities JSON through LoadData, so Ratio follows the saved choice.
 */
using UnityEngine;

namespace Solleren {
	public class UniversityClass {
		private string name;
		private int number;
		private string tag;
		private double upDeviation;
		private int ratioNumber;
		private int ratio;
		private int price;
		private string successMessage;
		private string failureMessage;
		private bool isHaveTag;
		private bool isSuccessExperienced;
		private bool isFailureExperienced;
		
		public UniversityClass(string universityName, int universityNumber, string universityTag, double universityUpDeviation, int universityPrice, string universitySuccessMessage, string universityFailureMessage)
		{
			Name = universityName;
			Number = universityNumber;
			Tag = universityTag;
			UpDeviation = universityUpDeviation;
			// A saved index is read back and passed through the setter, which saves it again and
			// loads its ratio; a fresh entry starts at index 0.
			RatioNumber = PlayerPrefs.GetInt(Tag + "RatioNumber", 0);
			Price = universityPrice;
			SuccessMessage = universitySuccessMessage;
			FailureMessage = universityFailureMessage;
			IsHaveTag = System.Convert.ToBoolean(PlayerPrefs.GetString(Tag + "Have", "false"));
			IsSuccessExperienced = System.Convert.ToBoolean(PlayerPrefs.GetString(Tag + "SuccessExperienced", "false"));
			IsFailureExperienced = System.Convert.ToBoolean(PlayerPrefs.GetString(Tag + "FailureExperienced", "false"));
		}
		
		public string Name
		{
			set {
				if ( ! string.IsNullOrEmpty(value)) {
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
		
		public double UpDeviation
		{
			set {
				if ( -1 < value) {
					upDeviation = value;
				}
			}
			get {
				return upDeviation;
			}
		}

		public int RatioNumber
		{
			set {
				// Only indexes 0 to 3 are accepted; 4 or -1 leaves both the index and Ratio
				// unchanged.
				if ( -1 < value && value < 4) {
	                PlayerPrefs.SetInt(Tag + "RatioNumber", value);
					ratioNumber = value;
                    var json = LoadData.LoadJson("Universities");
                    // Reads ratios[RatioNumber].ratio from the JSON as a long and narrows it to
                    // int; for index 2 that is the ratio field of the third entry.
                    Ratio = (int)json["ratios"][RatioNumber]["ratio"].Get<long>();
				}
			}
			get {
				return ratioNumber;
			}
		}

		public int Ratio
		{
			set {
				if ( -1 < value) {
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

		public string SuccessMessage
		{
			set {
		    	// Unlike Name, these two setters accept null or empty text.
		    	successMessage = value;
			}
			get {
				return successMessage;
			}
		}

		public string FailureMessage
		{
			set {
		    	failureMessage = value;
			}
			get {
				return failureMessage;
			}
		}

		public bool IsHaveTag
		{
			set {
				if (value.GetType() == typeof(bool)) {
					// Saved as True or False text, which matches what Convert.ToBoolean reads in
					// the constructor.
					PlayerPrefs.SetString(Tag + "Have", value.ToString());
					isHaveTag = value;
				}
			}
			get {
				return isHaveTag;
			}
		}

		public bool IsSuccessExperienced
		{
			set {
				if (value.GetType() == typeof(bool)) {
					PlayerPrefs.SetString(Tag + "SuccessExperienced", value.ToString());
					isSuccessExperienced = value;
				}
			}
			get {
				return isSuccessExperienced;
			}
		}
		
		public bool IsFailureExperienced
		{
			set {
				if (value.GetType() == typeof(bool)) {
					PlayerPrefs.SetString(Tag + "FailureExperienced", value.ToString());
					isFailureExperienced = value;
				}
			}
			get {
				return isFailureExperienced;
			}
		}
	}
}
