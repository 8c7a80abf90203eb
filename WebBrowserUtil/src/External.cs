/*
 * Exposes the three IExternal methods to COM callers only through that interface, since the class
 * interface is turned off. Each method turns a call into its matching parameterless event, whose
 * Action type is the nested delegate, not System.Action.
 */
using System;
using System.Runtime.InteropServices;

namespace WebBrowserUtil
{
    /// <summary>
    /// IExternalインタフェースの実装クラス
    /// </summary>
	[ClassInterface(ClassInterfaceType.None)]
    [ComDefaultInterface(typeof(IExternal))]
	[Guid("85D534AD-B7B8-4e5a-AB4F-FCD6757C7FB0")]
	public class External : IExternal
	{
		/// <summary>
		/// 取消ボタンのクリックイベント発生時に呼び出されるデリゲートイベント
		/// </summary>
        public event Action Cancel_Called;

		/// <summary>
		/// イベント取得ボタンのクリックイベント発生時に呼び出されるデリゲートイベント
		/// </summary>
        public event Action HandleEvent_Called;

		/// <summary>
		/// ケース追加ボタンのクリックイベント発生時に呼び出されるデリゲートイベント
		/// </summary>
        public event Action AddCase_Called;

		/// <summary>
		/// 取消ボタンのクリックイベント発生時に呼び出されるメソッド
		/// </summary>
		public void Cancel()
		{
            // An event with no subscribers is null, and invoking it would throw
            // NullReferenceException, so the call then does nothing.
            if (this.Cancel_Called != null)
            {
                // Handlers run synchronously on the caller's thread, and any exception they throw
                // reaches the caller.
                this.Cancel_Called();
            }
		}

		/// <summary>
		/// イベント取得ボタンのクリックイベント発生時に呼び出されるメソッド
		/// </summary>
		public void HandleEvent()
		{
            // Same null guard as Cancel.
            if (this.HandleEvent_Called != null)
            {
                this.HandleEvent_Called();
            }
		}


		/// <summary>
		/// ケース追加ボタンのクリックイベント発生時に呼び出されるメソッド
		/// </summary>
		public void AddCase()
		{
            // Same null guard as Cancel.
            if (this.AddCase_Called != null)
            {
                this.AddCase_Called();
            }
		}

        /// <summary>
        /// デリゲートイベントの定義
        /// </summary>
        public delegate void Action();

	}
}
