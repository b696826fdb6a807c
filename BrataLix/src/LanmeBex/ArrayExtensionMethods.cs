using System;

namespace LanmeBex
{
    public static class ArrayExtensions
    {
        /// <summary>
        /// Deep clone, null entries stay null
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="array"></param>
        /// <returns></returns>
        public static T[] CloneArray<T>(this T[] array) where T : ICloneable
        {
            // Elements are cloned one by one, so each new slot holds its own copy; a null slot is
            // left at default, so nulls carry over unchanged.
            T[] newArray = new T[array.Length];
            for (int i = 0; i < array.Length; i++)
            {
                if (array[i] != null)
                {
                    newArray[i] = (T)array[i].Clone();
                }
            }
            return newArray;
        }

        
        /// <summary>
        /// Replace the content of the array with new instances
        /// </summary>
        /// <param name="array"></param>
        public static void NewInstances<T>(this T[] array) where T : new()
        {
            // Every slot is overwritten, including ones already set; the old instances are
            // dropped, not disposed.
            for(int i = 0; i< array.Length; i++)
            {
                array[i] = new T();
            }
        }

    }

    public static class ArrayGlobalMethods
    {
        /// <summary>
        /// Return a new array filled with new instances of T
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="count">Length of the array</param>
        /// <returns></returns>
        public static T[] NewInstances<T>(int count) where T : new()
        {
            // A count of zero gives an empty array; a negative count throws before any instance is
            // made.
            T[] array = new T[count];
            for(int i = 0; i < count; i++)
            {
                array[i] = new T();
            }
            return array;
        }
    }

    //don't like this.For exmaple, Two dimention array can be refer as IndexedProperty<Tuple<int, int>, double> 
    //Simillar to Grasshopper size param, allows interger or custom domain
    public class IndexedProperty<TI, TV>
    {
        /// <summary>
        /// Getter, Setter and GetCount must all be assigned before use; only IndexMapper may stay
        /// null.
        /// </summary>
        public Func<TI, TV> Getter { get; set; }

        public Action<TI, TV> Setter { get; set; }

        public Func<TI, TI> IndexMapper { get; set; } //Use to map idx between domain spaces.

        public Func<int> GetCount { get; set; }

        public int Count { get { return GetCount(); } }

        public TV this[TI idx] //getter and setter
        {
            get
            {
                // With no IndexMapper the index passes through as given, so the caller's domain
                // must match the store's.
                TI mappedIdx = IndexMapper == null ? idx : IndexMapper(idx);
                return Getter(mappedIdx);
            }
            set
            {
                TI mappedIdx = IndexMapper == null ? idx : IndexMapper(idx);
                Setter(mappedIdx, value);
            }
        }

    }
}
