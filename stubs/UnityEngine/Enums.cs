// Stand-in for small UnityEngine enums: HideFlags, SendMessageOptions, WrapMode, PlayMode, texture formats.
using System;

namespace UnityEngine
{
    [Flags]
    public enum HideFlags { DontSave = 4 }

    public enum SendMessageOptions { RequireReceiver = 0, DontRequireReceiver = 1 }

    public enum WrapMode { Once = 1, Loop = 2, PingPong = 4, ClampForever = 8 }

    public enum PlayMode { StopSameLayer = 0, StopAll = 4 }

    public enum TextureFormat { RGB24 = 3, ARGB32 = 5, RGB565 = 7 }

    public enum RenderTextureFormat { ARGB32 = 0, Default = 7 }
}
