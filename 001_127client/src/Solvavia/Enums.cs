/*
 * Defines who holds a room's power and which kind of input or streaming service a source comes
 * from.
 */
namespace Solvavia
{
    internal enum PowerState
    {
        Mine,
        Others,
        Off
    }
    internal enum StreamType
    {
        Analog,
        Optical,
        Coaxial,
        ServerX,
        Radio,
        Music,
        Favorite,
        Airable,
        Spotify,
        Deezer,
        Tidal,
        Podcasts
    }
}
