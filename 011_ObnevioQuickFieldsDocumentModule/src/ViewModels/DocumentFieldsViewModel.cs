/*
 * Keeps the field editors for the selected documents in step with those documents and with a
 * metadata connection. Template lists and field view models are built as cold tasks wrapped in
 * BindableTask objects. Those tasks are started when the connection status leaves Loading or when
 * Template is assigned, or at once by RefreshTemplates and RefreshFields. Field edits flow from
 * the view models into every selected document through UpdateFieldValueOnDocuments, which
 * publishes DocumentUpdatedEvent. External document updates and document switches flow the other
 * way through the aggregator subscriptions. Each field's validation errors are copied into the
 * documents' error lists on the UI dispatcher, and the documentsAreChanging flag suppresses
 * write-backs while a document switch is applied.
 */
namespace Obnevio.QuickFields.DocumentModule.ViewModels
{
	using System;
	using System.Collections.Generic;
	using System.Collections.ObjectModel;
	using System.ComponentModel;
	using System.Linq;
	using System.Text.RegularExpressions;
	using System.Threading.Tasks;
	using System.Windows;
	using Obnevio.QuickFields.Configuration;
	using Obnevio.QuickFields.Connection.Utilities;
	using Obnevio.QuickFields.DocumentModule.Events;
	using Obnevio.QuickFields.Enums;
	using Obnevio.QuickFields.Events;
	using Obnevio.QuickFields.ExceptionHandling;
	using Obnevio.QuickFields.Extensions;
	using Obnevio.QuickFields.Interfaces;
	using Obnevio.QuickFields.Models;
	using Obnevio.QuickFields.ViewModels;
	using Microsoft.Practices.Prism.Commands;
	using Microsoft.Practices.Prism.Interactivity.InteractionRequest;
	using Microsoft.Practices.Prism.Mvvm;
	using Microsoft.Practices.Prism.PubSubEvents;

	/// <summary>
	/// View model for the template choice and field editors of the selected documents; nearly every
	/// operation reads the connection and documents from SharedInfo.
	/// </summary>
	public class DocumentFieldsViewModel : BindableBase
	{
		/// <summary>
		/// Shared list returned when there are no documents, no connection or loading failed; the
		/// same instance is handed out each time, so callers get one common object rather than a
		/// fresh list.
		/// </summary>
		private static readonly List<IFieldViewModel> emptyFields = new List<IFieldViewModel>();
		private readonly IFieldsService fieldsService;
		private readonly IDocumentValidationService fieldValidationService;
		private readonly IFieldProcessingService fieldProcessingService;
		private readonly IEventAggregator eventAggregator;
		private readonly InteractionRequest<ChooseFieldsViewModel> addRemoveFieldsRequest;
		private string template;
		private BindableTask<List<string>> templates;
		private BindableTask<List<IFieldViewModel>> fields;
		private bool showUnidentifiedDocumentMessage;
		/// <summary>
		/// Fields dropped during LoadFieldsAsync wait here until the replacement fields task
		/// completes; Fields_PropertyChanged then revalidates each against the documents, which
		/// clears their stale document errors, and empties the list.
		/// </summary>
		private List<IFieldViewModel> removedFields = new List<IFieldViewModel>();

		private bool putFocusInTemplate;
		/// <summary>
		/// Holds at most one callback from FieldsLoadedCommand; a second request made before the
		/// fields finish loading replaces the first.
		/// </summary>
		private Action onFieldsLoadedAction;

		/// <summary>
		/// True only while OnDocumentsChanged applies field values to the documents being left; the
		/// value-changed and validation handlers check it so changes raised during the switch are
		/// not written back to the new selection.
		/// </summary>
		private bool documentsAreChanging;

		public DocumentFieldsViewModel(
			IFieldsService fieldsService,
			IDocumentValidationService fieldValidationService,
			IFieldProcessingService fieldProcessingService,
			IBriviZoManager connManager,
			IConfigurationService configService,
			IEventAggregator eventAggregator)
		{
			this.fieldsService = fieldsService;
			this.fieldValidationService = fieldValidationService;
			this.fieldProcessingService = fieldProcessingService;
			this.eventAggregator       = eventAggregator;

			// The validation subscription passes no thread option, so its handler runs on the
			// publisher's thread and marshals to the UI dispatcher itself; external document
			// updates are delivered on the UI thread because they touch bound field view models.
			this.eventAggregator.GetEvent<DocumentFieldValuesValidationChangedEvent>().Subscribe(this.HandleDocumentFieldValuesValidationChangedEvent);
			this.eventAggregator.GetEvent<DocumentUpdatedEvent>().Subscribe(this.HandleDocumentFieldsUpdated, ThreadOption.UIThread);

			// Connection status changes drive creating and starting the load tasks, and document
			// switches push the shown field values to the documents being left.
			this.eventAggregator.GetEvent<SharedMetadataConnectionInfo.ConnectionIDStatusChangedEvent>().Subscribe(this.OnConnnectionIDStatusChanged);
			this.eventAggregator.GetEvent<SharedMetadataConnectionInfo.DocumentsChangedEvent>().Subscribe(this.OnDocumentsChanged);

			this.RefreshTemplatesCommand = new DelegateCommand(this.RefreshTemplates);
			this.AddRemoveFieldsCommand = new DelegateCommand(this.AddRemoveFields, this.CanAddRemoveFields);
			this.addRemoveFieldsRequest = new InteractionRequest<ChooseFieldsViewModel>();

			this.PutFocusInTemplateCommand = new DelegateCommand<string>(
				(navID) =>
				{
					// Resetting to false first makes SetProperty raise a change even when the flag
					// is already true, so the view reacts to every focus request.
					this.PutFocusInTemplate = false;
					this.PutFocusInTemplate = true;
				},
				this.ShouldTemplateGrabFocus);

			this.FieldsLoadedCommand = new DelegateCommand<Action>(
				callback =>
				{
					// If the fields already loaded successfully the callback runs now; otherwise
					// it is parked and Fields_PropertyChanged dispatches it once the fields task
					// completes.
					if (this.Fields != null && this.Fields.IsSuccessfullyCompleted)
					{
						callback();
					}
					else
					{
						this.onFieldsLoadedAction = callback;
					}
				});
		}

		/// <summary>
		/// Must be set before loading or commands run; most members dereference it, and only the
		/// properties that check for null tolerate it being absent.
		/// </summary>
		public SharedMetadataConnectionInfo SharedInfo { get; set; }

		public ReadOnlyCollection<Document> Documents
		{
			get
			{
				// Works like SharedInfo.Documents  and gets rid of Null reference.
				if (this.SharedInfo == null)
				{
					return null;
				}
				return this.SharedInfo.Documents;
			}
		}

		/// <summary>
		/// With no SharedInfo both HasNoConnections and ConnectionNotFound report true, while
		/// HasConnection needs exactly the single-connection status.
		/// </summary>
		public bool HasNoConnections => this.SharedInfo == null || this.SharedInfo.ConnectionIDStatus == ConnectionIDStatus.NoConnections;

		public bool ConnectionNotFound => this.SharedInfo == null || this.SharedInfo.ConnectionIDStatus == ConnectionIDStatus.ConnectionNotFound;

		public bool HasConnection => this.SharedInfo != null && this.SharedInfo.ConnectionIDStatus == ConnectionIDStatus.SingleConnection;

		public string DocumentFieldsID
		{
			get
			{
				// Only a single selected document yields an identifier, for example document ID 42
				// gives "FieldsLoaded_42"; zero or several documents give an empty string.
				if (this.Documents != null && this.Documents.Count == 1)
				{
					return "FieldsLoaded_" + this.Documents[0].ID;
				}

				return string.Empty;
			}
		}

		public DelegateCommand RefreshTemplatesCommand { get; private set; }

		public DelegateCommand<string> PutFocusInTemplateCommand { get; private set; }

		public DelegateCommand AddRemoveFieldsCommand { get; private set; }

		public IInteractionRequest AddRemoveFieldsRequest => this.addRemoveFieldsRequest;
		public DelegateCommand<Action> FieldsLoadedCommand { get; private set; }

		public string Template
		{
			get => this.template;
			set
			{
				// The result of SetProperty is ignored, so the rest of the setter runs on every
				// assignment, including one that repeats the current value.
				this.SetProperty(ref this.template, value);
				// Assignments made before the templates task has completed successfully, such as
				// those from LoadTemplatesAsync while that task is still running, only store the
				// value and touch neither documents nor fields.
				if (this.AllTemplates != null && this.AllTemplates.IsSuccessfullyCompleted)
				{
					// The multiple-templates placeholder is never written to documents; any other
					// choice, including the no-template entry, becomes each selected document's
					// template and is announced as a Template change.
					if (this.Template != Resources.Fields_MultipleTemplates)
					{
						foreach (Document document in this.Documents)
						{
							document.Template = this.Template;
							this.eventAggregator.GetEvent<DocumentUpdatedEvent>().Publish(new DocumentUpdatedEventArgs(document, DocumentChanges.Template, this, refreshFieldValues: true));
						}
					}

					// A fields task that was created but never started, as after the connection
					// entered Loading, is started rather than replaced; otherwise a new load is
					// built that reuses the current field view models.
					if (this.Fields != null && this.Fields.Task.Status == TaskStatus.Created)
					{
						this.Fields.StartTask();
					}
					else
					{
						this.RefreshFields();
					}
				}
			}
		}

		public BindableTask<List<string>> AllTemplates
		{
			get => this.templates;
			private set
			{
				// The handler moves from the old task to the new one so a stale task finishing
				// later cannot raise IsLoadedAndHasMultipleConnections for the current one.
				if (this.templates != null)
				{
					this.templates.PropertyChanged -= this.AllTemplates_PropertyChanged;
				}

				this.SetProperty(ref this.templates, value);

				if (this.templates != null)
				{
					this.templates.PropertyChanged += this.AllTemplates_PropertyChanged;
				}
			}
		}

