/*
 * Five named display modes, Full down to None, implicitly numbered 0 to 4.
 */
namespace ObviTix
{
    public enum VoipDisplayMode
    {
        Full,
        Small,
        Horizontal,
        Minimal,
        None
    }
}
