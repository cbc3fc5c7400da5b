// Stand-in for SmoothMoves' UserTriggerEvent: the trigger a playing clip passed (tag, clip name, time).
namespace SmoothMoves
{
    public class UserTriggerEvent
    {
        public string animationName;
        public string tag;
        /// <summary>The trigger's time in the clip, in seconds, and as a fraction of the clip length.</summary>
        public float time;
        public float normalizedTime;
    }
}
