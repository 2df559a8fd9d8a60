using EntityStates;

namespace SVoidBarnacle
{
    /// <summary>
    /// Only UtilitySetup, which Awake does not call, would enter this state. It hands back to the
    /// main state at once.
    /// </summary>
    internal class Utility : BaseSkillState
    {
        public override void FixedUpdate()
        {
            base.FixedUpdate();
            if (isAuthority)
            {
                outer.SetNextStateToMain();
            }
        }
    }
}
