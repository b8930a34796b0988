using System;

namespace Syrovio.TFTBackend.DataModel.Helper
{
    /// <summary>
    /// A fixed number of values (up to eight), reachable as Element1..Element8 or by the element's number (this[1] is
    /// Element1). Setting an element to a new value raises Changed with its number. IsValid1..IsValid5 carry the
    /// screens' check of the values.
    /// </summary>
    public class CustomArray<T>
    {
        private readonly T[] _values;

        public CustomArray(T defaultValue, int count)
        {
            _values = new T[count];
            for (int i = 0; i < count; ++i)
                _values[i] = defaultValue;
        }

        public event EventHandler<int> Changed;

        public int Count => _values.Length;

        public T this[int number]
        {
            get => _values[number - 1];
            set
            {
                if (!Equals(_values[number - 1], value))
                {
                    _values[number - 1] = value;
                    Changed?.Invoke(this, number);
                }
            }
        }

        public T Element1 { get => this[1]; set => this[1] = value; }
        public T Element2 { get => this[2]; set => this[2] = value; }
        public T Element3 { get => this[3]; set => this[3] = value; }
        public T Element4 { get => this[4]; set => this[4] = value; }
        public T Element5 { get => this[5]; set => this[5] = value; }
        public T Element6 { get => this[6]; set => this[6] = value; }
        public T Element7 { get => this[7]; set => this[7] = value; }
        public T Element8 { get => this[8]; set => this[8] = value; }

        public bool IsValid1 { get; set; } = true;
        public bool IsValid2 { get; set; } = true;
        public bool IsValid3 { get; set; } = true;
        public bool IsValid4 { get; set; } = true;
        public bool IsValid5 { get; set; } = true;

        public void CopyTo(CustomArray<T> other)
        {
            for (int number = 1; number <= Math.Min(Count, other.Count); ++number)
                other[number] = this[number];
        }
    }
}
