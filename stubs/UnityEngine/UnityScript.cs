// A plain stand-in for the UnityScript runtime that the engine ships (not the runtime itself): the
// array and the builtin the game's scripts use.
using System.Collections.Generic;
using System.Globalization;

namespace UnityScript.Lang
{
    public class Array
    {
        readonly List<object> items = new List<object>();

        public int length => items.Count;
        public object this[int index] { get => items[index]; set => items[index] = value; }
        public void Add(object value) => items.Add(value);
        public void RemoveAt(int index) => items.RemoveAt(index);
    }

    public static class UnityBuiltins
    {
        /// <summary>NaN where the text is no number.</summary>
        public static float parseFloat(string value) => float.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out var f) ? f : float.NaN;
    }
}
