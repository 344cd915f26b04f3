/*
 * Pairs one question text with its list of AnswerClass answers; the setters skip null or empty
 * text and null lists.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Solleren {
	public class ExaminationClass {
		private string question;
		private List<AnswerClass> answerClassList;
		
		public ExaminationClass(string examinationQuestion)
		{
			Question = examinationQuestion;
			AnswerClassList = new List<AnswerClass>();
		}
		
		public string Question
		{
			set {
				if ( ! string.IsNullOrEmpty(value)) {
					question = value;
				}
			}
			get {
				return question;
			}
		}
		
		public List<AnswerClass> AnswerClassList
		{
			set {
				// The is test is false for null, so the list made in the constructor can't be
				// replaced by null.
				if (value is List<AnswerClass>) {
					answerClassList = value;
				}
			}
			get {
				return answerClassList;
			}
		}
		
	}
}
