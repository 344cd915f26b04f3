/*
 * Groups the talk lines and examination questions of one mini game under a university tag; both
 * lists start empty, and the setters refuse null lists and empty tags.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Solleren {
	public class MiniGameClass {
		private string tag;
		private List<TalkClass> talksClassList;
		private List<ExaminationClass> examinationClassList;

		public MiniGameClass(string universityTag)
		{
			Tag = universityTag;
			TalksClassList = new List<TalkClass>();
			ExaminationClassList = new List<ExaminationClass>();
		}

		public string Tag
		{
			set {
				// An empty or null tag is ignored, which leaves Tag null if the constructor gets
				// one.
				if ( ! string.IsNullOrEmpty(value)) {
					tag = value;
				}
			}
			get {
				return tag;
			}
		}
		
		public List<TalkClass> TalksClassList
		{
			set {
				if (value is List<TalkClass>) {
					talksClassList = value;
				}
			}
			get {
				return talksClassList;
			}
		}
		
		public List<ExaminationClass> ExaminationClassList
		{
			set {
				if (value is List<ExaminationClass>) {
					examinationClassList = value;
				}
			}
			get {
				return examinationClassList;
			}
		}

	}
}
