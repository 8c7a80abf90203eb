namespace WebBrowserUtil
{
	/// <summary>
	/// External形式に定義しているクラスにアクセスする為のインタフェース
	/// </summary>
	public interface IExternal
	{

		/// <summary>
		/// 取消ボタンのクリックイベントが呼び出された時に呼び出される
		/// </summary>
		void Cancel();

		/// <summary>
		/// 取得ボタンのクリックイベントが呼び出された時に呼び出される
		/// </summary>
		void HandleEvent();

		/// <summary>
		/// ケース追加ボタンのクリックイベントが呼び出された時に呼び出される
		/// </summary>
		void AddCase();

	}
}
