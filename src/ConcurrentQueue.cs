/*
 * Wraps a Queue<T> so every operation runs under one shared lock, letting several threads enqueue
 * and dequeue; CopyToArray gives a snapshot in dequeue order.
 */
using System;
using System.Collections.Generic;

public class ConcurrentQueue<T>
{
    private Queue<T> queue;
    private readonly object syncLock = new object();

    public ConcurrentQueue()
    {
        queue = new Queue<T>();
    }

    public int Count
    {
        get
        {
            lock (syncLock)
            {
                return queue.Count;
            }
        }
    }

    /// <summary>
    /// Like Queue&lt;T&gt;, Peek and Dequeue throw when the queue is empty; checking Count first
    /// takes a separate lock, so another thread can empty the queue in between.
    /// </summary>
    public T Peek()
    {
        lock (syncLock)
        {
            return queue.Peek();
        }
    }

    public void Enqueue(T obj)
    {
        lock (syncLock)
        {
            queue.Enqueue(obj);
        }
    }

    public T Dequeue()
    {
        lock (syncLock)
        {
            return queue.Dequeue();
        }
    }

    public void Clear()
    {
        lock (syncLock)
        {
            queue.Clear();
        }
    }

    public T[] CopyToArray()
    {
        lock (syncLock)
        {
            if (queue.Count == 0)
            {
                return new T[0];
            }

            var arr = new T[queue.Count];
            queue.CopyTo(arr, 0);
            return arr;
        }
    }

    /// <summary>
    /// A null sequence yields an empty queue; otherwise items are enqueued in enumeration order.
    /// </summary>
    public static ConcurrentQueue<T> InitFromArray(IEnumerable<T> initValues)
    {
        ConcurrentQueue<T> queue = new ConcurrentQueue<T>();
        if (initValues == null)
        {
            return queue;
        }

        foreach (var item in initValues)
        {
            queue.Enqueue(item);
        }

        return queue;
    }
}
