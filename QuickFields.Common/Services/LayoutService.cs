using Microsoft.Practices.Prism.PubSubEvents;
using Obnevio.QuickFields.Events;
using Obnevio.QuickFields.Interfaces;
using Obnevio.QuickFields.Models;

namespace Obnevio.QuickFields.Services
{
    /// <summary>
    /// Holds the default layout and the one layout object in use: loading a layout copies it into
    /// that object, so whoever holds <see cref="CurrentLayout"/> sees the change, and tells the views
    /// (ChangeLayoutEvent: the compact setting, the panes). The views' requests for the compact
    /// setting are answered from that object, and the changes they report are kept in it.
    /// </summary>
    public class LayoutService : ILayoutService
    {
        private readonly LayoutInformation currentLayout = new LayoutInformation();
        private readonly IEventAggregator eventAggregator;

        public LayoutService(IEventAggregator eventAggregator)
        {
            this.eventAggregator = eventAggregator;
            eventAggregator.GetEvent<RequestLayoutInfoEvent>().Subscribe(OnRequestLayoutInfo);
            eventAggregator.GetEvent<LayoutChangedEvent>().Subscribe(OnLayoutChanged);
        }

        public LayoutInformation DefaultLayout { get; set; }

        public LayoutInformation CurrentLayout
        {
            get { return currentLayout; }
        }

        public void LoadLayout(LayoutInformation layout)
        {
            if (layout != null && layout != currentLayout)
            {
                layout.CopyTo(currentLayout);
            }
            if (layout != null)
            {
                eventAggregator.GetEvent<ChangeLayoutEvent>().Publish(new ChangeLayoutEventArgs(string.Empty, LayoutChangeType.Compact, currentLayout.UseCompactLayout));
                eventAggregator.GetEvent<ChangeLayoutEvent>().Publish(new ChangeLayoutEventArgs(string.Empty, LayoutChangeType.Panes, currentLayout));
            }
        }

        private void OnRequestLayoutInfo(RequestLayoutInfoEventArgs e)
        {
            if (e.ChangeType == LayoutChangeType.Compact)
            {
                e.Data = currentLayout.UseCompactLayout;
                e.Handled = true;
            }
        }

        private void OnLayoutChanged(LayoutChangedEventArgs e)
        {
            if (e.ChangeType == LayoutChangeType.Compact)
            {
                currentLayout.UseCompactLayout = (bool)e.Data;
            }
        }
    }
}
