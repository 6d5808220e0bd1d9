/*
 * The connection state of the device. Online, Offline and NotConnected are the names the message adapter sends; they are the same values as Connected, ConnectionFailed and Disconnected that the main window and the converters read.
 */
namespace Application;

public enum ConnectionStatus
{
    Disconnected,
    Connecting,
    ConnectionFailed,
    Connected,
    NotConnected = Disconnected,
    Offline = ConnectionFailed,
    Online = Connected
}
