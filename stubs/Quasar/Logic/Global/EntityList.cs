// Stand-in for part of the Quasar engine: the pooled entity list and its creator interface.
using System;
using System.Collections;
using System.Collections.Generic;
using Quasar.GameUtils.Logic;

namespace Quasar.Global
{
    public interface ICreator<T>
    {
        T Create();
    }

    /// <summary>
    /// Live items plus a pool of released ones. FetchAndAdd reuses a pooled item or asks the creator
    /// for a new one. RemoveLater and RemoveAllLater only queue; RemovePending takes each queued item
    /// out once, raises OnItemRemoved and then releases it to the pool through Release().
    /// </summary>
    public class LazyPooledReusableEntityList<T> : IEnumerable<T> where T : class, IReusableEntity
    {
        readonly ICreator<T> creator;
        readonly int poolCapacity;
        readonly List<T> live = new List<T>();
        readonly List<T> pending = new List<T>();
        readonly Stack<T> pool = new Stack<T>();

        public event Action<T> OnItemRemoved;

        public LazyPooledReusableEntityList(ICreator<T> creator, int poolCapacity)
        {
            this.creator = creator;
            this.poolCapacity = poolCapacity;
        }

        /// <summary>Live items less those queued for removal.</summary>
        public int EffectiveCount
        {
            get { return live.Count - pending.Count; }
        }

        public T FetchAndAdd()
        {
            T item = pool.Count > 0 ? pool.Pop() : creator.Create();
            live.Add(item);
            return item;
        }

        /// <summary>Queues a live item; queuing it again before RemovePending changes nothing.</summary>
        public void RemoveLater(T item)
        {
            if (item != null && !pending.Contains(item) && live.Contains(item))
                pending.Add(item);
        }

        public void RemoveAllLater()
        {
            foreach (T item in live)
                RemoveLater(item);
        }

        public void RemovePending()
        {
            while (pending.Count > 0)
            {
                T item = pending[0];
                pending.RemoveAt(0);
                live.Remove(item);

                if (OnItemRemoved != null)
                    OnItemRemoved(item);

                item.Release();
                if (pool.Count < poolCapacity && !pool.Contains(item))
                    pool.Push(item);
            }
        }

        /// <summary>
        /// The live items, by index, so queuing removals (or adding) during the loop is safe.
        /// </summary>
        public IEnumerator<T> GetEnumerator()
        {
            for (int i = 0; i < live.Count; i++)
                yield return live[i];
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
