/*
 * Five physical button identifiers, numbered 0 to 4 in declaration order.
 */
namespace com.telbeno.common.model
{
    public enum ButtonEnum
    {
        BUTTON1, BUTTON2, BUTTON3, key1, key2
    }
}
