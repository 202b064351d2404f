/*
 * Names for text lookups are kept as string constants, so a misspelt key fails to compile rather
 * than failing at lookup.
 */
namespace ZalvaNor.Game
{
    /// <summary>
    /// TIDs of the String table; each value is its own name.
    /// </summary>
    public static class StringKey
    {
        /// <summary>
        /// The keys are in alphabetical order, with numbered and suffixed variants right after
        /// their base key.
        /// </summary>
        public const string TID_CLOUT_ADD = "TID_CLOUT_ADD";
        public const string TID_CLOUT_ASK = "TID_CLOUT_ASK";
        public const string TID_CLOUT_NOT_ENOUGH_TIPS = "TID_CLOUT_NOT_ENOUGH_TIPS";
        public const string TID_DECORATION_LOCKED = "TID_DECORATION_LOCKED";
        public const string TID_DECORATION_LOCKED_2 = "TID_DECORATION_LOCKED_2";
        public const string TID_MONEY_NOT_ENOUGH = "TID_MONEY_NOT_ENOUGH";
        public const string TID_MONEY_NOT_ENOUGH_TIPS = "TID_MONEY_NOT_ENOUGH_TIPS";
        public const string TID_NEXT_NOT_UNLOCK_1 = "TID_NEXT_NOT_UNLOCK_1";
        public const string TID_NEXT_NOT_UNLOCK_2 = "TID_NEXT_NOT_UNLOCK_2";
        public const string TID_OFF_LINE_ADD = "TID_OFF_LINE_ADD";
        public const string TID_OFF_LINE_MAX_ADD = "TID_OFF_LINE_MAX_ADD";
        public const string TID_PRE_DECORATION_ID = "TID_PRE_DECORATION_ID";
        public const string TID_PRICE_SELL = "TID_PRICE_SELL";
        public const string TID_TO_CHANGE = "TID_TO_CHANGE";
    }
}
