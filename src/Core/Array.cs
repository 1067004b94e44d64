using System.Collections.Generic;
using System.Text;
using ValroBex.Foundation.Extensions;

namespace ValroBex.Core
{
    /// <summary>
    /// A list that can print its items indented, for debugging.
    /// </summary>
    public class Array<T> : List<T>, IDebuggable
    {
        public override string ToString()
        {
            return ToString(0, true);
        }

        public string ToString(int identetionLevel, bool newLineBetweenLines)
        {
            var identation = "   ".Multiply(identetionLevel);
            var builder = new StringBuilder($"{identation}{GetType().Name} ({Count})");

            foreach (var item in this)
            {
                builder.Append(newLineBetweenLines ? "\n" : " ");
                builder.Append(item is IDebuggable debuggable
                    ? debuggable.ToString(identetionLevel + 1, newLineBetweenLines)
                    : $"{identation}   * {item}");
            }

            return builder.ToString();
        }
    }
}
