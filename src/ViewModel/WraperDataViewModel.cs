/*
 * Exposes the shared WraperData and AppContext instances for binding, fetching both once when the
 * view model is constructed.
 */
using SpeedBall.Model;

namespace SpeedBall.ViewModel
{
    public class WraperDataViewModel
    {
        private AppContext context;
        public WraperData model { get; set; }
 
        public AppContext Appctx
        {
            get { return context; }
            set { context = value; }
        }
        public WraperDataViewModel()
        {
            model = WraperData.GetInstance();
            context = AppContext.GetInstance();
        }
    }
}
