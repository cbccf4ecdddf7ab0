/*
 * Exposes document-content retrieval and PDF-import options to a settings tab by reading and
 * writing each value directly on the shared Settings object passed to the base class, so
 * ApplySettings has nothing to copy. Two properties are linked: turning RetainDocumentStructure
 * off also turns ImportPDFEDocument off, and turning ImportPDFEDocument on forces
 * RetainDocumentStructure on. Each of those two setters raises a change notification for the other
 * property so the bound controls stay consistent. The remaining setters raise no notification of
 * their own.
 */
using Microsoft.Practices.Prism;

namespace Obnevio.QuickFields.ScanningModule.Dialogs.LFCE.ViewModels
{
  public class DocumentContentViewModel : TabItemViewModelBase
  {
    /// <summary>
    /// Initializes a new instance of the DocumentContentViewModel class.
    /// </summary>
    /// <param name="settings">An Object containing current values for the LFDC Performance Settings dialog.</param>
    public DocumentContentViewModel(Notifications.ShowLFCESettingsNotification settings) : base(Resources.LFCE_NavDocContent, Resources.LFCE_DocumentContent_Desc, settings)
    {
    }

    /// <summary>
    /// Pass-through to Settings; the setter may also clear ImportPDFEDocument so the two options
    /// never disagree.
    /// </summary>
    public bool RetainDocumentStructure
    {
      get
      {
        return Settings.RetainDocumentStructure;
      }
      set
      {
        // Trace: setting false while ImportPDFEDocument is true stores false, then sets
        // ImportPDFEDocument to false. That nested setter's check short-circuits because its value
        // is false, so the two setters never call each other more than once.
        Settings.RetainDocumentStructure = value;
        if(value == false && ImportPDFEDocument)
        {
          // The nested setter raises no notification itself, so the change is announced here for
          // the view.
          ImportPDFEDocument = false;
          OnPropertyChanged(nameof(ImportPDFEDocument));
        }
      }
    }

    /// <summary>
    /// This and the following plain properties read and write Settings directly and raise no
    /// PropertyChanged, so a change made to Settings elsewhere is not pushed to the view through
    /// them.
    /// </summary>
    public bool RetrieveEDocumentFile
    {
      get
      {
        return Settings.RetrieveEDocumentFile;
      }
      set
      {
        Settings.RetrieveEDocumentFile = value;
      }
    }

    public bool RetrieveFields
    {
      get
      {
        return Settings.RetrieveFields;
      }
      set
      {
        Settings.RetrieveFields = value;
      }
    }

    public bool RetrieveTags
    {
      get
      {
        return Settings.RetrieveTags;
      }
      set
      {
        Settings.RetrieveTags = value;
      }
    }

    public bool RetrieveImages
    {
      get
      {
        return Settings.RetrieveImages;
      }
      set
      {
        Settings.RetrieveImages = value;
      }
    }

    public bool RetrieveRotation
    {
      get
      {
        return Settings.RetrieveRotation;
      }
      set
      {
        Settings.RetrieveRotation = value;
      }
    }

    public bool RetrieveText
    {
      get
      {
        return Settings.RetrieveText;
      }
      set
      {
        Settings.RetrieveText = value;
      }
    }

    public bool RetrieveAnnotations
    {
      get
      {
        return Settings.RetrieveAnnotations;
      }
      set
      {
        Settings.RetrieveAnnotations = value;
      }
    }

    public bool ImportPDFImages
    {
      get
      {
        return Settings.ImportPDFImages;
      }
      set
      {
        Settings.ImportPDFImages = value;
      }
    }

    public bool ImportPDFMonoImages
    {
      get
      {
        return Settings.ImportPDFMonoImages;
      }
      set
      {
        Settings.ImportPDFMonoImages = value;
      }
    }

    public bool ImportPDFUseCustomDPI
    {
      get
      {
        return Settings.ImportPDFUseCustomDPI;
      }
      set
      {
        Settings.ImportPDFUseCustomDPI = value;
      }
    }

    /// <summary>
    /// The DPI value is stored as given; no range check is made here.
    /// </summary>
    public int ImportPDFCustomDPI
    {
      get
      {
        return Settings.ImportPDFCustomDPI;
      }
      set
      {
        Settings.ImportPDFCustomDPI = value;
      }
    }

    public bool ImportPDFText
    {
      get
      {
        return Settings.ImportPDFText;
      }
      set
      {
        Settings.ImportPDFText = value;
      }
    }

    public bool FlattenPDF
    {
      get
      {
        return Settings.FlattenPDF;
      }
      set
      {
        Settings.FlattenPDF = value;
      }
    }

    public bool ImportPDFEDocument
    {
      get
      {
        return Settings.ImportPDFEDocument;
      }
      set
      {
        Settings.ImportPDFEDocument = value;
        // Enabling this import requires the retained structure. The reverse link in
        // RetainDocumentStructure stops after one step, because that setter acts only when it is
        // given false.
        if(value && !RetainDocumentStructure)
        {
          RetainDocumentStructure = true;
          OnPropertyChanged(nameof(RetainDocumentStructure));
        }
      }
    }

    public bool ImportPDFAnnotations
    {
      get
      {
        return Settings.ImportPDFAnnotations;
      }
      set
      {
        Settings.ImportPDFAnnotations = value;
      }
    }

    public bool ImportPDFOverwritePages
    {
      get
      {
        return Settings.ImportPDFOverwritePages;
      }
      set
      {
        Settings.ImportPDFOverwritePages = value;
      }
    }
    internal override void ApplySettings()
    {
      //This is handled automatically since we are passing a pointer to the same settings object that is being tracked by the parent view model
    }
  }
}
