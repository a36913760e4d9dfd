/*
 * A KnightObject subclass that declares nothing beyond an empty constructor.
 */
using Knight.Framework.Game;

namespace Game
{
    public class GlobalMessageHandler : KnightObject
    {
        public GlobalMessageHandler()
        {
        }
    }
}
