// Stand-in for SmoothMoves' UserTriggerDelegate: called by BoneAnimation when a playing clip passes a user trigger.
namespace SmoothMoves
{
    public delegate void UserTriggerDelegate(UserTriggerEvent triggerEvent);
}
