/*
 * Lists the three visibility levels a game can be given.
 */
namespace Client
{
    public enum EGameVisibility
    {
        Public,
        Friends,
        Private,
    }
}
