/*
 * Pairs an ItemInfo with its own IsChecked flag, which raises no change notification.
 */
namespace SpeedBall
{
    public class ItemInfoViewModel
    {
        public ItemInfo ItemInfo { get; set; }
        public bool IsChecked { get; set; }
    }
}
