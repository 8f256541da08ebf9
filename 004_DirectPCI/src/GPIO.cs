namespace DirectPCI
{
    /// <summary>General-purpose input/output (GPIO) interface.</summary>
    public class GPIO
    {
        /// <summary>Write a value to an output-enabled GPIO line; perform read-modify-write if necessary.</summary>
        /// <param name="gpio_line">GPIO line (board-specific: use digital I/O for the E115, S425, S415, S420, 116U, C710, 117, 112, and 805 for which this doesn't work)</param>
        /// <param name="value">Value to assign (scalar; 0 or 1 in all known boards).</param> 
        /// <return>On failure, -1 is returned; on success, 0 is returned.</return>
        public static int dpci_gpio_write_op(int gpio_line, byte value) { return Module1.dpci_gpio_write_op(gpio_line, value); }
    }
}
