/*
 * Keeps the execution view scrolled to its bottom: each DirectControllerConnectionMessageEvent
 * published through the shared event aggregator scrolls ScrollViewExecution to the end of its
 * content.
 */
using Syrovio.Bt.Core.Contracts;
using Syrovio.Bt.Core.Events;
using Syrovio.Bt.Core.Utils;
using Prism.Events;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Syrovio.Bt.Core.Views.Mucota
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MucotaPhExecutionView : ContentView
    {
        private IEventAggregatorComponent EventAggregator;

        public MucotaPhExecutionView()
        {
            InitializeComponent();

            EventAggregator = ServiceUtils.GetService<IEventAggregatorComponent>();

            EventAggregator.Subscribe<DirectControllerConnectionMessageEvent, DebugMessage>(OnDirectControllerConnectionMessageAsync, ThreadOption.PublisherThread, false);            
        }

        private async void OnDirectControllerConnectionMessageAsync(DebugMessage msg)
        {
            // The message payload is ignored; scrolling the content element to
            // ScrollToPosition.End without animation makes repeated messages jump straight to the
            // newest text.
            await ScrollViewExecution.ScrollToAsync(ScrollViewExecution.Content, ScrollToPosition.End, false);
        }
    }
}
