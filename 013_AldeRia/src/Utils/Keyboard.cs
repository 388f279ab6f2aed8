/*
 * Translates between HID usage IDs, keyboard scan codes and typed characters by searching one
 * static table, m_keys, in which each row ties a usage ID to a scan code and the characters the
 * key produces. Each public method scans the table from the top and returns on the first matching
 * row, so row order decides which result a usage or scan code gets when it appears more than once.
 * UsageToName also asks Windows through the user32 GetKeyNameTextW call for a display name.
 * Lookups that find nothing return 0, or a "Usage:" text for names, and never throw.
 */
namespace AldeRia.Utils {
    using System;
    using System.Text;
    using System.Runtime.InteropServices;
    using System.Globalization;
    /*
     * Provides conversions between different ways of identifying keyboard keys.
     * A quick overview of the different identifiers:
     * Scancode: identified on the keyboard port
     * Usage: identified over USB
     * VirtualKey: identified within Windows API
     * KeyMapEntry: identified by the SAI keymap
     * Char: character this key can type according to current keyboard layout
     */
    public static class Keyboard {
        /// <summary>
        /// Immutable row of the lookup table, holding a usage ID, a scan code and an optional
        /// character string.
        /// </summary>
        private class KeyboardKey {
            private uint m_usage;
            private uint m_scancode;
            private string m_chars;

