/*
 * The puck carries no state, and its constructor does nothing.
 */
namespace HockeyModules.DataModel
{ 
    public class Puck
    {
        public Puck()
        {

        }
    }
}
