/*
 * Holds one line of a talk: the speaker name, the message and a flag for showing an image; the
 * setters ignore empty names and messages, so these stay null if passed empty.
 */
using UnityEngine;

namespace Solleren {
	public class TalkClass {
		private string name;
		private string message;
		private bool isShowImage;

		public TalkClass(string talkName, bool talkIsShowImage, string talkMessage)
		{
			Name = talkName;
			IsShowImage = talkIsShowImage;
			Message = talkMessage;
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

		public bool IsShowImage
		{
			set {
				isShowImage = value;
			}
			get {
				return isShowImage;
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
	}
}
