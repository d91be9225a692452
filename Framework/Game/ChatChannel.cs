// Chat channel codes sent to and received from the server.
public enum ChatChannel
{
    World = 1,
    Country,
    Union,
    Private,
    Cross
}
