using System.Windows;
using ViewModels = Obnevio.QuickFields.DocumentModule.ViewModels;
using Microsoft.Practices.Prism.PubSubEvents;

namespace Obnevio.QuickFields.DocumentModule.Events
{
   /// <summary>
   /// This event is triggered when a page is dragged in the UI.
   /// </summary>
   public class PageDraggedEvent : PubSubEvent<PageDraggedEventData>
   {
   }

   /// <summary>
   /// This class represents a page that has been dragged in the UI.
   /// </summary>
   public class PageDraggedEventData
   {
      /// <summary>
      /// All three values are fixed at construction.
      /// </summary>
      public PageDraggedEventData(ViewModels.PageViewModel initiatingPage, Event dragEvent, IDataObject dragData)
      {
         this.InitiatingPage = initiatingPage;
         this.DragEvent = dragEvent;
         this.DragData = dragData;
      }

      /// <summary>
      /// The page where the drag event was initiated.
      /// </summary>
      public ViewModels.PageViewModel InitiatingPage { get; private set; }

      /// <summary>
      /// The event that triggered the drag.
      /// </summary>
      public Event DragEvent { get; private set; }

      /// <summary>
      /// Data object passed along with the drag.
      /// </summary>
      public IDataObject DragData { get; private set; }

      /// <summary>
      /// Lets one event type report the start of a drag and either of its outcomes.
      /// </summary>
      public enum Event
      {
         /// <summary>
         /// The action has begun
         /// </summary>
         DragStarted,
         /// <summary>
         /// Action has ended regularly.
         /// </summary>
         DragCompleted,
         /// <summary>
         /// The action was cancelled by the user.
         /// </summary>
         DragCancelled
      }
   }
}
