/*
 * Holds one touch position and two press states, current and previous, both starting as Released.
 */
namespace Core.Classes.Platform
{
    //the touch state, in game units
    public class MouseStatePort
    {
        public enum ButtonState
        {
            Pressed,
            Released
        }

        public int X;
        public int Y;
        public ButtonState LeftButton = ButtonState.Released;
        public ButtonState LastState = ButtonState.Released;
    }
}
