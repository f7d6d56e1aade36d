/*
 * List helpers giving queue-style access: Dequeue removes the first item, Enqueue appends.
 */
using System.Collections.Generic;
using System.Linq;

static class extension
{
    public static T Dequeue<T>(this List<T> list)
    {
        // First throws on an empty list.
        T data = list.First<T>();

        list.RemoveAt(0);

        return data;
    }

    public static void Enqueue<T>(this List<T> list, T Data)
    {
        list.Add(Data);
    }
}
