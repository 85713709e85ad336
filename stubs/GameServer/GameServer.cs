// Stand-in for the game's server on 127.0.0.1, answering from the data files beside it.
public static class GameServer
{
}
