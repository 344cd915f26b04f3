/*
 * Loads game data from Resources and caches the results in static fields, so repeated calls for a
 * known name reuse the first result. LoadJson and LoadMultiple first look up the cache by name,
 * load on a miss, then store the result in the matching field. Names outside their switch lists
 * are loaded again on every call and never cached. The single-sprite loaders for a university keep
 * no cache.
 */
using UnityEngine;

namespace Solleren {
	public class LoadData {
		private static Sprite[] UniversityMultiple;
		private static Sprite[] ItemMultiple;
		private static Sprite[] ItemCountMultiple;
		private static Sprite[] TitlesMultiple;
		private static Sprite[] CharactersMultiple;
		private static JsonNode ConinApplyJson;
		private static JsonNode StoreJson;
		private static JsonNode UniversitiesJson;

		// JSONのディレクトリ
		private static string JSON_PATH = "Json/";
		// 背景画像のディレクトリ
		private static string UNIVERSITY_BACKGROUND_DIR = "Img/Floor/University/";
		// キャラ画像のディレクトリ
		private static string UNIVERSITY_CHARACTER_DIR = "Img/Character/University/";
		// サムネイルのディレクトリ
		private static string THUMBNAIL_DIR = "Img/Multiple/";

		public static JsonNode LoadJson (string filename)
		{
			TextAsset jsonResources = null;
			JsonNode jsonNode = null;

			// JSONの読み込みが1度も行われてない場合は読み込む
			switch (filename) {
				case "CoinApply":
					jsonNode = ConinApplyJson; 
					break;
                case "Store":
                    jsonNode = StoreJson;
                    break;
				case "Universities":
					jsonNode = UniversitiesJson;
					break;
				default:
					jsonNode = null;
					break;
			}

			// Jsonの読み込みが行われてなければ読み込む
			if (jsonNode == null) {
				// A missing file makes Resources.Load return null, and reading .text then throws a
				// NullReferenceException.
				jsonResources = Resources.Load(JSON_PATH + filename) as TextAsset;
				jsonNode = JsonNode.Parse(jsonResources.text);
				// 反映
				switch (filename) {
					case "CoinApply":
						ConinApplyJson = jsonNode; 
						break;
	                case "Store":
	                    StoreJson = jsonNode;
	                    break;
					case "Universities":
						UniversitiesJson = jsonNode;
						break;
				}
			}
			// Jsonを返却
			return jsonNode;
		}
		
		public static Sprite LoadUniversityBg(string universityName)
		{
			// Resources.Load returns null when no sprite exists at the path, for example
			// Img/Floor/University/{name}/bg.
			Sprite bg = Resources.Load<Sprite> (UNIVERSITY_BACKGROUND_DIR + universityName + "/bg");
			return bg;
		}

		public static Sprite LoadUniversityCharacter(string universityName)
		{
			Sprite character = Resources.Load<Sprite> (UNIVERSITY_CHARACTER_DIR + universityName + "/character");
			return character;
		}

		public static Sprite LoadUniversityCharacterEye(string universityName)
		{
			Sprite eye = Resources.Load<Sprite> (UNIVERSITY_CHARACTER_DIR + universityName + "/eye");
			return eye;
		}

		public static Sprite[] LoadMultiple(string name)
		{
			Sprite[] multiple = null;
			switch (name) {
				case "universities":
					multiple = UniversityMultiple;
					break;
				case "items":
					multiple = ItemMultiple;
					break;
				case "itemcounts":
					multiple = ItemCountMultiple;
					break;
				case "titles":
					multiple = TitlesMultiple;
					break;
				case "characters":
					multiple = CharactersMultiple;
					break;
			}

			if (multiple == null) {
				// LoadAll returns an empty array, not null, when the folder holds no sprites, so
				// for a known name an empty result is cached too.
				multiple = Resources.LoadAll<Sprite>(THUMBNAIL_DIR + name);
				// 反映
				switch (name) {
					case "universities":
						UniversityMultiple = multiple;
						break;
					case "items":
						ItemMultiple = multiple;
						break;
					case "itemcounts":
						ItemCountMultiple = multiple;
						break;
					case "titles":
						TitlesMultiple = multiple;
						break;
					case "characters":
						CharactersMultiple = multiple;
						break;
				}
			}
		    return multiple;
		}
	}
}
