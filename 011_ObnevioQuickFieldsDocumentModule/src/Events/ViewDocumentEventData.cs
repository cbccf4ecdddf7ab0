using ViewModels = Obnevio.QuickFields.DocumentModule.ViewModels;
using Microsoft.Practices.Prism.PubSubEvents;

namespace Obnevio.QuickFields.DocumentModule.Events
{
   /// <summary>
   /// This event corresponds to the event that will be triggered and passed to the <see cref="ViewModels.DocumentViewModel"/>.
   /// </summary>
   public class ViewDocumentEventData
   {
      /// <summary>
      /// Page is optional; when it is null, no specific page is scrolled into view.
      /// OnlyIfAlreadyViewingSingleDocument stays false unless it is set after construction.
      /// </summary>
      public ViewDocumentEventData(ViewModels.DocumentViewModel document, ViewModels.PageViewModel page = null)
      {
         this.Document = document;
         this.Page = page;
      }

      /// <summary>
      /// The <see cref="ViewModels.DocumentViewModel"/> being sent the event.
      /// </summary>
      public ViewModels.DocumentViewModel Document { get; private set; }

      /// <summary>
      /// Specific <see cref="ViewModels.PageViewModel"/> to scroll into view when the Document is active.
      /// </summary>
      public ViewModels.PageViewModel Page { get; private set; }

      /// <summary>
      /// If true, the event will only be handled by the <see cref="ViewModels.DocumentViewModel"/> if it's currently in single-document view.
      /// </summary>
      public bool OnlyIfAlreadyViewingSingleDocument { get; set; }
   }
}
