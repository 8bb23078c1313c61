using SpeedBall.ViewModel;

namespace SpeedBall
{
    /// <summary>Shows a reminder message that AppManager hands on.</summary>
    public interface IMessage
    {
        void ShowRevicedMsg(MessageViewModel mvm);
    }
}
