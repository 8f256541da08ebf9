/*
 * Totals for games played and won, plus an array of meters for each game.
 */
namespace com.telbeno.cabinet.network
{
    public class GameMasterMeter
    {
        public long countGamesPlayed;
        public long valueGamesPlayed;
        public long countGamesWon;
        public long valueGamesWon;
        public GameMeter[] gameMeters;
    }
}
