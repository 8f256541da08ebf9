/*
 * Defines numeric board-type codes and I/O board codes, plus static wrappers that forward board
 * identification queries to Module1. The integer queries return Module1's value unchanged. The
 * name and tag queries convert the returned native ANSI char pointer into a managed string through
 * helper.toCLRString, which yields null when that pointer is null.
 */
namespace DirectPCI
{
    using System;

    public class Boards
    {
        /// <summary>
        /// The Comment attribute attaches only to the _DPX_NONE declaration that follows it, not to
        /// the rest of the list.
        /// </summary>
        [Comment("Defined in dpci_boards.h")]
        public const int _DPX_NONE    = 0x00;
        public const int _DPX_112     = 0x01;
        public const int _DPX_116     = 0x02;
        public const int _DPX_116U    = 0x03;
        public const int _DPX_117     = 0x04;
        
        public const int _DPX_S410    = 0x05;
        public const int _DPX_S305    = 0x06;
        
        public const int _DPX_C705C605= 0x07;
        public const int _DPX_E105S   = 0x08;
        public const int _DPX_E105F   = 0x09;
        public const int _DPX_E115    = 0x0a;
        public const int _DPX_S415    = 0x0b;
        public const int _DPX_S420    = 0x0c;
        public const int _DPX_S425    = 0x0d;
        public const int _DPX_E120S   = 0x0e;
        public const int _DPX_E120F   = 0x0f;
        public const int _DPX_S430    = 0x10;
        public const int _DPX_C710    = 0x11;
        public const int _DPX_PCIE_DEVEL = 0x12;
        public const int _DPX_S435    = 0x13;
        public const int _DPX_E130    = 0x14;
        public const int _DPX_E135    = 0x15;
        public const int _DPX_S440    = 0x16;
        /*
        Supported board with its code values.
        */
        public const int USE_IOB_NONE = 100;
        /// <summary>
        /// The I/O board codes start at 100, outside the 0x00-0x16 range of the _DPX_ codes, so the
        /// two lists share no value.
        /// </summary>
        public const int USE_IOB_801003 = 101;
        public const int USE_IOB_800062 = 102;

        /// <summary>
        /// The four 16-bit ids are passed through in the given order: the two dpci ids first, then
        /// the two rb ids.
        /// </summary>
        public static int dpci_board_find_code_by_ids(UInt16 dpci_vid, UInt16 dpci_did, UInt16 rb_vid, UInt16 rb_did) { return Module1.dpci_board_find_code_by_ids(dpci_vid, dpci_did, rb_vid, rb_did); }
    	public static int dpci_board_get_host_board_code() { return Module1.dpci_board_get_host_board_code(); }
    	public static unsafe string dpci_board_get_name_from_code(int board_code) {  return helper.toCLRString(Module1.dpci_board_get_name_from_code(board_code)); }
    	public static unsafe string dpci_board_get_tag_from_code(int board_code) {  return helper.toCLRString(Module1.dpci_board_get_tag_from_code(board_code)); }
    	public static unsafe string dpci_board_get_host_board_name() {  return helper.toCLRString(Module1.dpci_board_get_host_board_name());}
    	public static unsafe string dpci_board_get_host_board_tag() {  return helper.toCLRString(Module1.dpci_board_get_host_board_tag());}
    }
}
