/*
 * Keeps inactive instances of one prefab under a parent and reuses them. Rent pops a free instance
 * or creates a new one, then activates it. Return deactivates an instance and stacks it again.
 * PreloadAsync fills the stack in batches spread across main-thread dispatches.
 */
using System.Collections.Generic;
using UniRx;
using UnityEngine;

namespace RocketFootball.ObjectPool
{
    public class GameObjectPool<T> where T : Component
    {
        private readonly T _prefab;
        private readonly Transform _parent;
        private readonly Stack<T> _free = new Stack<T>();

        public GameObjectPool(T prefab, Transform parent)
        {
            _prefab = prefab;
            _parent = parent;
        }

        /// <summary>
        /// Creates up to perFrame instances now and posts the rest to a later dispatch. For
        /// example, count 10 with perFrame 4 creates 4, then 4, then 2 across three calls.
        /// </summary>
        public void PreloadAsync(int count, int perFrame)
        {
            for (var i = 0; i < perFrame && count > 0; i++, count--)
            {
                Return(Object.Instantiate(_prefab, _parent));
            }
            if (count > 0)
            {
                MainThreadDispatcher.Post(() => PreloadAsync(count, perFrame));
            }
        }

        public T Rent()
        {
            // A reused instance keeps whatever state it had when returned. Only its active flag is
            // reset here.
            var item = _free.Count > 0 ? _free.Pop() : Object.Instantiate(_prefab, _parent);
            item.gameObject.SetActive(true);
            return item;
        }

        public void Return(T item)
        {
            item.gameObject.SetActive(false);
            _free.Push(item);
        }
    }
}
