using System;

namespace SolneDor.Base.Worker
{
    /// <summary>
    /// Ended sends out the worker itself, so one handler can serve many workers and tell them apart
    /// by Identifier.
    /// </summary>
    public interface IWorker
    {
        /// <summary>
        /// Raised with the finishing worker as the argument.
        /// </summary>
        event Action<IWorker> Ended;

        /// <summary>
        /// 标识符
        /// </summary>
        object Identifier { get; }

        /// <summary>
        /// 是否在运行
        /// </summary>
        bool IsRunning { get; }

        /// <summary>
        /// 开始
        /// </summary>
        void Start();

        /// <summary>
        /// 取消
        /// </summary>
        void Cancel();
    }
}
