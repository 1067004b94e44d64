/*
 * Declares a contract for text output of an object, either plain or with an indentation level and
 * optional newlines.
 */
namespace ValroBex.Core
{
    public interface IDebuggable
    {
        string ToString();
        string ToString(int identetionLevel, bool newLineBetweenLines);
    }
}