		public bool PutFocusInTemplate
		{
			get => this.putFocusInTemplate;
			set => this.SetProperty(ref this.putFocusInTemplate, value);
		}

		/// <summary>
		/// True only with several connections and a loaded template list;
		/// AllTemplates_PropertyChanged raises it when that task completes.
		/// </summary>
		public bool IsLoadedAndHasMultipleConnections => this.SharedInfo != null && this.SharedInfo.ConnectionIDStatus == ConnectionIDStatus.MultipleConnections && this.AllTemplates != null && this.AllTemplates.IsSuccessfullyCompleted;

		public BindableTask<List<IFieldViewModel>> Fields
		{
			get => this.fields;
			private set
			{
				// Reassigning the same task is ignored, so the completion handler is never
				// attached twice to one task.
				if (this.fields != value)
				{
					if (this.fields != null)
					{
						this.fields.PropertyChanged -= this.Fields_PropertyChanged;
					}

					this.SetProperty(ref this.fields, value);

					if (this.fields != null)
					{
						this.fields.PropertyChanged += this.Fields_PropertyChanged;
					}
				}
			}
		}

		public bool ShowUnidentifiedDocumentMessage
		{
			get => this.showUnidentifiedDocumentMessage;
			private set => this.SetProperty(ref this.showUnidentifiedDocumentMessage, value);
		}

		public string UnidentifiedDocumentMessage
		{
			get
			{
				// ConnectionNotFound is tested first, so a missing SharedInfo, which makes both
				// flags true, yields the document-class-not-found message.
				if (this.ConnectionNotFound)
				{
					return Resources.Fields_DocumentClassNotFound;
				}
				else if (this.HasNoConnections)
				{
					return Resources.Fields_DocumentMustBeIdentified;
				}
				else
				{
					return string.Empty;
				}
			}
		}

		/// <summary>
		/// Adding or removing fields needs a single connection and successfully loaded fields,
		/// because the chooser starts from the loaded field names.
		/// </summary>
		private bool CanAddRemoveFields() => this.HasConnection && this.Fields != null && this.Fields.IsSuccessfullyCompleted;

		/// <summary>
		/// Returns the document class's template name, its field designs converted to definitions,
		/// and the properties themselves; an empty class name or no properties yields an empty
		/// template, an empty definition list and null properties.
		/// </summary>
		private async Task<GetFieldDefinitionsData> GetDocumentClassFieldDefinitions(string documentClass)
		{
			if (!string.IsNullOrEmpty(documentClass))
			{
				DocumentProperties documentProperties = await this.SharedInfo.GetDocumentClassPropertiesAsync(documentClass);
				if (documentProperties != null)
				{
					string template = documentProperties.Template.Name;
					// Select is deferred, so each design is converted only when FieldDefinitions
					// is enumerated.
					IEnumerable<FieldDefinition> fieldDefinitions = documentProperties.Fields.Select(f => f.Convert());
					return new GetFieldDefinitionsData
					{
						Template = template,
						FieldDefinitions = fieldDefinitions,
						DocumentProperties = documentProperties,
					};
				}
			}

			return new GetFieldDefinitionsData
			{
				Template = string.Empty,
				FieldDefinitions = new List<FieldDefinition>(),
				DocumentProperties = null,
			};
		}

		/// <summary>
		/// Builds a cold template task and publishes it through AllTemplates, so bindings and the
		/// completion handler attach before it runs, then starts it on the thread pool.
		/// </summary>
		private void RefreshTemplates()
		{
			try
			{
				Task<List<string>> loadTask = this.CreateLoadTemplatesTask();
				this.AllTemplates = new BindableTask<List<string>>(loadTask);
				Task.Run(() => this.AllTemplates.StartTask());
			}
			catch (Exception e)
			{
				e.HandleMetadataException();
			}
		}

		private void AllTemplates_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			// The handler detaches after the first IsCompleted notification, so each templates
			// task raises the derived property once.
			if (e.PropertyName == nameof(this.AllTemplates.IsCompleted))
			{
				this.AllTemplates.PropertyChanged -= this.AllTemplates_PropertyChanged;
				this.OnPropertyChanged(nameof(this.IsLoadedAndHasMultipleConnections));
			}
		}

