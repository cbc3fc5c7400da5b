// Stand-in for UnityEngine.KeyCode: key and mouse button codes (Unity's values).
namespace UnityEngine
{
    public enum KeyCode { Escape = 27, K = 107 }
}