            public KeyboardKey(uint usage, uint scancode, string chars) {
                this.m_usage = usage;
                this.m_scancode = scancode;
                this.m_chars = chars;
            }
            public uint Usage { get { return this.m_usage; } }
            public uint Scancode { get { return this.m_scancode; } }
            /// <summary>
            /// Extended scan codes are stored with 0xE0 in the high byte (for example 0xE04D),
            /// while every plain code in the table is below 128, so a value above 128 marks an
            /// extended key.
            /// </summary>
            public bool Extended { get { return this.m_scancode > 128; } }
            /// <summary>
            /// Holds the unshifted character first and the shifted one second (for example "1!").
            /// It is null for keys that type nothing.
            /// </summary>
            public string Chars { get { return this.m_chars; } }
        }
        /// <summary>
        /// Rows are searched in order and the first match wins. For example, usage 46 resolves to
        /// scan code 13 with "=+", never to the later 0xE010 row, and ScanCodeToUsage(43) returns
        /// 49 rather than 50.
        /// </summary>
        private static KeyboardKey[] m_keys = new KeyboardKey[] {
            new KeyboardKey( 4, 30, "aA"),
            new KeyboardKey( 5, 48, "bB"),
            new KeyboardKey( 6, 46, "cC"),
            new KeyboardKey( 7, 32, "dD"),
            new KeyboardKey( 8, 18, "eE"),
            new KeyboardKey( 9, 33, "fF"),
            new KeyboardKey(10, 34, "gG"),
            new KeyboardKey(11, 35, "hH"),
            new KeyboardKey(12, 23, "iI"),
            new KeyboardKey(13, 36, "jJ"),
            new KeyboardKey(14, 37, "kK"),
            new KeyboardKey(15, 38, "lL"),
            new KeyboardKey(16, 50, "mM"),
            new KeyboardKey(17, 49, "nN"),
            new KeyboardKey(18, 24, "oO"),
            new KeyboardKey(19, 25, "pP"),
            new KeyboardKey(20, 16, "qQ"),
            new KeyboardKey(21, 19, "rR"),
            new KeyboardKey(22, 31, "sS"),
            new KeyboardKey(23, 20, "tT"),
            new KeyboardKey(24, 22, "uU"),
            new KeyboardKey(25, 47, "vV"),
            new KeyboardKey(26, 17, "wW"),
            new KeyboardKey(27, 45, "xX"),
            new KeyboardKey(28, 21, "yY"),
            new KeyboardKey(29, 44, "zZ"),
            new KeyboardKey(30,  2, "1!"),
            new KeyboardKey(31,  3, "2@"),
            new KeyboardKey(32,  4, "3#"),
            new KeyboardKey(33,  5, "4$"),
            new KeyboardKey(34,  6, "5%"),
            new KeyboardKey(35,  7, "6^"),
            new KeyboardKey(36,  8, "7&"),
            new KeyboardKey(37,  9, "8*"),
            new KeyboardKey(38, 10, "9("),
            new KeyboardKey(39, 11, "0)"),
            new KeyboardKey(40, 28, "\n\r"), // ENTER
            new KeyboardKey(41,  1, null),   // ESC
            new KeyboardKey(42, 14, null),   // BACKSPACE
            new KeyboardKey(43, 15, "\t"),   // TAB
            new KeyboardKey(44, 57, " "),    // SPACE
            new KeyboardKey(45, 12, "-_"),
            new KeyboardKey(46, 13, "=+"),
            new KeyboardKey(46, 0xE010, null),
            new KeyboardKey(47, 26, "[{" ),
            new KeyboardKey(47, 0xE011, null),
            new KeyboardKey(48, 27, "]}" ),
            new KeyboardKey(49, 43, "\\|" ),
            new KeyboardKey(50, 43, null), // NONUS_HASH
            new KeyboardKey(51, 39, ";:" ),
            new KeyboardKey(52, 40, "\"'" ), // '
            new KeyboardKey(52, 0xE012, null),
            new KeyboardKey(53, 41, "`~" ),
            new KeyboardKey(53, 0xE014, null),
            new KeyboardKey(54, 51, ",<" ),
            new KeyboardKey(55, 52, ".>" ),
            new KeyboardKey(56, 53, "/?" ),
            new KeyboardKey(57, 58, null),   // CAPS_LOCK
            new KeyboardKey(58, 59, null),   // F1
            new KeyboardKey(59, 60, null),   // F2
            new KeyboardKey(60, 61, null),   // F3
            new KeyboardKey(61, 62, null),   // F4
            new KeyboardKey(62, 63, null),   // F5
            new KeyboardKey(63, 64, null),   // F6
            new KeyboardKey(64, 65, null),   // F7
            new KeyboardKey(65, 66, null),   // F8
            new KeyboardKey(66, 67, null),   // F9
            new KeyboardKey(67, 68, null),   // F10
            new KeyboardKey(68, 87, null),   // F11
            new KeyboardKey(69, 88, null),   // F12
            new KeyboardKey(70, 0xE037, null), // PRINT_SCREEN
            new KeyboardKey(71, 70, null),   // SCROLLLOCK
            new KeyboardKey(72, 69, null),   // PAUSE
            new KeyboardKey(72, 0xE046, null), // BREAK
            new KeyboardKey(73, 0xE052, null), // INSERT
            new KeyboardKey(74, 0xE047, null), // HOME
            new KeyboardKey(75, 0xE049, null), // PAGEUP
            new KeyboardKey(76, 0xE053, null), // DELETE
            new KeyboardKey(77, 0xE04F, null), // END
            new KeyboardKey(78, 0xE051, null), // PAGEDOWN
            new KeyboardKey(79, 0xE04D, null), // RIGHT
            new KeyboardKey(80, 0xE04B, null), // LEFT
            new KeyboardKey(81, 0xE050, null), // DOWN
            new KeyboardKey(82, 0xE048, null), // UP
            new KeyboardKey(83, 0xE045, null), // NUMLOCK
            new KeyboardKey(84, 0xE035, null), // KP_DIVIDE
            new KeyboardKey(85, 55, null),   // KP_MULTIPLY
            new KeyboardKey(86, 74, null),   // KP_MINUS
            new KeyboardKey(87, 78, null),   // KP_PLUS
            new KeyboardKey(88, 0xE01C, null), // KP_ENTER
            new KeyboardKey(89, 79, null),   // KP_1
            new KeyboardKey(90, 80, null),   // KP_2
            new KeyboardKey(91, 81, null),   // KP_3
            new KeyboardKey(92, 75, null),   // KP_4
            new KeyboardKey(93, 76, null),   // KP_5
            new KeyboardKey(94, 77, null),   // KP_6
            new KeyboardKey(95, 71, null),   // KP_7
            new KeyboardKey(96, 72, null),   // KP_8
            new KeyboardKey(97, 73, null),   // KP_9
            new KeyboardKey(98, 82, null),   // KP_0
            new KeyboardKey(99, 83, null),   // KP_DOT
            new KeyboardKey(100, 86, "\\|" ),// NONUS_BACK_SLASH
            new KeyboardKey(100, 0, null),
            new KeyboardKey(101, 0xE05D, null), // APPLICATION
            new KeyboardKey(102, 0xE05E, null), // POWER
            new KeyboardKey(103, 89, null),  // F13
            new KeyboardKey(104, 100, null), // F14
            new KeyboardKey(105, 101, null), // F15
            new KeyboardKey(106, 102, null), // F16
            new KeyboardKey(107, 103, null), // F17
            new KeyboardKey(108, 104, null), // F18
            new KeyboardKey(109, 105, null), // F19
            new KeyboardKey(110, 106, null), // F20
            new KeyboardKey(111, 107, null), // F21
            new KeyboardKey(112, 108, null), // F22
            new KeyboardKey(113, 109, null), // F23
            new KeyboardKey(114, 110, null), // F24
            new KeyboardKey(115, 118, null), // EXECUTE
            new KeyboardKey(133, 126, null), // INTERNATIONAL7
            new KeyboardKey(135, 115, null), // INTERNATIONAL1
            new KeyboardKey(136, 112, null), // INTERNATIONAL2
            new KeyboardKey(137, 125, null), // INTERNATIONAL3
            new KeyboardKey(138, 121, null), // INTERNATIONAL4
            new KeyboardKey(139, 123, null), // INTERNATIONAL5
            new KeyboardKey(140, 92, null),  // INTERNATIONAL6
            new KeyboardKey(146, 120, null), // ALTERNATE_ERASE
            new KeyboardKey(147, 119, null), // SYSTEM_REQUEST
            new KeyboardKey(148, 118, null), // CANCEL
            new KeyboardKey(224,  29, null), // LCTRL
            new KeyboardKey(225,  42, null), // LEFTSHIFT
            new KeyboardKey(226,  56, null), // LALT
            new KeyboardKey(227, 0xE05B, null), // LWIN
            new KeyboardKey(228, 0xE01D, null), // RCTRL
            new KeyboardKey(229,  54, null), // RSHIFT
            new KeyboardKey(229, 0xE036, null), // RSHIFT
            new KeyboardKey(230, 0xE038, null), // RALT
            new KeyboardKey(231, 0xE05C, null), // RWIN
        };

