using Rhino.Geometry;
using System;
using System.Linq;

namespace LanmeBex
{
    //Allows write access to key / value pairs using indexed elements.

    public class IndexedProperty<TI, TV>
    {
        // Optional if models differ or any  index mapping is needed.
        // Get element from data model at idx location.
        public Func<TI, TV> Getter { get; set; }
        // Update element in data model at idx location.
        public Action<TI, TV> Setter { get; set; }
        // Optional if enumeration in access is different from enumeration in data model.
        // Maps: IndexFromAccessEnumerator -> IndexFromModel
        public Func<TI, TI> IndexMapper { get; set; }
        // Provides model.model.model quantity, depth.
        public Func<int> GetCount { get; set; }

        /// <summary>
        /// GetCount must be set before use, or this throws a NullReferenceException.
        /// </summary>
        public int Count => GetCount();


        /// <summary>
        /// The index is mapped first, and then Getter or Setter must be set. Both are called
        /// without a null check.
        /// </summary>
        public TV this[TI idx]
        {
            get
            {
                var mappedIdx = IndexMapper == null ? idx : IndexMapper(idx);
                return Getter(mappedIdx);
            }
            set
            {
                var mappedIdx = IndexMapper == null ? idx : IndexMapper(idx);
                Setter(mappedIdx, value);
            }
        }
    }
}
