/*
 * Read-only token descriptor exposing four string values.
 */
namespace garsaro.shared
{
    public interface IToken
    {
        string customer { get; }
        string reference { get; }
        string md5 { get; }
        string type { get; }
    }
}