        /// <summary>
        /// P/Invoke into user32; SetLastError lets a caller read the Win32 error after
        /// GetKeyNameTextW returns 0.
        /// </summary>
        internal static class Native {
            [DllImport("user32", CharSet = CharSet.Unicode, SetLastError=true)]
            internal static extern Int32 GetKeyNameTextW(UInt32 lParam, StringBuilder lpString, Int32 nSize);
        }

        /// <summary>
        /// Returns true only for keys whose first row carries characters. ESC (41) has null Chars
        /// and gives false, an unknown usage gives false, and 46 gives true from "=+".
        /// </summary>
        public static bool IsNormalKey(UInt32 usage) {
            // ENTER, TAB and SPACE have characters in the table but are excluded here before the
            // table is searched.
            if(usage == 0x28 || // ENTER
                usage == 0x2B || // TAB
                usage == 0x2C)   // SPACE
            {
                return false;
            }
            foreach(KeyboardKey key in m_keys) {
                if(key.Usage == usage) {
                    // Only the first row with this usage is checked; later rows with the same
                    // usage are never consulted.
                    return !String.IsNullOrEmpty(key.Chars);
                }
            }
            return false;
        }

        /* Returns a text to describe the key, according to current keyboard layout.
         */
        public static string UsageToName(UInt32 usage) {
            // Only the first row with a matching usage is tried. If Windows cannot name it, the
            // loop ends and the numeric fallback is returned.
            foreach(KeyboardKey key in m_keys) {
                if(key.Usage == usage) {
                    StringBuilder sb = new StringBuilder(260);
                    UInt32 lparam;
                    // GetKeyNameTextW expects the scan code in bits 16 to 23. Masking with 127
                    // drops the 0xE0 prefix, so RIGHT (0xE04D) gives 0x4D << 16 = 0x004D0000.
                    lparam = (key.Scancode & 127) << 16; // set scan code
                    if(key.Extended) {
                        // Bit 24 is the extended-key flag. For RIGHT the value becomes 0x014D0000,
                        // which keeps the name distinct from the keypad key that shares scan code
                        // 0x4D.
                        lparam |= (1 << 24); // set extended bit
                    }
                    // The buffer and the size passed both hold 260 characters, so a longer name is
                    // cut off rather than overflowing.
                    Int32 result = Native.GetKeyNameTextW(lparam, sb, 260);
                    // A return of 0 means no name was copied. Breaking out of the loop reaches the
                    // fallback below instead of returning an empty string.
                    if(result == 0) {
                        break;
                    }
                    return sb.ToString();
                }
            }
            // Reached for usages not in the table and for keys Windows could not name. For
            // example, usage 200 gives "Usage:200".
            return "Usage:" + usage.ToString();
        }
        /// <summary>
        /// Decodes a one-byte key code whose low seven bits are the scan code and whose top bit
        /// marks an extended key.
        /// </summary>
        public static UInt32 KeyToUsage(byte keys) {
            UInt32 scancode = (UInt32)(keys & 127);
            if((keys & 128) > 0) {
                // Rebuilds the 0xE0xx form used in the table. Byte 0xCD gives 0x4D | 0xE000 =
                // 0xE04D, which maps to usage 79 (RIGHT), while byte 0x1E gives 30, which maps to
                // usage 4.
                scancode |= (0xE0 << 8); // extended bit
            }
            foreach(KeyboardKey key in m_keys) {
                if(key.Scancode == scancode) {
                    return key.Usage;
                }
            }
            // 0 is the not-found result, which callers cannot tell apart from a usage of 0.
            return 0;
        }
        public static UInt32 CharToUsage(char ch) {
            String t = String.Empty;
            // Lower-casing in the current culture lets 'A' find the "aA" row. Symbols are left as
            // they are and match the shifted half of the string, so '!' finds "1!" and gives 30.
            t += Char.ToLower(ch, CultureInfo.CurrentCulture);
            foreach(KeyboardKey key in m_keys) {
                // Rows with null Chars are skipped. Because of the first-match rule, '\\' returns
                // 49 and never 100, and both '\n' and '\r' return 40.
                if(!String.IsNullOrEmpty(key.Chars) && key.Chars.Contains(t)) {
                    return key.Usage;
                }
            }
            return 0;
        }
        /// <summary>
        /// Extended keys must be passed in the 0xE0xx form, for example 0xE048 for usage 82 (UP). A
        /// negative int can never equal the unsigned table value, so it returns 0.
        /// </summary>
        public static UInt32 ScanCodeToUsage(int scancode) {
            foreach(KeyboardKey key in m_keys) {
                if(key.Scancode == scancode) {
                    return key.Usage;
                }
            }
            return 0;
        }
    }
}
