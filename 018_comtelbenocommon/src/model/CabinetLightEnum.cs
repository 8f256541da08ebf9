namespace com.telbeno.common.model
{
    /**
 * The lightEnum this defines all the light around the cabinet
 * should be adjusted regarding the cabinet used
 */
    public enum CabinetLightEnum
    {
        /// <summary>
        /// Values are 24-bit RGB with red in the high byte: YELLOW 0xFFFF00 is red plus green.
        /// </summary>
        TURN_OFF = 0x000000,
        RED = 0xFF0000,
        GREEN = 0x00FF00,
        BLUE = 0x0000FF,
        YELLOW = 0xFFFF00,
        MAGENTA = 0xFF00FF,
        CYAN = 0x00FFFF,
        WHITE = 0xFFFFFF
    }
}
