/*
 * One game's name, its id, and its counts and values for games played and won.
 */
namespace com.telbeno.cabinet.network
{
    public class GameMeter
    {
        public string gameName;
        public string game_id;
        public long countGamesPlayed;
        public long valueGamesPlayed;
        public long countGamesWon;
        public long valueGamesWon;
    }
}
