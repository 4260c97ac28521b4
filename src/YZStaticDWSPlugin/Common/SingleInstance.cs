/*
 * Lazily creates one shared T per closed generic type, each SingleInstance<T> having its own
 * static field, with double-checked locking around the first creation.
 */
namespace YZStaticDWSPlugin
{
    /// <summary>
    /// 单例 公共类
    /// </summary>
    public class SingleInstance<T> where T : class, new()
    {
        static T Instance;
        private static readonly object _lock = new object();

        /// <summary>
        /// 单例 公共方法
        /// </summary>
        public static T GetInstance()
        {
            if (object.Equals(Instance, null))
            {
                lock (_lock)
                {
                    // Checked again inside the lock so a thread that waited while another created
                    // the instance returns that one instead of making a second.
                    if (object.Equals(Instance, null))
                    {
                        Instance = new T();
                    }
                }
            }
            return Instance;
        }
    }
}
