/*
 * Declares two callback signatures that each pass one text message.
 */
namespace Selsatia.TCP
{
    public delegate void InfoMessage(string _msg);
    public delegate void LogMessage(string _msg);
}