		private void Fields_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			// When a fields task completes, the parked callback is queued and cleared and the
			// add/remove command is re-evaluated. Document errors are then rebuilt for every
			// loaded field, groups included, and for every field dropped by the load.
			if (e.PropertyName == nameof(this.Fields.IsCompleted))
			{
				this.Fields.PropertyChanged -= this.Fields_PropertyChanged;
				if (this.onFieldsLoadedAction != null)
				{
					// ApplicationIdle priority lets the newly bound fields render before the
					// callback runs.
					Application.Current.Dispatcher.BeginInvoke(this.onFieldsLoadedAction, System.Windows.Threading.DispatcherPriority.ApplicationIdle);
					this.onFieldsLoadedAction = null;
				}

				this.AddRemoveFieldsCommand.RaiseCanExecuteChanged();

				// Grouped fields are visited one by one because errors are kept per field name,
				// not per group.
				foreach (IFieldViewModel field in this.Fields.Result)
				{
					if (field is FieldGroupCollectionViewModel)
					{
						foreach (IFieldViewModel fieldInGroup in ((FieldGroupCollectionViewModel)field).Fields)
						{
							this.HandleDocumentFieldValuesValidationChangedEvent(this.Documents, fieldInGroup);
						}
					}
					else
					{
						this.HandleDocumentFieldValuesValidationChangedEvent(this.Documents, field);
					}
				}

				foreach (IFieldViewModel fieldTemp in this.removedFields)
				{
					this.HandleDocumentFieldValuesValidationChangedEvent(this.Documents, fieldTemp);
				}

				this.removedFields.Clear();
			}
		}

		/// <summary>
		/// Opens the field chooser with the names of all loaded fields, groups flattened, and the
		/// documents' templates. On confirmation a background task keeps, drops and adds fields and
		/// regroups them; assigning it to Fields attaches the completion handler.
		/// </summary>
		private void AddRemoveFields()
		{
			try
			{
				if (this.CanAddRemoveFields())
				{
					var existingFieldNames = this.ExtractFieldViewModels(this.Fields.Result)
						.Select(fvm => fvm.Name);
					List<string> documentTemplates = this.GetDocumentTemplates(this.Documents);

					// Documents and connection are captured now so the background update works on
					// the selection the chooser was opened for.
					var documents = this.Documents;
					string connectionID = this.SharedInfo.ConnectionID;
					var chooseFieldsViewModel = new ChooseFieldsViewModel(this.fieldsService, connectionID, existingFieldNames, documentTemplates, isChoosingDocumentFields: true);
					this.addRemoveFieldsRequest.Raise(
						chooseFieldsViewModel,
						(modifiedViewModel) =>
						{
							if (modifiedViewModel.Confirmed)
							{
								IEnumerable<FieldDefinition> selectedFields = modifiedViewModel.IncludedFields;
								if (selectedFields != null)
								{
									// Groups are flattened so UpdateFields compares single fields
									// by name; ApplyFieldGroups rebuilds the groups afterwards.
									IEnumerable<IFieldViewModel> existingFields = this.ExtractFieldViewModels(this.Fields.Result);

									var bindableTask = new BindableTask<List<IFieldViewModel>>(Task.Run(() =>
									{
										try
										{
											// Blocking on Result happens on a thread-pool thread
											// here; any failure shows an error and leaves the
											// shared empty field list.
											var updateFieldsResult = this.UpdateFields(selectedFields, existingFields, connectionID, documents).Result;
											return this.ApplyFieldGroups(updateFieldsResult);
										}
										catch (Exception e)
										{
											new Exception(Resources.Error_FailedToGetFieldDefinitions, e).DisplayUIException("FieldsFailed", null, NotificationSeverity.Error);
											e.HandleMetadataException();
											return emptyFields;
										}
									}));

									// After the update finishes, the fields from before the dialog
									// are revalidated on the UI thread, so errors of fields
									// removed from the documents are cleared.
									bindableTask.ContinueWith(t =>
									{
										Application.Current.Dispatcher.Invoke(() =>
										{
											foreach (IFieldViewModel fieldViewModel in existingFields)
											{
												this.HandleDocumentFieldValuesValidationChangedEvent(this.Documents, fieldViewModel);
											}
										});
									});

									this.Fields = bindableTask;
								}
							}
						});
				}
			}
			catch (Exception exception)
			{
				exception.HandleMetadataException();
			}
		}

		/// <summary>
		/// Yields top-level FieldViewModel entries and each member of a group, converted with as;
		/// top-level entries of other types are skipped.
		/// </summary>
		private IEnumerable<FieldViewModel> ExtractFieldViewModels(List<IFieldViewModel> fieldViewModels)
		{
			foreach (IFieldViewModel viewModel in fieldViewModels)
			{
				if (viewModel is FieldViewModel)
				{
					yield return viewModel as FieldViewModel;
				}
				else if (viewModel is FieldGroupCollectionViewModel)
				{
					foreach (IFieldViewModel fieldInGroup in ((FieldGroupCollectionViewModel)viewModel).Fields)
					{
						yield return fieldInGroup as FieldViewModel;
					}
				}
			}
		}

		/// <summary>
		/// Splits the previous fields into kept and dropped by whether a selected definition has
		/// the same name; dropped fields are cleaned up and removed from every document. Selected
		/// names with no kept field become new FieldViewModel instances whose default value is
		/// first written into the documents.
		/// </summary>
		private async Task<List<IFieldViewModel>> UpdateFields(
			IEnumerable<FieldDefinition> selectedFields,
			IEnumerable<IFieldViewModel> existingFields,
			string connectionID,
			ReadOnlyCollection<Document> documents)
		{
			List<IFieldViewModel> updatedFieldList = new List<IFieldViewModel>();
			foreach (IFieldViewModel existingField in existingFields)
			{
				if (selectedFields.Any(f => f.Name == existingField.Name))
				{
					updatedFieldList.Add(existingField);
				}
				else
				{
					existingField.CleanUp();
					foreach (Document document in documents)
					{
						document.RemoveField(existingField.Name);
					}
				}
			}

			// Get field definitions details for new fields
			var fieldsToAdd = new List<FieldDefinition>();
			foreach (FieldDefinition selectedField in selectedFields)
			{
				if (!updatedFieldList.Any(f => f.Name == selectedField.Name))
				{
					fieldsToAdd.Add(selectedField);
				}
			}

			// The common document class supplies ranks, masks and visibility for the new
			// definitions, and its template name decides the sort below.
			string documentClass = this.SharedInfo.GetCommonDocumentClass(documents, out _);
			string docClassTemplate = await this.ApplyDocumentClassFieldSettings(documentClass, fieldsToAdd);

			// Set to first value if there are no existing values
			foreach (var definition in fieldsToAdd)
			{
				// The default is wrapped as a one-element list even when it is null, so each
				// document receives a value list for the new field.
				var defaultValue = new List<object>();
				defaultValue.Add(definition.DefaultValue);
				this.UpdateFieldValueOnDocuments(documents, definition.Name, defaultValue);

				var fieldVM = new FieldViewModel(
					this.fieldsService,
					this.fieldValidationService,
					this.eventAggregator,
					connectionID,
					definition,
					defaultValue,
					hasMultipleDifferentValues: false,
					isRequiredByTemplate: false,
					groupID: 0)
				{
					IsDefaultField = definition.IsDefault,
					IsTemplateField = false,
					RankWithinTemplate = int.MaxValue,
				};

				fieldVM.UpdateRealTimeProcessStatuses(this.fieldProcessingService, documentClass);
				fieldVM.DocumentFieldValuesChanged += this.HandleDocumentFieldValuesChangedEvent;
				updatedFieldList.Add(fieldVM);
			}

			List<string> templates = this.GetDocumentTemplates(documents);
			// Document-class order applies only when all documents share one template equal to the
			// class's template, for example all on "Invoice" with a class whose template is
			// "Invoice"; otherwise template fields come first, then the rest by name.
			if (templates.Count == 1 ? docClassTemplate == templates[0] : false)
			{
				updatedFieldList.Sort(this.SortFieldsInDocClassOrder);
			}
			else
			{
				updatedFieldList.Sort(this.SortFieldsAlphabetically);
			}

			// Only visible, editable, ungrouped fields get navigation handlers here.
			this.InitializeNextAndPreviousFieldProperties(updatedFieldList);

			foreach (Document document in documents)
			{
				// Notify other modules like Conditional Processing
				this.eventAggregator.GetEvent<DocumentUpdatedEvent>().Publish(new DocumentUpdatedEventArgs(document, DocumentChanges.Template, this, refreshFieldValues: true));
			}

			return updatedFieldList;
		}

		/// <summary>
		/// Returns the template selector's choices: the no-template entry, then the connection's
		/// templates, and, when documents disagree, the multiple-templates entry, which also
		/// becomes the selection. Documents on "A" and "B" with the service returning A, B, C give
		/// no-template, A, B, C, multiple-templates.
		/// </summary>
		private async Task<List<string>> LoadTemplatesAsync(string connectionID, ReadOnlyCollection<Document> documents)
		{
			bool noCommonConnection = false;
			List<string> allTemplates = new List<string>();
			if (!string.IsNullOrEmpty(connectionID))
			{
				// Only AggregateException is handled here; other exceptions leave the method and
				// are handled by the task built in CreateLoadTemplatesTask.
				Task<IEnumerable<string>> loadAllTemplates = this.fieldsService.GetAllTemplatesAsync(connectionID);
				try
				{
					IEnumerable<string> templatesResult = await loadAllTemplates;
					allTemplates.AddRange(templatesResult);
				}
				catch (AggregateException ex)
				{
					new Exception(Resources.Error_FailedToGetTemplates, ex).DisplayUIException("TemplatesFailed", null, NotificationSeverity.Error);
					ex.HandleMetadataException();
				}
			}
			else
			{
				noCommonConnection = true;
			}

			allTemplates.Insert(0, Resources.Fields_NoTemplate);

			List<string> templates = this.GetDocumentTemplates(documents);
			if (templates.Count > 1)
			{
				allTemplates.Add(Resources.Fields_MultipleTemplates);
				// While this load is still running, the Template setter only stores the value,
				// because it waits for AllTemplates to complete.
				this.Template = Resources.Fields_MultipleTemplates;

				if (this.HasNoConnections || this.ConnectionNotFound)
				{
					this.ShowUnidentifiedDocumentMessage = true;
				}
				else
				{
					this.ShowUnidentifiedDocumentMessage = false;
				}
			}
			else if (templates.Count == 1)
			{
				// A document without a template is shown as the no-template entry;
				// GetDocumentTemplates has already turned null into an empty string.
				if (templates[0] == string.Empty)
				{
					this.Template = Resources.Fields_NoTemplate;
				}
				else
				{
					// Without a connection ID only the document's own template can be offered, so
					// the list shrinks to that one name, losing the no-template entry too.
					if (noCommonConnection)
					{
						// The templates could not be loaded, so we can only show the 
						// template from the one doc
						allTemplates.Clear();
						allTemplates.Add(templates[0]);
					}

					this.Template = templates[0];
				}

				// The unidentified-document message shows when there are no connections or the
				// connection was not found; with no documents it is always hidden.
				if (this.HasNoConnections || this.ConnectionNotFound)
				{
					this.ShowUnidentifiedDocumentMessage = true;
				}
				else
				{
					this.ShowUnidentifiedDocumentMessage = false;
				}
			}
			else
			{
				this.ShowUnidentifiedDocumentMessage = false;
			}

			return allTemplates;
		}

		/// <summary>
		/// Starts a new field load at once, passing the loaded fields for reuse when the current
		/// task succeeded, or null otherwise.
		/// </summary>
		private void RefreshFields()
		{
			List<IFieldViewModel> existingFields = null;
			if (this.Fields != null && this.Fields.IsSuccessfullyCompleted)
			{
				existingFields = this.Fields.Result;
			}

			Task<List<IFieldViewModel>> loadTask = this.CreateLoadFieldsTask(existingFields);
			this.Fields = new BindableTask<List<IFieldViewModel>>(loadTask);
			this.Fields.StartTask();
			this.OnPropertyChanged(nameof(this.Fields));
		}

		/// <summary>
		/// Builds the ordered, grouped field view models for the documents. It gathers template
		/// metadata, decides which names need new view models and which existing ones to keep or
		/// drop, and creates new ones with values merged across documents. It then updates kept
		/// ones, sorts, picks a default field, groups and wires navigation; with no documents it
		/// returns the shared empty list.
		/// </summary>
		private async Task<List<IFieldViewModel>> LoadFieldsAsync(string connectionID, ReadOnlyCollection<Document> documents, List<IFieldViewModel> existingFields)
		{
			if (documents.Any())
			{
				List<string> templates = this.GetDocumentTemplates(documents);

				IDictionary<string, IList<string>> fieldDependencies = null;
				List<string> templateRequiredFields = new List<string>();
				IDictionary<string, KeyValuePair<int, string>> fieldGroupIDs = new Dictionary<string, KeyValuePair<int, string>>();

				bool isSingleDocument = documents.Count == 1;
				// Dependencies, groups and required fields come only from one real template shared
				// by all documents; otherwise fieldDependencies stays null and no field becomes
				// dynamic.
				if (templates.Count == 1 && !string.IsNullOrEmpty(connectionID) && !string.IsNullOrEmpty(templates[0]) && templates[0] != Resources.Fields_NoTemplate)
				{
					fieldDependencies = await this.fieldsService.GetFieldDependenciesAsync(connectionID, templates[0]);
					fieldGroupIDs = await this.fieldsService.GetTemplateFieldGroups(connectionID, templates[0]);
					IEnumerable<string> requiredFields = await this.fieldsService.GetTemplateRequiredFieldsAsync(connectionID, templates[0]);
					if (requiredFields != null)
					{
						templateRequiredFields.AddRange(requiredFields);
					}
				}

				GetFieldNamesData fieldNamesData = await this.GetFieldNamesAsync(documents, templates, connectionID);
				List<string> fieldNames = fieldNamesData.FieldNames;
				// Every gathered name starts as a candidate for a new view model; reusing an
				// existing view model takes its name off this list.
				List<string> fieldsToAdd = new List<string>(fieldNames);
				List<string> fieldsToRemove = new List<string>();

				if (existingFields != null)
				{
					// Existing fields still in the template, or that never were template fields,
					// are reused, except dependent or dynamic ones, which are dropped and rebuilt
					// so their list rows refresh.
					foreach (IFieldViewModel eF in existingFields)
					{
						// remove any default or current field values not in the template or doc classes
						if (fieldNamesData.TemplateFields.Contains(eF.Name) || !eF.IsTemplateField)
						{
							if ((fieldDependencies != null && fieldDependencies.ContainsKey(eF.Name)) || eF is DynamicFieldViewModel)
							{
								// in order to refresh the list item rows, we remove and add the field back in, instead of
								// just calling the RefreshListValues() method
								fieldsToRemove.Add(eF.Name);
							}
							else
							{
								// do not remove any other fields or update the name, watermark text because it is likely already the right one
								// from the template doc class
								fieldsToAdd.Remove(eF.Name);
							}
						}
						else
						{
							// This field is not included in what we should have because it is a doc class value
							// that does no match the doc we're trying to identify/update
							if (eF is DynamicFieldViewModel && !eF.IsEmpty && !eF.IsValueDefault)
							{
								// A former template field no longer in the template is rebuilt if
								// it is dynamic with a real value; otherwise it is not re-added,
								// and it is dropped when empty or at its default, or kept as it is
								// when it holds another value.
								fieldsToRemove.Add(eF.Name);
							}
							else
							{
								// if this field is set to either the empty default or just any other non-template default, we don't want to keep it
								fieldsToAdd.Remove(eF.Name);
								if (eF.IsEmpty || eF.IsValueDefault)
								{
									fieldsToRemove.Add(eF.Name);
								}
							}
						}
					}
				}

				bool overridedocClass = false;
				List<IFieldViewModel> fields = new List<IFieldViewModel>();

				// New view models are built only when a connection and a common document class
				// exist; otherwise only reused fields remain.
				if (fieldsToAdd.Count > 0)
				{
					string documentClass = this.SharedInfo.GetCommonDocumentClass(documents, out bool isCommonDocClassAbsent);
					if (!string.IsNullOrEmpty(connectionID) && !string.IsNullOrEmpty(documentClass))
					{
						var fieldDefinitionsForFieldsToAdd = new List<FieldDefinition>();
						GetFieldDefinitionsData fieldDefinitionData = null;
						// Document-class definitions are fetched only when the documents share a
						// class and a single template; only their DocumentProperties are used
						// later, so ApplyDocumentClassFieldSettings need not look them up again.
						if (!isCommonDocClassAbsent && templates.Count == 1)
						{
							fieldDefinitionData = await this.GetDocumentClassFieldDefinitions(documentClass);
						}

						if (fieldsToAdd.Count > 0)
						{
							try
							{
								var fieldsToGetDefFor = new List<string>(fieldsToAdd);
								foreach (FieldDefinition r in fieldDefinitionsForFieldsToAdd)
								{
									fieldsToGetDefFor.Remove(r.Name);
								}

								// One request fetches the definitions for all names still to add.
								IEnumerable<FieldDefinition> fieldDefsResult = await this.fieldsService.GetFieldDefinitionsAsync(connectionID, fieldsToGetDefFor);
								fieldDefinitionsForFieldsToAdd.AddRange(fieldDefsResult);
							}
							catch (AggregateException ex)
							{
								new Exception(Resources.Error_FailedToGetFieldDefinitions, ex).DisplayUIException("FieldsFailed", null, NotificationSeverity.Error);
								ex.HandleMetadataException();
							}
						}

						string docClassTemplate = await this.ApplyDocumentClassFieldSettings(documentClass, fieldDefinitionsForFieldsToAdd, fieldDefinitionData != null ? fieldDefinitionData.DocumentProperties : null);
						// As in UpdateFields, document-class order applies only when the lone
						// template equals the class's template.
						overridedocClass = templates.Count == 1 ? docClassTemplate == templates[0] : false;

						foreach (FieldDefinition definition in fieldDefinitionsForFieldsToAdd)
						{
							bool valuesConflict;
							// For several documents this is the shared value list, or a single
							// null with valuesConflict set when any two documents differ.
							List<object> valuesList = this.GetFieldValuesByName(documents, definition.Name, out valuesConflict);

							if (!isSingleDocument && fieldGroupIDs.ContainsKey(definition.Name))
							{
								if (fieldGroupIDs[definition.Name].Key > 0)
								{
									// The conflict is overriden with a group ID because each value set is distinct from any
									// of the other fields, and it is not possible to just have one enhanced group list by clearing the value
									// from each document for just one field
									valuesConflict = true;
								}
							}

							bool resetField = false;
							// A field counts as empty when its list is null, empty, or holds only
							// nulls and empty strings, for example [null, ""].
							if (valuesList == null || valuesList.Count == 0 ||
								valuesList.All(x => (x == null || ((x is string) && string.IsNullOrEmpty((string)x)))))
							{
								valuesList = new List<object>();

								// If the field had no value, and the existing field has validation errors, need to overwrite and prempt running validation on EnsureHasOneEmptyValue()
								if (existingFields != null)
								{
									// A collection default is copied element by element, while a
									// scalar default becomes a one-element list.
									if (definition.DefaultValue is IEnumerable<object>)
									{
										valuesList.AddRange((IEnumerable<object>)definition.DefaultValue);
									}
									else
									{
										valuesList.Add(definition.DefaultValue);
									}

									// do not revalidate just because we're stuffing the fake values into the doc collection
									this.UpdateFieldValueOnDocuments(documents, definition.Name, valuesList);
								}
								else
								{
									// this case will happen when adding fields, and we just need a placeholder for the when the true values are manually loaded
									valuesList.Add(null);
								}
							}

							// Fields with dependencies become DynamicFieldViewModel, which also
							// receives the dependency names, its group ID when listed and the
							// first template name; all others become FieldViewModel.
							bool isTemplateRequired = templateRequiredFields.Contains(definition.Name);
							if (fieldDependencies != null && fieldDependencies.ContainsKey(definition.Name))
							{
								var fieldVM = new DynamicFieldViewModel(
									this.fieldsService,
									this.fieldValidationService,
									this.eventAggregator,
									connectionID,
									definition,
									valuesList,
									valuesConflict,
									isTemplateRequired,
									fieldDependencies[definition.Name],
									fieldGroupIDs.ContainsKey(definition.Name) ? fieldGroupIDs[definition.Name].Key : 0,
									templates.Count > 0 ? templates[0] : string.Empty)
								{
									IsDefaultField = definition.IsDefault,
									IsTemplateField = fieldNamesData.TemplateFields.Contains(definition.Name),
									RankWithinTemplate = fieldNamesData.TemplateFields.Contains(definition.Name) ? fieldNamesData.TemplateFields.IndexOf(definition.Name) : int.MaxValue,
								};

								fieldVM.UpdateRealTimeProcessStatuses(this.fieldProcessingService, documentClass);
								fieldVM.DocumentFieldValuesChanged += this.HandleDocumentFieldValuesChangedEvent;

								if (isSingleDocument)
								{
									// A field the single document does not contain yet keeps its
									// default verification state.
									Models.Field docField = documents[0].Fields.FirstOrDefault(f => f.Name == definition.Name);
									if (docField != null)
									{
										fieldVM.IsUnverified = !docField.IsVerified;
									}
								}

								// Both paths add the view model; the group path also copies the
								// group's ID and name.
								if (fieldGroupIDs.ContainsKey(fieldVM.Name))
								{
									if (fieldGroupIDs[fieldVM.Name].Key > 0)
									{
										fieldVM.GroupID = fieldGroupIDs[fieldVM.Name].Key;
										fieldVM.GroupName = fieldGroupIDs[fieldVM.Name].Value;
										fields.Add(fieldVM);
										continue;
									}
								}

								fields.Add(fieldVM);
							}
							else
							{
								// Group ID 0 means ungrouped; an entry with key 0 or less leaves
								// the field ungrouped, and the chosen ID is also stored on the
								// definition.
								int fieldGroupID = 0;
								string fieldGroupName = string.Empty;
								if (fieldGroupIDs.ContainsKey(definition.Name))
								{
									if (fieldGroupIDs[definition.Name].Key > 0)
									{
										fieldGroupID = fieldGroupIDs[definition.Name].Key;
										fieldGroupName = fieldGroupIDs[definition.Name].Value;
									}
								}

								definition.GroupId = fieldGroupID;
								var fieldVM = new FieldViewModel(
									this.fieldsService,
									this.fieldValidationService,
									this.eventAggregator,
									connectionID,
									definition,
									valuesList,
									valuesConflict,
									isTemplateRequired,
									fieldGroupID)
								{
									GroupName = fieldGroupName,
									IsDefaultField = definition.IsDefault,
									IsTemplateField = fieldNamesData.TemplateFields.Contains(definition.Name),
									RankWithinTemplate = fieldNamesData.TemplateFields.Contains(definition.Name) ? fieldNamesData.TemplateFields.IndexOf(definition.Name) : int.MaxValue,
								};

								fieldVM.UpdateRealTimeProcessStatuses(this.fieldProcessingService, documentClass);
								fieldVM.DocumentFieldValuesChanged += this.HandleDocumentFieldValuesChangedEvent;

								// In a single-document selection the verification state comes from
								// that document's field when it has one.
								if (isSingleDocument)
								{
									Models.Field docField = documents[0].Fields.FirstOrDefault(f => f.Name == definition.Name);
									if (docField != null)
									{
										fieldVM.IsUnverified = !docField.IsVerified;
									}
								}

								fields.Add(fieldVM);
							}
						}
					}
				}

				// Dropped names that are not being rebuilt are removed from every document; names
				// still listed for adding stay on the documents so the rebuilt view model keeps
				// their values.
				if (fieldsToRemove.Count > 0)
				{
					foreach (string removeE in fieldsToRemove)
					{
						if (!fieldsToAdd.Contains(removeE))
						{
							// do not revalidate just because we're removing the field manually
							// we'll revalidate if the recently created field VM should be recreated
							this.UpdateFieldValueOnDocuments(documents, removeE, null, true);
						}
					}
				}

				if (existingFields != null)
				{
					foreach (IFieldViewModel field in existingFields)
					{
						if (fieldsToRemove.Contains(field.Name))
						{
							// Clean-up runs on the UI dispatcher, and the field is queued in
							// removedFields for revalidation once the new task completes.
							Application.Current.Dispatcher.Invoke(() =>
							{
								field.CleanUp();
								this.removedFields.Add(field);
							});
						}
						else
						{
							// Reused fields take template membership, required state and rank from
							// the current template so sorting treats them like new ones.
							field.IsTemplateField = fieldNamesData.TemplateFields.Contains(field.Name);
							field.IsRequiredByTemplate = templateRequiredFields.Contains(field.Name);
							field.RankWithinTemplate = fieldNamesData.TemplateFields.Contains(field.Name) ? fieldNamesData.TemplateFields.IndexOf(field.Name) : int.MaxValue;

							if (fieldGroupIDs.ContainsKey(field.Name))
							{
								if (fieldGroupIDs[field.Name].Key > 0)
								{
									// An existing field with a positive group ID that is not a
									// FieldViewModel is not carried into the new list.
									if (!(field is FieldViewModel fvm))
									{
										continue;
									}

									fvm.GroupID = fieldGroupIDs[field.Name].Key;
									fvm.GroupName = fieldGroupIDs[field.Name].Value;
									fields.Add(field);
									continue;
								}
							}

							fields.Add(field);
						}
					}
				}

				// Sort based on items added from document class & removed from document class
				if (overridedocClass)
				{
					// overridedocClass is only set when new view models were built, so a reload
					// that only reuses fields sorts template fields first.
					fields.Sort(this.SortFieldsInDocClassOrder);
				}
				else
				{
					fields.Sort(this.SortFieldsAlphabetically);
				}

				// if there is no default field, recreate a default field
				if (!fields.Any(x => x.IsDefaultField))
				{
					// Sorting happens before this, so the fallback default is the first visible,
					// editable field in display order.
					foreach (IFieldViewModel field in fields)
					{
						// do not assign a hidden field to be the default field
						if (!field.IsHidden && !field.IsReadOnly)
						{
							field.IsDefaultField = true;
							break;
						}
					}
				}

				// if there is no current field, set the current field name to be the default
				if (!fields.Any(x => x.IsCurrentField))
				{
					IFieldViewModel currentFieldCandidate = fields.FirstOrDefault(x => x.IsDefaultField);
					if (currentFieldCandidate != null)
					{
						// The current field name is stored on the fields service, not on a view
						// model.
						this.fieldsService.CurrentField = currentFieldCandidate.Name;
					}
				}

				// Grouping comes after sorting and defaulting, so a group appears where its first
				// member sorted.
				List<IFieldViewModel> result = this.ApplyFieldGroups(fields);

				this.InitializeNextAndPreviousFieldProperties(result);
				if (templates.Count == 1)
				{
					// Dynamic list values are refreshed from the current values only when all
					// documents share one template.
					this.RefreshDynamicFieldsListValues(templates[0], result);
				}

				return result;
			}

			return emptyFields;
		}

		/// <summary>
		/// Names gathered by GetFieldNamesAsync: every field name to show, and the template's own
		/// fields in template order, whose positions become RankWithinTemplate.
		/// </summary>
		private class GetFieldNamesData
		{
			public List<string> FieldNames { get; set; }

			public List<string> TemplateFields { get; set; }
		}

		/// <summary>
		/// Keeps ungrouped FieldViewModel entries in place and puts a FieldGroupCollectionViewModel
		/// holding all members of a group where that group's first member stood. Later members are
		/// skipped and entries that are not FieldViewModel are left out; A(0), B(3), C(0), D(3)
		/// become A, group 3 of B and D, C.
		/// </summary>
		private List<IFieldViewModel> ApplyFieldGroups(IEnumerable<IFieldViewModel> fields)
		{
			var result = new List<IFieldViewModel>();
			var groupIDAdded = new HashSet<int>();
			foreach (IFieldViewModel fieldViewModel in fields)
			{
				if (fieldViewModel is FieldViewModel fvm)
				{
					if (fvm.GroupID == 0)
					{
						result.Add(fvm);
					}
					else if (!groupIDAdded.Contains(fvm.GroupID))
					{
						groupIDAdded.Add(fvm.GroupID);
						var fieldGroups = new FieldGroupCollectionViewModel(
							fields.Where(f => f is FieldViewModel && ((FieldViewModel)f).GroupID == fvm.GroupID),
							fvm.GroupID,
							fvm.GroupName);

						// The group collection gets its own navigation and value-changed handlers,
						// because InitializeNextAndPreviousFieldProperties only wires ungrouped
						// fields.
						fieldGroups.NextFieldNavigationRequest += this.DocumentFieldsViewModel_NextFieldNavigationRequest;
						fieldGroups.PreviousFieldNavigationRequest += this.DocumentFieldsViewModel_PreviousFieldNavigationRequest;
						fieldGroups.DocumentFieldValuesChanged += this.HandleDocumentFieldValuesChangedEvent;

						result.Add(fieldGroups);
					}
				}
			}

			return result;
		}

		/// <summary>
		/// Distinct templates of the documents in first-seen order, null treated as empty;
		/// templates null, "A", "", "A" give "" then "A". Null documents give an empty list.
		/// </summary>
		private List<string> GetDocumentTemplates(IEnumerable<Document> documents)
		{
			List<string> templates = new List<string>();
			if (documents != null)
			{
				foreach (Document document in documents)
				{
					var documentTemplate = string.IsNullOrEmpty(document.Template) ? string.Empty : document.Template;
					if (!templates.Contains(documentTemplate))
					{
						templates.Add(documentTemplate);
					}
				}
			}

			return templates;
		}

		/// <summary>
		/// With several templates, each document contributes only fields outside its own template,
		/// so no template's fields are pulled in and TemplateFields stays empty. With one real
		/// template, its fields are added along with every document field name, the HashSet
		/// dropping duplicates. Without a connection ID both lists are empty.
		/// </summary>
		private async Task<GetFieldNamesData> GetFieldNamesAsync(IEnumerable<Document> documents, List<string> templates, string connectionID)
		{
			var fieldNames = new HashSet<string>();
			var templateFields = new List<string>();

			if (!string.IsNullOrEmpty(connectionID))
			{
				if (templates.Count > 1)
				{
					// When multiple documents are selected and they have different templates,
					// only load the fields that are not in their templates currently. This
					// prevents the switching of the template unless the user explicitly does so.

					foreach (Document document in documents)
					{
						var tf = new List<string>();
						// Documents with no template or the not-assigned marker contribute all
						// their fields.
						if (!string.IsNullOrEmpty(document.Template) && !document.Template.Equals(Resources.NoTemplateAssigned, StringComparison.OrdinalIgnoreCase))
						{
							try
							{
								IEnumerable<string> documentTemplateFields = await this.fieldsService.GetTemplateFieldsAsync(connectionID, document.Template);
								tf = new List<string>(documentTemplateFields);
							}
							catch (AggregateException ex)
							{
								new Exception(string.Format(Resources.Error_FailedToGetTemplateFields, document.Template), ex).DisplayUIException("TemplateFieldsFailed", null, NotificationSeverity.Error);
								ex.HandleMetadataException();
							}
						}

						FieldCollection docFields = document.Fields;
						for (int i = 0; docFields != null && i < docFields.Count; i++)
						{
							if (!tf.Contains(docFields[i].Name))
							{
								fieldNames.Add(docFields[i].Name);
							}
						}
					}
				}
				else
				{
					if (templates.Count == 1 && templates[0] != string.Empty && templates[0] != Resources.Fields_NoTemplate)
					{
						try
						{
							IEnumerable<string> templateFieldsResult = await this.fieldsService.GetTemplateFieldsAsync(connectionID, templates[0]);
							templateFields.AddRange(templateFieldsResult);
						}
						catch (AggregateException ex)
						{
							new Exception(string.Format(Resources.Error_FailedToGetTemplateFields, templates[0]), ex).DisplayUIException("TemplateFieldsFailed", null, NotificationSeverity.Error);
							ex.HandleMetadataException();
						}

						foreach (string fieldName in templateFields)
						{
							fieldNames.Add(fieldName);
						}
					}

					var fields = new List<string>();
					foreach (Document document in documents)
					{
						FieldCollection docFields = document.Fields;
						for (int i = 0; docFields != null && i < docFields.Count; i++)
						{
							fields.Add(docFields[i].Name);
						}
					}

					fields.Sort();
					foreach (var field in fields)
					{
						fieldNames.Add(field);
					}
				}
			}

			return new GetFieldNamesData
			{
				FieldNames = fieldNames.ToList(),
				TemplateFields = templateFields,
			};
		}

		/// <summary>
		/// Reads the field from each document as a value list: a collection is copied, a scalar
		/// wrapped, a missing value becomes [null]. When a later document differs from the running
		/// list, hasValuesConflict is set and the list becomes [null]; "X", "X", "Y" gives [null]
		/// with a conflict. No documents give null.
		/// </summary>
		private List<object> GetFieldValuesByName(ReadOnlyCollection<Document> documents, string fieldName, out bool hasValuesConflict)
		{
			List<object> previousValuesList = null;
			hasValuesConflict = false;
			foreach (Document document in documents)
			{
				var currentValue = document.GetFieldValue(fieldName);
				if (previousValuesList == null)
				{
					if (currentValue != null)
					{
						if (FieldValueUtility.IsCollectionValue(currentValue))
						{
							previousValuesList = new List<object>((IEnumerable<object>)currentValue);
						}
						else
						{
							previousValuesList = new List<object>();
							previousValuesList.Add(currentValue);
						}
					}
					else
					{
						previousValuesList = new List<object>();
						previousValuesList.Add(null);
					}
				}
				else
				{
					var newValuesList = new List<object>();
					if (currentValue != null)
					{
						if (FieldValueUtility.IsCollectionValue(currentValue))
						{
							newValuesList = new List<object>((IEnumerable<object>)currentValue);
						}
						else
						{
							newValuesList = new List<object>();
							newValuesList.Add(currentValue);
						}
					}
					else
					{
						newValuesList = new List<object>();
						newValuesList.Add(null);
					}

					if (FieldValueUtility.FieldValueDiffers(previousValuesList, newValuesList))
					{
						hasValuesConflict = true;

						// return a discernable list of nulls and therefore a default empty value (not just the first value with multi valued fields)
						previousValuesList = new List<object>();
						previousValuesList.Add(null);
					}
				}
			}

			return previousValuesList;
		}

		/// <summary>
		/// Mirrors external changes of the single selected document into the loaded field view
		/// models; changes raised by this view model, non-field changes, unloaded fields and
		/// multi-document selections are ignored.
		/// </summary>
		private void HandleDocumentFieldsUpdated(DocumentUpdatedEventArgs args)
		{
			// If the AMS assistant itself updated the document then fields handle everything themselves.
			if (args.IsSource(this))
			{
				return;
			}

			// If the fields have not been modified then the document changes are not relevant.
			if (!(args.Changes.HasFlag(DocumentChanges.Fields) && this.Fields != null && this.Fields.IsSuccessfullyCompleted && this.SharedInfo != null && this.SharedInfo.Documents != null))
			{
				return;
			}

			// If there are multiple documents then we have to refresh the whole thing.
			if (this.SharedInfo.Documents.Count != 1 || this.SharedInfo.Documents[0].ID != args.Document.ID)
			{
				return;
			}

			// Go through the fields in this argument and check if they differ from AMS Assistant. We know that the change was external
			// and not already contained in the AMS Assistant because the source was different.
			foreach (Models.Field documentField in args.Document.Fields)
			{
				// Only top-level entries of Fields.Result are searched by name.
				IFieldViewModel field = this.Fields.Result.FirstOrDefault(f => f.Name == documentField.Name);
				if (field != null)
				{
					field.IsUnverified = !documentField.IsVerified;

					if (FieldValueUtility.FieldValueDiffers(field.GetFieldValues(), documentField.Value))
					{
						// A collection value replaces all of the field's values, while a scalar
						// only updates its last value entry.
						if (documentField.Value is IEnumerable<object>)
						{
							List<object> fieldValueList = ((IEnumerable<object>)documentField.Value).ToList();
							field.UpdateFieldValues(fieldValueList, false);
						}
						else
						{
							field.Values[field.Values.Count - 1].UpdateValue(documentField.Value, true);
						}
					}
				}
			}
		}

		/// <summary>
		/// Writes a value edited in a field view model to every selected document and refreshes the
		/// dynamic fields that depend on it, limited to the edited row for groups. It then clears
		/// the field's conflict flag, since all documents now hold the same value; it is skipped
		/// during a document switch.
		/// </summary>
		private void HandleDocumentFieldValuesChangedEvent(object sender, Models.Field fieldArg)
		{
			try
			{
				if (!this.documentsAreChanging)
				{
					this.UpdateFieldValueOnDocuments(this.Documents, fieldArg.Name, fieldArg.Value);

					if (this.Fields != null && this.Fields.IsSuccessfullyCompleted && this.Fields.Result != null)
					{
						Predicate<DynamicFieldViewModel> includInRefreshFunction = field =>
							field.FieldDependencies.Contains(fieldArg.Name);

						this.RefreshDynamicFieldsListValues(this.Template, this.Fields.Result, includInRefreshFunction, fieldArg.Index);

						IFieldViewModel existingField = this.Fields.Result.FirstOrDefault(field => field.Name == fieldArg.Name);
						if (existingField != null)
						{
							existingField.HasMultipleDifferentValues = false;
						}
					}
				}
			}
			catch (Exception ex)
			{
				ex.HandleApplicationException();
			}
		}

		/// <summary>
		/// In each document a field matched by name, ignoring case under the current culture, is
		/// removed or set, and a missing field is added unless removing. Every document then gets a
		/// Fields DocumentUpdatedEvent naming the field, even when nothing was removed.
		/// </summary>
		private void UpdateFieldValueOnDocuments(IEnumerable<Document> documents, string fieldName, object fieldValues, bool removeField = false)
		{
			// Update field value in documents
			foreach (Document document in documents)
			{
				bool fieldExists = false;
				foreach (Models.Field column in document.Fields)
				{
					if (column.Name.Equals(fieldName, StringComparison.CurrentCultureIgnoreCase))
					{
						if (removeField)
						{
							document.RemoveField(fieldName);
						}
						else
						{
							document.SetFieldValue(fieldName, fieldValues);
						}

						fieldExists = true;
						// Leaving the loop right after the change means document.Fields is not
						// enumerated further after it may have been modified.
						break;
					}
				}

				// Add new field
				if (!fieldExists && !removeField)
				{
					document.SetFieldValue(fieldName, fieldValues);
				}

				// Notify other modules like Make/Model logic
				var updatedEvent = new DocumentUpdatedEventArgs(document, DocumentChanges.Fields, new string[] { fieldName }, this, refreshFieldValues: true);
				this.eventAggregator.GetEvent<DocumentUpdatedEvent>().Publish(updatedEvent);
			}
		}

		/// <summary>
		/// Aggregator entry point; ignored during a document switch, otherwise forwarded with the
		/// current selection.
		/// </summary>
		private void HandleDocumentFieldValuesValidationChangedEvent(IFieldViewModel field)
		{
			if (!this.documentsAreChanging)
			{
				this.HandleDocumentFieldValuesValidationChangedEvent(this.Documents, field);
			}
		}

		/// <summary>
		/// Rebuilds, per document, the error entries that belong to one field: old ones are
		/// removed, then the field's own errors and each value's errors are added and sorted by
		/// on-screen field order. Runs synchronously on the UI dispatcher and does nothing until
		/// fields have loaded.
		/// </summary>
		private void HandleDocumentFieldValuesValidationChangedEvent(
			IEnumerable<Document> documents,
			IFieldViewModel field)
		{
			Application.Current.Dispatcher.Invoke(() =>
			{
				if (this.Fields == null || !this.Fields.IsSuccessfullyCompleted || this.Fields.Result == null)
				{
					return;
				}

				try
				{
					// For field Amount this prefix matches sources "Document.Field.Amount" and
					// "Document.Field.Amount[2]" but not "Document.Field.AmountDue".
					string documentFieldPrefix = string.Format("Document.Field.{0}", field.Name);
					foreach (Document document in documents)
					{
						bool removedErrors = false;
						List<DocumentError> newErrors = new List<DocumentError>(document.ValidationErrors);
						foreach (DocumentError oldError in document.ValidationErrors)
						{
							// Only sources for this exact field name match, either the bare
							// prefix or the prefix followed by a value index.
							if (oldError != null && oldError.Source != null &&
								(oldError.Source == documentFieldPrefix || oldError.Source.StartsWith(documentFieldPrefix + "[")))
							{
								removedErrors = true;
								newErrors.Remove(oldError);
							}
						}

						// Errors are added only for documents that hold the field; for the others
						// the old entries are just removed.
						if (document.Fields.Any(f => f.Name == field.Name))
						{
							foreach (var newError in field.ValidationErrors.Cast<IValidationError>())
							{
								string errorMessage = string.Format(Resources.DocumentError_FieldFormat, field.Name, newError.ErrorContent);
								newErrors.Add(new DocumentError(errorMessage, newError.IsWarning, newError.Source, newError.ErrorCode, 0));
							}

							for (int fieldValueIndex = 0; fieldValueIndex < field.Values.Count; fieldValueIndex++)
							{
								foreach (var newFieldValueError in field.Values[fieldValueIndex].ValidationErrors.Cast<IValidationError>())
								{
									// Value errors carry the prefix plus the value index, such as
									// "Document.Field.Amount[1]", the same form the focus
									// navigation targets use.
									string fieldValueDocumentErrorSource = string.Format("{0}[{1}]", documentFieldPrefix, fieldValueIndex);
									string errorMessage;
									if (field.IsMultiValued)
									{
										// Multi-valued messages show a one-based position, so
										// index 0 is reported as value 1.
										errorMessage = string.Format(Resources.DocumentError_FieldValueFormat, field.Name, fieldValueIndex + 1, newFieldValueError.ErrorContent);
									}
									else
									{
										errorMessage = string.Format(Resources.DocumentError_FieldFormat, field.Name, newFieldValueError.ErrorContent);
									}

									newErrors.Add(new DocumentError(errorMessage, !newFieldValueError.IsWarning, newFieldValueError.IsWarning, fieldValueDocumentErrorSource, newFieldValueError.ErrorCode, 0));
								}
							}

							if (newErrors.Count > 0 && this.Fields != null && this.Fields.IsSuccessfullyCompleted && this.Fields.Result != null)
							{
								// Sort document errors by their order on the UI
								List<string> fieldOrder = new List<string>(this.Fields.Result.Select(f => f.Name));
								Func<DocumentError, DocumentError, int> sortError = (error1, error2) =>
								{
									Regex fieldFromErrorRegex = new Regex("Document\\.Field\\.(.*)(?:\\[\\d+\\])?", RegexOptions.RightToLeft);
									string fieldName1 = fieldFromErrorRegex.Match(error1.Source).Groups[1].Value;
									string fieldName2 = fieldFromErrorRegex.Match(error2.Source).Groups[1].Value;

									if (fieldName1 == fieldName2)
									{
										// We are sorting field value errors, so order them by their value index
										return error1.Source.CompareTo(error2.Source);
									}

									int field1Index = fieldOrder.IndexOf(fieldName1);
									int field2Index = fieldOrder.IndexOf(fieldName2);
									return field1Index.CompareTo(field2Index);
								};

								newErrors.Sort(new Comparison<DocumentError>(sortError));
							}
						}

						// only apply the real validation errors if this is a valid field to add, otherwise leave the old validation errors intact for the next round of checking
						if (!field.HasMultipleDifferentValues)
						{
							// A Validation change is published only when old errors were removed;
							// additions alone replace the list without an event.
							document.ValidationErrors.ReplaceItems(newErrors);
							if (removedErrors)
							{
								var documentUpdatedEventArgs = new DocumentUpdatedEventArgs(document, DocumentChanges.Validation, this, refreshFieldValues: true);
								this.eventAggregator.GetEvent<DocumentUpdatedEvent>().Publish(documentUpdatedEventArgs);
							}
						}
					}
				}
				catch (Exception e)
				{
					e.HandleApplicationException();
				}
			});
		}

		/// <summary>
		/// Hands the current field values to dynamic fields so their list choices follow the fields
		/// they depend on; includeInRefresh narrows which fields refresh and index picks one group
		/// row, -1 meaning every row. Nothing happens without a real template.
		/// </summary>
		private void RefreshDynamicFieldsListValues(string template, IEnumerable<IFieldViewModel> fields, Predicate<DynamicFieldViewModel> includeInRefresh = null, int index = -1)
		{
			if (!string.IsNullOrEmpty(template) && template != Resources.NoTemplateAssigned)
			{
				FieldCollection currentFieldValues = this.GetCurrentFieldValues(fields);

				foreach (IFieldViewModel eF in fields)
				{
					if (eF is FieldGroupCollectionViewModel)
					{
						FieldGroupCollectionViewModel fvm = eF as FieldGroupCollectionViewModel;
						// i counts the group's rows, matching the value index used for list-valued
						// group fields.
						int i = 0;
						foreach (FieldGroupViewModel fgvm in fvm.FieldGroups)
						{
							foreach (IFieldViewModel eFInGroup in fgvm.Fields)
							{
								if (eFInGroup is DynamicFieldViewModel)
								{
									if (includeInRefresh == null || includeInRefresh((DynamicFieldViewModel)eFInGroup))
									{
										// When index is at least the number of entries in
										// currentFieldValues, every matching dynamic field in the
										// group gets the full collection.
										if (index >= currentFieldValues.Count)
										{
											// refresh all cases the adding a value does cause the
											// changed field to be refreshed, like a new empty value
											((DynamicFieldViewModel)eFInGroup).RefreshListValues(currentFieldValues);
										}
										else
										{
											if (index == i || index == -1)
											{
												// only update the field if an index is set, and that value was changed
												FieldCollection fc = new FieldCollection();
												foreach (Models.Field fieldValue in currentFieldValues)
												{
													// A row's collection holds each list value's element
													// at that row, or the whole value when the list is
													// shorter or not a list; with Make values "A" and
													// "B", row 1 gets Make = "B".
													if (fieldValue.Value is System.Collections.IList && ((System.Collections.IList)fieldValue.Value).Count >= (i + 1))
													{
														fc.Add(new Models.Field(
															fieldValue.Name,
															((System.Collections.IList)fieldValue.Value)[i],
															true));
													}
													else
													{
														fc.Add(new Models.Field(
															fieldValue.Name,
															fieldValue.Value,
															true));
													}
												}

												((DynamicFieldViewModel)eFInGroup).RefreshListValues(fc);
											}
										}
									}
								}
							}

							i++;
						}
					}
					else if (eF is DynamicFieldViewModel)
					{
						if (includeInRefresh == null || includeInRefresh((DynamicFieldViewModel)eF))
						{
							((DynamicFieldViewModel)eF).RefreshListValues(currentFieldValues);
						}
					}
				}
			}
		}

		/// <summary>
		/// Collects the values shown now: each group field's values by name, a multi-valued field's
		/// non-null values as a list, and a single-valued field only when it has exactly one
		/// non-null value.
		/// </summary>
		private FieldCollection GetCurrentFieldValues(IEnumerable<IFieldViewModel> fields)
		{
			var fieldValues = new FieldCollection();
			foreach (IFieldViewModel field in fields)
			{
				if (field is FieldGroupCollectionViewModel)
				{
					foreach (var fieldName in ((FieldGroupCollectionViewModel)field).FieldNames)
					{
						var fieldGroupValue = ((FieldGroupCollectionViewModel)field).GetFieldValues(fieldName);
						fieldValues.Add(new Models.Field(fieldName, fieldGroupValue, true));
					}
				}
				else
				{
					List<object> valuesList = new List<object>();
					foreach (FieldValueViewModel fieldValue in field.Values)
					{
						if (fieldValue.Value != null)
						{
							valuesList.Add(fieldValue.Value);
						}
					}

					if (field.IsMultiValued)
					{
						fieldValues.Add(new Models.Field(field.Name, valuesList, true));
					}
					else
					{
						if (valuesList.Count == 1)
						{
							fieldValues.Add(new Models.Field(field.Name, valuesList[0], true));
						}
					}
				}
			}

			return fieldValues;
		}

		/// <summary>
		/// Template fields come first by RankWithinTemplate, then the rest by name using
		/// culture-sensitive comparison; a null sorts first. Template fields X rank 2 and Y rank 0
		/// with "b" and "a" give Y, X, a, b.
		/// </summary>
		private int SortFieldsAlphabetically(IFieldViewModel first, IFieldViewModel second)
		{
			// Sorting within a field group is handled within FieldGroupCollectionViewModel
			if (first == second)
			{
				return 0;
			}

			if (first == null && second != null)
			{
				return -1;
			}

			if (first != null && second == null)
			{
				return 1;
			}

			// order by template first, then alpha instead of pure alpha
			if (first.IsTemplateField && second.IsTemplateField)
			{
				return first.RankWithinTemplate.CompareTo(second.RankWithinTemplate);
			}

			if (first.IsTemplateField)
			{
				return -1;
			}

			if (second.IsTemplateField)
			{
				return 1;
			}

			// if both fields are non-template fields, order by alpha
			return first.Name.CompareTo(second.Name);
		}

		/// <summary>
		/// Orders by RankWithinDocClass and breaks ties by name.
		/// </summary>
		private int SortFieldsInDocClassOrder(IFieldViewModel first, IFieldViewModel second)
		{
			// Sorting within a field group is handled within FieldGroupCollectionViewModel
			if (first == second)
			{
				return 0;
			}

			if (first == null && second != null)
			{
				return -1;
			}

			if (first != null && second == null)
			{
				return 1;
			}

			if (first.RankWithinDocClass == second.RankWithinDocClass)
			{
				return first.Name.CompareTo(second.Name);
			}

			return first.RankWithinDocClass.CompareTo(second.RankWithinDocClass);
		}

		private void InitializeNextAndPreviousFieldProperties(List<IFieldViewModel> fields)
		{
			List<IFieldViewModel> visibleFields = new List<IFieldViewModel>(fields.Where(field => !field.IsHidden && !field.IsReadOnly && field.GroupID == 0));
			for (int i = 0; i < visibleFields.Count; i++)
			{
				visibleFields[i].NextFieldNavigationRequest += this.DocumentFieldsViewModel_NextFieldNavigationRequest;
				visibleFields[i].PreviousFieldNavigationRequest += this.DocumentFieldsViewModel_PreviousFieldNavigationRequest;
			}
		}

		/// <summary>
		/// Moves focus back from the requesting value: to the same field's previous value when its
		/// index is above 0, otherwise to the last value of the nearest earlier visible, editable
		/// field, or the last field of an earlier group's last row. Field Amount at index 2 goes to
		/// "Document.Field.Amount[1]".
		/// </summary>
		private void DocumentFieldsViewModel_PreviousFieldNavigationRequest(object sender, FieldValueRequestArgs e)
		{
			int startFieldIndex = this.Fields.Result.FindIndex((IFieldViewModel f) => f.Name == e.FieldName);
			IFieldViewModel startField = this.Fields.Result[startFieldIndex];

			for (int fieldIndex = startFieldIndex; fieldIndex >= 0; fieldIndex--)
			{
				IFieldViewModel field = this.Fields.Result[fieldIndex];
				if (field.IsHidden || field.IsReadOnly)
				{
					continue;
				}
				else if (startField == field)
				{
					if (e.FieldValue.Index > 0)
					{
						FocusCoordinator.NavigateTo(string.Format("Document.Field.{0}[{1}]", startField.Name, e.FieldValue.Index - 1));
						break;
					}
				}
				else
				{
					if (field is FieldGroupCollectionViewModel)
					{
						FieldGroupCollectionViewModel fieldValues = field as FieldGroupCollectionViewModel;
						var lastField = fieldValues.FieldGroups[fieldValues.FieldGroups.Count - 1].Fields.Last();
						FocusCoordinator.NavigateTo(string.Format("Document.Field.{0}[{1}].Group{2}", lastField.Name, fieldValues.FieldGroups.Count - 1, fieldValues.GroupID));
						break;
					}

					FocusCoordinator.NavigateTo(string.Format("Document.Field.{0}[{1}]", field.Name, field.Values.Count - 1));
					break;
				}
			}
		}

		/// <summary>
		/// Moves focus forward: to the next value of an ungrouped field that has one, otherwise to
		/// the first value of the next visible, editable field, or a group's first field of row 0
		/// as in "Document.Field.City[0].Group4". When nothing follows, focus stays.
		/// </summary>
		private void DocumentFieldsViewModel_NextFieldNavigationRequest(object sender, FieldValueRequestArgs e)
		{
			int startFieldIndex = this.Fields.Result.FindIndex((IFieldViewModel f) => f.Name == e.FieldName);
			IFieldViewModel startField = this.Fields.Result[startFieldIndex];

			for (int fieldIndex = startFieldIndex; fieldIndex < this.Fields.Result.Count; fieldIndex++)
			{
				IFieldViewModel field = this.Fields.Result[fieldIndex];
				if (field.IsHidden || field.IsReadOnly)
				{
					continue;
				}
				else if (startField == field)
				{
					if (startField.GroupID == 0 && e.FieldValue.Index < startField.Values.Count - 1)
					{
						FocusCoordinator.NavigateTo(string.Format("Document.Field.{0}[{1}]", startField.Name, e.FieldValue.Index + 1));
						break;
					}
				}
				else
				{
					if (field is FieldGroupCollectionViewModel)
					{
						FieldGroupCollectionViewModel fieldValues = field as FieldGroupCollectionViewModel;
						var firstField = fieldValues.FieldGroups[0].Fields.First();
						FocusCoordinator.NavigateTo(string.Format("Document.Field.{0}[{1}].Group{2}", firstField.Name, 0, fieldValues.GroupID));
						break;
					}

					FocusCoordinator.NavigateTo(string.Format("Document.Field.{0}[{1}]", field.Name, 0));
					break;
				}
			}
		}

		/// <summary>
		/// Copies document-class settings onto the matching definitions and returns the class's
		/// template name, or an empty string without a class or properties; the properties are
		/// fetched only when not passed in.
		/// </summary>
		private async Task<string> ApplyDocumentClassFieldSettings(string documentClass, List<FieldDefinition> fieldDefinitions, DocumentProperties documentProperties = null)
		{
			if (!string.IsNullOrEmpty(documentClass))
			{
				if (documentProperties == null)
				{
					documentProperties = await this.SharedInfo.GetDocumentClassPropertiesAsync(documentClass);
				}

				if (documentProperties != null)
				{
					int fieldRank = 0;
					foreach (FieldDesign qfField in documentProperties.Fields)
					{
						FieldDefinition definition = fieldDefinitions.FirstOrDefault(f => f.Name == qfField.Field.Name);
						if (definition != null)
						{
							// A rank of 0 takes the next running number and other ranks are kept;
							// designs ranked 0, 5, 0 get 1, 5, 2.
							definition.SortRank = qfField.Rank == 0 ? ++fieldRank : qfField.Rank;
							if (qfField.Mask != null)
							{
								definition.Regex = qfField.Mask.Regex;
								definition.RegexError = qfField.Mask.Error;
							}

							// The required flag is only ever switched on here, never off.
							if (qfField.Required)
							{
								definition.IsRequired = true;
							}

							definition.IsDefault = qfField.IsDefaultField;
							definition.IsHidden = qfField.Visibility == FieldVisibility.Hidden;
							definition.IsReadOnly = qfField.Visibility == FieldVisibility.ReadOnly;
							definition.IsIndependent = qfField.IsIndependent;
							definition.ZoomField = qfField.ZoomField;
						}
					}

					return documentProperties.Template.Name;
				}
			}

			return string.Empty;
		}

		/// <summary>
		/// The task is created cold and whoever assigns it decides when it starts; it blocks on
		/// Result on its own worker, and any failure shows an error and yields an empty list.
		/// </summary>
		private Task<List<string>> CreateLoadTemplatesTask()
		{
			return new Task<List<string>>(() =>
			{
				try
				{
					return this.LoadTemplatesAsync(this.SharedInfo.ConnectionID, this.Documents).Result;
				}
				catch (Exception e)
				{
					new Exception(Resources.Error_FailedToGetTemplates, e).DisplayUIException("TemplatesFailed", null, NotificationSeverity.Error);
					e.HandleMetadataException();
					return new List<string>();
				}
			});
		}

		/// <summary>
		/// Cold like the templates task; without a single connection it returns the shared empty
		/// list without loading.
		/// </summary>
		private Task<List<IFieldViewModel>> CreateLoadFieldsTask(List<IFieldViewModel> existingFields)
		{
			return new Task<List<IFieldViewModel>>(() =>
			{
				try
				{
					if (this.HasConnection)
					{
						return this.LoadFieldsAsync(this.SharedInfo.ConnectionID, this.Documents, existingFields).Result;
					}

					return emptyFields;
				}
				catch (Exception e)
				{
					new Exception(Resources.Error_FailedToGetFieldDefinitions, e).DisplayUIException("FieldsFailed", null, NotificationSeverity.Error);
					e.HandleMetadataException();
					return emptyFields;
				}
			});
		}

		/// <summary>
		/// Applies the values shown on screen to the documents being left, with the flag raised so
		/// handlers fired by these updates do not write to the new selection; finally lowers the
		/// flag even after an exception.
		/// </summary>
		private void OnDocumentsChanged(SharedMetadataConnectionInfo.DocumentsChangedEventData data)
		{
			this.documentsAreChanging = true;

			try
			{
				if (this.Fields != null && this.Fields.IsSuccessfullyCompleted)
				{
					foreach (IFieldViewModel field in this.Fields.Result)
					{
						this.ApplyFieldValueChanges(field, data);
					}
				}
			}
			finally
			{
				this.documentsAreChanging = false;
			}
		}

		/// <summary>
		/// Snapshots a field's values, re-applies and revalidates each value entry, then compares
		/// old and new as sorted lists with propagationEquals; only when they differ are the new
		/// values written to the old documents and their errors rebuilt. Groups are handled per
		/// member and skipped when the group has conflicting values.
		/// </summary>
		private void ApplyFieldValueChanges(IFieldViewModel field, SharedMetadataConnectionInfo.DocumentsChangedEventData data)
		{
			// When using propagation, compare doesn't include blank or null old values, so we override EqualityComparer.Default.Equals() with the custom method to consider a value equal if we previously had nothing (or blank) to a new valid value
			Func<object, object, bool> propagationEquals = (value1, value2) => !FieldValueUtility.FieldValueDiffers(value1, value2);

			if (field is FieldGroupCollectionViewModel)
			{
				FieldGroupCollectionViewModel fieldGroup = field as FieldGroupCollectionViewModel;
				if (!fieldGroup.HasMultipleDifferentValues)
				{
					Dictionary<string, List<object>> oldGroupValues = new Dictionary<string, List<object>>();
					IEnumerable<FieldValueViewModel> oldValues = fieldGroup.Values;
					foreach (IFieldViewModel fieldInGroup in fieldGroup.Fields)
					{
						List<object> oldValue = fieldGroup.GetFieldValues(fieldInGroup.Name);
						oldGroupValues.Add(fieldInGroup.Name, oldValue);
					}

					// Ensure all the error messages are cleared in group fields,
					// and use the old values on the group field when getting the new values
					// to get the correct diff
					foreach (FieldValueViewModel val in oldValues)
					{
						val.ApplyFieldValue = true;
						val.ApplyFieldValue = false;
						val.Revalidate(nameof(val.Value), false);
					}

					foreach (IFieldViewModel fieldInGroup in fieldGroup.Fields)
					{
						List<object> newValue = fieldGroup.GetFieldValues(fieldInGroup.Name);
						if (!oldGroupValues[fieldInGroup.Name].HasSameContents(newValue, sortLists: true, equals: propagationEquals))
						{
							this.UpdateFieldValueOnDocuments(data.OldDocuments, fieldInGroup.Name, newValue);
							this.HandleDocumentFieldValuesValidationChangedEvent(data.OldDocuments, fieldInGroup);
						}
					}
				}
			}
			else
			{
				List<object> oldValues = field.GetFieldValues();

				// Ensure all the error messages are cleared in field,
				// and use the old value on the field when getting the new value
				// to get the correct diff
				try
				{
					foreach (FieldValueViewModel val in field.Values)
					{
						val.ApplyFieldValue = true;
						val.ApplyFieldValue = false;
						val.Revalidate(nameof(val.Value), false);
					}
				}
				catch (Exception)
				{
					// Catch should only be triggered if oldValue was a FieldValueCollection
					// and the field was not a multi-valued field. This happens in the event
					// where we have copied an AMS script and pasted it into a non-multi-
					// valued field.
				}

				List<object> newValue = field.GetFieldValues();
				if (!oldValues.HasSameContents(newValue, sortLists: true, equals: propagationEquals))
				{
					if (field is FieldViewModel)
					{
						((FieldViewModel)field).Revalidate(nameof(field.Values), false);
					}

					this.UpdateFieldValueOnDocuments(data.OldDocuments, field.Name, field.GetFieldValues());
					this.HandleDocumentFieldValuesValidationChangedEvent(data.OldDocuments, field);
				}
			}
		}

		/// <summary>
		/// Entering Loading cleans up the current field view models and installs fresh unstarted
		/// template and field tasks; any other status starts those tasks on the thread pool if
		/// still unstarted. In both cases the connection-dependent properties and the add/remove
		/// command are re-evaluated.
		/// </summary>
		private void OnConnnectionIDStatusChanged(SharedMetadataConnectionInfo.ConnectionIDStatusChangedEventData data)
		{
			if (data.NewStatus == ConnectionIDStatus.Loading)
			{
				if (this.Fields != null && this.Fields.IsSuccessfullyCompleted)
				{
					foreach (IFieldViewModel field in this.Fields.Result)
					{
						field.CleanUp();
					}
				}

				Task<List<string>> loadTask = this.CreateLoadTemplatesTask();
				this.AllTemplates = new BindableTask<List<string>>(loadTask);

				Task<List<IFieldViewModel>> existingFields = this.CreateLoadFieldsTask(null);
				this.Fields = new BindableTask<List<IFieldViewModel>>(existingFields);
			}
			else
			{
				Task.Run(() =>
				{
					if (this.AllTemplates != null && this.AllTemplates.Status == TaskStatus.Created)
					{
						this.AllTemplates.StartTask();
					}

					if (this.Fields != null && this.Fields.Status == TaskStatus.Created)
					{
						this.Fields.StartTask();
					}
				});
			}

			this.OnPropertyChanged(nameof(this.IsLoadedAndHasMultipleConnections));
			this.OnPropertyChanged(nameof(this.HasNoConnections));
			this.OnPropertyChanged(nameof(this.ConnectionNotFound));
			this.OnPropertyChanged(nameof(this.UnidentifiedDocumentMessage));
			this.OnPropertyChanged(nameof(this.DocumentFieldsID));
			this.AddRemoveFieldsCommand.RaiseCanExecuteChanged();
		}

		/// <summary>
		/// Decides whether a focus request lands on the template selector: always for
		/// "Document.Template", and for the default or current field only when fields are not
		/// loaded or the list is empty.
		/// </summary>
		private bool ShouldTemplateGrabFocus(string navID)
		{
			try
			{
				if (navID == "Document.Template")
				{
					return true;
				}

				if (navID == "Document.DefaultField" || navID == "Document.CurrentField")
				{
					return this.Fields == null || !this.Fields.IsSuccessfullyCompleted || this.Fields.Result.Count == 0;
				}
			}
			catch (Exception e)
			{
				e.HandleApplicationException();
			}

			return false;
		}

		/// <summary>
		/// Result of GetDocumentClassFieldDefinitions; LoadFieldsAsync reads only its
		/// DocumentProperties.
		/// </summary>
		private class GetFieldDefinitionsData
		{
			public string Template { get; set; }

			public IEnumerable<FieldDefinition> FieldDefinitions { get; set; }

			public DocumentProperties DocumentProperties { get; set; }
		}
	}
}
