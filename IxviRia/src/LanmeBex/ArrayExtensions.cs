/*
 * Helpers that fill arrays with new instances made by the parameterless constructor and copy
 * arrays element by element through ICloneable.
 */
using System;

namespace LanmeBex
{
    public static class ArrayExtensions
    {
        public static T[] CloneArray<T>(this T[] array) 
            where T : ICloneable
        {
            var clone = new T[array.Length];
            for (int i = 0; i < array.Length; ++i)
            {
                // Null elements stay null in the copy; every other element is replaced by its own
                // Clone() result cast back to T.
                if (array[i] != null)
                {
                    clone[i] = (T)array[i].Clone();
                }
            }
            return clone;
        }

        public static void NewInstances<T>(this T[] array)
            where T : new()
        {
            for (int i = 0; i < array.Length; ++i)
            {
                array[i] = new T();
            }
        }
    }

    public static class ArrayGlobalMethods
    {
        public static T[] NewInstances<T>(int count)
            where T : new()
        {
            var array = new T[count];
            for (int i = 0; i < count; ++i)
            {
                array[i] = new T();
            }
            return array;
        }
    }
}
