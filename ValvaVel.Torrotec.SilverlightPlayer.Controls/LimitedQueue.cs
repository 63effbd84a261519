/*
 * Queue that holds at most Limit items: Enqueue removes items from the front until there is room,
 * so with a limit of two, adding a third discards the oldest.
 */
using System.Collections.Generic;

namespace ValvaVel.Torrotec.SilverlightPlayer.Controls
{
    public class LimitedQueue<T> :
        Queue<T>
    {
        int limit = -1;

        public LimitedQueue(int limit) : base(limit) 
        {
            Limit = limit;
        }

        public int Limit
        {
            get { return limit; }
            set { limit = value; }
        }

        public void Enqueue(T item)
        {
            while (Count > 0 && Count >= Limit)
            {
                Dequeue();
            }
            base.Enqueue(item);
        }
    }
}
