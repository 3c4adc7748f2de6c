/*
 * Exposes a lazily created shared instance carrying a concurrent queue of string-array
 * dictionaries.
 */
using System.Collections.Concurrent;
using System.Collections.Generic;

namespace Model
{
    public class ReceiveMsg
    {
        private static ReceiveMsg _receiveMsg;
        public ReceiveMsg()
        {
        }
        /// <summary>
        /// The queue is never created here; it stays null until a caller assigns it.
        /// </summary>
        public ConcurrentQueue<Dictionary<string, string[]>> receiveConQueueMsg { get; set; }

        public static ReceiveMsg receiveMsg
        {
            get
            {
                if (_receiveMsg == null)
                {
                    _receiveMsg = new ReceiveMsg();
                }
                    return _receiveMsg;
            }
        }
    }
}
