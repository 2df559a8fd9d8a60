/*
 * Empty subclass that runs the game's generic character main state unchanged.
 */
namespace SVoidBarnacle
{
    internal class CharacterMain : EntityStates.GenericCharacterMain
    {
    }
}
