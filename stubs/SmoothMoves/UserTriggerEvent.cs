// Stand-in for SmoothMoves' UserTriggerEvent: the tag of the trigger a playing clip passed.
namespace SmoothMoves
{
    public class UserTriggerEvent
    {
        public string tag;
    }
}
