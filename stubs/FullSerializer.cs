// Stand-in for the outside FullSerializer library: fsData is only named (by
// fsISerializationCallbacks); no member is called.
namespace FullSerializer
{
    public class fsData
    {
    }
}
