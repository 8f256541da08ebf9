namespace com.telbeno.common.model
{
    public enum ButtonAction
    {
        /// <summary>
        /// NONE is value 0 and so the default ButtonAction.
        /// </summary>
        NONE,
        CASHOUT,
        OPTION,
        SELECT
    }
}
