/*
 * Queues callbacks with their user data and later invokes them in the order they were added.
 * Nothing removes entries, so each ExecuteDelayRender call runs every callback added so far,
 * including ones already run.
 */
using System;
using System.Collections.Generic;

namespace Galtetro.UI.Platform
{
    public class DelayRenderProcesser
    {
        protected class CallbackData
        {
            public Action<object> _callback;
            public object _userData;
        }

        protected List<CallbackData> _callbackList = new List<CallbackData>();

        /// <summary>
        /// 添加渲染回调
        /// </summary>
        /// <param name="callback"></param>
        public virtual void AddRenderCallback(Action<object> callback, object userData)
        {
            _callbackList.Add(new CallbackData { _callback = callback, _userData = userData });
        }

        /// <summary>
        /// 执行延迟渲染
        /// </summary>
        public void ExecuteDelayRender()
        {
            foreach (var callback in _callbackList)
            {
                // A callback that calls AddRenderCallback on this instance during the loop makes
                // foreach throw InvalidOperationException.
                callback._callback(callback._userData);
            }
        }
    }

}
