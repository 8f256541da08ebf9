namespace com.telbeno.common.model
{
    /// <summary>
    /// Backed by uint; CASHOUT is 0, the default, and JACKPOT is 1.
    /// </summary>
    public enum TicketType : uint
    {
        CASHOUT,
        JACKPOT,
        PRIZE = JACKPOT,
        VOUCHER = CASHOUT,

        // The names the lobby (015) uses: new ones, and older spellings of the same value
        NAN = 2,
    }
}
