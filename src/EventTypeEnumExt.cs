namespace Solleren
{
	/// <summary>
	/// プレイヤーのアニメーション種別.
	/// </summary>
	public enum EventTypeEnum { STAND, BOUND, RIGHTWALK, LEFTWALK, STAR }

	/// <summary>
	/// EventTypeEnumの表示名拡張.
	/// </summary>
	internal static class EventTypeEnumExt
	{
		/// <summary>
		/// 各EventTypeEnumに対応するアニメーション名.
		/// </summary>
		private static string[] Names = new string[] { "Stand", "Bound", "RightWalk", "LeftWalk", "Star" };

		/// <summary>
		/// 表示名を取得する.
		/// </summary>
		/// <param name="eventTypeEnum">Event type enum.</param>
		public static string DisplayName(this EventTypeEnum eventTypeEnum)
		{
			return Names[(int)eventTypeEnum];
		}
	}
}
