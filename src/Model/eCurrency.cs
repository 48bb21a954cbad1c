namespace Model
{
    public enum eCurrency
    {
        COINS = 0,
        SAPPHIRES = 1,
        XP = 2,
        /// <summary>
        /// Max equals the number of real currencies; it must stay last, and the earlier values must
        /// keep their order.
        /// </summary>
        Max //Always add new entries above this line and do not change the order
    }
}
