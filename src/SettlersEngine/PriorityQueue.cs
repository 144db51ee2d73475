namespace SettlersEngine
{
    using System.Collections.Generic;

    // A simple priority queue backed by a binary heap.
    
    // The binary heap is a *min heap*. That means the smallest element is at the front of the
    // queue, which makes this a *min priority queue*. To make it a max priority queue, use a 
    // IComparer<T> that reverses the sort order and pass that to the constructor.
    
    // The average enqueue and dequeue times for this queue are O(log n).
    internal class PriorityQueue<T> where T : IIndexedObject
    {
        /// <summary>
        /// The queue writes each item's position in InnerList into its Index, so an item can belong
        /// to only one queue at a time.
        /// </summary>
        protected System.Collections.Generic.IComparer<T> mComparer;
        protected List<T> InnerList = new List<T>();

        public PriorityQueue()
        {
            this.InnerList = new System.Collections.Generic.List<T>();
            this.mComparer = System.Collections.Generic.Comparer<T>.Default;
        }

        public PriorityQueue(System.Collections.Generic.IComparer<T> comparer)
        {
            this.mComparer = comparer;
        }

        public PriorityQueue(System.Collections.Generic.IComparer<T> comparer, int capacity)
        {
            this.mComparer = comparer;
            InnerList.Capacity = capacity;
        }

        protected void SwitchElements(int i, int j)
        {
            T h = InnerList[i];
            InnerList[i] = InnerList[j];
            InnerList[j] = h;

            InnerList[i].Index = i;
            InnerList[j].Index = j;
        }

        protected virtual int OnCompare(int i, int j)
        {
            return mComparer.Compare(InnerList[i], InnerList[j]);
        }

        /// <summary>
        /// Sifts the new item up while it compares smaller than its parent at (p-1)/2; for example,
        /// slot 5's parent is slot 2. Returns the final slot.
        /// </summary>
        public int Push(T item)
        {
            int p = this.InnerList.Count, p2;
            item.Index = InnerList.Count;
            InnerList.Add(item); // E[j] where j = p is now free

            do
            {
                if (p == 0)
                    break;

                p2 = (p - 1) / 2;
                if (OnCompare(p, p2) < 0)
                {
                    SwitchElements(p, p2);
                    p = p2;
                }
                else
                    break;
            } while (true);
            return p;
        }

        /// <summary>
        /// Moves the last item to the root and sifts it down. An empty queue throws at
        /// InnerList[0], and the popped item's Index becomes -1.
        /// </summary>
        public T Pop()
        {
            T result = this.InnerList[0];
            int p = 0, p2, p3;
            InnerList[0] = InnerList[InnerList.Count - 1];
            InnerList[0].Index = 0;
            InnerList.RemoveAt(InnerList.Count - 1);
            result.Index = -1;
            do
            {
                p3 = p;
                p2 = 2 * p + 1;
                // Children sit at 2p+1 and 2p+2. Comparing the running p against the second child
                // picks the smaller child, or keeps p if neither is smaller.
                if (InnerList.Count > p2 && OnCompare(p, p2) > 0)
                    p = p2;

                p2++;

                if (InnerList.Count > p2 && OnCompare(p, p2) > 0)
                    p = p2;

                if (p == p3)
                    break;

                SwitchElements(p, p3);
            } while (true);

            return result;
        }

        /// <summary>
        /// Sifts the item up past larger parents at (i-1)/2, then down past the smaller of its
        /// children at 2i+1 and 2i+2. count is read once, since nothing is added or removed here.
        /// </summary>
        public void Update(T item)
        {
            int count = InnerList.Count, child;
            while (item.Index > 0 && OnCompare((item.Index - 1) / 2, item.Index) > 0)
            {
                SwitchElements((item.Index - 1) / 2, item.Index);
            }

            while ((child = 2 * item.Index + 1) < count)
            {
                if (child + 1 < count && OnCompare(child + 1, child) < 0)
                    child++;
                if (OnCompare(child, item.Index) >= 0)
                    break;
                SwitchElements(child, item.Index);
            }
        }

        /// <summary>
        /// An empty queue gives default(T) here, whereas Pop throws.
        /// </summary>
        public T Peek()
        {
            if (this.InnerList.Count > 0)
                return this.InnerList[0];
            return default(T);
        }

        public void Clear()
        {
            InnerList.Clear();
        }

        public int Count
        {
            get
            {
                return InnerList.Count;
            }
        }

    }
}
