using System;
using System.Resources;

namespace Obnevio.QuickFields.Scripting
{
	/// <summary>
	/// SR - Stands for String Resources
	///
	/// This class is a resource wrapper built upon the .Net resources model.
	/// Each function wraps a ResourceManager call.
	/// The difference between using this class and just calling ResourceManager.GetString()
	/// is that this class does not need the name of the resource file.
	///
	/// Resources are not localized
	///   There are no culture arguments on these GetString functions as on ResourceManager.GetString()
	/// </summary>
	internal sealed class SR {
	
#pragma warning disable 1591
		/// <summary>
		/// These are resource keys. Each value must match an entry name in the resource file
		/// exactly.
		/// </summary>
		internal const string WorkflowDetails_WorkflowName = "WorkflowName";
		internal const string WorkflowDetails_RuleName = "RuleName";

		internal const string ImageFile = "ImageFile";
		internal const string TextFile = "TextFile";
		internal const string LocationFile = "LocationFile";
		internal const string AnnotationFile = "AnnotationFile";
		internal const string DocumentName = "DocumentName";
		internal const string ElectronicFile = "ElectronicFile";

		internal const string PropertyBag = "PropertyBag";
		internal const string TokenManager = "TokenManager";
		internal const string Token = "Token";

		internal const string StatusMessages = "StatusMessages";

		internal const string PageNumber = "PageNumber";

		internal const string Page = "Page";

		internal const string NameAttribute = "Name";
		internal const string Value = "Value";
#pragma warning restore 1591
	
	

		private static SR instance;

		/// <summary>
		/// Base name is the namespace plus ".Resources". It must match the embedded resource's
		/// manifest name, or lookups throw MissingManifestResourceException.
		/// </summary>
		private string resourceClass = typeof(SR).Namespace + ".Resources";
		private ResourceManager resources;
	
		SR() {
			// Resources are read from the assembly that contains SR.
			resources = new ResourceManager(resourceClass, GetType().Assembly);
		}
		
		/// <summary>
		/// Lazily created on first use, and shared afterwards.
		/// </summary>
		static private SR Instance {
			get {
				if (instance == null)
					instance = new SR();
				return instance;
			}
		}
	
		static public ResourceManager Resources
        {
			get { return Instance.resources; }
		}
		
		static public object GetObject(string name)
        {
			if (Instance == null) return null;
			return Instance.resources.GetObject(name);
		}
		
		/// <summary>
		/// ResourceManager returns null for a name that has no entry. Lookup uses the current UI
		/// culture since none is passed.
		/// </summary>
		static public string GetString(string name)
        {
			if (Instance == null) return null;
			return Instance.resources.GetString(name);
		}

	}
}
