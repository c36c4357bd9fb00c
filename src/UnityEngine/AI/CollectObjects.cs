/*
 * Object collection scopes, with All first and so the zero default.
 */
namespace UnityEngine.AI
{
    public enum CollectObjects
    {
        All,
        Volume,
        Children
    }
}
