/*
 * Converts DoorType to and from strings and tests single bits of a byte.
 */
using System;
using com.telbeno.common.model;

namespace com.telbeno.common.hal
{
    public static class HalUtils
    {
        public static DoorType toPortEnum(string typeString)
        {
            // The input is upper-cased before parsing, so a lower-case name matches an upper-case
            // member. An unknown name makes Enum.Parse throw.
            return (DoorType) Enum.Parse(typeof(DoorType), typeString.ToUpper());
        }
        
        public static string toString(DoorType type)
        {
            return type.ToString().ToLower();
        }
        
        public static bool isBitOn(byte val, int bit) {
            // Shift binds tighter than &. Example: val 0x05 with bit 2 gives 1<<2 = 4, and 5 & 4 =
            // 4, so the result is true.
            return (val & 1 << bit) != 0;
        }
    }
}
