using System;

namespace RentaBex.Common.Plugin.Utils
{
	/// <summary>
	/// Tuple.
	/// </summary>
    public class Tuple<T1, T2> {
        /// <summary>
        /// The item1.
        /// </summary>
        public T1 Item1;
        /// <summary>
        /// The item2.
        /// </summary>
        public T2 Item2;

        /// <summary>
        /// Initializes a new instance of the <see cref="RentaBex.Common.Plugin.Utils.Tuple`2"/> class.
        /// </summary>
        /// <param name="item1">Item1.</param>
        /// <param name="item2">Item2.</param>
        public Tuple(T1 item1, T2 item2) {
            // This namespace's own mutable pair. Inside this namespace the name Tuple binds here
            // rather than to System.Tuple.
            this.Item1 = item1;
            this.Item2 = item2;
        }
    }
}
