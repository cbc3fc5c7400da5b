// Stand-ins for Wwise's Unity components AkListener, AkGameObjectTracker, AkGlobalSoundEngineInitializer and
// AkGlobalSoundEngineTerminator: with no sound engine they only exist to be required, found and enabled/disabled.
using UnityEngine;

/// <summary>Marks the object whose position the (absent) sound engine listens from; the game toggles `enabled`.</summary>
public class AkListener : MonoBehaviour { }

/// <summary>Marks an object whose position the (absent) sound engine tracks; the game toggles `enabled`.</summary>
public class AkGameObjectTracker : MonoBehaviour { }

/// <summary>Required on the engine object; there is no sound engine to start.</summary>
public class AkGlobalSoundEngineInitializer : MonoBehaviour { }

/// <summary>Required on the engine object; there is no sound engine to stop.</summary>
public class AkGlobalSoundEngineTerminator : MonoBehaviour { }
