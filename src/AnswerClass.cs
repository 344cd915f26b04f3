/*
 * Holds one answer to a question with its result flag, ratio and deviation; each setter keeps the
 * old value when the input is out of range.
 */
using UnityEngine;

namespace Solleren {
	public class AnswerClass {
		private string answer;
		private bool answerResult;
		private int ratio;
		private double deviation;
		
		public AnswerClass(string answerAnswer)
		{
			Answer = answerAnswer;
			AnswerResult = false;
			Ratio = 0;
			Deviation = 0.0;
		}
		
		public string Answer
		{
			set {
				// A null or empty answer is ignored, so constructing with one leaves Answer null.
				if ( ! string.IsNullOrEmpty(value)) {
					answer = value;
				}
			}
			get {
				return answer;
			}
		}
		
		public bool AnswerResult
		{
			set {
				if (value.GetType() == typeof(bool)) {
					answerResult = value;
				}
			}
			get {
				return answerResult;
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
		
		public double Deviation
		{
			set {
				if ( -1 < value) {
					deviation = value;
				}
			}
			get {
				return deviation;
			}
		}
		
	}
}
