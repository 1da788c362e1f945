/*
 * Keeps one lock-guarded stack of spare instances per type T, reached through the static Instance:
 * Get pops a spare or makes a new one, Free pushes an item back unless it is already stacked, and
 * Clear drops the spares.
 */
using System;
using System.Collections.Generic;


namespace Ire
{
	/// <summary>
	/// ObjectPool manages the pooling of objects.
	/// </summary>
    public class ObjectPool<T> where T : new()
    {
        private const int limitStackCount = 100;

        public static ObjectPool<T> Instance = new ObjectPool<T>();

        private Stack<T> _items = new Stack<T>();
		
		private object _sync = new object();
		
		public ObjectPool()
		{
		}

        public T Get()
        {
			lock(_sync) 
			{
	            if (_items.Count == 0)
	            {
	                // For reference types this allocates with Activator; for value types it
	                // returns default(T).
	                return default(T) == null ? System.Activator.CreateInstance<T>() : default(T);
	            }
	            else
	            {
					return _items.Pop();
				}
			}
        }

        public void Free(T item)
        {
			lock(_sync) 
			{	
				if(_items.Contains(item) == false)
				{
					_items.Push(item);
				}
			}
        }

        public void Clear()
        {
			lock(_sync) 
			{
            	_items.Clear();
			}
        }
    }
}
