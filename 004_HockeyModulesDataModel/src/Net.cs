/*
 * Net dimensions, with a default height of 1.75 and depth of 1.
 */
namespace HockeyModules.DataModel
{
    public class Net
    {
        public float Height = 1.75f;
        public float Depth = 1f;
    }
}
