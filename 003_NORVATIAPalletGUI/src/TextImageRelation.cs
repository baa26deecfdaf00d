/*
 * Five ways to place a button's icon relative to its text.
 */
namespace NORVATIA.PalletGUI
{
	/// <summary>
	/// ボタンのテキストとイメージの相対場所。
	/// </summary>
	public enum TextImageRelation
	{
		Overlay,
		ImageAboveText,
		TextAboveImage,
		ImageBeforeText,
		TextBeforeImage,
	}
}
