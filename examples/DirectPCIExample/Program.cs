/*
 * Exits with 0 only when the read-back count equals the text's length, and with 1 when opening the
 * board fails or the count differs.
 */
using System;
using System.Text;
using DirectPCI;

// Opens the DirectPCI board, writes a text into its non-volatile SRAM and reads it back.
class Program
{
    static int Main()
    {
        if (Misc.dpci_core_open() != 0)
        {
            Console.WriteLine("dpci_core_open failed: " + Error.dpci_last_os_error_string());
            return 1;
        }
        Console.WriteLine("Board: " + Boards.dpci_board_get_host_board_name() + ", SRAM " + SRAM.dpci_sram_size() + " bytes");

        byte[] text = Encoding.ASCII.GetBytes("hello SRAM");
        // Write and read share offset 0x100 and the text's length, so back spans exactly the bytes
        // just written.
        int written = SRAM.dpci_sram_write(0x100, text, (uint)text.Length);
        byte[] back;
        int read = SRAM.dpci_sram_read(0x100, out back, (uint)text.Length);
        Console.WriteLine("Wrote " + written + " bytes, read " + read + ": " + Encoding.ASCII.GetString(back));
        return read == text.Length ? 0 : 1;
    }
}
