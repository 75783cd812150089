using System;
using System.Collections.Generic;
using System.Globalization;

namespace Grappling_Game
{
    public abstract class EditableProperty
    {
        public abstract void ChangeValue(object o);

        public abstract bool TryParse(string value, out object result);

        public virtual Type PropertyType { get; }

        public virtual string Name { get; protected set; }

        public virtual string ID { get; protected set; }
    }

    /// <summary>
    /// Binds an object's property to a parser P, and applies edits only when they pass the optional
    /// limits.
    /// </summary>
    public class EditableProperty<P, T> : EditableProperty where P : IParser<T>
    {
        public override Type PropertyType
        {
            get { return typeof(T); }
        }

        public GameObject Obj { get; private set; }

        public T Value { get; private set; }

        public P Wrapper { get; private set; }

        public override string Name { get; protected set; }

        public override string ID { get; protected set; }

        private Action<T> propChange;

        /// <summary>
        /// Read as consecutive pairs of bounds, for example {0, 10, 20, 30} gives the ranges 0..10
        /// and 20..30.
        /// </summary>
        private T[] ranges;

        private bool whiteList;

        public EditableProperty(GameObject parentObject, P wrapper, string name, string id,
            Action<T> propertyChange, T[] limits = null, bool whitelist = true)
        {
            Obj = parentObject;

            Wrapper = wrapper;

            Value = Wrapper.Value;
            Name = name;
            ID = id;

            propChange = propertyChange;

            ranges = limits;
            whiteList = whitelist;
        }

        /// <summary>
        /// With limits {0, 10}, the value 5 matches and returns whiteList, while 15 matches nothing
        /// and returns !whiteList.
        /// </summary>
        public bool IsValid(T val)
        {
            // Null limits, or a type that can't be ordered, accept every value. Enums are ordered
            // by their numbers, although they are not IComparable<T>.
            if (ranges == null || !(val is IComparable))
                return true;

            Comparer<T> comparer = Comparer<T>.Default;
            for (int i = 0; i + 1 < ranges.Length; i += 2)
            {
                // A value matches a pair when it lies between its two bounds, bounds included.
                if (comparer.Compare(val, ranges[i]) >= 0 && comparer.Compare(val, ranges[i + 1]) <= 0)
                    return whiteList;
            }
            return !whiteList;
        }

        public override void ChangeValue(object o)
        {
            ChangeValue(Wrapper.Cast(o));
        }

        /// <summary>
        /// Invalid values are dropped without notice, so Value and the callback stay unchanged.
        /// </summary>
        public void ChangeValue(T newVal)
        {
            if (IsValid(newVal))
            {
                Value = newVal;
                propChange(newVal);
            }
        }

        public override string ToString()
        {
            // The leading bracket is never closed here. Numbers are written with a '.', whatever
            // the culture, so that level files read the same everywhere.
            return "[" + ID + "|" + Utility.RemoveSpaces(Convert.ToString(Value, CultureInfo.InvariantCulture));
        }

        public override bool TryParse(string value, out object result)
        {
            T typedVal;
            bool outcome = TryParse(value, out typedVal);
            result = typedVal;
            return outcome;
        }

        public bool TryParse(string value, out T result)
        {
            return Wrapper.TryParse(value, out result);
        }
    }
}
